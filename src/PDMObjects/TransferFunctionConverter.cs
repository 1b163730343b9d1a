using System;
using System.ComponentModel;
using System.Globalization;

namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// Lets the property grid show a transfer function as one line of text: its point count and
    /// its input and output units. Editing is done by TransferFunctionEditor.
    /// </summary>
    public class TransferFunctionConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
        {
            if (value is TransferFunction tf && destinationType == typeof(string))
            {
                return $"{tf.InputArray.Count} points ({tf.InputUnit} -> {tf.OutputUnit})";
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
