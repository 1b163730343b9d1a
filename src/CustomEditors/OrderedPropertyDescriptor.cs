/*
 * Wraps each property descriptor that a type descriptor reports, so that property lists come back
 * sorted by their DisplayAttribute order. OrderedTypeDescriptor asks its parent for the
 * properties, wraps each one in an OrderedPropertyDescriptor and sorts the list by Order. The
 * wrapper passes every other member straight to the wrapped descriptor, so only the order changes.
 * Properties that have no DisplayAttribute, or no order set on it, sort last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace EVLAZA.CustomEditors
{
    public class OrderedPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// The wrapped descriptor; it is set once in the constructor, and every override forwards
        /// to it.
        /// </summary>
        private PropertyDescriptor _basePropertyDescriptor;

        public OrderedPropertyDescriptor(PropertyDescriptor basePropertyDescriptor)
            : base(basePropertyDescriptor)
        {
            _basePropertyDescriptor = basePropertyDescriptor;
        }

        public override AttributeCollection Attributes => _basePropertyDescriptor.Attributes;
        public override bool CanResetValue(object component) => _basePropertyDescriptor.CanResetValue(component);
        public override Type ComponentType => _basePropertyDescriptor.ComponentType;
        public override string DisplayName => _basePropertyDescriptor.DisplayName;
        public override bool IsBrowsable => _basePropertyDescriptor.IsBrowsable;
        public override bool IsReadOnly => _basePropertyDescriptor.IsReadOnly;
        public override string Name => _basePropertyDescriptor.Name;
        public override Type PropertyType => _basePropertyDescriptor.PropertyType;
        public override void ResetValue(object component) => _basePropertyDescriptor.ResetValue(component);
        public override bool ShouldSerializeValue(object component) => _basePropertyDescriptor.ShouldSerializeValue(component);
        public override object GetValue(object component) => _basePropertyDescriptor.GetValue(component);
        public override void SetValue(object component, object value) => _basePropertyDescriptor.SetValue(component, value);

        public int Order
        {
            get
            {
                // GetOrder returns null when the DisplayAttribute has no Order set, and that case
                // and a missing attribute both map to int.MaxValue. For example, properties with
                // orders 2, none and 0 sort as 0, 2, then the one with none.
                return _basePropertyDescriptor.Attributes.OfType<DisplayAttribute>().FirstOrDefault()?.GetOrder() ?? int.MaxValue;
            }
        }
    }

    public class OrderedTypeDescriptor : CustomTypeDescriptor
    {
        private ICustomTypeDescriptor _parent;

        public OrderedTypeDescriptor(ICustomTypeDescriptor parent)
            : base(parent)
        {
            _parent = parent;
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            // OrderBy is a stable sort, so properties with equal Order keep the relative order the
            // parent gave them.
            var properties = _parent.GetProperties().Cast<PropertyDescriptor>().Select(p => new OrderedPropertyDescriptor(p)).OrderBy(p => p.Order);
            return new PropertyDescriptorCollection(properties.ToArray());
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Does the same wrapping and sorting as the parameterless overload, but on the
            // parent's attribute-filtered list.
            var properties = _parent.GetProperties(attributes).Cast<PropertyDescriptor>().Select(p => new OrderedPropertyDescriptor(p)).OrderBy(p => p.Order);
            return new PropertyDescriptorCollection(properties.ToArray());
        }
    }
}
