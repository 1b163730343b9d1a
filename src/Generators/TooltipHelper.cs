using System;
using System.ComponentModel;
using System.Reflection;
using EVLAZA.UI.DBCHandling;
using System.Windows.Forms;

namespace EVLAZA.Generators
{
    /// <summary>
    /// Reads a property's Description attribute for use as tooltip text.
    /// </summary>
    public static class TooltipHelper
    {
        /// <summary>
        /// Only public instance properties are found; a missing property or one without a
        /// Description attribute returns null, so callers must handle a null tooltip.
        /// </summary>
        public static string GetPropertyDescription(Type objectType, string propertyName)
        {
            var property = objectType.GetProperty(propertyName);
            if (property == null) return null;

            var descAttr = property.GetCustomAttribute<DescriptionAttribute>();
            return descAttr?.Description;
        }
    }
}
