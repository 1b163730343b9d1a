/*
 * Drives the main form's status bar, menus and designer canvas from the application coordinator
 * and its repository. Coordinator state changes, simulation events and system-stats updates can
 * arrive off the UI thread, so each handler re-posts itself with BeginInvoke before touching
 * controls. One state-to-UI mapping sets the status label and connect menus, then
 * `UpdateSimulationUi` sets the simulation menu items. A remembered previous state makes the
 * firmware check run only when a connection is first made. Middle-button panning and zoom
 * anchoring keep `MainPanel`'s scroll offset consistent with the cursor. A recent-files list of up
 * to ten entries is mirrored between a `List<string>`, the application settings and a dropdown
 * menu.
 */
using EVLAZA.Comms;
using EVLAZA.Core;
using EVLAZA.Core.StateMachine;
using EVLAZA.CustomEditors;
using EVLAZA.ExtensionMethods.UI;
using EVLAZA.HelperClasses;
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.Properties;
using EVLAZA.Support;
using EVLAZA.UI;
using EVLAZA.UI.Component.PortScan;
using EVLAZA.UI.CustomControls;
using EVLAZA.UI.Forms.Tools;
using EVLAZA.UI.Helpers;
using EVLAZA.UI.Logger;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace EVLAZA
{
    public partial class MainForm : Form, EVLAZA.Core.IMainFormView
    {
        /// <summary>
        /// Wires the power output strip to repository add/remove events and to the coordinator's
        /// design-change event, then syncs once immediately. The handlers are anonymous lambdas and
        /// cannot be detached, so each call adds another set of subscriptions.
        /// </summary>
        private void HookPowerOutputStrip()
        {
            // The add/remove handlers bind to the repository instance current at this moment; the
            // DesignChanged subscription below still triggers a refresh after a different
            // repository takes over.
            var repo = PDMApplicationCoordinator.Instance.Repository;

            repo.ObjectAdded += (_, e) =>
            {
                // Other object types are ignored, so only adding or removing a power output
                // changes the channel usage display.
                if (e.PDMObject is objPowerOutput)
                    RefreshPowerOutputChannelUsage();
            };

            repo.ObjectRemoved += (_, e) =>
            {
                if (e.PDMObject is objPowerOutput)
                    RefreshPowerOutputChannelUsage();
            };

            // Also react when visual designs swap in a *new* repo
            PDMApplicationCoordinator.DesignChanged += (_, __) =>
            {
                RefreshPowerOutputChannelUsage();
            };

            // Initial sync on load
            RefreshPowerOutputChannelUsage();
        }

        /// <summary>
        /// Rebuilds all pages when the stats object reports a change to "Pages"; any other property
        /// name is ignored.
        /// </summary>
        private void SystemStats_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // We only care about updates to the list
            if (e.PropertyName == "Pages")
            {
                // Ensure update happens on UI Thread if changed via Comms thread
                if (InvokeRequired)
                {
                    // BeginInvoke queues the rebuild and returns at once, so the comms thread is
                    // not blocked while the pages are rebuilt.
                    BeginInvoke(new Action(() => _pageManager.RebuildAll()));
                }
                else
                {
                    _pageManager.RebuildAll();
                }
            }
        }

        /// <summary>
        /// Moves the PropertyChanged subscription to the first objSystemStats in the repository. If
        /// there is none, or it is the same object already tracked, nothing changes and no rebuild
        /// happens. An existing subscription is kept when no stats object is found.
        /// </summary>
        private void SubscribeToSystemStats()
        {
            // Find ANY objSystemStats in the repo
            var stats = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objSystemStats>().FirstOrDefault();

            // The identity check stops the same handler from being attached twice to one object,
            // which would cause a double rebuild per change.
            if (stats != null && _currentSysStats != stats)
            {
                // Unsubscribe old if any
                if (_currentSysStats != null)
                    _currentSysStats.PropertyChanged -= SystemStats_PropertyChanged;

                // The old handler is detached before this assignment, so at most one stats object
                // feeds SystemStats_PropertyChanged at a time.
                _currentSysStats = stats;
                _currentSysStats.PropertyChanged += SystemStats_PropertyChanged;

                // Initial build
                _pageManager.RebuildAll();
            }
        }

        /// <summary>Unit id for observer/message addressing. Falls back to the bench unit id when no device id is known.</summary>
        private string ResolveCurrentUnitId()
        {
            var info = PDMApplicationCoordinator.Instance.Repository.DeviceInfo;
            // A UUID that is null, empty or only whitespace counts as unknown and falls through to
            // the fixed id.
            if (info != null && !string.IsNullOrWhiteSpace(info.UUID))
                return info.UUID;
            return "benchUnit1"; // Default bench unit ID
        }

        /// <summary>
        /// Maps the coordinator state to the status label, colour, tooltip and connect menus.
        /// States are compared by reference against their singleton instances. The state must not
        /// be null, because the fallback branch calls GetType on it.
        /// </summary>
        private void UpdateSystemStateUi(IPDMState state)
        {
            if (state == WorkingOnlineState.Instance)
            {
                txtSystemState.Text = "ONLINE";
                txtSystemState.BackColor = Color.Green;
                txtSystemState.ToolTipText = "Connected to PDM (live editing)";
                // The connect item is only re-enabled in the offline state; the online,
                // reconnecting, attempting and awaiting states disable it, and the syncing branch
                // leaves both menu items as they were.
                if (connectToolStripMenuItem != null)
                    connectToolStripMenuItem.Enabled = false;
                if (connectToolStripMenuItem1 != null)
                    connectToolStripMenuItem1.Text = "Disconnect";
            }
            else if (state == WorkingOfflineState.Instance)
            {
                txtSystemState.Text = "OFFLINE";
                txtSystemState.BackColor = Color.Blue;
                txtSystemState.ToolTipText = "Working offline — no device connected";

                // Clears per-channel runtime readings, because no device is feeding live values
                // while offline.
                _poStrip.ResetAllRuntimeToUnknown();
                if (connectToolStripMenuItem != null)
                    connectToolStripMenuItem.Enabled = true;
                if (connectToolStripMenuItem1 != null)
                    connectToolStripMenuItem1.Text = "Connect...";
            }
            else if (state == PullingFromApexState.Instance)
            {
                txtSystemState.Text = "SYNCING";
                txtSystemState.BackColor = Color.LightBlue;
                txtSystemState.ToolTipText = "Pulling configuration from PDM";
            }
            else if (state == AutoReconnectState.Instance)
            {
                txtSystemState.Text = "RECONNECTING";
                txtSystemState.BackColor = Color.Orange;
                txtSystemState.ToolTipText = "Connection lost — attempting to reconnect...";
                if (connectToolStripMenuItem != null)
                    connectToolStripMenuItem.Enabled = false;
                if (connectToolStripMenuItem1 != null)
                    connectToolStripMenuItem1.Text = "Disconnect";
            }
            else if (state == AttemptingConnectionState.Instance)
            {
                txtSystemState.Text = "ATTEMPTING CONNECTION";
                txtSystemState.BackColor = Color.LightSteelBlue;
                txtSystemState.ToolTipText = "Attempting initial connection to PDM";

                _poStrip.ResetAllRuntimeToUnknown();
                if (connectToolStripMenuItem != null)
                    connectToolStripMenuItem.Enabled = false;
                if (connectToolStripMenuItem1 != null)
                    connectToolStripMenuItem1.Text = "Connect...";
            }
            else if (state == AwaitingSingleObjectSentConfirmationState.Instance)
            {
                // A confirmation wait keeps the green colour and Disconnect text of the online
                // state, because the link stays up while a sent object is acknowledged.
                txtSystemState.Text = "WAITING CONFIRMATION...";
                txtSystemState.BackColor = Color.Green;
                txtSystemState.ToolTipText = "WAITING CONFIRMATION...";

                if (connectToolStripMenuItem != null)
                    connectToolStripMenuItem.Enabled = false;
                if (connectToolStripMenuItem1 != null)
                    connectToolStripMenuItem1.Text = "Disconnect";
            }
            else
            {
                txtSystemState.Text = "Unknown state: " + state.GetType().Name;
                txtSystemState.BackColor = Color.Pink;
                txtSystemState.ToolTipText = "System idle";
                // An unrecognised state is treated like a disconnect for the strip and the connect
                // menu text.
                _poStrip.ResetAllRuntimeToUnknown();
                if (connectToolStripMenuItem1 != null)
                    connectToolStripMenuItem1.Text = "Connect...";
            }

            // Runs after every state change, because the simulation menu items depend on whether
            // the state is offline.
            UpdateSimulationUi(true);
        }

        /// <summary>
        /// Syncs the simulation menu items and status badge with the coordinator. The simulation
        /// controls are enabled only while offline. `discardNodeCaches` picks between invalidating
        /// all simulation visuals (true, used for start/stop and state changes) and a lighter
        /// per-tick invalidation (false, used by OnSimulationTicked).
        /// </summary>
        private void UpdateSimulationUi(bool discardNodeCaches = true)
        {
            if (simulationModeToolStripMenuItem == null)
                return;

            var isOffline = _coordinator.CurrentState == WorkingOfflineState.Instance;
            var simEnabled = _coordinator.SimulationService.Enabled;

            simulationModeToolStripMenuItem.Enabled = isOffline;
            simulationModeToolStripMenuItem.Checked = simEnabled;
            simulationModeToolStripMenuItem.Text = simEnabled ? "Stop Simulation Mode" : "Start Simulation Mode";
            simulationModeToolStripMenuItem.BackColor = simEnabled ? Color.Green : Color.Empty;
            simulationModeToolStripMenuItem.ForeColor = simEnabled ? Color.White : Color.Empty;
            // The item's text and colours change, so the menu strip is laid out again to fit the
            // new text width.
            this.menuStrip1.PerformLayout();

            resetSimulationToolStripMenuItem.Enabled = isOffline;
            stepSimulationToolStripMenuItem.Enabled = isOffline;
            if (_canSimulationInjectorToolStripMenuItem != null)
                _canSimulationInjectorToolStripMenuItem.Enabled = isOffline;

            // The badge is hidden when simulation is stopped, so its stopped colour and tooltip
            // only show if some other code makes it visible.
            tsSimulationState.Visible = simEnabled;
            tsSimulationState.BackColor = simEnabled ? Color.DarkOrange : Color.DimGray;
            tsSimulationState.ForeColor = Color.White;
            tsSimulationState.ToolTipText = simEnabled
                ? "Offline simulation is running"
                : "Offline simulation is stopped";

            if (discardNodeCaches)
                cnVisualDesigner1?.InvalidateSimulationVisuals();
            else
                cnVisualDesigner1?.InvalidateSimulationTick();
        }

        /// <summary>
        /// Handles simulation start or stop. The handler re-posts itself to the UI thread with the
        /// same arguments, and only then reads control state.
        /// </summary>
        private void OnSimulationStateChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => OnSimulationStateChanged(sender, e)));
                return;
            }

            UpdateSimulationUi(true);
            // An open logger pane plots the simulated values while the simulation runs offline,
            // as it plots the PDM's reports online.
            if (!splitContainer_Vertical.Panel2Collapsed && _coordinator.CurrentState == WorkingOfflineState.Instance)
            {
                // Logging follows the simulation only while offline and with the logger pane
                // expanded; online logging is handled in OnCoordinatorStateChanged.
                if (_coordinator.SimulationService.Enabled)
                    cnVisualLogger1.StartRealTimeLoggingFromSystem();
                else
                    cnVisualLogger1.StopRealTimeLogging();
            }
            // Refreshes the property grid and status strip so they show values that changed with
            // the simulation.
            propertyGridWithThumbnail1?.Refresh();
            statusStrip1?.Refresh();
        }

        /// <summary>
        /// Handles each simulation step. It passes false so per-tick redraws skip the fuller visual
        /// invalidation that start and stop perform.
        /// </summary>
        private void OnSimulationTicked(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => OnSimulationTicked(sender, e)));
                return;
            }

            UpdateSimulationUi(false);
            propertyGridWithThumbnail1?.Refresh();
        }

        /// <summary>
        /// Holds the state from the previous OnCoordinatorStateChanged call, so that a transition
        /// can be told apart from a repeat of the same state.
        /// </summary>
        private IPDMState _lastCoordinatorState;

        /// <summary>
        /// Reacts to a coordinator state change on the UI thread: it updates the status UI, starts
        /// or stops real-time logging, and may run the firmware check. UpdateSystemStateUi already
        /// calls UpdateSimulationUi(true), so that call runs twice here.
        /// </summary>
        private void OnCoordinatorStateChanged(IPDMState newState)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => OnCoordinatorStateChanged(newState)));
                return;
            }

            UpdateSystemStateUi(newState);
            UpdateSimulationUi(true);

            // Logging starts only if the logger panel is expanded. The firmware check runs on
            // each connect (entering online from a connection or a pull), subject to the setting.
            if (newState == WorkingOnlineState.Instance)
            {
                // Start logging if the panel is open
                if (!splitContainer_Vertical.Panel2Collapsed)
                {
                    // Logging is not started while the logger pane is collapsed, even when the
                    // device is online.
                    cnVisualLogger1.StartRealTimeLoggingFromSystem();
                }

                // Auto-check for firmware updates on connect if enabled
                // On connect only, not on the return from each object send's confirmation.
                if (AppSettings.Instance.FirmwareNotifyUpdates &&
                    (_lastCoordinatorState == PullingFromApexState.Instance || _lastCoordinatorState == AttemptingConnectionState.Instance))
                {
                    // Runs only when the previous state was pulling or attempting a connection.
                    // Returning to online from AwaitingSingleObjectSentConfirmationState therefore
                    // does not repeat the check.
                    CheckAndNotifyFirmwareUpdate();
                }
            }
            else if (newState == WorkingOfflineState.Instance || newState == AutoReconnectState.Instance ||
                     newState == AttemptingConnectionState.Instance)
            {
                // Stop logging and clear the table
                cnVisualLogger1.StopRealTimeLogging();
            }

            // Assigned last so that the firmware condition above reads the previous state rather
            // than the new one.
            _lastCoordinatorState = newState;
            statusStrip1?.Refresh();
        }

        /// <summary>Called when a connected device reports firmware below the recommended minimum.</summary>
        private void OnFirmwareBelowMinimumDetected(DeviceInformationModel deviceInfo)
        {
            // The handler may be raised from a comms thread; the dialog must be shown on the UI
            // thread, so it re-posts itself.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => OnFirmwareBelowMinimumDetected(deviceInfo)));
                return;
            }
            ShowFirmwareUpdateRecommendedDialog(deviceInfo);
        }

        private void ShowFirmwareUpdateRecommendedDialog(DeviceInformationModel deviceInfo)
        {
            var result = MessageBox.Show(this,
                $"The connected device is running firmware v{deviceInfo.FWVersion}, which is below " +
                "the minimum recommended version (v1.0-RC5).\n\n" +
                "Some features may not work correctly. Would you like to update the firmware now?",
                "Firmware Update Recommended",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning);

            if (result == DialogResult.Yes)
            {
                // The update form opens modally without a preselected file, unlike the path passed
                // in CheckAndNotifyFirmwareUpdate.
                new FirmwareUpdateForm().ShowDialog();
            }
        }

        /// <summary>
        /// Asks FirmwareUpdateCoordinator whether newer firmware exists for the connected device.
        /// It prompts only when an update is available and a cached firmware file path is known,
        /// and passes that path to the update dialog. With no device info it returns at once.
        /// </summary>
        private void CheckAndNotifyFirmwareUpdate()
        {
            var deviceInfo = _coordinator.Repository.DeviceInfo;
            if (deviceInfo == null) return;

            // Any exception from the check or the dialogs is logged as a warning, so a failed
            // check does not interrupt the connect handling that called it.
            try
            {
                var coordinator = new Support.FirmwareUpdateCoordinator();
                var result = coordinator.CheckDeviceFirmware(deviceInfo);

                if (result.UpdateAvailable && result.CachedFilePath != null)
                {
                    var mbResult = MessageBox.Show(this,
                        $"A firmware update is available for your {deviceInfo.ProductName} ({deviceInfo.ModelName}).\n\n" +
                        $"Current version: v{result.CurrentVersion}\n" +
                        $"Latest version: v{result.LatestRelease.Version}\n\n" +
                        $"What's new:\n{result.AggregatedChangelog}\n\n" +
                        "Would you like to open the Firmware Update tool?",
                        "Firmware Update Available",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Information);

                    if (mbResult == DialogResult.Yes)
                    {
                        UI.Forms.Tools.FirmwareUpdateForm.ShowFirmwareUpdateDialog(result.CachedFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.LogWarning($"Firmware update check failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Timer tick that shows the ignition state on the status strip. Only the exact,
        /// case-sensitive texts "ON" and "OFF" get their own colours. Being offline, having no
        /// stats object, or any other text all show UNKNOWN in royal blue.
        /// </summary>
        private void tmrComms_Tick(object sender, EventArgs e)
        {
            if (_coordinator.CurrentState == WorkingOnlineState.Instance)
            {
                // For now, assume the System Stats object is the only one in the repo
                // (There will likely be only one system stats object per repo)
                var system_stats = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objSystemStats>().FirstOrDefault();

                if (system_stats != null)
                {
                    if (system_stats.IgnitionSwitchText == "ON")
                    {
                        tsIGNSTATE.Text = "IGNITION: ON";
                        tsIGNSTATE.BackColor = Color.LimeGreen;
                        tsIGNSTATE.ForeColor = Color.Black;
                    }
                    else if (system_stats.IgnitionSwitchText == "OFF")
                    {
                        tsIGNSTATE.Text = "IGNITION: OFF";
                        tsIGNSTATE.BackColor = Color.Red;
                        tsIGNSTATE.ForeColor = Color.White;
                    }
                    else
                    {
                        tsIGNSTATE.Text = "IGNITION: UNKNOWN";
                        tsIGNSTATE.BackColor = Color.RoyalBlue;
                        tsIGNSTATE.ForeColor = Color.White;
                    }
                }
                else
                {
                    tsIGNSTATE.Text = "IGNITION: UNKNOWN";
                    tsIGNSTATE.BackColor = Color.RoyalBlue;
                    tsIGNSTATE.ForeColor = Color.White;
                }
            }
            else
            {
                tsIGNSTATE.Text = "IGNITION: UNKNOWN";
                tsIGNSTATE.BackColor = Color.RoyalBlue;
                tsIGNSTATE.ForeColor = Color.White;
            }
        }

        private void Designer_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the middle button starts a pan; left and right clicks pass through unchanged.
            if (e.Button == MouseButtons.Middle)   // middle button starts pan
            {
                _isPanning = true;
                // The mouse position and scroll offset at the press are the reference point that
                // every later move is measured from.
                _panStartMouse = e.Location;

                // current scroll offset
                _panStartScroll = new Point(
                    -MainPanel.AutoScrollPosition.X,
                    -MainPanel.AutoScrollPosition.Y);

                // AutoScrollPosition reads back as negative offsets, so they are negated to hold
                // the positive scroll distance that the setter expects. For example, a reading of
                // (-300, -50) is stored as (300, 50).
                MainPanel.Cursor = Cursors.SizeAll;
            }
        }

        private void Designer_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves are ignored unless a middle-button pan is in progress.
            if (!_isPanning) return;

            int dx = e.Location.X - _panStartMouse.X;
            int dy = e.Location.Y - _panStartMouse.Y;

            // Subtracting the drag distance makes the content follow the mouse. With a stored
            // offset of (300, 50) and a drag of dx=20, dy=-10, the new offset is (280, 60).
            var newPos = new Point(
                _panStartScroll.X - dx,
                _panStartScroll.Y - dy);

            MainPanel.AutoScrollPosition = newPos;
        }

        private void Designer_MouseUp(object sender, MouseEventArgs e)
        {
            // Only releasing the middle button ends the pan, so other buttons released during a
            // drag leave it running.
            if (e.Button == MouseButtons.Middle)
            {
                _isPanning = false;
                MainPanel.Cursor = Cursors.Default;
            }
        }

        // This handler updates the scroll position around the mouse position
        private void OnDesignerZoomChanged(float newZoom, Point mousePos)
        {
            // Keeps the canvas point under the cursor fixed while zooming. With the scroll reading
            // (-200, -100), the mouse at (50, 40) and `_lastZoom` at 1, the document point is
            // (250, 140). At newZoom 2 that point maps to (500, 280), so the scroll becomes (450,
            // 240) and the point still sits at (50, 40) on screen.
            var scroller = MainPanel;
            var scroll = scroller.AutoScrollPosition;

            // Global position in canvas at the time of mouse wheel
            var docX = (mousePos.X - scroll.X) / _lastZoom;
            // Subtracting the negative AutoScrollPosition adds the scroll distance, which turns
            // the view position into a canvas position before dividing by the old zoom.
            var docY = (mousePos.Y - scroll.Y) / _lastZoom;

            // New scroll so that the same global point stays under the cursor
            int newScrollX = (int)(docX * newZoom - mousePos.X);
            int newScrollY = (int)(docY * newZoom - mousePos.Y);

            scroller.AutoScrollPosition = new Point(newScrollX, newScrollY);

            // Stored only after scrolling, because the calculation above needs the zoom that was
            // in effect before the change.
            _lastZoom = newZoom;
        }

        /// <summary>
        /// Forwards a designer request to add an object's output link to the logger under the given
        /// group name.
        /// </summary>
        private void HandleLoggerAddRequested(object sender, LoggerAddRequestEventArgs e)
        {
            cnVisualLogger1.AddObjectOutputToLogger(e.SourceObject, e.OutputLinkName, e.GroupName);
        }

        /// <summary>
        /// Rebuilds the Groups menu from the distinct, non-blank group names of the designer nodes,
        /// sorted with the default string comparer. Names that differ only in case appear as
        /// separate entries. When there are no names, one disabled placeholder item is shown.
        /// </summary>
        private void UpdateGroupsMenu()
        {
            groupsMenu.DropDownItems.Clear();

            if (cnVisualDesigner1?.VisualNodes != null)
            {
                var allGroupNames = cnVisualDesigner1.VisualNodes
                    .Select(n => n.nodeObj.GroupName)
                    .Where(name => !string.IsNullOrWhiteSpace(name))
                    .Distinct()
                    .OrderBy(name => name);

                foreach (var groupName in allGroupNames)
                {
                    var item = new ToolStripMenuItem(groupName);
                    // Each click handler captures its own loop variable, so each item selects the
                    // group it shows.
                    item.Click += (sender, e) =>
                    {
                        cnVisualDesigner1.SelectGroup(groupName);
                    };
                    groupsMenu.DropDownItems.Add(item);
                }
            }

            if (groupsMenu.DropDownItems.Count == 0)
            {
                var noGroupsItem = new ToolStripMenuItem("No Groups Defined") { Enabled = false };
                groupsMenu.DropDownItems.Add(noGroupsItem);
            }
        }

        /// <summary>
        /// Does nothing when the designer has not been created.
        /// </summary>
        private void SelectGroup(string group)
        {
            if (cnVisualDesigner1 != null)
            {
                cnVisualDesigner1.SelectGroup(group);
            }
        }

        /// <summary>
        /// Copies the saved StringCollection into a new list. After this call `recentFiles` is
        /// never null, whether or not any setting was stored.
        /// </summary>
        private void LoadRecentFilesList()
        {
            if (Properties.Settings.Default.RecentFiles != null)
            {
                recentFiles = new List<string>();
                foreach (string file in Properties.Settings.Default.RecentFiles)
                {
                    recentFiles.Add(file);
                }
            }
            else
            {
                recentFiles = new List<string>();
            }
        }

        /// <summary>
        /// Replaces the stored collection with the current list and persists it, so the saved order
        /// matches the menu order.
        /// </summary>
        private void SaveRecentFilesList()
        {
            if (recentFiles != null)
            {
                Properties.Settings.Default.RecentFiles = new System.Collections.Specialized.StringCollection();
                Properties.Settings.Default.RecentFiles.AddRange(recentFiles.ToArray());
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Shows each recent file by name only. Two files with the same name in different folders
        /// look the same in the menu and differ only in their tooltips.
        /// </summary>
        private void UpdateRecentFilesMenu()
        {
            recentFIlesToolStripMenuItem.DropDownItems.Clear();

            if (recentFiles == null || recentFiles.Count == 0)
            {
                var noFilesItem = new ToolStripMenuItem("No recent files") { Enabled = false };
                recentFIlesToolStripMenuItem.DropDownItems.Add(noFilesItem);
                return;
            }

            foreach (string filePath in recentFiles)
            {
                var item = new ToolStripMenuItem(Path.GetFileName(filePath));
                item.Tag = filePath; // Store the full path in the Tag property
                item.ToolTipText = filePath; // Show full path on hover
                item.Click += RecentFile_Click;

                recentFIlesToolStripMenuItem.DropDownItems.Add(item);
            }
        }

        /// <summary>
        /// Opens a recent file from its menu item. If the user cancels the save prompt, nothing
        /// happens. A successful load moves the path to the top of the list and marks the design
        /// clean. A missing file is removed from the list and the list is saved. A load that fails
        /// leaves the entry in place.
        /// </summary>
        private void RecentFile_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem menuItem)
            {
                string filePath = menuItem.Tag as string;
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    if (PromptToSaveCurrentDesign(false) == DialogResult.Cancel)
                    {
                        return;
                    }
                    if (PDMApplicationCoordinator.Instance.LoadConfiguration(filePath))
                    {
                        // Move to top of recent files list
                        AddToRecentFiles(filePath);

                        // remember the last loaded full path for the titlebar
                        _currentProjectFilePath = filePath;

                        ProjectFolderHelper.RememberFrom(filePath);

                        // Update status label and window title
                        UpdateLoadedFileStatusText();
                        // The dirty flag is cleared before the title is rebuilt, so the title
                        // shows the freshly loaded file as unmodified.
                        isDesignDirty = false;
                        UpdateWindowTitle();

                        MessageBox.Show("Graph and PDM objects loaded successfully!", "Success",
                                      MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show("Error loading file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show($"File not found: {filePath ?? "Unknown"}");
                    // Remove from list if it was loaded
                    if (filePath != null && recentFiles != null)
                    {
                        recentFiles.Remove(filePath);
                    }
                    UpdateRecentFilesMenu();
                    SaveRecentFilesList();
                }
            }
        }

        /// <summary>
        /// Moves or adds a path to the front of the list and trims it to ten entries. Adding an
        /// eleventh path drops the oldest one at the end. An existing path is found by exact,
        /// case-sensitive string equality, so it is moved rather than duplicated.
        /// </summary>
        private void AddToRecentFiles(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || recentFiles == null) return;

            // Remove if already exists
            if (recentFiles.Contains(filePath))
            {
                recentFiles.Remove(filePath);
            }

            // Add it to the top of the list
            recentFiles.Insert(0, filePath);

            // Keep only the last 10 files
            if (recentFiles.Count > 10)
            {
                recentFiles.RemoveAt(recentFiles.Count - 1);
            }

            UpdateRecentFilesMenu();
            SaveRecentFilesList();
        }

        /// <summary>
        /// May be called from any thread; the refresh itself always runs on the UI thread.
        /// </summary>
        public void RefreshDisplay()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)RefreshUIFormLevelInternal);
            }
            else
            {
                RefreshUIFormLevelInternal();
            }
        }

        /// <summary>
        /// This MUST run on the UI thread. It refreshes all the panels within the main form.
        /// </summary>
        private void RefreshUIFormLevelInternal()
        {
            // Raises the design-changed notification before repainting, so handlers such as the
            // power output strip refresh can update their data first.
            PDMApplicationCoordinator.NotifyDesignChanged();
            this.Refresh(); // Primary action: Mark the entire form control for redrawing

            this.Invalidate(true); // Secondary action: invalidate the form and its children
            this.UpdateGroupsMenu();
            this.UpdatePropertyGrid();
        }

        private void UpdatePropertyGrid()
        {
            if (cnVisualDesigner1 == null)
                return;

            // Get the selected objects and trigger the property grid refresh
            cnVisualDesigner1.GetSelectedObject();
        }

        /// <summary>
        /// Sets the progress bar's range and value on the UI thread. When val equals max the bar is
        /// hidden, so a final report of 100 out of 100 closes it. WinForms throws if val falls
        /// outside the range being set.
        /// </summary>
        public void ShowProgressBar(string title, string message, int min, int max, int val)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)(() => ShowProgressBar(title, message, min, max, val)));
                return;
            }

            progressBar.Visible = true;
            progressBar.Minimum = min;
            progressBar.Maximum = max;
            progressBar.Value = val;
            progressBar.Style = ProgressBarStyle.Continuous; // The inner progress bar
            if (val == max)
            {
                progressBar.Visible = false;
            }
        }

        public void HideProgressBar()
        {
            if (this.InvokeRequired)
            {
                // Re-posting the same method means that the hide always happens on the UI thread.
                this.BeginInvoke((MethodInvoker)HideProgressBar); // Call back on the UI thread
                return; // Exit the unsafe thread execution
            }

            progressBar.Visible = false;
        }

        /// <summary>
        /// Writes straight to the labels without marshalling, so callers must already be on the UI
        /// thread. The F0 format rounds to whole percents, for example 42.6 becomes "43%".
        /// </summary>
        public void UpdateMemoryUse(double percUsedUtaskerMemory, double percUsedMallocMemory)
        {
            heapMemoryTxt.Text = percUsedMallocMemory.ToString("F0") + "%";
            uTaskerMemTxt.Text = percUsedUtaskerMemory.ToString("F0") + "%";
        }

        public void UpdateRefreshRate(double fps)
        {
            FPSLabel.Text = $"FPS: {fps:F2}";
        }

        private void uTaskerMemTxt_MouseEnter(object sender, EventArgs e)
        {
            // On hover the tooltips show the comm service's current figures to two decimal places,
            // for example 42.567 becomes "42.57%", which is finer than the whole-percent labels.
            heapMemoryTxt.ToolTipText = PDMApplicationCoordinator.Instance.CommService.PercUsedMallocMemory.ToString("F2") + "%";
            uTaskerMemTxt.ToolTipText = PDMApplicationCoordinator.Instance.CommService.PercUsedUtaskerMemory.ToString("F2") + "%";
        }

        public PortScanForm CreatePortScanForm()
        {
            // The local captures the form created inside the InvokeIfRequired delegate and is
            // returned to the caller.
            PortScanForm form = null;
            this.InvokeIfRequired(() => {
                form = new PortScanForm();
                return form;
            });
            return form;
        }

        public frmStartHub CreateStartHubForm()
        {
            // Same capture pattern as CreatePortScanForm, used for the start hub form.
            frmStartHub form = null;
            this.InvokeIfRequired(() => {
                form = new frmStartHub();
                return form;
            });
            return form;
        }

        /// <summary>
        /// Starts a blank design after the save prompt allows it. The repository is reset first, so
        /// the designer reload, page rebuild and cleared project path all reflect the empty
        /// repository.
        /// </summary>
        private void newDesignToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (PromptToSaveCurrentDesign(false) == DialogResult.Cancel)
            {
                return;
            }
            // Clearing the path before UpdateWindowTitle means the title no longer names the
            // previous file.
            _coordinator.ResetRepoToBlank();

            // Refresh designer and clear log
            isDesignDirty = false;
            cnVisualDesigner1.ReloadFromRepository();
            _currentProjectFilePath = null;
            UpdateLoadedFileStatusText();
            UpdateWindowTitle();
            _pageManager.RebuildAll();
            cnVisualLogger1.ClearAll();
        }

        private void saveDesignToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Delegates to the shared save routine that writes to the current project file.
            SaveProjectToCurrentFile();
        }
    }
}
