/*
 * Hosts the main design window, which holds a node designer canvas, a logger pane, a property
 * grid, page tabs, menus and a status strip. The constructor wires the tutorial menu events and
 * the closing prompt. The Load handler subscribes to designer, coordinator and simulation events
 * and creates the page manager. The Shown handler runs the coordinator's application load and then
 * refreshes the project path, title and stats subscription. A dirty flag, set on every coordinator
 * DesignChanged event, drives the title and the save prompt on close. A strip of 24 power-output
 * channels is filled from a pin-to-channel lookup and rescanned every 100 ms by a UI timer.
 */
using DbcParserLib.Model;
using EVLAZA.Comms;
using EVLAZA.Core;
using EVLAZA.Core.StateMachine;
using EVLAZA.CustomEditors;
using EVLAZA.HelperClasses;
using EVLAZA.Models.App;
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;
using EVLAZA.Properties;
using EVLAZA.Tests;
using EVLAZA.UI;
using EVLAZA.UI.CustomControls;
using EVLAZA.UI.Dispatcher;
using EVLAZA.UI.Forms;
using EVLAZA.UI.Forms.Tools;
using EVLAZA.UI.Helpers;
using EVLAZA.UI.Logger;
using EVLAZA.UI.Tutorial;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace EVLAZA
{
    public partial class MainForm : Form, IMainFormView
    {
        /// <summary>
        /// Set by the DesignChanged handler in Load and cleared at the end of the Shown handler;
        /// the closing prompt and the window title depend on it.
        /// </summary>
        private bool isDesignDirty = false; // tracks unsaved changes

        // === State ===
        private bool _isPanning = false;
        private Point _panStartMouse;
        private Point _panStartScroll;
        private bool inExpertMode = false;
        /// <summary>
        /// Shared singleton coordinator, held for the form's lifetime; the constructor registers
        /// this form with it as the view.
        /// </summary>
        private readonly PDMApplicationCoordinator _coordinator =
            PDMApplicationCoordinator.Instance;
        private PictureBox _brandLogo;
        /// <summary>
        /// While false, every design change made while online calls ResolveCurrentUnitId again.
        /// </summary>
        private bool _loggerLayoutLoadedThisSession = false;
        /// <summary>
        /// Filled from disk in Load and written back in FormClosing, after the save prompt and only
        /// if the close was not cancelled.
        /// </summary>
        private List<string> recentFiles = new List<string>();
        private float _lastZoom = 1.0f;
        /// <summary>
        /// Initial title, replaced in Load with the software version and a seven-character hash
        /// before UpdateWindowTitle runs.
        /// </summary>
        private string _baseWindowTitle = "APEX PDM";

        // === Power Output strip ===
        private objSystemStats _currentSysStats;
        private PowerOutputStatusStrip _poStrip;
        private System.Windows.Forms.Timer _poLiveTimer;
        /// <summary>
        /// Pin token to 1-based channel number, built on first use by BuildPinToChannelMap; keys
        /// compare case-insensitively.
        /// </summary>
        private Dictionary<string, int> _pinToChannel;

        // Indexed by channel (1..24) 
        private readonly objPowerOutput[] _poByChannel = new objPowerOutput[24];
        /// <summary>
        /// Help pane stays collapsed in Load while this is false.
        /// </summary>
        private bool _isHelpInitialized;
        private string _currentProjectFilePath;
        private ToolStripMenuItem _canSimulationInjectorToolStripMenuItem;
        private CANSimulationInjectorForm _canSimulationInjectorForm;
        private ToolStripMenuItem _beginBasicTutorialToolStripMenuItem;
        private BasicTutorialController _basicTutorialController;
        private PageManager _pageManager;

        // === Designer controls ===
        private IContainer components;
        private cnVisualDesigner cnVisualDesigner1;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem saveDesignToolStripMenuItem;
        private ToolStripMenuItem loadDesignToolStripMenuItem;
        private ToolStripMenuItem newDesignToolStripMenuItem;
        private ToolStripMenuItem groupsMenu;
        private PropertyGridWithThumbnail propertyGridWithThumbnail1;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem recentFIlesToolStripMenuItem;
        private ToolStripMenuItem cANBusToolStripMenuItem;
        private ToolStripMenuItem manageCANInputToolStripMenuItem;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripMenuItem pDMToolStripMenuItem;
        private ToolStripStatusLabel txtSystemState;
        private ToolStripStatusLabel tsSimulationState;
        private System.Windows.Forms.Timer tmrComms;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem changeLogToolStripMenuItem;
        private ToolStripMenuItem keypadsManagerToolStripMenuItem;
        private ToolStripStatusLabel tsXYZoom;
        private ToolStripMenuItem expertModeToolStripMenuItem;
        private ToolStripMenuItem realTimeViewerToolStripMenuItem;
        private ToolStripMenuItem connectToolStripMenuItem;
        private ToolStripMenuItem pDMObjectsManagerToolStripMenuItem;
        private ToolStripMenuItem commsToolStripMenuItem;
        private ToolStripMenuItem loggerToolStripMenuItem;
        private ToolStripMenuItem viewLoggerToolStripMenuItem;
        private ToolStripMenuItem viewPropertyGridToolStripMenuItem;
        private SplitContainer splitContainer_Horizontal;
        private SplitContainer splitContainer_Vertical;
        private cnVisualLogger cnVisualLogger1;
        private ToolStripMenuItem connectToolStripMenuItem1;
        private ToolStripMenuItem commsFormToolStripMenuItem;
        private ToolStripMenuItem importACircuitToolStripMenuItem;
        private ToolStripMenuItem circuitBuildersToolStripMenuItem;
        private ToolStripMenuItem blinkerCircuitToolStripMenuItem;
        private ToolStripMenuItem fuelPumpCircuitToolStripMenuItem;
        private ToolStripMenuItem wipersCircuitToolStripMenuItem;
        private ProgressBar progressBar;
        private ToolStripStatusLabel uTaskerMemTxt;
        private ToolStripStatusLabel heapMemoryTxt;
        private ToolStripStatusLabel FPSLabel;
        private ToolStripMenuItem manageCAToolStripMenuItem;
        private ToolStripMenuItem simpleSwitchedCircuitToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem analogTriggeredSwitchToolStripMenuItem;
        private ToolStripMenuItem diagnosticFileLoggingToolStripMenuItem;
        private ToolStripMenuItem diagnosticLogToolStripMenuItem;
        private ToolStripMenuItem showLogFolderToolStripMenuItem;
        private ToolStripMenuItem logSeperatorCharacterToolStripMenuItem;
        private ToolStripMenuItem useCommaToolStripMenuItem;
        private ToolStripMenuItem useSemicolonToolStripMenuItem;
        private ToolStripMenuItem firmwareUpdateToolStripMenuItem;
        private ToolStripSeparator toolStripSeparatorFwNotify;
        private ToolStripMenuItem firmwareNotifyToolStripMenuItem;
        private ToolStripMenuItem fullEraseToolStripMenuItem;
        private ToolStripMenuItem storageStatsToolStripMenuItem;
        private ToolStripMenuItem cANBusSettingsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem launchStartHubToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem blinkMarineKeyPadProgrammerToolStripMenuItem;
        private ToolStripStatusLabel tsIGNSTATE;
        private ToolStripMenuItem preferencesToolStripMenuItem;
        private ToolStripMenuItem defaultProjectFolderToolStripMenuItem;
        private ToolStripSeparator toolStripSeparatorPreferences;
        private ToolStripMenuItem showConnectionValuesToolStripMenuItem;
        private ToolStripMenuItem sensorManagerToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator7;
        private TabControl pageTabs;
        private NoAutoScrollPanel MainPanel;
        private ToolStripMenuItem configurePDMToolStripMenuItem;
        private ToolStripSeparator toolStripSeparatorSimulation;
        private ToolStripMenuItem simulationModeToolStripMenuItem;
        private ToolStripMenuItem resetSimulationToolStripMenuItem;
        private ToolStripMenuItem stepSimulationToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem snapToGridToolStripMenuItem;
        private ToolStripMenuItem showMiniMapToolStripMenuItem;
        private ToolStripMenuItem renderThemeToolStripMenuItem;
        private ToolStripMenuItem darkThemeToolStripMenuItem;
        private ToolStripMenuItem lightThemeToolStripMenuItem;
        private ToolStripMenuItem newDCBtestToolStripMenuItem;
        private ToolStripMenuItem runUnitTestsToolStripMenuItem;
        private ToolStripMenuItem generateSetupSheetToolStripMenuItem;
        private SplitContainer splitContainer_Help;
        private ToolStripMenuItem viewHelpPaneToolStripMenuItem;
        private WebView2 helpWebView;
        private ToolStripMenuItem openManualToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripMenuItem pageManagerToolStripMenuItem;
        private ToolStripMenuItem configureOnBoardLoggingToolStripMenuItem;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem locateObjectToolStripMenuItem;
        private ToolStripMenuItem reportBugToolStripMenuItem;
        private ToolStripMenuItem saveDesignAsToolStripMenuItem;
        private ToolStripMenuItem checkForUpdatesToolStripMenuItem;
        private ToolStripMenuItem generateProjectDBCFileToolStripMenuItem;
        private ToolStripMenuItem showInteractiveHeaderToolStripMenuItem;
        private ToolStripMenuItem pinsEditorToolStripMenuItem;

        /// <summary>
        /// Exposes the designer canvas so tutorial code can reach it without access to the private
        /// field.
        /// </summary>
        public cnVisualDesigner TutorialDesigner => cnVisualDesigner1;
        /// <summary>
        /// Raised whenever the main menu strip is activated, so a running tutorial can react to the
        /// user opening a menu.
        /// </summary>
        public event EventHandler TutorialMainMenuOpened;
        public event EventHandler TutorialMainMenuClosed;

        /// <summary>
        /// Passing true turns expert mode on before the flag is read, so the Load handler shows the
        /// expert menu item for this run.
        /// </summary>
        public MainForm(bool allowExpertMode = false)
        {
            if (allowExpertMode)
            {
                // Opt-in: sets the expert flag for this session only.
                ExpertModeModel.GetInstance().EnableForDebugBuild();
            }

            // Read once here; later changes to the model are not picked up by this form.
            inExpertMode = ExpertModeModel.GetInstance().IsEnabled;

            InitializeComponent();
            // Menu activation and deactivation are forwarded to the tutorial events; the
            // null-conditional call makes them no-ops when nothing subscribes.
            menuStrip1.MenuActivate += (_, _) => TutorialMainMenuOpened?.Invoke(this, EventArgs.Empty);
            menuStrip1.MenuDeactivate += (_, _) => TutorialMainMenuClosed?.Invoke(this, EventArgs.Empty);
            FormClosing += MainFormVisualDesigner_FormClosing;
            AddBasicTutorialMenuItem();

            // Runs after InitializeComponent has created controls, so the captured
            // SynchronizationContext is the UI thread's and dispatched work can be posted back to
            // it.
            EVLAZA.UI.Dispatcher.TaskDispatcherRegistry.INSTANCE.Init(SynchronizationContext.Current);

            // Tell coordinator who the view is.
            _coordinator.SetMainFormView(this);

            // React once the form has been shown:
            this.Shown += (s, e) =>
            {
                // In Shown, everything on the UI thread, no cross-thread exceptions.
                _coordinator.HandleApplicationLoad();

                //if a Start Hub project was detected at launch, feed it into the
                // path label here (on the UI thread, after _coordinator.SetMainFormView(this))
                var hubPath = _coordinator.StartHubPath;
                // The hub path is used only if it names an existing file; a blank or stale path
                // leaves the current project unchanged.
                if (!string.IsNullOrWhiteSpace(hubPath) && System.IO.File.Exists(hubPath))
                {
                    _currentProjectFilePath = hubPath;
                    AddToRecentFiles(hubPath);
                    ProjectFolderHelper.RememberFrom(hubPath);
                    UpdateLoadedFileStatusText();
                    UpdateWindowTitle();                       // show project name in title bar
                }

                // Resets the dirty flag after the load work, so DesignChanged events raised while
                // loading do not make the fresh session look unsaved.
                isDesignDirty = false;
                // The design may now contain different objSystemStats modules, so the stats
                // subscription is rebuilt.
                SubscribeToSystemStats();

                // Build page tabs after logger and designer both exist.
                _pageManager?.RebuildAll();
            };
        }

        /// <summary>
        /// Looks up a menu item anywhere in the menu tree by name, ignoring case, and reports its
        /// rectangle in screen coordinates for tutorial highlighting.
        /// </summary>
        public bool TryGetTutorialToolStripItemScreenBounds(string itemName, out Rectangle bounds)
        {
            bounds = Rectangle.Empty;

            // Returns false if the item cannot be found, has no owner, is unavailable, or sits in
            // an owner strip that is hidden.
            var item = FindToolStripItem(menuStrip1.Items, itemName);
            if (item == null || item.Owner == null || !item.Available || !item.Owner.Visible)
            {
                return false;
            }

            // Item.Bounds is relative to the owning strip, so the location goes through the
            // owner's PointToScreen; for example, bounds at (40,2) in a strip whose client origin
            // is at screen (100,50) give (140,52).
            var location = item.Owner.PointToScreen(item.Bounds.Location);
            bounds = new Rectangle(location, item.Bounds.Size);
            // A zero-width or zero-height item counts as not found, even though bounds has already
            // been filled in.
            return bounds.Width > 0 && bounds.Height > 0;
        }

        /// <summary>
        /// Same screen-bounds calculation as for menu items, applied to the simulation-state status
        /// label.
        /// </summary>
        public bool TryGetTutorialSimulationStatusScreenBounds(out Rectangle bounds)
        {
            bounds = Rectangle.Empty;

            if (!tsSimulationState.Available || tsSimulationState.Owner == null)
                return false;

            var location = tsSimulationState.Owner.PointToScreen(tsSimulationState.Bounds.Location);
            bounds = new Rectangle(location, tsSimulationState.Bounds.Size);
            return bounds.Width > 0 && bounds.Height > 0;
        }

        /// <summary>
        /// Does nothing unless the coordinator is in the offline state and simulation is not
        /// already running.
        /// </summary>
        public void EnableTutorialSimulationMode()
        {
            if (_coordinator.CurrentState != WorkingOfflineState.Instance)
                return;

            if (_coordinator.SimulationService.Enabled)
                return;

            // Checks the menu item and then calls the same click handler a user click would, so
            // the tutorial goes through the normal simulation start path.
            simulationModeToolStripMenuItem.Checked = true;
            simulationModeToolStripMenuItem_Click(
                simulationModeToolStripMenuItem,
                EventArgs.Empty);
        }

        /// <summary>
        /// Adds the tutorial menu item to the File menu; the null check at the top makes repeated
        /// calls harmless.
        /// </summary>
        private void AddBasicTutorialMenuItem()
        {
            if (_beginBasicTutorialToolStripMenuItem != null)
                return;

            _beginBasicTutorialToolStripMenuItem = new ToolStripMenuItem
            {
                Name = "beginBasicTutorialToolStripMenuItem",
                Text = "Begin Basic Tutorial"
            };

            _beginBasicTutorialToolStripMenuItem.Click +=
                beginBasicTutorialToolStripMenuItem_Click;

            // Sets the initial caption to the not-running text.
            SetBasicTutorialMenuRunning(false);

            // Inserts just after the Start Hub item: if it is at index 3, the new item goes to
            // index 4. If the Start Hub item is missing, IndexOf returns -1, the index becomes 0,
            // and the item goes to the top.
            var insertIndex = fileToolStripMenuItem.DropDownItems.IndexOf(
                launchStartHubToolStripMenuItem) + 1;

            if (insertIndex <= 0 || insertIndex > fileToolStripMenuItem.DropDownItems.Count)
                insertIndex = 0;

            fileToolStripMenuItem.DropDownItems.Insert(
                insertIndex,
                _beginBasicTutorialToolStripMenuItem);
        }

        /// <summary>
        /// Switches the single tutorial menu item between its start and cancel captions; nothing
        /// happens before AddBasicTutorialMenuItem has created it.
        /// </summary>
        private void SetBasicTutorialMenuRunning(bool running)
        {
            if (_beginBasicTutorialToolStripMenuItem == null)
                return;

            _beginBasicTutorialToolStripMenuItem.Text = running
                ? "Cancel Tutorial"
                : "Begin Basic Tutorial";
        }

        /// <summary>
        /// Depth-first search in which each item is compared before its drop-down children, so the
        /// first match in menu order wins; returns null if nothing matches.
        /// </summary>
        private static ToolStripItem FindToolStripItem(
            ToolStripItemCollection items,
            string itemName)
        {
            foreach (ToolStripItem child in items)
            {
                if (string.Equals(child.Name, itemName, StringComparison.OrdinalIgnoreCase))
                    return child;

                if (child is ToolStripMenuItem menu)
                {
                    var result = FindToolStripItem(menu.DropDownItems, itemName);
                    if (result != null)
                        return result;
                }
            }

            return null;
        }

        private void frmVisualDesigner_Load(object sender, EventArgs e)
        {
            // Event wiring is done in Load rather than the constructor, so the handlers attach
            // once the designer and menus exist.
            cnVisualDesigner1.GroupsUpdated += UpdateGroupsMenu;
            expertModeToolStripMenuItem.Visible = inExpertMode;

            // The help pane stays hidden until help has been initialised.
            splitContainer_Help.Panel2Collapsed = !_isHelpInitialized;           
           

            // kill flicker
            this.DoubleBuffered = true;               // native, no extra method
            this.Opacity = 1.0;

            tsXYZoom.BackColor = Color.Gray;

            // Load from disk or create a fresh list
            LoadRecentFilesList();

            // Populate the “Recent Files” submenu
            UpdateRecentFilesMenu();
            // The timer is started and then ticked once by hand, so the status fields show values
            // at once instead of after the first interval.
            tmrComms.Start();
            tmrComms_Tick(null, EventArgs.Empty);

            // A selection change in the designer loads that object into the property grid, and the
            // grid is redrawn.
            cnVisualDesigner1.OnNodeSelectionChanged += (obj) =>
            {
                propertyGridWithThumbnail1.SelectedObject = obj;

                propertyGridWithThumbnail1.Refresh();
            };
            // Status text looks like "X: 120, Y: 45, Zoom: 1.25", with positions rounded to whole
            // numbers and zoom to two decimals.
            cnVisualDesigner1.OnStatusUpdate += (pos, zoom) =>
            {
                tsXYZoom.Text = $"X: {pos.X:F0}, Y: {pos.Y:F0}, Zoom: {zoom:F2}";
            };

            var coordinator = PDMApplicationCoordinator.Instance;

            // 2) subscribe to the coordinator’s StateChanged event
            coordinator.StateChanged += OnCoordinatorStateChanged;
            // Coordinator state, firmware and simulation events feed this form's status and menu
            // updates.
            coordinator.FirmwareBelowMinimumDetected +=
                OnFirmwareBelowMinimumDetected;

            // Subscribe to simulation service
            coordinator.SimulationService.SimulationStarted += OnSimulationStateChanged;
            coordinator.SimulationService.SimulationStopped += OnSimulationStateChanged;
            coordinator.SimulationService.SimulationReset += OnSimulationStateChanged;
            coordinator.SimulationService.SimulationTicked += OnSimulationTicked;

            // Add simulation menu items
            AddSimulationToolMenuItems();

            // allow the designer to request adding a logger node
            cnVisualDesigner1.LoggerAddRequested -= HandleLoggerAddRequested;
            // Unsubscribing before subscribing keeps a single handler even if Load runs more than
            // once.
            cnVisualDesigner1.LoggerAddRequested += HandleLoggerAddRequested;

            // DesignChanged is reached through the type, so this subscription is to a static event
            // rather than one on this instance.
            EVLAZA.Core.PDMApplicationCoordinator.DesignChanged += (s2, e2) =>
            {
                // 👇 Set dirty flag
                bool wasDirty = isDesignDirty;
                isDesignDirty = true;
                // The title is refreshed only on the change from clean to dirty; later edits do
                // not refresh it again.
                if (!wasDirty)
                {
                    // First time becoming dirty in this dirty session -> update title
                    UpdateWindowTitle();
                }

                //When design changes, if we're online and haven't loaded the persisted
                // layout this session yet, kick a resolve now.

                if (!_loggerLayoutLoadedThisSession &&
                    _coordinator.CurrentState == WorkingOnlineState.Instance)
                {
                    // Only while online and before the logger layout has been loaded for this
                    // session.
                    ResolveCurrentUnitId();
                }

                //Design changes adds/removes objSystemStats -- refresh the subscription
                //so a newly-inserted module's stats start flowing (or the removed one's stop)
                SubscribeToSystemStats();
            };

            // 👇 Track designer zoom changes.
            cnVisualDesigner1.ZoomChanged += OnDesignerZoomChanged;

            // Pan gesture handlers on the canvas.
            cnVisualDesigner1.MouseDown += Designer_MouseDown;
            // The three mouse handlers together implement panning on the canvas; the start
            // positions are kept in the _panStart fields.
            cnVisualDesigner1.MouseMove += Designer_MouseMove;
            cnVisualDesigner1.MouseUp += Designer_MouseUp;

            // 👇 Populate base title with version + hash
            string swVersion = EVLAZA.HelperClasses.ChangeLogEntry.GetSoftwareVersion();
            string rawHash = "a5968941b8b858cd5af471d5d2d60b60e4a59baa";
            // Keeps the first seven characters of the hash, or the whole string if it is shorter.
            string shortHash = rawHash.Length >= 7 ? rawHash[..7] : rawHash;
            _baseWindowTitle = $"APEX PDM v{swVersion} - {shortHash}";

            UpdateWindowTitle();      // refresh now that we have a real base title

            // Create the page‑management component once pageTabs + designer both exist.
            _ = splitContainer_Vertical.Panel1;
            // Created after the tabs and designer exist; the Shown handler later calls RebuildAll
            // on it again.
            _pageManager = new EVLAZA.UI.Helpers.PageManager(
                this,
                pageTabs,
                pageManagerToolStripMenuItem,
                cnVisualDesigner1);

            // Show the first page (default_page) initially and hide the others.
            cnVisualDesigner1.ShowTab(0);

            // The first page is shown before the tabs are built, so the tab selection starts on
            // page 0.
            _pageManager.RebuildAll();

            // When the designer switches pages, update the tab control's selection.
            cnVisualDesigner1.TabChanged += (int tabIndex) =>
            {
                // Off the UI thread, the update is posted back to the UI thread, and only the
                // upper bound is clamped.
                if (InvokeRequired)
                {
                    BeginInvoke(new Action(() =>
                    {
                        pageTabs.SelectedIndex = Math.Min(tabIndex, pageTabs.TabPages.Count - 1);
                    }));
                    return;
                }
                if (pageTabs.TabPages.Count == 0) return;
                // Clamps into the valid range: with 3 tabs, a request for 5 selects 2 and a
                // request for -1 selects 0.
                int safeIndex = Math.Max(0, Math.Min(tabIndex, pageTabs.TabPages.Count - 1));
                // Assigns only when the index differs, so the tab control does not raise another
                // selection change for no reason.
                if (pageTabs.SelectedIndex != safeIndex)
                    pageTabs.SelectedIndex = safeIndex;
            };

            // Power-output strip setup and the first simulation UI update come last, after the
            // designer and coordinator handlers are in place.
            InitPowerOutputStrip();

            UpdateSimulationUi(discardNodeCaches: true);

        }

        /// <summary>
        /// Choosing Cancel in the save prompt stops the close before any state is saved.
        /// </summary>
        private void MainFormVisualDesigner_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Offer to save if the design has unsaved changes.
            // Cancel from the dialog aborts the close.
            if (PromptToSaveCurrentDesign(isExit: true)
                == System.Windows.Forms.DialogResult.Cancel)
            {
                e.Cancel = true;
                return;
            }

            // The tutorial controller is disposed before the lists and layout are saved.
            _basicTutorialController?.Dispose();
            _basicTutorialController = null;

            // Save the recent files list
            SaveRecentFilesList();

            var coordinator = EVLAZA.Core.PDMApplicationCoordinator.Instance;

            // The logger layout is saved under the connected device's UUID, so each unit gets its
            // own layout.
            var uuid = coordinator.Repository.DeviceInfo.UUID;

            this.cnVisualLogger1.SaveLayoutForUnit(uuid);
        }

        /// <summary>
        /// Runs on the designer's Load: binds two menu toggles to app settings and applies the
        /// saved render theme.
        /// </summary>
        private void cnVisualDesigner1_Load(object sender, EventArgs e)
        {
            MenuHelpers.BindToggleSetting(showConnectionValuesToolStripMenuItem, nameof(AppSettings.ShowConnectionValues));
            MenuHelpers.BindToggleSetting(firmwareNotifyToolStripMenuItem, nameof(AppSettings.FirmwareNotifyUpdates));

            // save: false applies the stored theme without writing the setting back.
            ApplyRenderTheme(
    AppSettings.Instance.UseLightRenderTheme
        ? NodeVisualThemeMode.Light
        : NodeVisualThemeMode.Dark,
    save: false);

            // The logger side of the form lives in splitContainer_Vertical.Panel2;
            // keep it collapsed at startup.
            splitContainer_Vertical.Panel2Collapsed = true;
        }

        /// <summary>
        /// Creates the channel strip, places it in the status bar, marks which channels are in use,
        /// and starts the live refresh.
        /// </summary>
        private void InitPowerOutputStrip()
        {
            _poStrip = new PowerOutputStatusStrip();
            // The handler gets a 1-based channel number and rescans first, so it goes to the
            // output currently on that channel; if no output is there, nothing happens.
            _poStrip.PowerOutputDoubleClicked += ch =>
            {
                // Re-scan the design right before navigating.
                ScanAndUpdatePowerOutputStrip();
                var po = _poByChannel[ch - 1];
                if (po == null)
                    return;
                cnVisualDesigner1.FindObject(po, true, 120f);
            };

            // AutoSize is off, so the host keeps the size the strip asks for instead of being
            // resized by the status bar.
            var host = new ToolStripControlHost(_poStrip)
            {
                AutoSize = false,
                Size = new Size(_poStrip.DesiredWidth, _poStrip.DesiredHeight),
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };

            // Insert after toolStripStatusLabel1, or at the end if it is missing.
            int progressIdx = statusStrip1.Items.IndexOf(toolStripStatusLabel1);
            // If the label is at index 0, the strip goes to index 1; if the label is missing, the
            // strip is appended at the end.
            int insertIdx = progressIdx >= 0 ? progressIdx + 1 : statusStrip1.Items.Count;
            statusStrip1.Items.Insert(insertIdx, host);

            // Hook up which channels are in use
            HookPowerOutputStrip();

            // Start the live refresh so tooltips/states update without a manual Scan.
            StartPowerOutputLiveScan();
        }

  
        /// <summary>
        /// Builds the pin map on first use, then rescans every 100 ms, ten times a second; a
        /// Windows Forms timer ticks on the UI thread, so the strip is updated without marshalling.
        /// </summary>
        private void StartPowerOutputLiveScan()
        {
            if (_pinToChannel == null)
                _pinToChannel = BuildPinToChannelMap();

            _poLiveTimer = new System.Windows.Forms.Timer();
            _poLiveTimer.Interval = 100;
            _poLiveTimer.Tick += (_, __) => ScanAndUpdatePowerOutputStrip();
            _poLiveTimer.Start();
        }

        /// <summary>
        /// Rebuilds the channel-to-output table from the repository and pushes each assigned
        /// channel's runtime state and tooltip to the strip.
        /// </summary>
        private void ScanAndUpdatePowerOutputStrip()
        {
            // Reset
            Array.Clear(_poByChannel, 0, _poByChannel.Length);

            // Map every power output to its channel
            var repo = EVLAZA.Core.PDMApplicationCoordinator.Instance.Repository;

            // Clearing first means outputs deleted from the design drop off the table.
            foreach (var po in repo.GetObjectsOfType<EVLAZA.PDMObjects.objPowerOutput>())
            {
                var pinToken = po.OutputPin?.Trim();
                // An output with a blank pin or pin "0" is treated as unassigned and skipped.
                if (string.IsNullOrWhiteSpace(pinToken) || pinToken == "0")
                    continue;

                // Lookup ignores case and accepts only channels 1 to 24; if two outputs map to the
                // same channel, the one enumerated last stays.
                if (_pinToChannel.TryGetValue(pinToken, out int ch) && ch >= 1 && ch <= 24)
                    _poByChannel[ch - 1] = po;
            }

            // Read current state from each assigned channel
            for (int i = 1; i <= 24; i++)
            {
                var po = _poByChannel[i - 1];

                // Channels without an output are not updated here, so their strip state and
                // tooltip stay as they were.
                if (po != null)
                {
                    var s = (EVLAZA.PDMObjects.objPowerOutput.OutputStates)po.State;
                    var e = (EVLAZA.PDMObjects.objPowerOutput.ErrorStates)po.ErrState;

                    // Any error state other than Normal counts as a fault, even when the output
                    // state itself is On.
                    var hasFault =
                                    s == EVLAZA.PDMObjects.objPowerOutput.OutputStates.Fault ||
                                    e != EVLAZA.PDMObjects.objPowerOutput.ErrorStates.Normal;

                    // Fault takes priority; otherwise On gives On, and every other output state
                    // shows as Off.
                    var runtimeState = hasFault
                                    ? PowerOutputRuntimeState.Fault
                                    : s == EVLAZA.PDMObjects.objPowerOutput.OutputStates.On
                                        ? PowerOutputRuntimeState.On
                                        : PowerOutputRuntimeState.Off;

                    _poStrip.SetRuntimeState(i, runtimeState);

                    // Friendly tooltip from design data, defaults when unnamed/unassigned
                    var name = po.Name ?? $"PowerOut {i}";
                    var grp = po.GroupName ?? "-";
                    var pin = po.OutputPin ?? "0";
                    var amp = po.curCurrentA;
                    var stCh = s;
                    var stErr = e;

                    // Current is shown with two decimals, so 3.456 A appears as "3.46 A".
                    var tip =
                        $"PO {i}\n" +
                        $"Name: {name}\n" +
                        $"Group: {grp}\n" +
                        $"Pin: {pin}\n" +
                        $"Current: {amp:F2} A\n" +
                        $"State: {stCh}\n" +
                        $"Err: {stErr}";

                    _poStrip.SetToolTipText(i, tip);
                }
            }
        }
        
        /// <summary>
        /// Marks each channel that at least one output's pin maps to; more than one output on a
        /// channel still marks it only once.
        /// </summary>
        private void RefreshPowerOutputChannelUsage()
        {
            if (_pinToChannel == null)
                _pinToChannel = BuildPinToChannelMap();

            // Index ch - 1, matching the 1-based channel numbers in the map.
            var used = new bool[24];

            // Every objPowerOutput whose OutputPin maps to a channel marks that channel used.
            foreach (var po in PDMApplicationCoordinator.Instance.Repository
                .GetObjectsOfType<objPowerOutput>())
            {
                var pin = po.OutputPin?.Trim();
                if (string.IsNullOrWhiteSpace(pin) || pin == "0")
                    continue;

                if (_pinToChannel.TryGetValue(pin, out int ch))
                    used[ch - 1] = true;
            }

            // If called from another thread, the update is posted to the strip's own thread.
            if (_poStrip.InvokeRequired)
                _poStrip.BeginInvoke(new Action(() => _poStrip.SetUsedChannels(used)));
            else
                _poStrip.SetUsedChannels(used);
        }

        /// <summary>
        /// Ensures a pin set exists, creating the default 24-pin set if it is empty, then maps each
        /// power-output pin's token to the channel number found in its MENaming.
        /// </summary>
        private static Dictionary<string, int> BuildPinToChannelMap()
        {
            if (PinsController.Instance.pins == null ||
                PinsController.Instance.pins.Count == 0)
            {
                PinsController.Instance.CreateApex24PinSet();
            }

            // Case-insensitive keys, so lookups with tokens that differ only in letter case still
            // match.
            var map = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            // Names like "PowerOut 1", "PowerOut 10" -> captures the trailing number
            var rx = new Regex(@"PowerOut\s+(\d+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Pins that are not power outputs are skipped; a pin whose name has no "PowerOut n"
            // text gets no entry.
            foreach (var p in PinsController.Instance.GetPins())
            {
                if (p.pinType != EVLAZA.PDMObjects.Pins.PDMPinsType.PowerOutput)
                    continue;

                var pinToken = p.ToString(); // "L12"-style token for matching
                var m = rx.Match(p.MENaming ?? "");
                // The pattern is not anchored, so it matches anywhere in the name; numbers outside
                // 1 to 24, such as "PowerOut 25", are dropped. If two pins give the same token,
                // the later one overwrites the entry.
                if (m.Success && int.TryParse(m.Groups[1].Value, out int ch) && ch >= 1 && ch <= 24)
                    map[pinToken] = ch;
            }

            return map;
        }
    }
}
