using System;
using System.IO;
using System.Windows.Forms;

namespace EVLAZA.HelperClasses
{
    public static class CHMLauncher
    {
        // The name of the compiled help file
        private const string HelpFileName = "Apex PDM Documentation.chm";

        /// <summary>
        /// Opens the CHM to a specific topic using its Map ID.
        /// </summary>
        /// <param name="parent">The current form (use 'this')</param>
        /// <param name="helpId">The topic Map ID (e.g., 2000)</param>
        public static void OpenHelpByID(Control parent, int helpId)
        {
            // Combine the application directory with the subfolder
            string chmPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Manual", HelpFileName);

            if (File.Exists(chmPath))
            {
                try
                {
                    // The topic ID is passed as its decimal text form.
                    Help.ShowHelp(parent, chmPath, HelpNavigator.TopicId, helpId.ToString());
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Could not launch help: {ex.Message}", "Help Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show($"Documentation not found at: {chmPath}", "Missing Help File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Opens the CHM to the Table of Contents.
        /// </summary>
        public static void OpenHelpToContents(Control parent)
        {
            string chmPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Manual", HelpFileName);
            if (File.Exists(chmPath))
            {
                // HelpNavigator.TableOfContents opens the help at the default view
                Help.ShowHelp(parent, chmPath, HelpNavigator.TableOfContents);
            }
            else
            {
                MessageBox.Show($"Documentation not found at: {chmPath}", "Missing Help File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
