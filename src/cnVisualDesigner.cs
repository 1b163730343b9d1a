/*
 * A WinForms user control that serves as a zoomable, pannable canvas for a node-based circuit
 * editor. Its nodes live in a single NodesGraph but are filtered by CurrentTab, and a node's world
 * position is mapped to client pixels as world times zoom plus the _viewX/_viewY offset. The
 * constructor builds three context menus whose items call wizard, builder and gate methods. It
 * also routes the shared repository's ObjectAdded and ObjectRemoved events to
 * ControllerAddedObject and ControllerRemovedObject. The tutorial helpers focus the control, open
 * the add menu at its centre and turn a node's client rectangle into screen coordinates, so an
 * overlay can point at it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EVLAZA.Core;
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.UI.Logger;
using EVLAZA.UI.NodeVisualSystem.Common;
using Timer = System.Windows.Forms.Timer;

namespace EVLAZA
{

    public partial class cnVisualDesigner : UserControl
    {
        /// <summary>
        /// Items placing a single node use GetMouseCoords, while the circuit builders at the top
        /// use GetVisibleWorldCenter, so whole circuits land mid-view rather than under the cursor.
        /// </summary>
        private ContextMenuStrip addObjectContextMenu;
        private ContextMenuStrip onObjectContextMenu;
        private ContextMenuStrip groupContextMenu;
        /// <summary>
        /// The Export Circuit handler reads this field when the item is clicked, not when the menu
        /// is built, so it must be set before groupContextMenu is shown.
        /// </summary>
        private NodeGroup clickedGroupForContextMenu; // Track which group's right-click was performed

        private const float SelectionTolerance = 15f; // Game units

        // State
        private PointF curMousePosition = new PointF();
        private MouseButtons activeDragButton = MouseButtons.None;
        private string selectedGroupName;

        // Socket Logic
        private SocketVisual dragSocket;
        private NodeVisualBase dragSocketNode;
        private PointF dragConnectionBegin;
        private PointF dragConnectionEnd;

        // Selection State
        private PointF selectionStart;
        private PointF selectionEnd;
        private SimulationNodeHitTarget activeSimulationHitTarget = SimulationNodeHitTarget.None;

        private bool mdown = false;
        private Point lastmpos = new Point();
        private string MouseGroupName;

        private int _paintCallsInCurrentSecond;
        private float _viewX;
        private float _viewY;
        private PointF dragStartMousePos;

        /// <summary>
        /// Size is fixed at 5000 by 5000, the same figure as MaxWorldSize. Every mouse and key
        /// event is wired here except MouseDown and MouseWheel, which the constructor attaches only
        /// after its design-mode checks.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(cnVisualDesigner));
            this.SuspendLayout();
            // 
            // cnVisualDesigner
            // 
            this.BackColor = EVLAZA.NodeLibrary.NodeVisualTheme.CanvasBack;
            this.BackgroundImage = (System.Drawing.Image)resources.GetObject("$this.BackgroundImage");
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.DoubleBuffered = true;
            this.Name = "cnVisualDesigner";
            this.Size = new System.Drawing.Size(5000, 5000);
            this.Load += new System.EventHandler(this.cnVisualDesigner_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.cnVisualDesigner_Paint);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cnVisualDesigner_KeyDown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cnVisualDesigner_KeyPress);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.cnVisualDesigner_KeyUp);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.cnVisualDesigner_MouseClick);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.cnVisualDesigner_MouseDoubleClick);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.cnVisualDesigner_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.cnVisualDesigner_MouseUp);
            this.ResumeLayout(false);
        }

        public bool ShowBetaText = true;
        private readonly string hintText = "Right-click to start building circuits...";
        /// <summary>
        /// Assigned only in the constructor after the design-mode checks, so it stays null when the
        /// control is hosted by the designer.
        /// </summary>
        private readonly Image overlayImage;
        /// <summary>
        /// Holds the nodes of every tab; GetVisibleNodes is the filtered view for the tab on
        /// screen.
        /// </summary>
        private NodesGraph graph = new NodesGraph();

        public int CurrentTab { get; private set; }

        private bool IsNodeOnCurrentTab(NodeVisualBase node)
        {
            // A node belongs to the visible tab only when its OwnerTab equals CurrentTab exactly;
            // there is no shared or all-tabs value here.
            return node.OwnerTab == CurrentTab;
        }

        private IEnumerable<NodeVisualBase> GetVisibleNodes()
        {
            // Where is lazy, so each enumeration re-reads CurrentTab and graph.Nodes; a caller
            // that switches tabs mid-loop sees the new tab's nodes.
            return graph.Nodes.Where(IsNodeOnCurrentTab);
        }

        /// <summary>
        /// Unlike GetVisibleNodes this returns nodes from all tabs; the null-conditional yields
        /// null only if graph has been set to null, since it is created at declaration.
        /// </summary>
        public IEnumerable<NodeVisualBase> VisualNodes => graph?.Nodes;

        public event Action<PDMobjBaseClass> OnNodeSelectionChanged;
        public event Action<int> TabChanged;
        public event EventHandler<LoggerAddRequestEventArgs> LoggerAddRequested;
        /// <summary>
        /// These tutorial events are null until subscribed, which is why TrackTutorialContextMenu
        /// raises them with ?.Invoke.
        /// </summary>
        public event EventHandler TutorialConnectionChanged;
        public event EventHandler TutorialContextMenuOpened;
        public event EventHandler TutorialContextMenuClosed;
        public int OriginalWidth { get; private set; }
        public int OriginalHeight { get; private set; }

        public event Action<float, Point> ZoomChanged;
        public event Action GroupsUpdated;

        /// <summary>
        /// OnShowLocation and OnStatusUpdate start with empty handlers, so they can be raised
        /// without a null check.
        /// </summary>
        public event Action<RectangleF> OnShowLocation = (_) => { };
        public event Action<PointF, float> OnStatusUpdate = (_, __) => { };
        private Timer timer = new Timer();
        /// <summary>
        /// ApplyRenderTheme sets this before calling Invalidate, so the next paint knows a redraw
        /// was requested.
        /// </summary>
        private bool needRepaint = true;

        /// <summary>
        /// A plain wrapper over the public zoom field with no clamping; writing either one changes
        /// the same value, and GetNodeClientBounds scales both position and size by it, so 2
        /// doubles on-screen node size.
        /// </summary>
        public float Zoom
        {
            get
            {
                return zoom;
            }
            set
            {
                zoom = value;
            }
        }
        public float zoom = 1f;

        public bool SnapToGrid { get; set; }
        /// <summary>
        /// Grid spacing used when SnapToGrid is on; defaults to 20.
        /// </summary>
        public int GridSize { get; set; } = 20;

        // --- Performance Monitoring ---
        private readonly object _paintStatsLock = new object();
        /// <summary>
        /// Guarded by _paintStatsLock; _performanceReportTimer ticks every 1000 ms into
        /// PerformanceReportTimer_Tick.
        /// </summary>
        private readonly Queue<long> _paintExecutionTimes = new Queue<long>();
        private DateTime _lastStatsReport = DateTime.Now;
        // Using a Timer on the UI thread for reporting is safe and simpler than a background Task here
        private Timer _performanceReportTimer = new Timer();

        private Dictionary<NodeVisualBase, PointF> initialNodePositions = new Dictionary<NodeVisualBase, PointF>();
        private HashSet<Keys> keysHandled = new HashSet<Keys>();

        public bool ShowMiniMap { get; set; } = true;

        /// <summary>
        /// In design mode the constructor returns early, leaving the menus null and the repository
        /// unsubscribed. ShowTutorialAddObjectMenu checks addObjectContextMenu for null for that
        /// reason.
        /// </summary>
        public cnVisualDesigner()
        {
            InitializeComponent();

            // 1. CHECK DESIGN MODE: Stop here if in Designer to prevent Resource/Timer crashes
            if (this.DesignMode) return;
            // DesignMode is not yet set while a control is being constructed, so the
            // LicenseManager check is what catches the designer case here.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) return;

            // 2. Heavy initialization
            overlayImage = Properties.Resources.MotorsportLogo;

            // --------------------------------------------------------
            // MENU SETUP
            // --------------------------------------------------------
            this.addObjectContextMenu = new ContextMenuStrip();
            this.addObjectContextMenu.Items.Add(CreateMenuItem("Build Blinker Circuit...", () => ShowBlinkerCircuitBuilder(GetVisibleWorldCenter())));
            this.addObjectContextMenu.Items.Add(CreateMenuItem("Build Fuel Pump Circuit...", () => ShowFuelPumpCircuitBuilder(GetVisibleWorldCenter())));
            this.addObjectContextMenu.Items.Add(CreateMenuItem("Build Wipers Circuit...", () => ShowWipersCircuitBuilder(GetVisibleWorldCenter())));
            this.addObjectContextMenu.Items.Add(CreateMenuItem("Build Simple Switched Circuit...", () => ShowSimpleSwitchCircuitBuilder(GetVisibleWorldCenter())));
            this.addObjectContextMenu.Items.Add(CreateMenuItem("Build Analog Triggered Switch...", () => ShowAnalogTriggeredSwitchCircuitBuilder(GetVisibleWorldCenter())));
            this.addObjectContextMenu.Items.Add(new ToolStripSeparator());

            // Passing null as the second argument asks the wizard to create a new object, as
            // ShowToggleLatchWizard shows by acting only when its object argument is null.
            this.addObjectContextMenu.Items.Add(CreateMenuItem("Add Variable", () => ShowVariableWizard(GetMouseCoords(), null)));
            this.addObjectContextMenu.Items.Add(CreateMenuItem("Add Constant", () => ShowConstantWizard(GetMouseCoords(), null)));
            this.addObjectContextMenu.Items.Add(CreateMenuItem("Add Connector", () => ShowConnectorWizard(GetMouseCoords(), null)));

            // -- IO Nodes --
            ToolStripMenuItem menuIO = new ToolStripMenuItem("Inputs / Outputs");
            menuIO.DropDownItems.Add(CreateMenuItem("Add Analog Input", () => ShowAnalogWizard(GetMouseCoords(), null)));
            menuIO.DropDownItems.Add(CreateMenuItem("Add Digital Input", () => ShowDigitalInputWizard(GetMouseCoords(), null)));
            menuIO.DropDownItems.Add(CreateMenuItem("Add Freq. Input", () => ShowFreqInputQuickForm(GetMouseCoords(), null)));
            menuIO.DropDownItems.Add(CreateMenuItem("Add Power Output", () => ShowPowerOutputWizard(GetMouseCoords(), null)));
            this.addObjectContextMenu.Items.Add(menuIO);

            // -- Logic Nodes --
            ToolStripMenuItem menuLogic = new ToolStripMenuItem("Logic");
            menuLogic.DropDownItems.Add(CreateMenuItem("Add Logic Block", () => ShowLogicBlockWizard(GetMouseCoords(), null)));
            // The gate and maths helpers receive these short string keys verbatim ("AND", "OR",
            // "NOT", "ADD", "SUB", "MULTI", "DIV").
            menuLogic.DropDownItems.Add(CreateMenuItem("Add AND Gate", () => AddLogicGate("AND", GetMouseCoords())));
            menuLogic.DropDownItems.Add(CreateMenuItem("Add OR Gate", () => AddLogicGate("OR", GetMouseCoords())));
            menuLogic.DropDownItems.Add(CreateMenuItem("Add NOT Gate", () => AddLogicGate("NOT", GetMouseCoords())));
            menuLogic.DropDownItems.Add(CreateMenuItem("Add Toggle Latch", () => ShowToggleLatchWizard(GetMouseCoords(), null)));
            this.addObjectContextMenu.Items.Add(menuLogic);

            // -- Math Nodes --
            ToolStripMenuItem menuMath = new ToolStripMenuItem("Maths");
            menuMath.DropDownItems.Add(CreateMenuItem("Add Maths Block", () => ShowMathsBlockWizard(GetMouseCoords(), null)));
            menuMath.DropDownItems.Add(CreateMenuItem("Add ADDITION Block", () => AddMathBlock("ADD", GetMouseCoords())));
            menuMath.DropDownItems.Add(CreateMenuItem("Add SUBTRACTION Block", () => AddMathBlock("SUB", GetMouseCoords())));
            menuMath.DropDownItems.Add(CreateMenuItem("Add MULTIPLIER Block", () => AddMathBlock("MULTI", GetMouseCoords())));
            menuMath.DropDownItems.Add(CreateMenuItem("Add DIVIDER Block", () => AddMathBlock("DIV", GetMouseCoords())));
            this.addObjectContextMenu.Items.Add(menuMath);

            // -- Modules --
            ToolStripMenuItem menuModules = new ToolStripMenuItem("Modules");
            menuModules.DropDownItems.Add(CreateMenuItem("Add Wiper Module", () => ShowWiperWizard(GetMouseCoords(), null)));
            menuModules.DropDownItems.Add(CreateMenuItem("Add Hysteresis", () => ShowHysteresisWizard(GetMouseCoords(), null)));
            menuModules.DropDownItems.Add(CreateMenuItem("Add Multiplexer", () => ShowMultiplexerWizard(GetMouseCoords(), null)));
            menuModules.DropDownItems.Add(CreateMenuItem("Add Level Switch", () => ShowLevelSwitchWizard(GetMouseCoords(), null)));
            menuModules.DropDownItems.Add(CreateMenuItem("Add Delay Module", () => ShowDelayWizard(GetMouseCoords(), null)));
            menuModules.DropDownItems.Add(CreateMenuItem("Add Timer Module", () => ShowTimerWizard(GetMouseCoords(), null)));
            menuModules.DropDownItems.Add(CreateMenuItem("Add Counter Module", () => ShowCounterWizard(GetMouseCoords(), null)));
            menuModules.DropDownItems.Add(CreateMenuItem("Add Blinker Module", () => ShowBlinkerWizard(GetMouseCoords(), null)));
            menuModules.DropDownItems.Add(CreateMenuItem("Add Lighting Module", () => ShowLightingWizard(GetMouseCoords(), null)));
            menuModules.DropDownItems.Add(CreateMenuItem("Add State Decoder", () => ShowStateDecoderAdder(GetMouseCoords(), null)));
            menuModules.DropDownItems.Add(CreateMenuItem("Add 1D Transfer Function", () => ShowTransferFunctionWizard(GetMouseCoords(), null)));
            menuModules.DropDownItems.Add(CreateMenuItem("Add PID Function", () => ShowPidWizard(GetMouseCoords(), null)));
            menuModules.DropDownItems.Add(CreateMenuItem("Add Bi-Directional Motor (Relay)", () => ShowBiDirMotorWizard(GetMouseCoords(), null)));
            this.addObjectContextMenu.Items.Add(menuModules);

            // -- CAN Related --
            ToolStripMenuItem menuCAN = new ToolStripMenuItem("CAN Related");
            menuCAN.DropDownItems.Add(CreateMenuItem("Add CAN Input", () => ShowCanInputSelector(GetMouseCoords(), null)));
            menuCAN.DropDownItems.Add(CreateMenuItem("Add CAN KeyPad Button", () => ShowKeypadInputSelector(GetMouseCoords(), null)));
            menuCAN.DropDownItems.Add(CreateMenuItem("Add PO CAN Controller", () => ShowCANPOTriggeringWizard(GetMouseCoords(), null)));
            this.addObjectContextMenu.Items.Add(menuCAN);

            this.onObjectContextMenu = new ContextMenuStrip();
            // The Keys value given to CreateMenuItem pairs each action with a shortcut: Delete,
            // Ctrl+D, Ctrl+L, Ctrl+G and Ctrl+U.
            this.onObjectContextMenu.Items.Add(CreateMenuItem("Delete Node(s)", () =>
            {
                DeleteSelectedObjects(null);
            }, Keys.Delete));
            this.onObjectContextMenu.Items.Add(CreateMenuItem("Duplicate Node(s)", () =>
            {
                DuplicateSelectedObjects();
            }, Keys.D | Keys.Control));
            this.onObjectContextMenu.Items.Add(CreateMenuItem("Add Node(s) to Logger", () =>
            {
                LogSelectedObjects();
            }, Keys.L | Keys.Control));
            this.onObjectContextMenu.Items.Add(CreateMenuItem("Group Nodes", () =>
            {
                GroupSelectedNodes();
            }, Keys.G | Keys.Control));
            this.onObjectContextMenu.Items.Add(CreateMenuItem("Ungroup Nodes", () =>
            {
                UngroupSelectedNodes();
            }, Keys.U | Keys.Control));

            // Group context menu
            this.groupContextMenu = new ContextMenuStrip();
            ToolStripMenuItem exportCircuitMenuItem = new ToolStripMenuItem("Export Circuit");
            exportCircuitMenuItem.Click += (s, e) => { ExportGroupCircuit(clickedGroupForContextMenu); };
            this.groupContextMenu.Items.Add(exportCircuitMenuItem);
            ToolStripMenuItem deleteGroupMenuItem = new ToolStripMenuItem("Delete Group");
            // Delete Group calls the same DeleteSelectedObjects(null) as Delete Node(s), so it
            // acts on the current selection rather than on clickedGroupForContextMenu.
            deleteGroupMenuItem.Click += (s, e) => { DeleteSelectedObjects(null); };
            this.groupContextMenu.Items.Add(deleteGroupMenuItem);
            // All three menus report opening and closing to the tutorial through the same pair of
            // events.
            TrackTutorialContextMenu(addObjectContextMenu);
            TrackTutorialContextMenu(onObjectContextMenu);
            TrackTutorialContextMenu(groupContextMenu);

            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.cnVisualDesigner_MouseDown);
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.cnVisualDesigner_MouseWheel);

            // Records the size set by InitializeComponent, 5000 by 5000, before any zoom or resize
            // changes Width and Height.
            OriginalWidth = this.Width;
            OriginalHeight = this.Height;

            // AllPaintingInWmPaint with UserPaint skips the separate background erase, and
            // together with DoubleBuffer this removes flicker; UpdateStyles applies the flags at
            // once.
            const ControlStyles style = ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer;
            this.SetStyle(style, true);
            this.UpdateStyles();

            PDMApplicationCoordinator.Instance.Repository.ObjectAdded += ControllerAddedObject;
            PDMApplicationCoordinator.Instance.Repository.ObjectRemoved += ControllerRemovedObject;

            _performanceReportTimer.Interval = 1000;
            _performanceReportTimer.Tick += PerformanceReportTimer_Tick;
            _performanceReportTimer.Start();
        }

        /// <summary>
        /// Both lambdas discard the menu's sender and arguments and forward this control as sender,
        /// so listeners cannot tell which of the three menus fired.
        /// </summary>
        private void TrackTutorialContextMenu(ContextMenuStrip menu)
        {
            menu.Opened += (_, _) => TutorialContextMenuOpened?.Invoke(this, EventArgs.Empty);
            menu.Closed += (_, _) => TutorialContextMenuClosed?.Invoke(this, EventArgs.Empty);
        }

        public void ApplyRenderTheme(NodeVisualThemeMode mode)
        {
            // NodeVisualTheme.Mode is static, so the change reaches every user of the theme, not
            // just this control. BackColor is re-read afterwards to pick up the new canvas colour.
            NodeVisualTheme.Mode = mode;
            BackColor = NodeVisualTheme.CanvasBack;
            needRepaint = true;
            Invalidate();
        }

        public void ShowTutorialAddObjectMenu(Action closed = null)
        {
            if (IsDisposed || addObjectContextMenu == null)
                return;

            Focus();
            // The centre is clamped to at least MiniMapPadding on each axis; a 30 by 10 client
            // area gives (20, 20) instead of (15, 5).
            var screenCenter = new Point(Math.Max(MiniMapPadding, ClientSize.Width / 2), Math.Max(MiniMapPadding, ClientSize.Height / 2));
            // Stores the world point under that spot in curMousePosition before the menu opens.
            curMousePosition = ScreenToWorld(screenCenter);

            // The handler is declared as null first so the lambda can refer to itself. It
            // unsubscribes on the first close, so later closes of the same menu do not call closed
            // again.
            ToolStripDropDownClosedEventHandler closedHandler = null;
            if (closed != null)
            {
                closedHandler = (_, _) =>
                {
                    if (closedHandler != null)
                        addObjectContextMenu.Closed -= closedHandler;
                    closed();
                };
                addObjectContextMenu.Closed += closedHandler;
            }

            addObjectContextMenu.Show(this, screenCenter);
        }

        /// <summary>
        /// Searches nodes on all tabs, taking the first whose ObjectID matches. The client
        /// rectangle's top-left is truncated to whole pixels and its size rounded up to at least 1;
        /// for (10.4, 20.7, 99.2, 40.1) the screen rectangle starts at client (10, 20) and is 100
        /// by 41.
        /// </summary>
        public bool TryGetTutorialNodeScreenBounds(int objectId, out Rectangle bounds)
        {
            bounds = Rectangle.Empty;
            var node = graph.Nodes.FirstOrDefault(n => n.nodeObj.ObjectID == objectId);
            if (node == null)
                return false;

            var world = GetNodeClientBounds(node);
            if (world.Width <= 0 || world.Height <= 0)
                return false;

            var topLeft = PointToScreen(new Point((int)world.Left, (int)world.Top));
            bounds = new Rectangle(topLeft.X, topLeft.Y, Math.Max(1, (int)Math.Ceiling(world.Width)), Math.Max(1, (int)Math.Ceiling(world.Height)));
            return true;
        }

        /// <summary>
        /// Returns the band at the bottom of a node, inset 6 pixels from the left, right and bottom
        /// edges. Its height is the smaller of 35 percent of the node height and 70 DPI-scaled
        /// pixels. At 96 dpi a 100-pixel node gets 35, while a 300-pixel node gets 70; at 192 dpi
        /// the cap becomes 140.
        /// </summary>
        public bool TryGetTutorialSimulationControlScreenBounds(int objectId, out Rectangle bounds)
        {
            bounds = Rectangle.Empty;
            var node = graph.Nodes.FirstOrDefault(n => n.nodeObj.ObjectID == objectId);
            if (node == null)
                return false;

            RectangleF world = GetNodeClientBounds(node);
            if (world.Width <= 0 || world.Height <= 0)
                return false;

            float controlHeight = Math.Min(world.Height * 0.35f, 70f * (DeviceDpi / 96f));
            RectangleF controlWorld = new RectangleF(
                world.Left + 6f,
                world.Bottom - controlHeight - 6f,
                Math.Max(1f, world.Width - 12f),
                Math.Max(1f, controlHeight));

            Point topLeft = PointToScreen(new Point((int)controlWorld.Left, (int)controlWorld.Top));
            bounds = new Rectangle(
                topLeft.X,
                topLeft.Y,
                Math.Max(1, (int)Math.Ceiling(controlWorld.Width)),
                Math.Max(1, (int)Math.Ceiling(controlWorld.Height)));
            return true;
        }

        /// <summary>
        /// DpiScale is static and is set before GetNodeBounds so the measured size uses the current
        /// monitor's DPI, which also affects every other node measured afterwards. At zoom 2 with
        /// _viewX of -50, a node at displayX 100 lands at client x 150.
        /// </summary>
        private RectangleF GetNodeClientBounds(NodeVisualBase node)
        {
            NodeVisualBase.DpiScale = DeviceDpi / 96f;
            var size = node.GetNodeBounds(false);
            return new RectangleF(
                node.displayX * zoom + _viewX,
                node.displayY * zoom + _viewY,
                size.Width * zoom,
                size.Height * zoom);
        }

        /// <summary>
        /// Only a null passLatch is handled. A new latch is created, named, positioned at
        /// spawnPoint, given the group under the mouse and the current tab, then handed to the
        /// coordinator; no visual node is built here.
        /// </summary>
        private void ShowToggleLatchWizard(PointF spawnPoint, objToggleLatch passLatch)
        {
            if (passLatch == null)
            {
                var newLatch = new objToggleLatch(PDMApplicationCoordinator.Instance.GetNewObjectVersion());

                if (newLatch == null) { MessageBox.Show("Failed to create Toggle Latch.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }

                // 1. Get the number of latches already in the system
                int latchCount = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objToggleLatch>().Count();

                // 2. Set the Name to be the next sequential number and apply specific prefix
                // Example: "TL1", "TL2", etc.
                newLatch.Name = $"TL{latchCount + 1}";
                newLatch.X = spawnPoint.X;
                newLatch.Y = spawnPoint.Y;
                newLatch.GroupName = MouseGroupName;
                newLatch.OwnerTab = CurrentTab; // Assign to current tab

                // 3. Add to the system
                PDMApplicationCoordinator.Instance.AddObjectToSystem(newLatch);

                return;
            }
        }

        // -------------------------------------
        // Draggable Mini Map Panel (with proper zoom + pan)
        private bool _isDraggingMiniMap = false;
        private RectangleF _currentMiniMapRect; // drawing rectangle in screen coordinates (client)
        private RectangleF _miniMapViewportRect; // viewport indicator inside mini map (screen coords)

        // Constants
        private const float MaxWorldSize = 5000f; // logical world size for mini map scale
        private const float MiniMapScale = 0.15f; // ~15% of control size
        private const int MiniMapWidth = 200;
        /// <summary>
        /// Also used by ShowTutorialAddObjectMenu as the minimum x and y for the menu's anchor
        /// point.
        /// </summary>
        private const int MiniMapPadding = 20;

        // --- CACHED METRICS ---
        private RectangleF _worldBoundsCache;
        private NodeGroup draggingGroup = null;
    }
}
