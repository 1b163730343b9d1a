using System;
using System.Linq;
using System.Reflection;
using System.ComponentModel;

namespace EVLAZA.HelperClasses
{
    public static class PropertyHelper
    {
        /// <summary>
        /// Retrieves the Description attribute value for a specified property in a class.
        /// </summary>
        /// <typeparam name="T">The type of the class.</typeparam>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>The Description attribute value, or null if not found.</returns>

        public static String GetDescription<T>(string propertyName)
        {
            // Only public properties are found; a missing name returns null rather than throwing.
            PropertyInfo propInfo = typeof(T).GetProperty(propertyName);
            if (propInfo == null)
            {
                return null;
            }
            // Inherited Description attributes are ignored because the inherit flag is false; the
            // first match wins.
            return propInfo.GetCustomAttributes(typeof(DescriptionAttribute), false)
                            .OfType<DescriptionAttribute>()
                            .FirstOrDefault()?.Description;
        }
    }
}
