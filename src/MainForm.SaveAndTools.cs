/*
 * Handles saving the project, view and theme toggles, the tools and help menu commands, the in-app
 * test runner, locating objects on the canvas, and sending bug reports. Both save paths write
 * through PDMApplicationCoordinator.SaveConfiguration and, only on success, update the shared form
 * state: _currentProjectFilePath, isDesignDirty, the recent-files list, the remembered folder, the
 * status label and the window title. The bug report flow collects the user's report and saves the
 * project first if it is to be included. It then builds a ZIP bundle and uploads it with a
 * progress window. If the upload fails, it falls back to opening Explorer and a mailto draft for
 * manual sending.
 */
using EVLAZA.Core;
using EVLAZA.NodeLibrary;
using EVLAZA.Testing;
using EVLAZA.Tests;
using EVLAZA.UI;
using EVLAZA.UI.Helpers;
using MelneTor.Support;
using Newtonsoft.Json;
using EVLAZA.HelperClasses;
using Diagnostics = System.Diagnostics;
using File = System.IO.File;
namespace EVLAZA
{
    public partial class MainForm : Form, IMainFormView
    {
        /// <summary>
        /// Returns true only when the user confirms the dialog and SaveConfiguration reports
        /// success; a cancel, a false result or an exception all return false and leave the current
        /// path and dirty flag untouched.
        /// </summary>
        private bool SaveProjectAs()
        {
            using SaveFileDialog saveFileDialog = new()
            {
                Filter = "ApexPDM Project Files (*.pdmproj)|*.pdmproj",
                Title = "Save Project",
                DefaultExt = "pdmproj"
            };

            if (!string.IsNullOrWhiteSpace(_currentProjectFilePath))
            {
                // Seeding FileName with the full current path makes the dialog open on the
                // existing file, so plain Enter overwrites it.
                saveFileDialog.FileName = _currentProjectFilePath;
                var dir = Path.GetDirectoryName(_currentProjectFilePath);
                // InitialDirectory is set only when the folder still exists, so a moved or deleted
                // folder does not point the dialog at a missing location.
                if (!string.IsNullOrWhiteSpace(dir) && Directory.Exists(dir))
                    saveFileDialog.InitialDirectory = dir;
            }
            else
            {
                // With no current file, the start folder comes from ProjectFolderHelper instead.
                ProjectFolderHelper.ApplyDefaultStartFolder(saveFileDialog);
            }

            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return false;

            try
            {
                if (PDMApplicationCoordinator.Instance.SaveConfiguration(saveFileDialog.FileName))
                {
                    // State changes happen only after the save succeeded, and isDesignDirty is
                    // cleared before UpdateWindowTitle so the rebuilt title drops the " *" marker.
                    _currentProjectFilePath = saveFileDialog.FileName;
                    AddToRecentFiles(saveFileDialog.FileName);
                    ProjectFolderHelper.RememberFrom(saveFileDialog.FileName);
                    isDesignDirty = false;
                    UpdateLoadedFileStatusText();
                    UpdateWindowTitle();
                    return true;
                }
                else
                {
                    MessageBox.Show("Failed to save configuration to file.", "Save Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the save are reported here and turned into a false return, so
                // callers only need to check the bool.
                MessageBox.Show("An unexpected error occurred while saving the graph: " + ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        private void UpdateLoadedFileStatusText()
        {
            // Shows only the file name, e.g. a current path of C:\Projects\car.pdmproj displays as
            // "car.pdmproj".
            toolStripStatusLabel1.Text = string.IsNullOrWhiteSpace(_currentProjectFilePath)
        ? "No File Loaded"
        : Path.GetFileName(_currentProjectFilePath);
        }

        private void defaultProjectFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using var frm = new frmPreferences();
            frm.ShowDialog(this);
        }

        /// <summary>
        /// Builds the title from _baseWindowTitle, the file name and the dirty flag, e.g. base
        /// "Designer", file "car.pdmproj", dirty gives "Designer — car.pdmproj *"; with no file
        /// only the base title is shown.
        /// </summary>
        private void UpdateWindowTitle()
        {
            if (string.IsNullOrWhiteSpace(_currentProjectFilePath))
            {
                Text = _baseWindowTitle;
                return;
            }

            var fileName = Path.GetFileName(_currentProjectFilePath);
            var dirtyMarker = isDesignDirty ? " *" : "";

            Text = $"{_baseWindowTitle} — {fileName}{dirtyMarker}";
        }
        private void snapToGridToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The check mark is read back from the designer after toggling, so it always mirrors
            // the property's actual value.
            cnVisualDesigner1.SnapToGrid = !cnVisualDesigner1.SnapToGrid;
            snapToGridToolStripMenuItem.Checked = cnVisualDesigner1.SnapToGrid;
        }
        private void showMiniMapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same toggle-then-read-back pattern as snap-to-grid.
            cnVisualDesigner1.ShowMiniMap = !cnVisualDesigner1.ShowMiniMap;
            showMiniMapToolStripMenuItem.Checked = cnVisualDesigner1.ShowMiniMap;
        }
        private void darkThemeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ApplyRenderTheme(NodeVisualThemeMode.Dark, save: true);
        }

        private void lightThemeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ApplyRenderTheme(NodeVisualThemeMode.Light, save: true);
        }

        /// <summary>
        /// Stores the choice in AppSettings and persists it only when save is true; both menu
        /// handlers pass true. The canvas background is read from NodeVisualTheme.CanvasBack after
        /// the designer has been switched. The two menu checks are set as opposites, so exactly one
        /// theme shows as checked.
        /// </summary>
        private void ApplyRenderTheme(NodeVisualThemeMode mode, bool save)
        {
            bool useLight = mode == NodeVisualThemeMode.Light;

            AppSettings.Instance.UseLightRenderTheme = useLight;
            if (save)
                AppSettings.Instance.Save();

            cnVisualDesigner1.ApplyRenderTheme(mode);
            MainPanel.BackColor = NodeVisualTheme.CanvasBack;

            darkThemeToolStripMenuItem.Checked = !useLight;
            lightThemeToolStripMenuItem.Checked = useLight;
        }
        private void newDCBtestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The wizard definition is read from this fixed path; when the file is absent a
            // message names the path and nothing else runs.
            string path = @"C:\FPCBWizard.json";
            if (!File.Exists(path))
            {
                MessageBox.Show("Could not find wizard file at: " + path);
                return;
            }

            string jsonContent = File.ReadAllText(path);

            // The raw JSON text is handed to the dynamic wizard, and only an OK result reports how
            // many objects it produced in FinalObjects.
            using (var dynamicForm = new UI.CircuitBuilder.frmDynamicWizard(jsonContent))
            {
                if (dynamicForm.ShowDialog() == DialogResult.OK)
                {
                    var createdObjects = dynamicForm.FinalObjects;
                    MessageBox.Show($"Wizard Complete! Created {createdObjects.Count} objects.");
                }
            }
        }


        private void generateSetupSheetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shows the setup sheet modally with no owner passed.
            var frm = new EVLAZA.UI.WizardsGeneral.frmSetupSheet();
            frm.ShowDialog();
        }

        private async void viewHelpPaneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Flips the collapsed state first, so the menu text below reflects the new state
            // rather than the old one.
            splitContainer_Help.Panel2Collapsed = !splitContainer_Help.Panel2Collapsed;

            if (splitContainer_Help.Panel2Collapsed)
            {
                viewHelpPaneToolStripMenuItem.Text = "Show Help Viewer";
            }
            else
            {
                viewHelpPaneToolStripMenuItem.Text = "Hide Help Viewer";
            }
        }

        private void openManualToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the help file at its contents page with this form as owner.
            CHMLauncher.OpenHelpToContents(this);
        }

        private void configureOnBoardLoggingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only the first onboard datalogger in the repository is edited; with none present the
            // command does nothing.
            var logger = PDMApplicationCoordinator.Instance.Repository
           .GetObjectsOfType<EVLAZA.PDMObjects.objOnboardDatalogger>().FirstOrDefault();

            if (logger == null)
            {
                return;
            }
            using (var frm = new UI.WizardsGeneral.frmOnBoardLoggingSettings(logger))
            {
                frm.ShowDialog(this);
            }
            // Runs after the settings dialog closes whatever its result, so the logger is pushed
            // back to the system even on cancel.
            PDMApplicationCoordinator.Instance.EditObjectToSystem(logger);
        }

        private void testToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Registers four test classes and runs them synchronously on the UI thread, so the
            // form is unresponsive until RunAll returns.
            var testRunner = new TestRunner()
                .AddTestClass<VersioningTestsComprehensive>()
                .AddTestClass<CANIDPrecisionTests>()
                .AddTestClass<SimulationTests>()
                .AddTestClass<TutorialValidationTests>();

            var summary = testRunner.RunAll();
            ShowTestResults(summary);
        }

        /// <summary>
        /// Builds a throwaway modal window around the summary text and logs the same text after it
        /// closes.
        /// </summary>
        private void ShowTestResults(TestRunSummary summary)
        {
            using (var form = new Form())
            {
                form.Text = $"Test Results - {summary.PassedTests}/{summary.TotalTests} Passed";
                form.Size = new System.Drawing.Size(800, 600);
                form.StartPosition = FormStartPosition.CenterParent;

                // WordWrap is off and both scroll bars are on, so the fixed-width Consolas layout
                // of the summary is kept.
                var textBox = new TextBox
                {
                    Multiline = true,
                    ReadOnly = true,
                    ScrollBars = ScrollBars.Both,
                    Dock = DockStyle.Fill,
                    Font = new System.Drawing.Font("Consolas", 10),
                    Text = summary.GetSummaryText(),
                    WordWrap = false
                };

                var closeButton = new Button
                {
                    Text = "Close",
                    Dock = DockStyle.Bottom,
                    Height = 35
                };
                closeButton.Click += (s, e) => form.Close();

                var copyButton = new Button
                {
                    Text = "Copy to Clipboard",
                    Dock = DockStyle.Bottom,
                    Height = 35
                };
                copyButton.Click += (s, e) =>
                {
                    // The summary text is regenerated with GetSummaryText rather than read from
                    // the text box.
                    Clipboard.SetText(summary.GetSummaryText());
                    MessageBox.Show("Results copied to clipboard!", "Copied", MessageBoxButtons.OK, MessageBoxIcon.Information);
                };

                form.Controls.Add(textBox);
                form.Controls.Add(copyButton);
                form.Controls.Add(closeButton);

                // Color code based on results
                form.BackColor = summary.FailedTests > 0
                    ? System.Drawing.Color.MistyRose
                    : System.Drawing.Color.Honeydew;
                // The background colour is decided before showing: MistyRose when any test failed,
                // Honeydew when FailedTests is zero.
                form.ShowDialog(this);
            }
            // Logging happens after the dialog closes, whether or not the user copied the results.
            AppLogger.LogInformation(summary.GetSummaryText());
        }

        private void locateObjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The selector is opened in locating mode and disposed in the finally block on every
            // exit path.
            var dlg = new frmPDMObjectsSelector(locatingMode: true);

            try
            {
                // If the user cancels, do nothing
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;

                int id = dlg.SelectedObjectID;
                // IDs of zero or below are treated as "nothing selected" and end the command
                // silently.
                if (id <= 0)
                    return;

                // The object is looked up by ObjectID across the whole repository, taking the
                // first match.
                var pdmObject = PDMApplicationCoordinator.Instance.Repository
                    .GetAll()
                    .FirstOrDefault(o => o.ObjectID == id);

                if (pdmObject == null)
                {
                    MessageBox.Show($"Object {id} not found in repository.",
                                    "Find Object",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                    return;
                }

                // FindObject zooms to fit the node with 120 pixels of padding; a false result
                // means the object is in the repository but has no node on the canvas, which gets
                // its own warning.
                if (!cnVisualDesigner1.FindObject(pdmObject, autoZoomToFit: true, fitPaddingPx: 120f))
                {
                    MessageBox.Show($"Object {id} exists, but no visual node was found.",
                                    "Find Object",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                }
            }
            finally
            {
                // No matter what happens, the selector form is disposed
                //    so its Graph doesn't stay alive in memory.
                dlg?.Dispose();
            }
        }

        /// <summary>
        /// Flow: report dialog, optional up-front save, bundle build, upload with progress, then
        /// either a success message, the manual email fallback on a failed upload, or an error
        /// message on an exception.
        /// </summary>
        private async void reportBugToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using var dlg = new MelneTor.Support.BugReportForm();
            if (dlg.ShowDialog(this) != DialogResult.OK)
                return;

            // Save project BEFORE calling BugReportBundleBuilder.Build() so:
            // - the bundle contains the latest saved design
            // - the user doesn't end up needing to save after
            // - split-brain state is avoided
            string? cachedProjectPath = null;
            // The closure returns the cached path when set and saves otherwise. So when the
            // project is included it is saved once here, and the builder's later call gets the
            // same path without a second save. If the cache is still null when the builder invokes
            // it, the save happens at that point.
            Func<string> saveProjectAndGetPath = () => cachedProjectPath ?? ForceSaveCurrentProjectAndReturnPath();

            try
            {
                // A failed save, including cancelling the forced Save As (thrown as
                // InvalidOperationException), aborts the whole report before any progress window
                // appears.
                if (dlg.Result.IncludeProjectFile)
                    cachedProjectPath = saveProjectAndGetPath();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this,
                    $"Could not save the project file:\n\n{ex.Message}",
                    "Bug Report",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // The progress form is disposed when the method ends, after the awaited upload.
            using var prog = new BugReportProgressForm();

            try
            {
                prog.SetStatus("Building bundle...");
                prog.SetIndeterminate(true);

                // Show before starting long work so it can't get stuck behind the modal
                prog.Show(this);

                try
                {
                    AppLogger.LogInformation("Bug report: Starting bundle build...");

                    // Build runs synchronously on the UI thread; only the upload below is awaited.
                    var builder = new BugReportBundleBuilder();
                    var build = builder.Build(new BugReportBundleBuilder.BuildOptions
                    {
                        UserReport = dlg.Result,
                        IncludeProjectFile = dlg.Result.IncludeProjectFile,
                        IncludeScreenshot = dlg.Result.IncludeScreenshot,
                        IncludeLogs = dlg.Result.IncludeLogs,
                        ScreenshotSourceForm = this,
                        LogFilePaths = GetKnownLogFiles(),
                        SaveCurrentProjectAndGetPath = saveProjectAndGetPath
                    });

                    AppLogger.LogInformation($"Bug report: Bundle built successfully at '{build.ZipPath}'");

                    // Switch to a real progress range for the upload stage
                    prog.SetIndeterminate(indeterminate: false);
                    // After the build the bar switches from indeterminate to a fixed 15 percent,
                    // and upload reports take over from there.
                    prog.SetProgress(15);
                    prog.SetStatus("Uploading...");

                    var httpSender = new BugReportHttpSender(
                        endpointUrl: Properties.Settings.Default.BugReportUploadUrl,
                        apiKey: "YOUR_BUGREPORT_TOKEN"
                    );

                    // Progress<T> created on the UI thread posts its callbacks back to that
                    // thread, so the progress form can be updated directly. The percentage is
                    // applied only when the report carries one, while the status text is always
                    // updated.
                    var progress = new Progress<BugReportHttpSender.ProgressReport>(p =>
                    {
                        if (p.PercentComplete.HasValue) prog.SetProgress(p.PercentComplete.Value);
                        prog.SetStatus(p.Status);
                    });

                    var appVersion = Application.ProductVersion;

                    // Passing default as the token means the upload cannot be cancelled from here.
                    var res = await httpSender.SendAsync(
                        zipPath: build.ZipPath,
                        userReport: dlg.Result,
                        appVersion: appVersion,
                        progress: progress,
                        ct: default);

                    if (res.Success)
                    {
                        prog.SetProgress(100);
                        prog.SetStatus("Done!");
                        // Each exit path waits 500 ms so the final status is visible, then calls
                        // AllowClose(true) before Close.
                        await Task.Delay(500);
                        prog.AllowClose(true);
                        prog.Close();

                        // When the response has no ticket ID the message shows "n/a".
                        MessageBox.Show(this,
                            "Bug report sent successfully.\n\n" +
                            "Ticket: " + (res.TicketId ?? "n/a"),
                            "Bug Report",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                    }
                    else
                    {
                        prog.SetStatus("Upload failed.");
                        await Task.Delay(500);
                        prog.AllowClose(true);
                        prog.Close();

                        // A failed upload without an exception hands the built ZIP path to the
                        // manual email fallback.
                        PromptManualEmailFallback(build.ZipPath, res.TicketId, dlg.Result.Summary, dlg.Result.Severity);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from either the build or the upload land here; they are logged
                    // with their type name, and no fallback email is offered on this path.
                    AppLogger.LogError(ex, $"Bug report: Exception during send - {ex.GetType().Name}: {ex.Message}");

                    prog.SetStatus("Failed.");
                    await Task.Delay(500);
                    prog.AllowClose(true);
                    prog.Close();

                    MessageBox.Show(this,
                        "Failed to send bug report:\n\n" + ex.Message,
                        "Bug Report",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            finally
            {
                // Extra safety: ensure those are always logged
                AppLogger.LogDebug("Bug report: Completed");
            }
        }


        private void ToggleUiBusy(bool busy)
        {
            // Only swaps the cursor between the wait cursor and the default.
            Cursor = busy ? Cursors.WaitCursor : Cursors.Default;
        }



        /// <summary>
        /// Returns up to three log-*.txt files from the log directory, newest first by last write
        /// time in UTC. The list is empty when the directory is missing, empty, or any exception
        /// occurs.
        /// </summary>
        private List<string> GetKnownLogFiles()
        {
            var result = new List<string>();
            try
            {
                var dir = AppLogger.GetLogDirectory();
                if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
                {
                    // Newest 3 logs
                    result.AddRange(Directory.GetFiles(dir, "log-*.txt")
                        .OrderByDescending(File.GetLastWriteTimeUtc)
                        .Take(3));
                }
            }
            catch { /* no-op */ }
            return result;
        }

        /// <summary>
        /// Throws instead of returning false so the bug report flow can show the reason and stop.
        /// With an existing path it saves silently without a dialog; otherwise it forces a Save As,
        /// and cancelling throws.
        /// </summary>
        private string ForceSaveCurrentProjectAndReturnPath()
        {
            // If we already have a path, just save to it.
            if (!string.IsNullOrWhiteSpace(_currentProjectFilePath))
            {
                if (!PDMApplicationCoordinator.Instance.SaveConfiguration(_currentProjectFilePath))
                    throw new InvalidOperationException("Failed to save configuration to the current project file.");

                // In this branch the status label is not refreshed, since the file name it shows
                // does not change.
                ProjectFolderHelper.RememberFrom(_currentProjectFilePath);
                isDesignDirty = false;
                UpdateWindowTitle();
                return _currentProjectFilePath;
            }

            // Otherwise, force a Save As and return the chosen path.
            using SaveFileDialog saveFileDialog = new()
            {
                Filter = "ApexPDM Project Files (*.pdmproj)|*.pdmproj",
                Title = "Save Project (required to attach to bug report)",
                DefaultExt = "pdmproj"
            };

            ProjectFolderHelper.ApplyDefaultStartFolder(saveFileDialog);

            var result = saveFileDialog.ShowDialog(this);
            if (result != DialogResult.OK)
                throw new InvalidOperationException("Bug report cancelled (project was not saved).");

            if (!PDMApplicationCoordinator.Instance.SaveConfiguration(saveFileDialog.FileName))
                throw new InvalidOperationException("Failed to save configuration to the chosen file.");

            AddToRecentFiles(saveFileDialog.FileName);
            // The new path is stored before the title and status label are refreshed, because both
            // read _currentProjectFilePath.
            _currentProjectFilePath = saveFileDialog.FileName;

            ProjectFolderHelper.RememberFrom(saveFileDialog.FileName);
            isDesignDirty = false;
            UpdateLoadedFileStatusText();
            UpdateWindowTitle();

            return _currentProjectFilePath;
        }

        private static void RevealFileInExplorer(string filePath)
        {
            // Blank or non-existent paths return silently rather than opening Explorer on nothing.
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                return;

            // Select the file in Explorer
            var psi = new Diagnostics.ProcessStartInfo
            {
                FileName = "explorer.exe",
                Arguments = $"/select,\"{filePath}\"",
                UseShellExecute = true
            };
            // The /select switch makes Explorer open the containing folder with the file
            // highlighted; the path is quoted so spaces survive.
            Diagnostics.Process.Start(psi);
        }

        /// <summary>
        /// Each part is escaped with Uri.EscapeDataString, so "a b" becomes "a%20b" and "\r\n"
        /// becomes "%0D%0A". With UseShellExecute the mailto URI goes to the system's default mail
        /// handler.
        /// </summary>
        private static void OpenMailToForManualSend(string to, string subject, string body)
        {
            // Note: mailto can't automatically attach a file.
            var mailto =
                $"mailto:{Uri.EscapeDataString(to)}" +
                $"?subject={Uri.EscapeDataString(subject)}" +
                $"&body={Uri.EscapeDataString(body)}";

            var psi = new Diagnostics.ProcessStartInfo
            {
                FileName = mailto,
                UseShellExecute = true
            };
            Diagnostics.Process.Start(psi);
        }

        /// <summary>
        /// Nothing is opened unless the user presses OK. The draft subject combines severity and
        /// summary, e.g. "High" and "Crash on load" give "[BugReport][High] Crash on load".
        /// </summary>
        private void PromptManualEmailFallback(string zipPath, string? ticketIdMaybe, string summary, string severity)
        {
            // ticketLine is empty when no ticket ID came back, so the body then simply omits the
            // ticket line.
            var ticketLine = string.IsNullOrWhiteSpace(ticketIdMaybe) ? "" : $"Ticket: {ticketIdMaybe}\r\n";

            var msg =
                "We couldn't send the bug report automatically.\r\n\r\n" +
                "You can email it manually instead.\r\n\r\n" +
                "I'll open the folder containing the report bundle, and open an email draft.\r\n\r\n" +
                "Attach the ZIP file to the email and send it.\r\n\r\n" +
                $"Bundle:\r\n{zipPath}\r\n";

            if (MessageBox.Show(this, msg, "Bug Report - Manual Email",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                return;

            // 1) Show the file in Explorer (so they can attach it)
            RevealFileInExplorer(zipPath);

            // 2) Draft email
            var subject = $"[BugReport][{severity}] {summary}";
            // The body is a template with placeholder steps for the user to fill in before
            // sending.
            var body =
                "Hi MelneTor Support,\r\n\r\n" +
                "Please find the attached bug report bundle ZIP.\r\n\r\n" +
                ticketLine +
                "What I was doing:\r\n- (add steps here)\r\n\r\n" +
                "Thanks,\r\n";

            // Explorer is opened first so the ZIP is ready to attach when the draft appears.
            OpenMailToForManualSend("support@support.example", subject, body);
        }

        private void saveDesignAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The bool result of SaveProjectAs is not needed here; any failure has already been
            // shown to the user.
            SaveProjectAs();
        }

        private void generateProjectDBCFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "DBC Files (*.dbc)|*.dbc";
            // Suggests ExportedOutput.dbc as the default name; the export runs only when the user
            // confirms the dialog.
            saveFileDialog.FileName = "ExportedOutput.dbc";

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                DBCExporter.ExportEntireProjectToDBC(saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Disposes the designer's components container only on explicit disposal, then always
        /// defers to the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
