/*
 * Forwards property changes of one observed object to a parent callback, prefixing the name with
 * ParentPropertyName. With prefix Items[2], a change to Name arrives as Items[2].Name with the
 * original sender and values.
 */
using System;

namespace EVLAZA.Util.ComponentModel
{
    public class PropertyChangedDispatcher<T> : IDisposable
    {
        /// <summary>
        /// Settable so that a collection dispatcher can rename it when its item changes position.
        /// </summary>
        public string ParentPropertyName
        {
            get;
            set;
        }

        public INotifyPropertyValueChanged Value
        {
            get;
            private set;
        }

        private Func<object, string, object, object, PropertyValueChangedEventArgs> ParentOnPropertyChanged;

        public PropertyChangedDispatcher(string parentPropertyName, INotifyPropertyValueChanged value, Func<object, string, object, object, PropertyValueChangedEventArgs> parentOnPropertyChanged)
        {
            ParentPropertyName = parentPropertyName;
            Value = value;
            Value.PropertyChanged += Value_PropertyChanged;
            ParentOnPropertyChanged = parentOnPropertyChanged;
        }

        private void Value_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            ParentOnPropertyChanged?.Invoke(sender, ParentPropertyName + "." + e.PropertyName, e.OldValue, e.NewValue);
        }

        #region IDisposable Support

        private bool disposedValue = false; // Çift dispose işlemini algılamak için

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Detaching here stops forwarding. The flag makes repeated Dispose calls do
                    // nothing.
                    Value.PropertyChanged -= Value_PropertyChanged;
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
