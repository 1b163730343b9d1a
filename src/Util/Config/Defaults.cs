/*
 * Collects fixed file and folder names and the full paths built from them. Most paths sit under a
 * per-machine data folder taken from CommonApplicationData with two fixed subfolders. The bundled
 * DBC folder sits beside the running program instead. The settings files live one level inside the
 * preferences folder.
 */
using System;
using System.IO;

namespace EVLAZA.Util.Config
{
    public static class Defaults
    {
        public const int MAX_HISTOGRAM_CHANNELS = 4;

        public const string RESOURCES_FOLDER_NAME = "resources";

        public const string PREFERENCES_FOLDER_NAME = "preferences";
        public const string AUTOTUNE_PREFERENCES_FILE_NAME = "AutotunePrefs.xml";

        public const string EXAMPLES_FOLDER_NAME = "Examples";

        public const string USER_DBC_FOLDER_NAME = "dbc";
        /// <summary>
        /// Differs from USER_DBC_FOLDER_NAME only by letter case; the two are combined with
        /// different base folders.
        /// </summary>
        public const string BUNDLED_DBC_FOLDER_NAME = "DBC";
        public const string DBC_EXTENSION = ".dbc";
        public const string FIRMWARE_CACHE_FOLDER_NAME = "firmware";

        public const string LAYOUTS_FOLDER_NAME = "layouts";
        public const string LAYOUTS_EXTENSION = ".xml";
        public const string CALIBRATION_EXTENSION = ".mecal";
        public const string DEF_EXTENSION = ".medef";
        public const string MELAYOUTS_FOLDER_NAME = "melayouts";
        public const string MELAYOUTS_EXTENSION = ".melayout";
        public const string DEFAULT_LAYOUT_NAME_WITHOUT_EXTENSION = "Layout";

        public const string PC_LOGGING_INFO_FILE_NAME = "LoggingInfo.xml";

        public const string PC_OLD_LOGGING_PREFERENCES_FILE_NAME = "Logger.xml";
        public const string PC_LOGGING_PREFERENCES_FILE_NAME = "PcLoggingConfig.xml";

        public const string SETTINGS_FOLDER_NAME = "settings";
        public const string SETTINGS_FEEDBACKS_FILE_NAME = "FeedbackSettings.xml";
        public const string SETTINGS_SHORTCUTS_FILE_NAME = "KeyboardShortcutsSettings.xml";

        /// <summary>
        /// Static readonly fields initialize in textual order, so this must stay above every path
        /// built from it. A dependent field moved above it would pass null to Path.Combine and fail
        /// type initialization.
        /// </summary>
        public static readonly string PROGRAM_DATA = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BrisaRex", "ApexPDM");
        public static readonly string RESOURCES_FOLDER_PATH = System.IO.Path.Combine(Defaults.PROGRAM_DATA, RESOURCES_FOLDER_NAME);

        public static readonly string PREFERENCES_FOLDER_PATH = System.IO.Path.Combine(Defaults.PROGRAM_DATA, PREFERENCES_FOLDER_NAME);
        public static readonly string AUTOTUNE_PREFERENCES_FILE_PATH = System.IO.Path.Combine(PREFERENCES_FOLDER_PATH, AUTOTUNE_PREFERENCES_FILE_NAME);

        /// <summary>
        /// Unlike the const names above, these names are static readonly, so they are read at run
        /// time rather than copied into calling code.
        /// </summary>
        public static readonly string USER_PRESETS_FOLDER_NAME = "presets";
        public static readonly string USER_PRESETS_FOLDER_PATH = System.IO.Path.Combine(PROGRAM_DATA, USER_PRESETS_FOLDER_NAME);

        public static readonly string USER_DEFS_FOLDER_NAME = "defs";
        public static readonly string USER_DEFS_FOLDER_PATH = System.IO.Path.Combine(PROGRAM_DATA, USER_DEFS_FOLDER_NAME);

        public static readonly string USER_CALIBS_FOLDER_NAME = "calibs";
        public static readonly string USER_CALIBS_FOLDER_PATH = System.IO.Path.Combine(PROGRAM_DATA, USER_CALIBS_FOLDER_NAME);

        public static readonly string EXAMPLES_FOLDER_PATH = System.IO.Path.Combine(Defaults.PROGRAM_DATA, EXAMPLES_FOLDER_NAME);

        public static readonly string USER_DBC_FOLDER_PATH = System.IO.Path.Combine(Defaults.PROGRAM_DATA, USER_DBC_FOLDER_NAME);
        /// <summary>
        /// Built from AppDomain.CurrentDomain.BaseDirectory, so it follows the program's own folder
        /// rather than the shared data folder.
        /// </summary>
        public static readonly string BUNDLED_DBC_FOLDER_PATH = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, BUNDLED_DBC_FOLDER_NAME);

        public static readonly string FIRMWARE_CACHE_FOLDER_PATH = System.IO.Path.Combine(Defaults.PROGRAM_DATA, FIRMWARE_CACHE_FOLDER_NAME);

        public static readonly string RESOURCES_DEFS_FOLDER_NAME = "Defs";
        /// <summary>
        /// Combines the three parts directly: data folder, then resources, then Defs, the same
        /// place as RESOURCES_FOLDER_PATH joined with Defs.
        /// </summary>
        public static readonly string RESOURCES_DEFS_FOLDER_PATH = System.IO.Path.Combine(Defaults.PROGRAM_DATA, Defaults.RESOURCES_FOLDER_NAME, RESOURCES_DEFS_FOLDER_NAME);

        public static readonly string LAYOUTS_FOLDER_PATH = System.IO.Path.Combine(Defaults.PROGRAM_DATA, LAYOUTS_FOLDER_NAME);

        public static readonly string BACKUP_CALIBRATION_FILE_NAME = "FENLAVIK_calib.mecal";
        /// <summary>
        /// Depends on USER_CALIBS_FOLDER_PATH, declared earlier, so the backup file lands in the
        /// user calibration folder.
        /// </summary>
        public static readonly string BACKUP_CALIBRATION_FILE_PATH = Path.Combine(USER_CALIBS_FOLDER_PATH, BACKUP_CALIBRATION_FILE_NAME); 

        /// <summary>
        /// The layouts folder name is a middle part, so these files are nested inside
        /// LAYOUTS_FOLDER_PATH.
        /// </summary>
        public static readonly string MELAYOUTS_FOLDER_PATH = System.IO.Path.Combine(Defaults.PROGRAM_DATA, LAYOUTS_FOLDER_NAME, MELAYOUTS_FOLDER_NAME);
        /// <summary>
        /// Evaluates to Layout.melayout.
        /// </summary>
        public static readonly string DEFAULT_LAYOUT_NAME = DEFAULT_LAYOUT_NAME_WITHOUT_EXTENSION + MELAYOUTS_EXTENSION;

        /// <summary>
        /// The old and current logging preference files share the preferences folder under
        /// different names.
        /// </summary>
        public static readonly string PC_OLD_LOGGING_PREFERENCES_FILE_PATH = System.IO.Path.Combine(PREFERENCES_FOLDER_PATH, PC_OLD_LOGGING_PREFERENCES_FILE_NAME);
        public static readonly string PC_LOGGING_PREFERENCES_FILE_PATH = System.IO.Path.Combine(PREFERENCES_FOLDER_PATH, PC_LOGGING_PREFERENCES_FILE_NAME);

        /// <summary>
        /// Nested under PREFERENCES_FOLDER_PATH, so the two settings files end up in data folder,
        /// then preferences, then settings.
        /// </summary>
        public static readonly string SETTINGS_FOLDER_PATH = System.IO.Path.Combine(PREFERENCES_FOLDER_PATH, SETTINGS_FOLDER_NAME);
        public static readonly string SETTINGS_FEEDBACKS_FILE_PATH = System.IO.Path.Combine(SETTINGS_FOLDER_PATH, SETTINGS_FEEDBACKS_FILE_NAME);
        public static readonly string SETTINGS_SHORTCUTS_FILE_PATH = System.IO.Path.Combine(SETTINGS_FOLDER_PATH, SETTINGS_SHORTCUTS_FILE_NAME);
    }
}
