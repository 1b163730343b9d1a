/*
 * Extends the standard property-change arguments with the old and new value of the change.
 */
using System;
using System.ComponentModel;

namespace EVLAZA.Util.ComponentModel
{
    public class PropertyValueChangedEventArgs : PropertyChangedEventArgs
    {
        public virtual object OldValue { get; private set; }

        public virtual object NewValue { get; private set; }

        public PropertyValueChangedEventArgs(string propertyName, object oldValue, object newValue) : base(propertyName)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// Uses ordinal, case-sensitive comparison and throws NullReferenceException when
        /// PropertyName is null.
        /// </summary>
        public bool IsProperty(string name)
        {
            return PropertyName.Equals(name);
        }
    }
}
