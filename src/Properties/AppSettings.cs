// The code reads the user settings both as Properties.Settings.Default and as AppSettings.Instance:
// one settings class under both names.
global using AppSettings = EVLAZA.Properties.Settings;

namespace EVLAZA.Properties
{
    internal sealed partial class Settings
    {
        public static Settings Instance => Default;
    }
}
