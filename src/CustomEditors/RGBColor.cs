/*
 * Holds a colour as three 0-255 byte components and lets a property grid edit it as text or as
 * expandable Red, Green and Blue entries. RGBColorConverter turns it to and from strings and
 * System.Drawing.Color. Equality compares the three components only.
 */
using System.ComponentModel;
using System.Drawing;

namespace EVLAZA.CustomEditors;

/// <summary>
/// Attaching the converter here makes the grid use it for every RGBColor property.
/// </summary>
[TypeConverter(typeof(RGBColorConverter))]
public struct RGBColor
{
    private byte _red;
    private byte _green;
    private byte _blue;

    [Category("Color")]
    [Description("Red Component (0-255)")]
    public byte Red
    {
        get => _red;
        set
        {
            _red = value;
            OnPropertyChanged("Red");
        }
    }

    [Category("Color")]
    [Description("Green Component (0-255)")]
    public byte Green
    {
        get => _green;
        set
        {
            _green = value;
            OnPropertyChanged("Green");
        }
    }

    [Category("Color")]
    [Description("Blue Component (0-255)")]
    public byte Blue
    {
        get => _blue;
        set
        {
            _blue = value;
            OnPropertyChanged("Blue");
        }
    }

    public RGBColor(byte red, byte green, byte blue)
    {
        _red = red;
        _green = green;
        _blue = blue;
    }

    private void OnPropertyChanged(string propertyName)
    {
    }

    public override string ToString()
    {
        return $"RGB({Red}, {Green}, {Blue})";
    }

    public override bool Equals(object? obj)
    {
        if (obj is RGBColor other)
        {
            return Red == other.Red && Green == other.Green && Blue == other.Blue;
        }
        return false;
    }

    public override int GetHashCode()
    {
        // Hashes the same three components that Equals compares, so equal values hash alike.
        return (Red, Green, Blue).GetHashCode();
    }

    public static bool operator ==(RGBColor left, RGBColor right) => left.Equals(right);
    public static bool operator !=(RGBColor left, RGBColor right) => !left.Equals(right);
}

public class RGBColorConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type? sourceType)
    {
        return sourceType == typeof(string) || sourceType == typeof(Color) || base.CanConvertFrom(context, sourceType);
    }

    public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destinationType)
    {
        return destinationType == typeof(string) || destinationType == typeof(Color) || base.CanConvertTo(context, destinationType);
    }

    /// <summary>
    /// A string is first read by ColorTranslator.FromHtml, which takes forms such as "#FF0000".
    /// Only if that throws is it read as "RGB(r, g, b)" or "r, g, b": for "RGB(10, 20, 30)" the
    /// prefix is removed ignoring case, the closing parenthesis is trimmed, and the split gives 10,
    /// 20 and 30. Input that neither form accepts goes to the base converter.
    /// </summary>
    public override object? ConvertFrom(ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object value)
    {
        if (value is string strValue)
        {
            try
            {
                // Parse hex color (e.g., "#FF0000" or "FF0000")
                var color = ColorTranslator.FromHtml(strValue);
                return new RGBColor(color.R, color.G, color.B);
            }
            catch
            {
                // Try parsing as comma-separated values
                var parts = System.Text.RegularExpressions.Regex.Replace(strValue, @"RGB\(", string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase).TrimEnd(')').Split(',');
                if (parts.Length == 3 &&
                    byte.TryParse(parts[0].Trim(), out byte r) &&
                    byte.TryParse(parts[1].Trim(), out byte g) &&
                    byte.TryParse(parts[2].Trim(), out byte b))
                {
                    return new RGBColor(r, g, b);
                }
            }
        }
        else if (value is Color color)
        {
            // The alpha of the incoming Color is dropped.
            return new RGBColor(color.R, color.G, color.B);
        }

        return base.ConvertFrom(context, culture, value);
    }

    public override object? ConvertTo(ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object? value, Type destinationType)
    {
        if (value is RGBColor rgbColor)
        {
            if (destinationType == typeof(string))
            {
                // Writes the same RGB(...) form that the parsing fallback reads back.
                return $"RGB({rgbColor.Red}, {rgbColor.Green}, {rgbColor.Blue})";
            }
            else if (destinationType == typeof(Color))
            {
                // The three-argument FromArgb gives a fully opaque colour.
                return Color.FromArgb(rgbColor.Red, rgbColor.Green, rgbColor.Blue);
            }
        }

        return base.ConvertTo(context, culture, value, destinationType);
    }

    public override bool GetPropertiesSupported(ITypeDescriptorContext? context)
    {
        return true;
    }

    /// <summary>
    /// Returns the struct's own properties, so the grid expands the value into Red, Green and Blue.
    /// </summary>
    public override PropertyDescriptorCollection? GetProperties(ITypeDescriptorContext? context, object value, Attribute[]? attributes)
    {
        return TypeDescriptor.GetProperties(typeof(RGBColor));
    }
}
