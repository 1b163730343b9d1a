using System;
using System.Reflection;
using System.Windows.Forms;

namespace EVLAZA.UI.Helpers
{
    public static class MenuHelpers
    {
        /// <summary>
        /// Binds a MenuItem to any boolean property in AppSettings.
        /// </summary>
        public static void BindToggleSetting(ToolStripMenuItem menuItem, string settingPropertyName)
        {
            // Looked up by name at run time, so a renamed setting only fails when this is called.
            var prop = typeof(AppSettings).GetProperty(settingPropertyName);
            if (prop == null || prop.PropertyType != typeof(bool))
                throw new ArgumentException($"AppSettings does not contain a bool property named '{settingPropertyName}'.");

            // Initialize from disk
            menuItem.Checked = (bool)prop.GetValue(AppSettings.Instance);

            // Prevent the menu from auto-toggling the checked state on click
            menuItem.CheckOnClick = false;

            // Handle user clicks manually
            menuItem.Click += (s, e) =>
            {
                // The value is reread from settings on each click, not taken from the menu check
                // mark, so a change made elsewhere is toggled correctly.
                bool newValue = !(bool)prop.GetValue(AppSettings.Instance);
                prop.SetValue(AppSettings.Instance, newValue);

                menuItem.Checked = newValue;
                // Every click writes the settings to disk immediately.
                AppSettings.Instance.Save();
            };
        }
    }
}
