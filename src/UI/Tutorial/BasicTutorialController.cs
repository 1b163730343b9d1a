/*
 * Guides the user through building and simulating a two-input AND-gated output by showing a
 * floating overlay that walks a fixed list of steps. The controller records the IDs of objects
 * already in the repository. It then watches repository additions and remembers the first new
 * digital inputs, AND gate and power output it sees. Repository, simulation and designer
 * connection events, menu closings and a 300 ms timer all lead to UpdateOverlayAndAdvance, which
 * skips every step whose check passes and then places the overlay beside the current step's
 * target. Start must be called to subscribe and show the overlay, and Dispose, reached through
 * cancel or the overlay closing, unsubscribes and raises TutorialEnded once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using EVLAZA.Core;
using EVLAZA.PDMObjects;

namespace EVLAZA.UI.Tutorial
{
    internal sealed class BasicTutorialController : IDisposable
    {
        private readonly MainForm _mainForm;
        private readonly PDMApplicationCoordinator _coordinator;
        private readonly TutorialTargetResolver _targetResolver;
        private readonly Timer _timer;
        /// <summary>
        /// IDs of objects that existed when the controller was built; Repository_ObjectAdded
        /// ignores these so earlier work is never adopted as a tutorial object.
        /// </summary>
        private readonly HashSet<int> _baselineObjectIds;
        private readonly List<TutorialStep> _steps;
        private TutorialOverlayForm _overlay;
        /// <summary>
        /// Only ever increases, so deleting or undoing work after a step completes does not move
        /// the tutorial backward.
        /// </summary>
        private int _stepIndex;
        /// <summary>
        /// The tracked objects are kept as IDs and looked up again through the repository on every
        /// read by the properties below, so the checks always see the repository's current object.
        /// </summary>
        private int? _firstDigitalInputId;
        private int? _secondDigitalInputId;
        private int? _andGateId;
        private int? _powerOutputId;
        /// <summary>
        /// While either menu flag is set, both overlay update methods return early and the overlay
        /// stays hidden.
        /// </summary>
        private bool _designerContextMenuOpen;
        private bool _mainMenuOpen;
        private bool _disposed;

        public BasicTutorialController(MainForm mainForm)
        {
            _mainForm = mainForm;
            _coordinator = PDMApplicationCoordinator.Instance;
            _targetResolver = new TutorialTargetResolver(mainForm);
            // The snapshot is taken here, but ObjectAdded is only subscribed in Start, so objects
            // added between construction and Start are neither baseline nor tracked.
            _baselineObjectIds = _coordinator.Repository.GetAll().Select(obj => obj.ObjectID).ToHashSet();
            _steps = BuildSteps();
            // Polling is needed because some step checks, such as whether a wizard form is visible
            // or its pin label text, change without raising any event this controller handles.
            _timer = new Timer { Interval = 300 };
            _timer.Tick += (_, _) => UpdateOverlayAndAdvance();
        }

        /// <summary>
        /// False before Start and after Dispose, and also false once the overlay form itself has
        /// been disposed.
        /// </summary>
        public bool IsRunning => !_disposed && _overlay != null && !_overlay.IsDisposed;

        public event EventHandler TutorialEnded;

        public void Start()
        {
            // A second Start while running only raises the overlay, which avoids subscribing every
            // handler twice.
            if (IsRunning)
            {
                _overlay?.BringToFront();
                return;
            }

            _coordinator.Repository.ObjectAdded += Repository_ObjectAdded;
            _coordinator.SimulationService.SimulationStarted += Simulation_Changed;
            _coordinator.SimulationService.SimulationStopped += Simulation_Changed;
            _coordinator.SimulationService.SimulationTicked += Simulation_Changed;
            _coordinator.SimulationService.SimulationReset += Simulation_Changed;
            _coordinator.SimulationService.Stimuli.StimulusChanged += Simulation_Changed;
            _mainForm.TutorialDesigner.TutorialConnectionChanged += Designer_TutorialConnectionChanged;
            _mainForm.TutorialDesigner.TutorialContextMenuOpened += Designer_TutorialContextMenuOpened;
            _mainForm.TutorialDesigner.TutorialContextMenuClosed += Designer_TutorialContextMenuClosed;
            _mainForm.TutorialMainMenuOpened += MainForm_TutorialMainMenuOpened;
            _mainForm.TutorialMainMenuClosed += MainForm_TutorialMainMenuClosed;
            _mainForm.Move += MainForm_PositionChanged;
            _mainForm.Resize += MainForm_PositionChanged;

            _overlay = new TutorialOverlayForm();
            _overlay.CancelRequested += Overlay_CancelRequested;
            // Closing the overlay by any route disposes the controller; the _disposed guard in
            // Dispose makes the nested call from its own Close a no-op.
            _overlay.FormClosed += (_, _) => Dispose();
            _overlay.Show(_mainForm);
            _timer.Start();
            // Evaluates at once rather than waiting for the first tick. For example, if a
            // frmWizDigitalInput wizard is already visible, the first step completes immediately.
            UpdateOverlayAndAdvance();
        }

        public void BringForward()
        {
            if (IsRunning)
            {
                _overlay?.Show();
                _overlay?.BringToFront();
                UpdateOverlayAndAdvance();
            }
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            // Set before the overlay is closed, because Close raises FormClosed, which calls
            // Dispose again and must hit the guard above.
            _disposed = true;
            _timer.Stop();
            _timer.Dispose();
            _coordinator.Repository.ObjectAdded -= Repository_ObjectAdded;
            _coordinator.SimulationService.SimulationStarted -= Simulation_Changed;
            _coordinator.SimulationService.SimulationStopped -= Simulation_Changed;
            _coordinator.SimulationService.SimulationTicked -= Simulation_Changed;
            _coordinator.SimulationService.SimulationReset -= Simulation_Changed;
            _coordinator.SimulationService.Stimuli.StimulusChanged -= Simulation_Changed;
            _mainForm.TutorialDesigner.TutorialConnectionChanged -= Designer_TutorialConnectionChanged;
            _mainForm.TutorialDesigner.TutorialContextMenuOpened -= Designer_TutorialContextMenuOpened;
            _mainForm.TutorialDesigner.TutorialContextMenuClosed -= Designer_TutorialContextMenuClosed;
            _mainForm.TutorialMainMenuOpened -= MainForm_TutorialMainMenuOpened;
            _mainForm.TutorialMainMenuClosed -= MainForm_TutorialMainMenuClosed;
            _mainForm.Move -= MainForm_PositionChanged;
            _mainForm.Resize -= MainForm_PositionChanged;

            if (_overlay != null)
            {
                _overlay.CancelRequested -= Overlay_CancelRequested;
                if (!_overlay.IsDisposed)
                    _overlay.Close();
            }

            // Raised exactly once per controller, whether the tutorial ended by cancel, by the
            // overlay closing, or by an outside Dispose call.
            TutorialEnded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Step checks are lambdas evaluated on every update, and most also accept evidence of
        /// later progress. A user who is ahead therefore skips several steps in one pass. The last
        /// step's check is always false, so it acts as a resting state.
        /// </summary>
        private List<TutorialStep> BuildSteps()
        {
            return new List<TutorialStep>
            {
                new(
                    "Basic Tutorial",
                    "We'll build a simple safety-style circuit: two Digital Inputs feed an AND Gate, and the gate controls a Power Output. In simulation, the output only turns on when both inputs are HIGH. Start by right-clicking the canvas, then choose Inputs / Outputs > Add Digital Input.",
                    () => IsActiveForm("frmWizDigitalInput") || TutorialValidation.IsCompletedDigitalInput(FirstDigitalInput),
                    () => _targetResolver.CanvasCenter()),

                new(
                    "Pick Input 1 Pin",
                    "In the Digital Input wizard, use Select Pin and choose any available input pin. Leave the default digital settings alone.",
                    () => ActiveWizardHasSelectedPin("frmWizDigitalInput") || TutorialValidation.IsCompletedDigitalInput(FirstDigitalInput),
                    () => _targetResolver.ActiveFormControl("btnSelectPin", "lblSelectedPinInfo")),

                new(
                    "Create Input 1",
                    "Press Create to add the first Digital Input to the design.",
                    () => TutorialValidation.IsCompletedDigitalInput(FirstDigitalInput),
                    () => _targetResolver.ActiveFormControl("btnFinish")),

                new(
                    "Create Digital Input 2",
                    "Add a second Digital Input the same way. This one will become the B side of the AND gate.",
                    () => TutorialValidation.IsCompletedDigitalInput(FirstDigitalInput)
                        && (IsActiveForm("frmWizDigitalInput") || TutorialValidation.IsCompletedDigitalInput(SecondDigitalInput)),
                    () => _targetResolver.CanvasCenter()),

                new(
                    "Pick Input 2 Pin",
                    "Choose a different available input pin for the second Digital Input.",
                    () => ActiveWizardHasSelectedPin("frmWizDigitalInput") || TutorialValidation.IsCompletedDigitalInput(SecondDigitalInput),
                    () => _targetResolver.ActiveFormControl("btnSelectPin", "lblSelectedPinInfo")),

                new(
                    "Create Input 2",
                    "Press Create to add the second Digital Input.",
                    () => TutorialValidation.IsCompletedDigitalInput(SecondDigitalInput),
                    () => _targetResolver.ActiveFormControl("btnFinish")),

                new(
                    "Add AND Gate",
                    "Right-click the canvas, open Logic, then choose Add AND Gate. The helper creates the A and B inputs for us.",
                    () => AndGate != null,
                    () => _targetResolver.CanvasCenter()),

                new(
                    "Create Power Output",
                    "Right-click the canvas, choose Inputs / Outputs, then Add Power Output. This is what the AND gate will control.",
                    () => IsActiveForm("frmWizPowerOutput") || TutorialValidation.IsValidPowerOutput(PowerOutput),
                    () => _targetResolver.CanvasCenter()),

                new(
                    "Pick Output Pin",
                    "In the Power Output wizard, use Select Pin and choose an available output pin. Keep the output as OnOff and TriggerDriven.",
                    () => ActiveWizardHasSelectedPin("frmWizPowerOutput") || TutorialValidation.IsValidPowerOutput(PowerOutput),
                    () => _targetResolver.ActiveFormControl("btnSelectPin", "lblSelectedPinInfo")),

                new(
                    "Create Output",
                    "Press Create to add the Power Output.",
                    () => TutorialValidation.IsValidPowerOutput(PowerOutput),
                    () => _targetResolver.ActiveFormControl("btnFinish")),

                new(
                    "Wire Input 1 To A",
                    "Drag from the State output on the first Digital Input to the A input on the AND Gate.",
                    () => TutorialValidation.IsLogicInputConnected(AndGate, "A", FirstDigitalInput, "State"),
                    () => _targetResolver.Node(FirstDigitalInput)),

                new(
                    "Wire Input 2 To B",
                    "Drag from the State output on the second Digital Input to the B input on the AND Gate.",
                    () => TutorialValidation.IsLogicInputConnected(AndGate, "B", SecondDigitalInput, "State"),
                    () => _targetResolver.Node(SecondDigitalInput)),

                new(
                    "Wire Gate To Output",
                    "Drag from the AND Gate output to the Power Output trigger input.",
                    () => TutorialValidation.IsPowerOutputConnected(PowerOutput, AndGate, "Output"),
                    () => _targetResolver.Node(AndGate)),

                new(
                    "Enable Simulation",
                    "Open the PDM Menu at the top of the main form, then enable Simulation Mode. The status bar will show SIM when the offline simulator is running.",
                    () => _coordinator.SimulationService.Enabled,
                    () => _targetResolver.CanvasCenter()),

                new(
                    "Set Input 1 High",
                    "Use the SIM control at the bottom of the first Digital Input node and click HIGH.",
                    () => TutorialValidation.IsDigitalStimulusHigh(_coordinator.SimulationService.Stimuli, FirstDigitalInput),
                    () => _targetResolver.NodeSimulationControl(FirstDigitalInput)),

                new(
                    "Set Input 2 High",
                    "Now click HIGH on the second Digital Input. With both inputs high, the AND Gate should turn the Power Output on.",
                    () => TutorialValidation.IsSimulationSucceeded(_coordinator.SimulationService.Stimuli, FirstDigitalInput, SecondDigitalInput, PowerOutput),
                    () => _targetResolver.NodeSimulationControl(SecondDigitalInput)),

                new(
                    "Tutorial Complete",
                    "Nice. You built a two-input AND-gated output and proved it in simulation. You can keep experimenting or cancel this guide to close it.",
                    () => false,
                    () => _targetResolver.Node(PowerOutput))
            };
        }

        /// <summary>
        /// Each property returns null until its ID has been captured in Repository_ObjectAdded.
        /// </summary>
        private objDigitalInput FirstDigitalInput => GetObject<objDigitalInput>(_firstDigitalInputId);
        private objDigitalInput SecondDigitalInput => GetObject<objDigitalInput>(_secondDigitalInputId);
        private objLogicBlock AndGate => GetObject<objLogicBlock>(_andGateId);
        private objPowerOutput PowerOutput => GetObject<objPowerOutput>(_powerOutputId);

        private T GetObject<T>(int? objectId) where T : PDMobjBaseClass
        {
            if (!objectId.HasValue)
                return null;

            // The as cast yields null when the stored object is not a T, so a check receives null
            // instead of throwing.
            return _coordinator.Repository.GetById(objectId.Value) as T;
        }

        /// <summary>
        /// Assigns each new object to the first empty tutorial slot it fits, then re-evaluates
        /// progress. Example: with baseline {1,2}, adding input 7 sets the first input, input 9
        /// sets the second, and input 11 matches no case and is ignored.
        /// </summary>
        private void Repository_ObjectAdded(object sender, PDMObjectEventArgs e)
        {
            // Pre-existing objects are skipped, which keeps re-added or loaded objects from taking
            // a tutorial slot.
            if (_baselineObjectIds.Contains(e.PDMObject.ObjectID))
                return;

            switch (e.PDMObject)
            {
                case objDigitalInput input when !_firstDigitalInputId.HasValue:
                    _firstDigitalInputId = input.ObjectID;
                    break;
                // Reached for a digital input only when the first case failed on its guard,
                // meaning the first ID already has a value, so reading Value here cannot throw.
                case objDigitalInput input when !_secondDigitalInputId.HasValue && input.ObjectID != _firstDigitalInputId.Value:
                    _secondDigitalInputId = input.ObjectID;
                    break;
                // A logic block is adopted only if TutorialValidation accepts it as the basic AND
                // gate; other blocks leave the slot empty for a later one.
                case objLogicBlock gate when !_andGateId.HasValue && TutorialValidation.IsBasicAndGate(gate):
                    _andGateId = gate.ObjectID;
                    break;
                case objPowerOutput output when !_powerOutputId.HasValue:
                    _powerOutputId = output.ObjectID;
                    break;
            }

            UpdateOverlayAndAdvance();
        }

        private void Simulation_Changed(object sender, EventArgs e)
        {
            UpdateOverlayAndAdvance();
        }

        private void Designer_TutorialConnectionChanged(object sender, EventArgs e)
        {
            UpdateOverlayAndAdvance();
        }

        /// <summary>
        /// Move and Resize only reposition the overlay and do not re-check step completion.
        /// </summary>
        private void MainForm_PositionChanged(object sender, EventArgs e)
        {
            UpdateOverlayOnly();
        }

        /// <summary>
        /// Hides the overlay and sets the flag so the timer and other events do not show it again
        /// while the menu is open.
        /// </summary>
        private void Designer_TutorialContextMenuOpened(object sender, EventArgs e)
        {
            _designerContextMenuOpen = true;
            if (_overlay != null && !_overlay.IsDisposed)
                _overlay.Hide();
        }

        private void Designer_TutorialContextMenuClosed(object sender, EventArgs e)
        {
            _designerContextMenuOpen = false;
            ResumeOverlayAfterMenu();
        }

        private void MainForm_TutorialMainMenuOpened(object sender, EventArgs e)
        {
            _mainMenuOpen = true;
            if (_overlay != null && !_overlay.IsDisposed)
                _overlay.Hide();
        }

        private void MainForm_TutorialMainMenuClosed(object sender, EventArgs e)
        {
            _mainMenuOpen = false;
            ResumeOverlayAfterMenu();
        }

        /// <summary>
        /// Shows the overlay again only when both menus are closed. For example, if the main menu
        /// closes while the designer context menu is still open, the overlay stays hidden.
        /// </summary>
        private void ResumeOverlayAfterMenu()
        {
            if (_disposed || _overlay == null || _overlay.IsDisposed)
                return;

            if (_designerContextMenuOpen || _mainMenuOpen)
                return;

            _overlay.Show();
            UpdateOverlayAndAdvance();
        }

        private void Overlay_CancelRequested(object sender, EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// Clamped to the last step so an index at the end of the list never goes out of range.
        /// </summary>
        private TutorialStep CurrentStep => _steps[Math.Min(_stepIndex, _steps.Count - 1)];

        private void UpdateOverlayAndAdvance()
        {
            if (_disposed || _overlay == null || _overlay.IsDisposed)
                return;

            if (_designerContextMenuOpen || _mainMenuOpen)
                return;

            // Stops before the final step and at the first incomplete one. Example: after creating
            // input 1, steps 0 to 2 pass, and step 3 stops the loop until a wizard is visible
            // again or input 2 exists.
            while (_stepIndex < _steps.Count - 1 && CurrentStep.IsComplete())
                _stepIndex++;

            UpdateOverlayOnly();
        }

        private void UpdateOverlayOnly()
        {
            if (_disposed || _overlay == null || _overlay.IsDisposed)
                return;

            if (_designerContextMenuOpen || _mainMenuOpen)
                return;

            var step = CurrentStep;
            var positioningForm = ResolvePositioningForm();
            _overlay.UpdateStep(step);
            // Topmost only when placed against another form, such as a wizard, so it stays above
            // that form. Over the main form alone it is not topmost.
            _overlay.TopMost = !ReferenceEquals(positioningForm, _mainForm);
            // The target is resolved on each update, so the overlay follows controls and nodes
            // that moved or appeared since the last tick.
            _overlay.PositionNear(step.ResolveTarget(), positioningForm);
            _overlay.BringToFront();
        }

        /// <summary>
        /// Prefers the active form, then the most recently opened visible form that is neither the
        /// main form nor an overlay, and falls back to the main form.
        /// </summary>
        private Form ResolvePositioningForm()
        {
            var activeForm = Form.ActiveForm;
            if (IsPositioningForm(activeForm))
                return activeForm;

            // Application.OpenForms lists forms in opening order, so walking backward finds the
            // newest candidate first.
            for (var i = Application.OpenForms.Count - 1; i >= 0; i--)
            {
                var form = Application.OpenForms[i];
                if (form != null && IsPositioningForm(form))
                    return form;
            }

            return _mainForm;
        }

        private bool IsPositioningForm(Form form)
        {
            return form != null
                && !ReferenceEquals(form, _overlay)
                && !ReferenceEquals(form, _mainForm)
                && form is not TutorialOverlayForm
                && !form.IsDisposed
                && form.Visible;
        }

        /// <summary>
        /// True when any visible open form has this Name, case-insensitively, whether or not it has
        /// focus.
        /// </summary>
        private bool IsActiveForm(string formName)
        {
            return FindVisibleForm(formName) != null;
        }

        /// <summary>
        /// A pin counts as selected when the wizard's lblSelectedPinInfo label is non-blank and
        /// lacks the text PIN NOT SET in any casing. A missing label, or one that is not a Label,
        /// gives false.
        /// </summary>
        private bool ActiveWizardHasSelectedPin(string formName)
        {
            var wizard = FindVisibleForm(formName);
            if (wizard == null)
                return false;

            if (FindControl(wizard, "lblSelectedPinInfo") is Label pinInfo)
                return !string.IsNullOrWhiteSpace(pinInfo.Text)
                    && pinInfo.Text.IndexOf("PIN NOT SET", StringComparison.OrdinalIgnoreCase) < 0;

            return false;
        }

        /// <summary>
        /// Searches newest forms first and skips overlay forms, so a tutorial overlay that shares
        /// the name can never match.
        /// </summary>
        private static Form FindVisibleForm(string formName)
        {
            for (var i = Application.OpenForms.Count - 1; i >= 0; i--)
            {
                var form = Application.OpenForms[i];
                if (form != null
                    && !form.IsDisposed
                    && form.Visible
                    && form is not TutorialOverlayForm
                    && string.Equals(form.Name, formName, StringComparison.OrdinalIgnoreCase))
                {
                    return form;
                }
            }

            return null;
        }

        /// <summary>
        /// Depth-first search that checks the root before its children and returns the first match
        /// in control-collection order, or null.
        /// </summary>
        private static Control FindControl(Control root, string name)
        {
            if (string.Equals(root.Name, name, StringComparison.OrdinalIgnoreCase))
                return root;

            foreach (Control child in root.Controls)
            {
                var found = FindControl(child, name);
                if (found != null)
                    return found;
            }

            return null;
        }
    }

    /// <summary>
    /// Borderless, kept out of the taskbar and positioned manually by PositionNear. It draws its
    /// own border and a highlight around the current target.
    /// </summary>
    internal sealed class TutorialOverlayForm : Form
    {
        private readonly Label _titleLabel;
        private readonly Label _bodyLabel;
        private readonly Button _cancelButton;
        private readonly FlowLayoutPanel _buttonPanel;
        /// <summary>
        /// Kept in screen coordinates for OnPaint, which converts it to this form's local
        /// coordinates.
        /// </summary>
        private Rectangle? _targetBounds;
        /// <summary>
        /// DPI factor of the owner form, set in PositionNear; every Scale call multiplies by it.
        /// </summary>
        private float _scale = 1f;

        public TutorialOverlayForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            BackColor = Color.FromArgb(36, 39, 46);
            ForeColor = Color.White;
            DoubleBuffered = true;
            TopMost = false;

            _titleLabel = new Label
            {
                AutoSize = false,
                Font = new Font("Segoe UI", 10.5f, FontStyle.Bold),
                ForeColor = Color.White,
                Dock = DockStyle.Top
            };

            _bodyLabel = new Label
            {
                AutoSize = false,
                Font = new Font("Segoe UI", 9.0f, FontStyle.Regular),
                ForeColor = Color.FromArgb(235, 235, 235),
                Dock = DockStyle.Top
            };

            _buttonPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom,
                FlowDirection = FlowDirection.RightToLeft,
                WrapContents = false,
                Padding = new Padding(0),
                Margin = new Padding(0)
            };

            _cancelButton = CreateButton("Cancel Tutorial");
            _buttonPanel.Controls.Add(_cancelButton);

            // Added in reverse of visual order, because WinForms docks the last-added control
            // first; the title ends up on top, the body below it and the buttons at the bottom.
            Controls.Add(_buttonPanel);
            Controls.Add(_bodyLabel);
            Controls.Add(_titleLabel);

            Width = Scale(390);
            Height = Scale(190);
            RecalculateSize();
        }

        public event EventHandler CancelRequested;

        public void UpdateStep(TutorialStep step)
        {
            _titleLabel.Text = step.Title;
            _bodyLabel.Text = step.Body;
            RecalculateSize();
        }

        /// <summary>
        /// Places the overlay beside the target in screen coordinates and keeps it within the
        /// owner's screen working area. A target with zero height is treated as a line: the overlay
        /// is centred above it, or moved below if that crosses the top. Any other target gets the
        /// overlay to its right, or to its left if the right side overflows.
        /// </summary>
        public void PositionNear(Rectangle? targetBounds, Form owner)
        {
            _targetBounds = targetBounds;
            // Never below 1, so at 144 DPI the factor is 1.5 and the gap becomes 21 pixels, while
            // at 96 DPI or lower it stays at 14.
            _scale = Math.Max(1f, owner.DeviceDpi / 96f);
            RecalculateSize();
            var workingArea = Screen.FromControl(owner).WorkingArea;

            Point location;
            if (targetBounds.HasValue)
            {
                var target = targetBounds.Value;
                var gap = Scale(14);
                if (target.Height <= 0)
                {
                    location = new Point(
                        target.Left + Math.Max(0, (target.Width - Width) / 2),
                        target.Top - Height - gap);

                    if (location.Y < workingArea.Top)
                        location.Y = target.Top + gap;
                }
                else
                {
                    location = new Point(target.Right + gap, target.Top);

                    // Example: a target at X 1700 with width 100 puts the overlay at 1814; a
                    // 390-wide overlay would pass a 1920 edge, so it moves to 1700 - 390 - 14 =
                    // 1296.
                    if (location.X + Width > workingArea.Right)
                        location.X = target.Left - Width - gap;
                }

                // Final clamping into the working area. The top check runs last, so an overlay
                // taller than the area keeps its top edge visible.
                if (location.X < workingArea.Left)
                    location.X = workingArea.Left + gap;
                if (location.X + Width > workingArea.Right)
                    location.X = workingArea.Right - Width - gap;
                if (location.Y + Height > workingArea.Bottom)
                    location.Y = workingArea.Bottom - Height - gap;
                if (location.Y < workingArea.Top)
                    location.Y = workingArea.Top + gap;
            }
            else
            {
                // Without a target, the overlay is centred horizontally on the owner but at least
                // 20 pixels in, and a quarter of the way down but at least 60 pixels.
                location = new Point(owner.Left + Math.Max(20, (owner.Width - Width) / 2), owner.Top + Math.Max(60, owner.Height / 4));
            }

            Location = location;
            // Repaints so the highlight rectangle reflects the new target and location.
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using var borderPen = new Pen(Color.FromArgb(255, 185, 70), 2 * _scale);
            // Inset by 1 and shrunk by 3 so a 2-pixel pen stays inside the form's edges.
            e.Graphics.DrawRectangle(borderPen, new Rectangle(1, 1, Width - 3, Height - 3));

            if (_targetBounds.HasValue)
            {
                using var highlightPen = new Pen(Color.FromArgb(255, 185, 70), 3 * _scale);
                var target = _targetBounds.Value;
                var localBounds = new Rectangle(target.Left - Left, target.Top - Top, target.Width, target.Height);

                // The highlight is drawn only where the target overlaps this form, such as when
                // clamping pushed the overlay over the target.
                if (ClientRectangle.IntersectsWith(localBounds))
                {
                    e.Graphics.DrawRectangle(highlightPen, localBounds);
                }
            }
        }

        /// <summary>
        /// Showing or raising the overlay does not take focus away from the main form or an open
        /// wizard.
        /// </summary>
        protected override bool ShowWithoutActivation => true;

        private Button CreateButton(string text)
        {
            var button = new Button
            {
                Text = text,
                AutoSize = false,
                FlatStyle = FlatStyle.Flat,
                BackColor = Color.FromArgb(54, 60, 72),
                ForeColor = Color.White
            };
            button.FlatAppearance.BorderColor = Color.FromArgb(95, 105, 125);
            button.Click += (_, _) => CancelRequested?.Invoke(this, EventArgs.Empty);
            return button;
        }

        /// <summary>
        /// Width is the larger of 390 scaled and the button row plus padding. The body height comes
        /// from word-wrapped measurement, with a minimum of 70 scaled. Example at scale 1: width
        /// 390, text width 362, a 48-pixel body becomes 70, and height is 28 + 24 + 70 + 36 = 158.
        /// </summary>
        private void RecalculateSize()
        {
            ApplyScaledLayout();
            using var graphics = CreateGraphics();
            var rowWidth = GetVisibleButtonRowWidth();
            Width = Math.Max(Scale(390), rowWidth + Padding.Horizontal + Scale(8));
            var textWidth = Math.Max(Scale(240), Width - Padding.Horizontal);
            var size = new Size(textWidth, 0);
            var measured = TextRenderer.MeasureText(graphics, _bodyLabel.Text, _bodyLabel.Font, size, TextFormatFlags.WordBreak);
            _bodyLabel.Height = Math.Max(Scale(70), measured.Height + Scale(10));
            Height = Padding.Vertical + _titleLabel.Height + _bodyLabel.Height + _buttonPanel.Height;
        }

        /// <summary>
        /// Recomputed on every resize because _scale can change whenever PositionNear sees an owner
        /// with a different DPI.
        /// </summary>
        private void ApplyScaledLayout()
        {
            Padding = new Padding(Scale(14));
            _titleLabel.Height = Scale(24);
            _buttonPanel.Height = Scale(36);
            _cancelButton.Height = Scale(28);
            _cancelButton.Margin = new Padding(Scale(6), Scale(3), 0, Scale(3));

            var measured = TextRenderer.MeasureText(_cancelButton.Text, _cancelButton.Font);
            // The button fits its text plus 22 scaled pixels, but is never narrower than 48
            // scaled.
            _cancelButton.Width = Math.Max(Scale(48), measured.Width + Scale(22));
        }

        private int GetVisibleButtonRowWidth()
        {
            var width = 0;
            foreach (Control control in _buttonPanel.Controls)
            {
                // Hidden buttons add nothing, so the overlay's minimum width tracks only the
                // visible buttons.
                if (control.Visible)
                    width += control.Width + control.Margin.Horizontal;
            }

            return width;
        }

        private int Scale(int value)
        {
            // Math.Round rounds halves to even here. For example, 14 at scale 1.25 gives 17.5,
            // which becomes 18.
            return (int)Math.Round(value * _scale);
        }
    }

    /// <summary>
    /// Immutable description of one tutorial step. Its two delegates are called again on every
    /// overlay update, so they always see the current repository and UI state.
    /// </summary>
    internal sealed class TutorialStep
    {
        public TutorialStep(string title, string body, Func<bool> isComplete, Func<Rectangle?> resolveTarget)
        {
            Title = title;
            Body = body;
            IsComplete = isComplete;
            ResolveTarget = resolveTarget;
        }

        public string Title { get; }
        public string Body { get; }
        public Func<bool> IsComplete { get; }
        public Func<Rectangle?> ResolveTarget { get; }
    }
}
