/*
 * Base for objects whose property writes raise a cancellable changing event before the store and a
 * changed event with old and new values after it. Handlers run one at a time, so a throwing
 * handler is logged and the rest still run.
 */
using System;
using System.Runtime.CompilerServices;
using EVLAZA.Util.Log;

namespace EVLAZA.Util.ComponentModel
{
    public abstract class BindableBase : INotifyPropertyValueChanged
    {
        public event PropertyValueChangingEventHandler PropertyChanging;
        public event PropertyValueChangedEventHandler PropertyChanged;

        /// <summary>
        /// object.Equals treats two nulls as equal. An equal value returns false and raises no
        /// event.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }

            // Storage is written only if no changing handler set Cancel. A veto leaves the field
            // untouched, returns false and raises no changed event.
            var propertyValueChangingEventArgs = OnPropertyChanging(this, propertyName, storage, value);

            if(!propertyValueChangingEventArgs.Cancel)
            {
                var oldValue = storage;
                storage = value;
                var newValue = storage;
                OnPropertyChanged(this, propertyName, oldValue, newValue);
                return true;
            }

            return false;
        }

        protected virtual PropertyValueChangingEventArgs OnPropertyChanging(object sender, string propertyName, object oldValue, object newValue)
        {
            var e = new PropertyValueChangingEventArgs(propertyName, oldValue, newValue);
            if (PropertyChanging != null)
            {
                var handlers = PropertyChanging.GetInvocationList();
                foreach (PropertyValueChangingEventHandler handler in handlers)
                {
                    try
                    {
                        handler(sender, e);
                        // A vetoing handler stops the later ones. One that sets Cancel and then
                        // throws skips this check, but the shared arguments keep Cancel set, so
                        // the write is still refused.
                        if (e.Cancel)
                        {
                            AppLogger.LogInformation($"Canceled invoking PropertyChanging for {propertyName}[Old={oldValue}, New={newValue}].");
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLogger.LogError($"Error invoking PropertyChanging for {propertyName}[Old={oldValue}, New={newValue}]. Exception:{ex.ToString()}");
                    }
                }
            }

            return e;
        }

        /// <summary>
        /// Its parameters and return type match the callback the dispatchers take, so it can be
        /// passed to them to re-raise nested changes.
        /// </summary>
        protected virtual PropertyValueChangedEventArgs OnPropertyChanged(object sender, string propertyName, object oldValue, object newValue)
        {
            PropertyValueChangedEventArgs eventArgs = new PropertyValueChangedEventArgs(propertyName, oldValue, newValue);
            if (PropertyChanged != null)
            {
                var handlers = PropertyChanged.GetInvocationList();
                foreach (PropertyValueChangedEventHandler handler in handlers)
                {
                    try
                    {
                        handler(sender, eventArgs);
                    }
                    catch (Exception ex)
                    {
                        AppLogger.LogError($"Error invoking PropertyChanged for {propertyName}[Old={oldValue}, New={newValue}]. Exception:{ex.ToString()}");
                    }
                }
            }

            return eventArgs;
        }

        protected virtual void ClearPropertyChangedHandlers()
        {
            // Assigning null to the field-like events drops every subscriber of both at once.
            PropertyChanging = null;
            PropertyChanged = null;
        }
    }
}
