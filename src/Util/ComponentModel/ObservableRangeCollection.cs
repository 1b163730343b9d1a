using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace EVLAZA.Util.ComponentModel
{
    /// <summary>
    /// Represents a dynamic data collection that provides notifications when items get added, removed, or when the whole list is refreshed.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ObservableCollection that is empty and has default initial capacity.
        /// </summary>
        public ObservableRangeCollection() { }
        /// <summary>
        /// Initializes a new instance of the ObservableCollection class that contains elements copied from the specified collection and has sufficient capacity to accommodate the number of elements copied.
        /// </summary>
        /// <param name="collection"></param>
        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection) { }
        /// <summary>
        /// Initializes a new instance of the ObservableCollection class that contains elements copied from the specified list.
        /// </summary>
        /// <param name="list"></param>
        public ObservableRangeCollection(List<T> list) : base(list) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the elements of the specified collection to the end of the ObservableCollection(Of T).
        /// </summary>
        /// <param name="range"></param>
        public void AddRange(IEnumerable<T> range)
        {
            // Throws if a CollectionChanged handler is modifying the collection during its own
            // notification.
            CheckReentrancy();
            int startIndex = this.Items.Count;
            var list = new List<T>();
            foreach (var value in range)
            {
                list.Add(value);
                // Items are added through the inner list so only one notification is raised for
                // the whole range.
                this.Items.Add(value);
            }
            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, list, startIndex));
        }

        /// <summary>
        /// endIndex is exclusive; e.g. (1, 3) removes the items at 1 and 2.
        /// </summary>
        public void RemoveRange(int startIndex, int endIndex)
        { 
            if(startIndex < 0 || startIndex >= this.Items.Count)
                throw new ArgumentException("Invalid range.");

            if (endIndex < 0 || endIndex > this.Items.Count)
                throw new ArgumentException("Invalid range.");
                
            CheckReentrancy();
            var list = new List<T>();
            for(int index = startIndex; index < endIndex; index++)
            {
                // Always reads at startIndex because each removal shifts the next item down into
                // that slot.
                list.Add(this.Items[startIndex]);
                this.Items.RemoveAt(startIndex);
            }

               
            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            // Raised as one Remove event with all removed items starting at startIndex.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, list, startIndex));
        }

        public void RemoveFrom(int startIndex)
        {
            if (startIndex < 0 || startIndex >= this.Items.Count)
                throw new ArgumentException("Invalid range.");

            // Captured before the loop since Count shrinks as items are removed.
            int endIndex = this.Items.Count;
            CheckReentrancy();
            var list = new List<T>();
            for (int index = startIndex; index < endIndex; index++)
            {
                list.Add(this.Items[startIndex]);
                this.Items.RemoveAt(startIndex);
            }

            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, list, startIndex));
        }

        /// <summary>
        /// Removes the first occurence of each item in the specified collection from ObservableCollection(Of T).
        /// </summary>
        /// <param name="range"></param>
        public void RemoveRange(IEnumerable<T> range)
        {
            CheckReentrancy();
            var list = new List<T>();
            foreach (var value in range)
            {
                // Only items actually removed are listed in the event, and the event carries no index.
                if (this.Items.Remove(value))
                    list.Add(value);
            }
            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, list));
        }

        /// <summary>
        /// Clears the current collection and replaces it with the specified collection.
        /// </summary>
        /// <param name="range"></param>
        public void SetRange(IEnumerable<T> range)
        {
            CheckReentrancy();
            // ClearItems raises its own Reset notification before the Add for the new items.
            this.ClearItems();
            var list = new List<T>();
            foreach (var value in range)
            {
                list.Add(value);
                this.Items.Add(value);
            }
            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, list));
        }

        #endregion

        #region Private members

        protected const string CountString = "Count";
        protected const string IndexerName = "Item[]";

        #endregion
    }
}
