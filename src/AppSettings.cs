using EVLAZA.Properties;

namespace EVLAZA
{
    /// <summary>
    /// The user's preferences, kept in the application's user settings. Its bool properties can be
    /// bound to menu items by name (MenuHelpers.BindToggleSetting).
    /// </summary>
    public sealed class AppSettings
    {
        public static AppSettings Instance { get; } = new AppSettings();

        private AppSettings()
        {
        }

        public bool ShowConnectionValues
        {
            get => Settings.Default.ShowConnectionValues;
            set => Settings.Default.ShowConnectionValues = value;
        }

        public bool FirmwareNotifyUpdates
        {
            get => Settings.Default.FirmwareNotifyUpdates;
            set => Settings.Default.FirmwareNotifyUpdates = value;
        }

        public bool UseLightRenderTheme
        {
            get => Settings.Default.UseLightRenderTheme;
            set => Settings.Default.UseLightRenderTheme = value;
        }

        public void Save()
        {
            Settings.Default.Save();
        }
    }
}
