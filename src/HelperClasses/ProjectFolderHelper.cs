using EVLAZA.Util.Config;
using System;
using System.IO;
using System.Windows.Forms;

namespace EVLAZA.HelperClasses
{
    /// <summary>
    /// Returns the remembered/fallback start folder, applies it to a FileDialog, and
    /// remembers a chosen folder. Keyed on the utility-specific folder only (Examples):
    /// no project detection and no env-var overrides.
    /// </summary>
    public static class ProjectFolderHelper
    {
        /// <summary>
        /// Applies the start folder to a dialog: sets InitialDirectory to the
        /// remembered/fallback folder and, if FileName is still empty, seeds it with that
        /// folder (Path.Combine with a TRAILING SPACE) so the list opens AT the folder.
        /// Preserves every other property and result handling; never clears FileName.
        /// </summary>
        public static void ApplyDefaultStartFolder(FileDialog dlg)
        {
            if (dlg == null)
            {
                // A null dialog is ignored so callers can pass an uninitialised reference without
                // a guard.
                return;
            }

            string folder = GetDefault();

            dlg.InitialDirectory = folder;

            if (string.IsNullOrEmpty(dlg.FileName))
            {
                // The trailing space gives a file name under the folder, so the dialog lists that
                // folder's contents; an existing FileName is kept.
                dlg.FileName = Path.Combine(folder, " ");
            }
        }

        /// <summary>
        /// Returns the folder an "Open file"/"Save file" (and folder) dialog should start
        /// in: the remembered DefaultProjectFolder setting when set and existing, otherwise
        /// the fallback. Existence is checked at get time; the fallback is never stored.
        /// </summary>
        public static string GetDefault()
        {
            string remembered = Properties.Settings.Default.DefaultProjectFolder;
            // The remembered folder counts only while it still exists; a deleted folder falls
            // through to the fallbacks without clearing the setting.
            if (!string.IsNullOrWhiteSpace(remembered) && Directory.Exists(remembered))
            {
                return remembered;
            }

            // Fallback order is the configured Examples path, then an Examples folder beside the
            // executable, then the executable folder itself.
            if (Directory.Exists(Defaults.EXAMPLES_FOLDER_PATH))
            {
                return Defaults.EXAMPLES_FOLDER_PATH;
            }

            string startupExamples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Examples");
            if (Directory.Exists(startupExamples))
            {
                return startupExamples;
            }

            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Remembers the folder CONTAINING a chosen file/folder so the next dialog re-opens
        /// there. A missing, non-existent, or unchanged folder leaves the remembered value
        /// untouched (no-op).
        /// </summary>
        public static void RememberFrom(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return;
            }

            string folder;
            try
            {
                // GetDirectoryName throws on malformed paths; any such failure leaves the
                // remembered folder unchanged.
                folder = Path.GetDirectoryName(filePath);
            }
            catch
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
            {
                return;
            }

            // Windows paths are case-insensitive, so a change in case alone skips the settings
            // write.
            if (string.Equals(Properties.Settings.Default.DefaultProjectFolder, folder,
                StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            Properties.Settings.Default.DefaultProjectFolder = folder;
            Properties.Settings.Default.Save();
        }
    }
}
