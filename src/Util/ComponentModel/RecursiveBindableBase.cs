/*
 * Forwards change notifications from nested values to this object's own property notifications.
 * Each setter checks equality, raises the changing notification (which can cancel), disposes the
 * dispatcher registered under that property name, stores the value and registers a new dispatcher
 * for it, then raises the changed notification. Values that implement INotifyPropertyValueChanged
 * get a PropertyChangedDispatcher, and observable collections get a CollectionChangedDispatcher.
 * Both are built with this object's OnPropertyChanged as the callback. PropertyDispatchers holds
 * one dispatcher slot per property name.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
namespace EVLAZA.Util.ComponentModel;

public abstract class RecursiveBindableBase : BindableBase
{
    /// <summary>
    /// These overloads route collection-typed fields to SetCollectionProperty, so they get a
    /// CollectionChangedDispatcher rather than going through the generic override below.
    /// </summary>
    protected virtual bool SetProperty<T>(
        ref ObservableRangeCollection<T> storage, ObservableRangeCollection<T> value,
        [CallerMemberName] string propertyName = null)
    {
        return SetCollectionProperty<ObservableRangeCollection<T>, T>(ref storage, value, propertyName);
    }

    protected virtual bool SetProperty<T>(
        ref ObservableCollection<T> storage, ObservableCollection<T> value,
        [CallerMemberName] string propertyName = null)
    {
        return SetCollectionProperty<ObservableCollection<T>, T>(ref storage, value, propertyName);
    }

    protected virtual bool SetCollectionProperty<C, T>(
        ref C storage, C value,
        [CallerMemberName] string propertyName = null) where C : ObservableCollection<T>
    {
        if (Equals(storage, value))
            return false;
        // A cancel returns before the old dispatcher is unregistered, so storage and forwarding
        // stay exactly as they were.
        if (OnPropertyChanging(this, propertyName, storage, value).Cancel)
            return false;

        // Disposing the old dispatcher first keeps the replaced collection from still raising
        // notifications under this property name.
        UnregisterCollectionDispatcher(propertyName);

        var oldValue = storage;
        storage = value;
        var newValue = storage;

        if (storage != null)
            RegisterCollectionDispatcher<T>(storage, propertyName);

        OnPropertyChanged(this, propertyName, oldValue, newValue);
        return true;
    }

    protected override bool SetProperty<T>(
        ref T storage, T value, [CallerMemberName] string? propertyName = null)
    {
        if (Equals(storage, value))
            return false;
        if (OnPropertyChanging(this, propertyName, storage, value).Cancel)
            return false;

        UnregisterPropertyDispatcher(propertyName);

        var oldValue = storage;
        storage = value;
        var newValue = storage;

        // A value that doesn't implement INotifyPropertyValueChanged leaves the slot null, or
        // absent if no value had been registered for this name.
        RegisterPropertyDispatcher(storage, propertyName);

        OnPropertyChanged(this, propertyName, oldValue, newValue);
        return true;
    }

    private void RegisterPropertyDispatcher<T>(T value, string propertyName)
    {
        if (value is not null)
        {
            if (value is INotifyPropertyValueChanged chainedValue)
            {
                var dispatcher = new PropertyChangedDispatcher<T>(
                    propertyName, chainedValue, OnPropertyChanged);
                PropertyDispatchers[propertyName] = dispatcher;
            }
        }
    }

    private void UnregisterPropertyDispatcher(string propertyName)
    {
        if (PropertyDispatchers.TryGetValue(propertyName, out var dispatcher))
        {
            // The key is kept with a null value instead of being removed, so every reader must
            // allow null entries.
            PropertyDispatchers[propertyName] = null;
            dispatcher?.Dispose();
        }
    }

    private void RegisterCollectionDispatcher<T>(
        ObservableCollection<T> list, string propertyName)
    {
        if (list is not null)
        {
            var dispatcher = new CollectionChangedDispatcher<T>(
                propertyName, list, OnPropertyChanged);
            PropertyDispatchers[propertyName] = dispatcher;
        }
    }

    private void UnregisterCollectionDispatcher(string propertyName)
    {
        if (PropertyDispatchers.TryGetValue(propertyName, out var dispatcher))
        {
            PropertyDispatchers[propertyName] = null;
            dispatcher?.Dispose();
        }
    }

    protected override void ClearPropertyChangedHandlers()
    {
        // Every dispatcher is disposed before the dictionary is cleared, so none keeps calling
        // OnPropertyChanged afterwards.
        foreach (var entry in PropertyDispatchers)
            entry.Value?.Dispose();
        PropertyDispatchers.Clear();

        base.ClearPropertyChangedHandlers();
    }

    protected Dictionary<string, IDisposable?> PropertyDispatchers = new();
}
