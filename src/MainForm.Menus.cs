/*
 * Handles the main window's menu commands and the Ctrl+S shortcut. Loading a project, taking a
 * start hub choice and saving each update the same shared state together: the current project file
 * path, the isDesignDirty flag, the recent-files list, the remembered folder, the status text and
 * the window title. Commands that could lose edits ask first, either through
 * PromptToSaveCurrentDesign or an inline prompt; both call the save menu handler and then read
 * isDesignDirty to learn whether the save went through. Most simulation commands act only while
 * the coordinator is in the offline state. Most wizard dialogs here mark the design dirty and
 * refresh the display only when they return OK.
 */
using EVLAZA.CustomEditors;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.Support;
using EVLAZA.UI;
using EVLAZA.Core;
using EVLAZA.Core.StateMachine;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Numerics;
using EVLAZA.UI.Forms.Tools;
using EVLAZA.UI.Forms;
using System.Diagnostics;
using EVLAZA.UI.Tutorial;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;

namespace EVLAZA
{
    public partial class MainForm : Form, IMainFormView
    {
		/// <summary>
		/// Asks for the project file first and only then about unsaved changes, so cancelling the
		/// file dialog leaves everything untouched. Only a successful LoadConfiguration updates the
		/// current path, recent files, remembered folder, status text and title, and clears the
		/// dirty flag. A false result or an exception shows an error and leaves all of these as
		/// they were, so the previous file stays current.
		/// </summary>
		private void loadDesignToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "ApexPDM Project Files (*.pdmproj)|*.pdmproj";
				dialog.Title = "Load Existing Project";
				ProjectFolderHelper.ApplyDefaultStartFolder(dialog);

				if (dialog.ShowDialog() == DialogResult.OK)
				{
					//checking for unsaved changes first
					if (PromptToSaveCurrentDesign() == DialogResult.Cancel)
					{
						return;
					}

					try
					{
						// The file can disappear between the dialog closing and this point.
						if (!System.IO.File.Exists(dialog.FileName))
						{
							MessageBox.Show("File not found.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}

						// LoadConfiguration reports failure through its return value; anything it
						// throws is caught below and shown with the exception message.
						bool success = PDMApplicationCoordinator.Instance.LoadConfiguration(dialog.FileName);

						if (success)
						{
							AddToRecentFiles(dialog.FileName); 
							_currentProjectFilePath = dialog.FileName; 
							ProjectFolderHelper.RememberFrom(dialog.FileName);
							UpdateLoadedFileStatusText();
							// Cleared only on success, so the freshly loaded design starts out
							// counted as saved.
							isDesignDirty = false;
							UpdateWindowTitle();
						}
						else
						{
							MessageBox.Show("Error loading project.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show("Error loading project: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}

				}
			}
		}

        private void changeLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (frmChangeLog helpForm = new frmChangeLog())
            {
                helpForm.ShowDialog(this);
            }
        }

		private async void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
		{
            // The version is passed as a delegate, so the update coordinator reads it when it
            // calls it rather than when it is constructed.
            var updateCoordinator = new UpdateCoordinator(() => ChangeLogEntry.GetSoftwareVersion(), Properties.Settings.Default.UpdateManifestUrl);
            // The handler is async void, as event handlers must be; awaiting keeps the UI thread
            // free while the update check runs, and nothing here catches what it throws.
            await updateCoordinator.RunInteractiveUpdateAsync(this);
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (frmAbout aboutForm = new frmAbout())
            {
                aboutForm.ShowDialog();
                // Read after the modal dialog closes but before the using block disposes the form.
                // This handler only ever shows the expert menu; it never hides it again.
                if (aboutForm.ExpertModeEnabled)
                {
                    // Enable the visibility of Expert Menus here
                    expertModeToolStripMenuItem.Visible = true;
                }
            }
        }

		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

		private void connectToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // The menu item's own text serves as the connection flag: "Connect..." means the next
            // click goes online, and any other text means it goes offline.
            if (connectToolStripMenuItem1.Text == "Connect...")
            {
                if (isDesignDirty)
                {
                    DialogResult dr = MessageBox.Show("You have unsaved changes. If you go online, these will be discarded.\n\nDo you want to save before continuing?",
                                                      "Unsaved Changes", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                    // Going online stops when this prompt is cancelled or when the save was
                    // cancelled or failed.
                    if (dr == DialogResult.Yes)
                    {
                        // The save handler returns nothing, so isDesignDirty still being true
                        // afterwards is read as a cancelled or failed save.
                        saveDesignToolStripMenuItem_Click(sender, e);
                        if (isDesignDirty) return;
                    }
                    else if (dr == DialogResult.Cancel) return;
                }

                // Offline work that was not saved is dropped from here on, because the prompt
                // above has already been answered.
                PDMApplicationCoordinator.Instance.TryConnectFromOffline();
                connectToolStripMenuItem1.Text = "Disconnect";
            }
            else
            {
                // Going offline is raised as an event on the coordinator's state machine rather
                // than called directly, so the state machine carries out the transition.
                _coordinator.HandleStateEvent(EVLAZA.Core.StateMachine.PDMStateEvent.UserChosenToGoOffline);
                connectToolStripMenuItem1.Text = "Connect...";
            }
        }

        private void commsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (frmExpertCommunications expertCommsForm = new frmExpertCommunications())
            {
                expertCommsForm.ShowDialog();
            }
        }

        private void commsFormToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (frmExpertCommunications expertCommsForm = new frmExpertCommunications())
            {
                expertCommsForm.ShowDialog();
            }
        }

        private void pinsEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var pinsEditor = new Wizards.frmExpertPinsEditor())
            {
                pinsEditor.ShowDialog();
            }
        }

        private void realTimeViewerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmExpertRealTimeInspector rtInspector = new frmExpertRealTimeInspector();
            rtInspector.ShowDialog();
        }

        private void pDMObjectsManagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (frmExpertPDMObjectsManager pdmManagerForm = new frmExpertPDMObjectsManager())
            {
                pdmManagerForm.ShowDialog();
                // Runs after the manager closes, whatever its result, so the main display reflects
                // anything changed while it was open.
                this.RefreshDisplay();
            }
        }

        private void keypadsManagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
			using (frmKeyPadsManager keypadManager = new frmKeyPadsManager())
			{
				keypadManager.ShowDialog();
			}
		}

        private void viewPDMObjectsDBaseToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void pDMToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Refreshes the simulation items each time the menu is opened, passing
            // discardNodeCaches: false so that just opening the menu keeps the node caches.
            UpdateSimulationUi(discardNodeCaches: false);
        }

        /// <summary>
        /// Adds the CAN injector item only once: a non-null field means it is already in the menu,
        /// so later calls add nothing.
        /// </summary>
        private void AddSimulationToolMenuItems()
        {
            if (_canSimulationInjectorToolStripMenuItem != null)
            {
                return;
            }

            _canSimulationInjectorToolStripMenuItem = new ToolStripMenuItem
            {
                Name = "canSimulationInjectorToolStripMenuItem",
                Text = "CAN Message Injector..."
            };
            _canSimulationInjectorToolStripMenuItem.Click += canSimulationInjectorToolStripMenuItem_Click;

            // IndexOf returns -1 when the step item is missing, which makes the insert index 0.
            // Example: step item at index 3 gives index 4, just after it; step item missing gives
            // 0, which the check below turns into Count, the end of the list.
            int insertAfterIndex = pDMToolStripMenuItem.DropDownItems.IndexOf(stepSimulationToolStripMenuItem) + 1;
            if (insertAfterIndex <= 0 || insertAfterIndex > pDMToolStripMenuItem.DropDownItems.Count)
            {
                insertAfterIndex = pDMToolStripMenuItem.DropDownItems.Count;
            }

            pDMToolStripMenuItem.DropDownItems.Insert(insertAfterIndex, _canSimulationInjectorToolStripMenuItem);
        }

        private void simulationModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Outside the offline state the simulation is stopped whatever the check mark says,
            // and the UI is refreshed before returning.
            if (_coordinator.CurrentState != WorkingOfflineState.Instance)
            {
                _coordinator.SimulationService.Stop();
                UpdateSimulationUi();
                return;
            }

            // Checked is taken as the state the user has just chosen for the simulation.
            if (simulationModeToolStripMenuItem.Checked)
            {
                _coordinator.SimulationService.Start();
            }
            else
            {
                _coordinator.SimulationService.Stop();
            }

            UpdateSimulationUi();
        }

        private void resetSimulationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Reset, step and the injector do nothing at all unless the coordinator is offline.
            if (_coordinator.CurrentState != WorkingOfflineState.Instance)
            {
                return;
            }

            _coordinator.SimulationService.Reset();
            UpdateSimulationUi();
        }

        private void stepSimulationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_coordinator.CurrentState != WorkingOfflineState.Instance)
            {
                return;
            }

            _coordinator.SimulationService.StepOnce();
            // Only the single step passes discardNodeCaches: false; reset and mode changes call
            // UpdateSimulationUi with its default argument.
            UpdateSimulationUi(discardNodeCaches: false);
        }

        private void canSimulationInjectorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_coordinator.CurrentState != WorkingOfflineState.Instance)
            {
                return;
            }

            // Keeps at most one injector window. A new one is built when none exists or the last
            // one was disposed; otherwise the open one is brought to the front.
            if (_canSimulationInjectorForm == null || _canSimulationInjectorForm.IsDisposed)
            {
                _canSimulationInjectorForm = new CANSimulationInjectorForm(_coordinator);
                // Clearing the field on close means the next click builds a fresh form instead of
                // activating a closed one.
                _canSimulationInjectorForm.FormClosed += (_, _) =>
                {
                    _canSimulationInjectorForm = null;
                };
                // Shown modeless with the main form as owner, so the designer stays usable while
                // messages are injected.
                _canSimulationInjectorForm.Show(this);
            }
            else
            {
                _canSimulationInjectorForm.Activate();
            }
        }

        private void cANBusSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // CAN bus settings open the same System Stats wizard as the configure command.
            configurePDMToolStripMenuItem_Click(sender, e);
        }

        private void launchStartHubToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PDMApplicationCoordinator.Instance.ShowStartHub();

            // The hub's choice taken as at start (Shown): an opened file becomes the current
            // file; a new blank design, or one pulled from a PDM, has none; a closed hub changes
            // nothing.
            if (_coordinator.StartHubAction == StartHubAction.None)
                return;
            // StartHubPath is null for a new blank design or one read from a PDM. This clears the
            // current path, so the next Ctrl+S falls back to Save As.
            _currentProjectFilePath = _coordinator.StartHubPath;
            if (_currentProjectFilePath != null)
            {
                AddToRecentFiles(_currentProjectFilePath);
                ProjectFolderHelper.RememberFrom(_currentProjectFilePath);
            }
            isDesignDirty = false;
            UpdateLoadedFileStatusText();
            UpdateWindowTitle();
        }

        private void beginBasicTutorialToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The same item toggles the tutorial. While one is running, a click only disposes it,
            // and the menu's running state is not changed here.
            if (_basicTutorialController != null && _basicTutorialController.IsRunning)
            {
                _basicTutorialController.Dispose();
                return;
            }

            // Reached when there is no controller or when one has stopped but was not cleared; the
            // null-conditional call covers the first case.
            _basicTutorialController?.Dispose();
            _basicTutorialController = new UI.Tutorial.BasicTutorialController(this);
            // Subscribed before Start, so an end raised while starting is not missed.
            _basicTutorialController.TutorialEnded += BasicTutorialController_TutorialEnded;
            _basicTutorialController.Start();
            SetBasicTutorialMenuRunning(true);
        }

        /// <summary>
        /// Unsubscribes from whichever controller raised the event. The field is cleared only when
        /// the sender is still the current controller, so a late event from a replaced controller
        /// cannot drop the newer one.
        /// </summary>
        private void BasicTutorialController_TutorialEnded(object sender, EventArgs e)
        {
            if (sender is UI.Tutorial.BasicTutorialController controller)
            {
                controller.TutorialEnded -= BasicTutorialController_TutorialEnded;
            }

            if (sender == _basicTutorialController)
            {
                _basicTutorialController = null;
            }

            SetBasicTutorialMenuRunning(false);
        }

        private void blinkMarineKeyPadProgrammerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (UI.WizardsGeneral.frmKeyPadBaseSetup marineKeypadProg  = new UI.WizardsGeneral.frmKeyPadBaseSetup())
            {
                marineKeypadProg.ShowDialog();
            }
        }

        private void sensorManagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (UI.WizardsGeneral.SensorRepositoryUI.frmSensorRepoManager sensorRepoManager = new UI.WizardsGeneral.SensorRepositoryUI.frmSensorRepoManager(false))
            {
                // Only an OK result counts as a change to the design.
                if (sensorRepoManager.ShowDialog() == DialogResult.OK)
                {
                    this.isDesignDirty = true;
                    RefreshDisplay();
                }
            }
        }

        private void showInteractiveHeaderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (frmInteractiveHeader frmHeader = new frmInteractiveHeader())
            {
                frmHeader.ShowDialog(this);
            }
        }

        private void manageCANInputToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var canInputManager = new Wizards.frmWizCANInput(null))
            {
                // Lets the CAN input wizard send a CAN variable to the visual designer while the
                // wizard is still open, creating a variable linked to that input.
                canInputManager.SendVariableToUIRequested += (canVar) => cnVisualDesigner1.CreateVariableLinkedToCANInput(canVar);

                if (canInputManager.ShowDialog() == DialogResult.OK) { isDesignDirty = true; RefreshDisplay(); }
            }
        }

        private void goLoggerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Start real-time logging
            cnVisualLogger1.StartRealTimeLoggingFromSystem();
        }

        private void viewLoggerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Hiding the logger also stops real-time logging. Showing it loads the layout for
            // the current unit the first time in a session and restarts logging only when online.
            if (splitContainer_Vertical.Panel2Collapsed == false)
            {
                // Hide the panel
                splitContainer_Vertical.Panel2Collapsed = true;
                // The menu text always names the next action, so it flips each time the panel is
                // toggled.
                viewLoggerToolStripMenuItem.Text = "Show Logger";

                // Stop real-time logging
                cnVisualLogger1.StopRealTimeLogging();
            }
            else
            {
                splitContainer_Vertical.Panel2Collapsed = false;
                cnVisualLogger1.Visible = true;
                viewLoggerToolStripMenuItem.Text = "Hide Logger";
                // The flag is set on every show, so the unit's layout is loaded only the first
                // time in a session; later shows keep the layout the logger already has.
                if (!_loggerLayoutLoadedThisSession) cnVisualLogger1.LoadLayoutForUnit(ResolveCurrentUnitId());
                _loggerLayoutLoadedThisSession = true;
                // An enabled simulation also restarts logging, not only an online connection.
                if (_coordinator.CurrentState == WorkingOnlineState.Instance || _coordinator.SimulationService.Enabled)
                {
                    cnVisualLogger1.StartRealTimeLoggingFromSystem();
                }
            }
        }

        private void viewPropertyGridToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (splitContainer_Horizontal.Panel2Collapsed == false)
            {
                // Hide the panel
                splitContainer_Horizontal.Panel2Collapsed = true;
                // Hiding only collapses the panel; the grid keeps its state for the next show.
                viewPropertyGridToolStripMenuItem.Text = "Show Property Grid";
            }
            else
            {
                splitContainer_Horizontal.Panel2Collapsed = false;
                propertyGridWithThumbnail1.Visible = true;
                viewPropertyGridToolStripMenuItem.Text = "Hide Property Grid";

                // Reset split container to a reasonable position
                int totalWidth = splitContainer_Horizontal.Width;
                // The cast truncates. Example: a width of 1200 puts the splitter at 900, leaving
                // Panel2 300 pixels; a width of 1001 gives 750.75, which becomes 750.
                splitContainer_Horizontal.SplitterDistance = (int)(totalWidth * 0.75);
            }
        }

        #region CircuitBuilder

        private void importACircuitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "ApexPDM Project Files (*.pdmproj)|*.pdmproj";
                ProjectFolderHelper.ApplyDefaultStartFolder(dialog);

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // A null or empty result is treated as a failed import; only a non-empty
                    // import marks the design dirty and reports the object count.
                    var importedItems = EVLAZA.UI.CircuitBuilder.CircuitManager.Instance.ImportPredefinedCircuit(dialog.FileName);
                    if (importedItems != null && importedItems.Count > 0)
                    {
                        isDesignDirty = true;
                        RefreshDisplay();
                        MessageBox.Show($"Imported {importedItems.Count} objects.", "Import Successful", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show("No objects imported or file is invalid.", "Import Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }

        private void blinkerCircuitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each circuit builder takes a starting placement point: the blinker builder starts at
            // the origin and the others at (50, 50). CreatedObjects are placed in the designer
            // only on OK.
            using (EVLAZA.UI.CircuitBuilder.frmCBBlinkers blinkerCB = new UI.CircuitBuilder.frmCBBlinkers(new PointF(0, 0)))
            {
                if (blinkerCB.ShowDialog() == DialogResult.OK)
                {
                    this.cnVisualDesigner1.PlaceObjects(blinkerCB.CreatedObjects);
                    this.isDesignDirty = true;
                    this.RefreshDisplay();
                }
            }
        }

        private void fuelPumpCircuitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (EVLAZA.UI.CircuitBuilder.frmCBFuelPump fuelpumpCB = new UI.CircuitBuilder.frmCBFuelPump(new PointF(50, 50)))
            {
                if (fuelpumpCB.ShowDialog() == DialogResult.OK)
                {
                    this.cnVisualDesigner1.PlaceObjects(fuelpumpCB.CreatedObjects);
                    this.isDesignDirty = true;
                    this.RefreshDisplay();
                }
            }
        }

        private void wipersCircuitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (EVLAZA.UI.CircuitBuilder.frmCBWipers wipersCB = new UI.CircuitBuilder.frmCBWipers(new PointF(50, 50)))
            {
                if (wipersCB.ShowDialog() == DialogResult.OK)
                {
                    this.cnVisualDesigner1.PlaceObjects(wipersCB.CreatedObjects);
                    this.isDesignDirty = true;
                    this.RefreshDisplay();
                }
            }
        }

        private void manageCAToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // On OK the design is marked dirty and refreshed, the same as the CAN input wizard.
            using (var canOutputManager = new UI.Wizards.frmWizCANOutputV2())
            {
                if (canOutputManager.ShowDialog() == DialogResult.OK)
                {
                    isDesignDirty = true;
                    RefreshDisplay();
                }
            }
        }

        private void simpleSwitchedCircuitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (EVLAZA.UI.CircuitBuilder.frmCBSwitchBuilder frmSimpleSwitchCB = new UI.CircuitBuilder.frmCBSwitchBuilder(new PointF(50, 50)))
            {
                if (frmSimpleSwitchCB.ShowDialog() == DialogResult.OK)
                {
                    this.cnVisualDesigner1.PlaceObjects(frmSimpleSwitchCB.CreatedObjects);
                    this.isDesignDirty = true;
                    this.RefreshDisplay();
                }
            }
        }
        
        private void analogTriggeredSwitchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (EVLAZA.UI.CircuitBuilder.frmCBAnalogSwitch analogSwitchCB = new UI.CircuitBuilder.frmCBAnalogSwitch(new PointF(50, 50)))
            {
                if (analogSwitchCB.ShowDialog() == DialogResult.OK)
                {
                    this.cnVisualDesigner1.PlaceObjects(analogSwitchCB.CreatedObjects);
                    this.isDesignDirty = true;
                    this.RefreshDisplay();
                }
            }
        }

        #endregion


        /// <summary>
        /// One item toggles the global logger, and its text names the next action. Stopping needs
        /// no further input. Starting asks for a CSV path, defaulting to the logs folder under the
        /// application directory, with a file name stamped in yyyyMMdd_HHmmss form.
        /// </summary>
        private void diagnosticLogToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            if (PDMGlobalLogger.Instance.IsLogging)
            {
                // --- STOP LOGGING ---
                PDMGlobalLogger.Instance.StopLogging();
                diagnosticLogToolStripMenuItem.Text = "Start Diagnostic Log";
                MessageBox.Show("Logging stopped.", "Diagnostic Log", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                // --- START LOGGING ---
                using (var sfd = new SaveFileDialog())
                {
                    sfd.Title = "Save Diagnostic Log";
                    sfd.Filter = "CSV Files (*.csv)|*.csv";
                    sfd.InitialDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
                    sfd.FileName = $"PDM_Diag_{DateTime.Now:yyyyMMdd_HHmmss}.csv";

                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            // Creates the chosen folder first, since the default logs folder may
                            // not exist yet; CreateDirectory does nothing when the folder is
                            // already there.
                            Directory.CreateDirectory(Path.GetDirectoryName(sfd.FileName));
                            // The order matters: configure the output file, attach objects, then
                            // start. If any step throws, the catch leaves the menu text unchanged,
                            // so the item still offers to start.
                            PDMGlobalLogger.Instance.Configure(sfd.FileName);

                            // Attach all current objects
                            PDMGlobalLogger.Instance.AttachObjects(
                                EVLAZA.Core.PDMApplicationCoordinator.Instance.Repository.GetAll().ToList());

                            // Only the objects in the repository at this moment are attached,
                            // because ToList takes a snapshot; this handler does not attach
                            // objects added later.
                            PDMGlobalLogger.Instance.StartLogging();
                            diagnosticLogToolStripMenuItem.Text = "Stop Diagnostic Log";
                            MessageBox.Show("Logging started.", "Diagnostic Log", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Failed to start logging:\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
        }


        private void showLogFolderToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            // The same logs folder the diagnostic log dialog opens in by default. It is created
            // when missing so Explorer has a folder to open.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            try
            {
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);

                System.Diagnostics.Process.Start("explorer.exe", folder);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to open log folder:\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void useCommaToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            PDMGlobalLogger.Instance.SetSeparator(',');
            // Both check marks are set from the separator the logger reports, not from the item
            // clicked, so the menu shows what the logger actually holds.
            useCommaToolStripMenuItem.Checked = PDMGlobalLogger.Instance.CurrentSeparator == ',';
            useSemicolonToolStripMenuItem.Checked = PDMGlobalLogger.Instance.CurrentSeparator == ';';
            MessageBox.Show("Separator set to comma (,)", "Logger", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void useSemicolonToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            PDMGlobalLogger.Instance.SetSeparator(';');
            // The same check-mark update as the comma handler, so the two items never show
            // differently from the logger.
            useCommaToolStripMenuItem.Checked = PDMGlobalLogger.Instance.CurrentSeparator == ',';
            useSemicolonToolStripMenuItem.Checked = PDMGlobalLogger.Instance.CurrentSeparator == ';';
            MessageBox.Show("Separator set to semicolon (;)", "Logger", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void firmwareUpdateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The coordinator decides whether a firmware update is allowed in the current state
            // and supplies the reason shown when it is not.
            var (canPerform, reason) = PDMApplicationCoordinator.Instance.CanPerformOperation(PDMApplicationCoordinator.PDMOperation.FirmwareUpdate);
            if (!canPerform)
            {
                MessageBox.Show(reason, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            FirmwareUpdateForm firmwareForm = new FirmwareUpdateForm();
            // Opened modeless and without an owner, so this handler returns straight away.
            firmwareForm.Show();
        }

        private void fullEraseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The same gate as the firmware update, asked for the factory reset operation.
            var (canPerform, reason) = PDMApplicationCoordinator.Instance.CanPerformOperation(PDMApplicationCoordinator.PDMOperation.FactoryReset);
            if (!canPerform)
            {
                MessageBox.Show(reason, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            FactoryResetForm resetForm = new FactoryResetForm();
            resetForm.Show();
        }

        private void storageStatsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmExpertStorageStats storageStatsForm = new frmExpertStorageStats();
            storageStatsForm.Show();
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it re-posts itself with BeginInvoke and
        /// returns at once, so the caller does not wait for the box to be closed. A message type
        /// with no mapping shows no icon.
        /// </summary>
        public void ShowMessage(string title, string message, EVLAZA.Core.MessageType type = EVLAZA.Core.MessageType.Info)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => ShowMessage(title, message, type)));
                return;
            }

            MessageBoxIcon icon = type switch
            {
                EVLAZA.Core.MessageType.Info => MessageBoxIcon.Information,
                EVLAZA.Core.MessageType.Warning => MessageBoxIcon.Warning,
                EVLAZA.Core.MessageType.Error => MessageBoxIcon.Error,
                _ => MessageBoxIcon.None
            };

            MessageBox.Show(message, title, MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Returns only OK (go ahead) or Cancel (stop); Yes and No never reach the caller. isExit
        /// picks the exit wording first. Otherwise the coordinator's state decides, and any state
        /// other than offline gets the online warning about overwriting the connected PDM.
        /// </summary>
        private DialogResult PromptToSaveCurrentDesign(bool isExit = false)
        {
            // If there are no unsaved changes, we are free to proceed silently.
            if (!this.isDesignDirty)
            {
                return DialogResult.OK;
            }

            string message;
            string title = "Save Changes";

            EVLAZA.Core.StateMachine.IPDMState currentCoordState = _coordinator.CurrentState;
            if (isExit)
            {
                message = "The current design has unsaved changes.\n\nDo you want to save the design to file before exiting?";
            }
            else if (currentCoordState == EVLAZA.Core.StateMachine.WorkingOfflineState.Instance)
            {
                message = "The current design has unsaved changes.\n\nDo you want to save the design to file before continuing?";
            }
            else // User is currently ONLINE
            {
                message = "You are currently ONLINE with a PDM.\n\nIf you continue, the selected project file will be loaded and sent to the connected PDM, overwriting the configuration currently programmed in the controller.\n\nDo you want to save the PDM's current settings to file before proceeding?";
            }

            // Button1, Yes, is the default, so pressing Enter chooses to save.
            DialogResult result = MessageBox.Show(
                message,
                title,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1
            );

            if (result == DialogResult.Yes)
            {
                // 1. Attempt to save.
                saveDesignToolStripMenuItem_Click(this, EventArgs.Empty);

                // 2. Check if the user aborted the save operation (e.g., they clicked 'Cancel' on the Save dialog).
                if (this.isDesignDirty)
                {
                    // If we ARE online and they abort the save dialog, we MUST cancel the upload.
                    // We return Cancel (2) to tell the caller to stop the process.
                    return DialogResult.Cancel;
                }

                // 3. Save was successful (isDesignDirty was set to false), proceed.
                return DialogResult.OK;
            }

            // User clicked 'No'
            if (result == DialogResult.No)
            {
                // Proceed silently without saving.
                return DialogResult.OK;
            }

            // User clicked 'Cancel' (on the "Save Changes?" prompt itself)
            return DialogResult.Cancel;
        }

		/// <summary>
		/// Opens the System Stats wizard on the first System Stats object in the repository,
		/// warning and stopping when there is none. The wizard's result is ignored, so this path
		/// never marks the design dirty.
		/// </summary>
		private void configurePDMToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var sysStats = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<EVLAZA.PDMObjects.objSystemStats>().FirstOrDefault();
			if (sysStats == null)
			{
				MessageBox.Show("No System Stats object was found in this project.\r\n" + "System Stats is normally created automatically as part of the basemap.",
								"System Stats", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			using (var dlg = new EVLAZA.UI.Wizards.frmWizSystemStats(sysStats))
			{ dlg.ShowDialog(this); }
		}

		#region Supporting Functions
		/// <summary>
		/// Catches Ctrl+S at form level, ahead of the focused control, so it saves from anywhere in
		/// the window. Only the exact combination matches: Ctrl+Shift+S carries an extra modifier
		/// bit and goes on to the base handler.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Check if Ctrl+S was pressed
			if (keyData == (Keys.Control | Keys.S))
			{
				// The save result is not needed here; failures have already been reported to the
				// user inside the method.
				this.SaveProjectToCurrentFile();
				return true; // Marks the message as handled, so Windows doesn't beep at the user
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Intelligently saves the current project. If it was loaded from a file, it saves silently. 
		/// If it's entirely new, it falls back to the Save As dialog.
		/// </summary>
		private bool SaveProjectToCurrentFile()
		{
			try
			{
				// A null, empty or whitespace path counts as no file, for example after a blank
				// design from the start hub, and goes to Save As.
				if (!string.IsNullOrWhiteSpace(_currentProjectFilePath))
				{
					// We have a known file path! Save silently to preserve the original filename.
					bool success = EVLAZA.Core.PDMApplicationCoordinator.Instance.SaveConfiguration(_currentProjectFilePath);

					if (success)
					{
						// On success it does the same bookkeeping as a load: recent files,
						// remembered folder, cleared dirty flag, status text and title.
						AddToRecentFiles(_currentProjectFilePath);
						ProjectFolderHelper.RememberFrom(_currentProjectFilePath);
						this.isDesignDirty = false;

						UpdateLoadedFileStatusText();
						UpdateWindowTitle();
						
						return true;
					}
					else
					{
						MessageBox.Show("Failed to save configuration to file.", "Save Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						// Returning false leaves isDesignDirty set, which the connect and save
						// prompts read as a failed save.
						return false;
					}
				}
				else
				{
					// Fallback: User hasn't saved this session, so prompt them with the dialog
					return this.SaveProjectAs();
				}
			}
			catch (Exception ex)
			{
				// Covers both branches, including anything Save As throws; returning false leaves
				// the dirty flag untouched.
				MessageBox.Show("An unexpected error occurred while saving the graph: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}
		#endregion
	}
}
