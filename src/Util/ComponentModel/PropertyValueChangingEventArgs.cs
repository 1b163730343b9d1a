/*
 * Arguments for the changing event. One instance is passed to every handler in turn, so a Cancel
 * set by one is seen by the later handlers and by the code that raised the event.
 */
using System;

namespace EVLAZA.Util.ComponentModel
{
    public class PropertyValueChangingEventArgs
    {
        public virtual string PropertyName { get; }

        public virtual object OldValue { get; private set; }

        public virtual object NewValue { get; private set; }

        public virtual bool Cancel { get; set; }

        public PropertyValueChangingEventArgs(string propertyName, object oldValue, object newValue)
        {
            PropertyName = propertyName;
            OldValue = oldValue;
            NewValue = newValue;
            Cancel = false;
        }

        public bool IsProperty(string name)
        {
            return PropertyName.Equals(name);
        }
    }
}
