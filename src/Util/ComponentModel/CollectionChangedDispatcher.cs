/*
 * Keeps one PropertyChangedDispatcher per observable item of an ObservableCollection, keyed by
 * names such as Items[2], so a change inside an item reaches the parent callback as Items[2].Name.
 * Whenever the collection changes, the dictionary is re-keyed to match the new positions. The
 * parent callback then receives the collection property itself, with the list as both old and new
 * value. Dispose detaches from the collection and disposes the dispatchers under its current index
 * names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace EVLAZA.Util.ComponentModel
{
    public class CollectionChangedDispatcher<T> : IPropertyDispatcher, IDisposable
    {
        public string PropertyName
        {
            get;
            set;
        }

        private ObservableCollection<T> List
        {
            get;
            set;
        }

        /// <summary>
        /// Maps an index name to its item's dispatcher. Items that are null or not
        /// INotifyPropertyValueChanged have no entry, so indexes can be missing.
        /// </summary>
        private Dictionary<string, PropertyChangedDispatcher<T>> PropertyDispatchers
        {
            get;
            set;
        } = new Dictionary<string, PropertyChangedDispatcher<T>>();

        private Func<object, string, object, object, PropertyValueChangedEventArgs> ParentOnPropertyChanged;

        public CollectionChangedDispatcher(string propertyName, ObservableCollection<T> list, Func<object, string, object, object, PropertyValueChangedEventArgs> parentOnPropertyChanged)
        {
            PropertyName = propertyName;
            List = list;
            List.CollectionChanged += List_CollectionChanged;
            ParentOnPropertyChanged = parentOnPropertyChanged;

            // Existing items are registered by position: with PropertyName Items and three items,
            // the names are Items[0] to Items[2].
            int index = 0;
            foreach (var value in list)
            {
                RegisterPropertyDispatcher(value, propertyName + "[" + index.ToString() + "]");
                index++;
            }
        }

        public void List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // After an insert, List.Count already includes the new item, so the old last index
                // is Count - 2. Shifting from the top down keeps each move from overwriting the
                // next. Example: three items and an insert at 1 give Count 4, so [2] moves to [3]
                // and [1] to [2] before [1] is registered.
                for (int index = List.Count - 2; index >= e.NewStartingIndex; index--)
                {
                    MovePropertyDispatcher(index, index + 1);
                }
                RegisterPropertyDispatcher(e.NewItems[0], PropertyName + "[" + e.NewStartingIndex.ToString() + "]");
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // The removed item's dispatcher is disposed first, then each later one moves down
                // one slot. Example: four items with a removal at 1 leave Count 3, so [2] moves to
                // [1] and [3] to [2].
                UnregisterPropertyDispatcher(PropertyName + "[" + e.OldStartingIndex.ToString() + "]");

                for (int index = e.OldStartingIndex; index < List.Count; index++)
                {
                    MovePropertyDispatcher(index + 1, index);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                UnregisterPropertyDispatcher(PropertyName + "[" + e.OldStartingIndex.ToString() + "]");
                RegisterPropertyDispatcher(e.NewItems[0], PropertyName + "[" + e.NewStartingIndex.ToString() + "]");
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // Move takes the dispatcher out of the old index, shifts those in between by one
                // slot and puts it at the new index, renaming all of them.
                string oldName = PropertyName + "[" + e.OldStartingIndex.ToString() + "]";
                string newName = PropertyName + "[" + e.NewStartingIndex.ToString() + "]";
                // Example: moving 1 to 3 shifts [2] to [1] and [3] to [2], then stores the saved
                // dispatcher at [3]. Moving 3 to 1 shifts [2] to [3] and [1] to [2].
                PropertyDispatchers.TryGetValue(oldName, out PropertyChangedDispatcher<T> movedPropertyDispatcher);
                PropertyDispatchers.Remove(oldName);

                if (e.OldStartingIndex < e.NewStartingIndex)
                {
                    for (int index = e.OldStartingIndex; index < e.NewStartingIndex; index++)
                    {
                        MovePropertyDispatcher(index + 1, index);
                    }
                }
                else
                {
                    for (int index = e.OldStartingIndex; index > e.NewStartingIndex; index--)
                    {
                        MovePropertyDispatcher(index - 1, index);
                    }
                }

                if (movedPropertyDispatcher != null)
                {
                    PropertyDispatchers[newName] = movedPropertyDispatcher;
                    movedPropertyDispatcher.ParentPropertyName = newName;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                int index = 0;
                PropertyChangedDispatcher<T> propertyDispatcher;
                // Walks names upward from [0], disposing each dispatcher, and stops at the first
                // index with no entry.
                while (PropertyDispatchers.TryGetValue(PropertyName + "[" + index.ToString() + "]", out propertyDispatcher))
                {
                    PropertyDispatchers.Remove(PropertyName + "[" + index.ToString() + "]");
                    propertyDispatcher?.Dispose();
                    index++;
                }
            }

            // Runs for every action after re-keying, so the parent sees the collection property
            // itself change, with the same list as old and new value.
            ParentOnPropertyChanged?.Invoke(sender, PropertyName, List, List);
        }

        private void RegisterPropertyDispatcher(object value, string propertyName)
        {
            if (value != null)
            {
                if (value is INotifyPropertyValueChanged observableBaseValue)
                {
                    var propertyDispatcher = new PropertyChangedDispatcher<T>(propertyName, observableBaseValue, ParentOnPropertyChanged);
                    PropertyDispatchers[propertyName] = propertyDispatcher;
                }
            }
        }

        /// <summary>
        /// Renames the dispatcher at fromIndex to toIndex and updates its ParentPropertyName, so
        /// later forwarded names use the new index. When fromIndex has none, the entry at toIndex
        /// is removed and that slot ends up empty like its source.
        /// </summary>
        private void MovePropertyDispatcher(int fromIndex, int toIndex)
        {
            string fromName = PropertyName + "[" + fromIndex.ToString() + "]";
            string toName = PropertyName + "[" + toIndex.ToString() + "]";
            if (PropertyDispatchers.TryGetValue(fromName, out PropertyChangedDispatcher<T> propertyDispatcher))
            {
                PropertyDispatchers.Remove(fromName);
                PropertyDispatchers[toName] = propertyDispatcher;
                propertyDispatcher.ParentPropertyName = toName;
            }
            else
            {
                PropertyDispatchers.Remove(toName);
            }
        }

        private void UnregisterPropertyDispatcher(string propertyName)
        {

            if (PropertyDispatchers.TryGetValue(propertyName, out PropertyChangedDispatcher<T> propertyDispatcher))
            {
                PropertyDispatchers.Remove(propertyName);
                propertyDispatcher.Dispose();
            }
        }

        #region IDisposable Support

        private bool disposedValue = false; // Çift dispose işlemini algılamak için

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    List.CollectionChanged -= List_CollectionChanged;

                    // Unregisters by position for indexes 0 to Count - 1; the items are only used
                    // for counting.
                    int index = 0;
                    foreach (var value in List)
                    {
                        UnregisterPropertyDispatcher(PropertyName + "[" + index.ToString() + "]");
                        index++;
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
