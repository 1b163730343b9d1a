/*
 * Shows a connector pin map in a dialog, coloured by what each pin does, with a list of pins and
 * details for the pin nearest the mouse. On Load the pin-to-category and pin-to-text maps are
 * built once from PinsController and the repository's power output and input objects. The header
 * and list are then drawn into one bitmap shown by the picture box. A 30 ms timer polls the stored
 * mouse position and redraws only when the nearest pin changes. The filter checkboxes choose which
 * categories are drawn, and every redraw reads them again.
 */
using EVLAZA.Core;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;
using EVLAZA.UI.VisualElements;

namespace EVLAZA
{
    public class frmInteractiveHeader : Form
    {
        // ─────────────────────────────────────────────────────────────────
        // Rendering state
        // ─────────────────────────────────────────────────────────────────
        private Bitmap? bmp;
        /// <summary>
        /// Draws into bmp; it is created in Load, so it is null until then, and every drawing
        /// method uses it with the null-forgiving operator.
        /// </summary>
        private Graphics? g;
        private RectangleF connectorArea;
        private RectangleF listArea;
        /// <summary>
        /// Ratio of the picture box width to 666, the width the designer gives picPins; it scales
        /// the connector drawing and its height.
        /// </summary>
        private float _displayScale = 1.0f;

        // ─────────────────────────────────────────────────────────────────
        // Data model
        // pinName  → HeaderPinCategory (visual color key)
        // ─────────────────────────────────────────────────────────────────
        private readonly Dictionary<string, HeaderPinCategory> _pinCategories
            = new(StringComparer.OrdinalIgnoreCase);

        // pinName → pre-built tooltip/list string shown in the info panel
        // Example: "F1 | <pin naming> | Power Output: "<name>""
        private readonly Dictionary<string, string> _pinTooltipText
            = new(StringComparer.OrdinalIgnoreCase);

        // ─────────────────────────────────────────────────────────────────
        // Hover / UI state
        // ─────────────────────────────────────────────────────────────────
        private Point _currentMouseLocation;
        /// <summary>
        /// Set by MouseMove and cleared by MouseLeave; the timer does nothing while this is false.
        /// </summary>
        private bool _mouseIsOverControl = false;
        private System.Windows.Forms.Timer _uiUpdateTimer = null!;
        /// <summary>
        /// Starts as an empty string rather than null, so a first nearest-pin result of null still
        /// counts as a change and causes one redraw.
        /// </summary>
        private string? _lastHoveredPin = string.Empty;

        public frmInteractiveHeader()
        {
            InitializeComponent();

            // The timer is created here but started only at the end of Load, after the bitmap and
            // areas exist.
            _uiUpdateTimer = new System.Windows.Forms.Timer();
            _uiUpdateTimer.Interval = 30;
            _uiUpdateTimer.Tick += UiUpdateTimer_Tick;

            // MouseLeave is wired here, while MouseMove is wired in InitializeComponent.
            this.picPins.MouseLeave += picPins_MouseLeave;
        }

        // ─────────────────────────────────────────────────────────────────
        // Load
        // ─────────────────────────────────────────────────────────────────
        private void frmInteractiveHeader_Load(object sender, EventArgs e)
        {
            // Must run before the first DrawAll, which reads both pin maps.
            BuildPinCategoryMap();

            // Math.Max keeps the bitmap at least 1x1, because a Bitmap cannot be built with a zero
            // size. The bitmap is sized once here and is not rebuilt afterwards.
            bmp = new Bitmap(Math.Max(1, picPins.Width), Math.Max(1, picPins.Height));
            g = Graphics.FromImage(bmp);

            g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Low;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighSpeed;

            // The picture box shows this bitmap directly, so later drawing changes it in place and
            // DrawAll must call Invalidate.
            picPins.Image = bmp;

            _displayScale = picPins.Width / 666f;
            // Worked example with the designer size 666x499: scale is 1, the connector band is 193
            // high, barH is 200, and listArea spans y 200 to 499, which is 299 high. The 7 px
            // margin is not scaled.
            float connectorH = 193f * _displayScale;
            float margin = 7f;
            float barH = connectorH + margin;

            connectorArea = new RectangleF(0, 0, picPins.Width, connectorH);
            listArea = new RectangleF(0, barH, picPins.Width, picPins.Height - barH);

            DrawAll(null);
            _uiUpdateTimer.Start();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The timer is stopped before g and bmp are disposed, so no tick can draw on a
            // disposed Graphics.
            _uiUpdateTimer.Stop();
            _uiUpdateTimer.Dispose();
            g?.Dispose();
            bmp?.Dispose();
            base.OnFormClosing(e);
        }

        // ─────────────────────────────────────────────────────────────────
        // Build the pin → category lookup from live PDMObject repository
        //
        // PASS 1 — Always-Active: one pass over ALL physical pins.
        //   Pins with pinType == PinType.SpecialSignal are categorised by
        //   MENaming keyword match; "NC" pins stay unused.
        //
        // PASS 2 — Assignable: one pass per repo object type.
        // ─────────────────────────────────────────────────────────────────
        private void BuildPinCategoryMap()
        {
            // Both maps are cleared first, so a rebuild starts fresh; keys compare without regard
            // to case.
            _pinCategories.Clear();
            _pinTooltipText.Clear();

            var pinsController = PinsController.Instance;

            // ── Pass 1: Always-Active pins ────────────────────────────────
            var allPins = pinsController.GetPins();
            foreach (var pin in allPins)
            {
                // Every physical pin first gets the Unused category and a default "name |
                // MENaming" text, which pass 2 may overwrite.
                string fullName = $"{pin.ConnectorName}{pin.PinNumber}";
                _pinCategories[fullName] = HeaderPinCategory.Unused;
                _pinTooltipText[fullName] = $"{fullName} | {pin.MENaming}";

                // Only pins whose type is PDMPinsType.Unknown are classified by keyword; any other
                // type stays Unused.
                if (pin.pinType != PDMPinsType.Unknown) continue;

                string menName = pin.MENaming ?? string.Empty;
                if (menName.Equals("NC", StringComparison.OrdinalIgnoreCase)) continue;

                // The keyword checks run in order and the first match wins. For example, "CAN_GND"
                // becomes Ground and "IGN_12V" becomes Ignition.
                if (menName.IndexOf("GND", StringComparison.OrdinalIgnoreCase) >= 0
                 || menName.IndexOf("Ground", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    _pinCategories[fullName] = HeaderPinCategory.AlwaysActive_Ground;
                }
                else if (menName.IndexOf("IGN", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    _pinCategories[fullName] = HeaderPinCategory.AlwaysActive_Ignition;
                }
                else if (menName.IndexOf("CAN", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    _pinCategories[fullName] = HeaderPinCategory.AlwaysActive_CAN;
                }
                else if (menName.IndexOf("5V", StringComparison.OrdinalIgnoreCase) >= 0
                      || menName.IndexOf("12V", StringComparison.OrdinalIgnoreCase) >= 0
                      || menName.IndexOf("ACC", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    _pinCategories[fullName] = HeaderPinCategory.AlwaysActive_Supply;
                }
            }

            // ── Pass 2: Assignable PDM objects ────────────────────────────
            var repo = PDMApplicationCoordinator.Instance.Repository;

            // Pass 2 runs after pass 1 and overwrites it. Among the object types, the later loop
            // wins, so a pin used by both a power output and a frequency input ends up as
            // FreqInput.
            foreach (var pwrOut in repo.GetObjectsOfType<objPowerOutput>())
            {
                // Keys here are trimmed, while pass 1 keys are not. A key that matches no physical
                // pin name is stored but never listed, because the list walks PinsController pins.
                string? pin = NormalizePin(pwrOut.OutputPin);
                if (IsRealPin(pin))
                {
                    _pinCategories[pin!] = HeaderPinCategory.PowerOutput;
                    _pinTooltipText[pin!] = BuildTooltip(pin!, "Power Output", pwrOut.Name);
                }
            }

            foreach (var dIn in repo.GetObjectsOfType<objDigitalInput>())
            {
                string? pin = NormalizePin(dIn.SourcePin);
                if (IsRealPin(pin))
                {
                    _pinCategories[pin!] = HeaderPinCategory.DigitalInput;
                    _pinTooltipText[pin!] = BuildTooltip(pin!, "Digital Input", dIn.Name);
                }
            }

            foreach (var aIn in repo.GetObjectsOfType<objAnalogInput>())
            {
                string? pin = NormalizePin(aIn.SourcePin);
                if (IsRealPin(pin))
                {
                    _pinCategories[pin!] = HeaderPinCategory.AnalogInput;
                    _pinTooltipText[pin!] = BuildTooltip(pin!, "Analog Input", aIn.Name);
                }
            }

            foreach (var fIn in repo.GetObjectsOfType<objFreqInput>())
            {
                string? pin = NormalizePin(fIn.SourcePin);
                if (IsRealPin(pin))
                {
                    _pinCategories[pin!] = HeaderPinCategory.FreqInput;
                    _pinTooltipText[pin!] = BuildTooltip(pin!, "Freq Input", fIn.Name);
                }
            }
        }

        /// <summary>
        /// Returns null if the pin is empty or whitespace, otherwise the trimmed pin name.
        /// </summary>
        private static string? NormalizePin(string? pinName)
        {
            // A null, empty or whitespace-only name becomes null. Any other name is returned with
            // surrounding whitespace removed.
            if (string.IsNullOrWhiteSpace(pinName)) return null;
            return pinName.Trim();
        }

        private static bool IsRealPin(string? pinName)
        {
            if (string.IsNullOrWhiteSpace(pinName)) return false;
            // Besides blank names, rejects exactly "0" and "-"; callers pass the result of
            // NormalizePin, so the value is already trimmed.
            return pinName != "0" && pinName != "-";
        }

        private string BuildTooltip(string pinID, string roleLabel, string userName)
        {
            // If the pin is not found, its MENaming part is empty, giving text such as "F1 |  |
            // Digital Input".
            var rwPin = PinsController.Instance.GetPinbyConnectionPinName(pinID);
            string bosch = rwPin?.MENaming ?? string.Empty;
            // An empty object name leaves only the role label. Otherwise the name is quoted after
            // a colon, as in Power Output: "Pump".
            string roleStr = string.IsNullOrWhiteSpace(userName)
                ? roleLabel
                : $"{roleLabel}: \"{userName}\"";
            return $"{pinID} | {bosch} | {roleStr}";
        }

        // ─────────────────────────────────────────────────────────────────
        // Build the set of HeaderPinCategory values the user wants visible
        // ─────────────────────────────────────────────────────────────────
        private HashSet<HeaderPinCategory> BuildVisibleCategories()
        {
            // The Unused category is never added, so unassigned pins are never shown as visible.
            var visible = new HashSet<HeaderPinCategory>();

            // One checkbox controls all four always-active categories together.
            if (chkAlwaysOn.Checked)
            {
                visible.Add(HeaderPinCategory.AlwaysActive_Ground);
                visible.Add(HeaderPinCategory.AlwaysActive_Supply);
                visible.Add(HeaderPinCategory.AlwaysActive_Ignition);
                visible.Add(HeaderPinCategory.AlwaysActive_CAN);
            }
            if (chkPowerOutputs.Checked) visible.Add(HeaderPinCategory.PowerOutput);
            if (chkDigitalInputs.Checked) visible.Add(HeaderPinCategory.DigitalInput);
            if (chkAnalogInputs.Checked) visible.Add(HeaderPinCategory.AnalogInput);
            if (chkFreqInputs.Checked) visible.Add(HeaderPinCategory.FreqInput);

            return visible;
        }

        // ─────────────────────────────────────────────────────────────────
        // DrawAll
        // ─────────────────────────────────────────────────────────────────
        private void DrawAll(string? hoveredPin)
        {
            // The clear colour matches the form's BackColor, so the whole bitmap is repainted on
            // every call.
            g!.Clear(Color.FromArgb(28, 28, 28));

            var visibleCategories = BuildVisibleCategories();

            // The header drawing gets the same maps, filter set and hovered pin as the list, so
            // the two parts stay in step.
            VisualisorPDMConnectorDisplay.Instance.DisplayPopulatedHeader(
                g, connectorArea, _displayScale, _pinCategories, visibleCategories, hoveredPin);

            DrawLegendAndList(listArea, visibleCategories, hoveredPin);

            // Needed because the bitmap was changed in place; without it the picture box keeps
            // showing the old image.
            picPins.Invalidate();
        }

        // ─────────────────────────────────────────────────────────────────
        // Legend + pin list
        // ─────────────────────────────────────────────────────────────────
        private void DrawLegendAndList(
            RectangleF area,
            HashSet<HeaderPinCategory> visible,
            string? hoveredPin)
        {
            Color rowLight = Color.FromArgb(38, 38, 38);
            Color rowDark = Color.FromArgb(28, 28, 28);
            Color rowHover = Color.FromArgb(70, 90, 140);

            using (Brush brLight = new SolidBrush(rowLight))
            using (Brush brDark = new SolidBrush(rowDark))
            using (Brush brHover = new SolidBrush(rowHover))
            {
                using Font font = CustomFontLoader.GetCustomFont(10f, FontStyle.Bold);

                // Row height comes from the font but is never below 18. The swatch is 6 smaller,
                // which leaves 3 px above and below it.
                float lineH = g!.MeasureString("Ay", font).Height;
                float rowH = Math.Max(18f, lineH + 2f);
                float columnW = area.Width / 2f;
                float swatchSize = rowH - 6f;

                g.FillRectangle(brDark, area);

                // Collect visible pins
                var visiblePins = new List<(string pinName, string tooltipText, HeaderPinCategory category)>();

                // Pins are listed in the order PinsController returns them. A pin is skipped if it
                // has no category, is Unused, or belongs to a filtered-out category.
                foreach (var pin in EVLAZA.PDMObjects.Pins.PinsController.Instance.GetPins())
                {
                    string fullName = $"{pin.ConnectorName}{pin.PinNumber}";
                    if (!_pinCategories.TryGetValue(fullName, out var cat)) continue;
                    if (cat == HeaderPinCategory.Unused) continue;
                    if (!visible.Contains(cat)) continue;

                    _pinTooltipText.TryGetValue(fullName, out string? tip);
                    // Falls back to the pin name if no text was stored.
                    visiblePins.Add((fullName, tip ?? fullName, cat));
                }

                // The 10 px taken off matches the 5 px top offset plus a bottom margin. With a
                // list 299 high and rowH 20, that is 289/20 = 14 rows per column, so at most 28
                // pins are drawn.
                int rowsPerCol = Math.Max(1, (int)((area.Height - 10) / rowH));
                int row = 0;
                int col = 0;

                foreach (var entry in visiblePins)
                {
                    // When a column is full, drawing moves to the right column. Any entries after
                    // the second column fills are not drawn.
                    if (row >= rowsPerCol)
                    {
                        col++;
                        row = 0;
                        if (col >= 2) break; // 2-column cap
                    }

                    float x = area.X + col * columnW;
                    float y = area.Y + 5f + row * rowH;

                    // The hover colour wins over the stripe colour. The stripe uses the row index
                    // within each column, so it starts light again at the top of the second
                    // column.
                    Brush rowBr = (!string.IsNullOrEmpty(hoveredPin) &&
                                   string.Equals(entry.pinName, hoveredPin, StringComparison.OrdinalIgnoreCase))
                        ? brHover
                        : ((row % 2 == 0) ? brLight : brDark);

                    g.FillRectangle(rowBr, x, y, columnW, rowH);

                    // Coloured category swatch
                    using (var sw = new SolidBrush(VisualisorPDMConnectorDisplay.GetCategoryColor(entry.category)))
                        g.FillRectangle(sw, x + 4f, y + 3f, swatchSize, swatchSize);

                    // Tooltip text for the pin
                    g.DrawString(entry.tooltipText, font, Brushes.White,
                                 x + 4f + swatchSize + 6f, y + 1f);
                    row++;
                }
            }
        }

        // ─────────────────────────────────────────────────────────────────
        // Events
        // ─────────────────────────────────────────────────────────────────
        private void picPins_MouseMove(object sender, MouseEventArgs e)
        {
            // Only records the position; hit testing and drawing happen on the timer tick, which
            // limits redraw work to once per 30 ms.
            _currentMouseLocation = e.Location;
            _mouseIsOverControl = true;
        }

        private void picPins_MouseLeave(object sender, EventArgs e)
        {
            // The highlight and label stay as they were when the mouse leaves, because no redraw
            // happens here.
            _mouseIsOverControl = false;
        }

        private void UiUpdateTimer_Tick(object sender, EventArgs e)
        {
            if (!_mouseIsOverControl) return;
            // Positions in the list area below the connector band are ignored, so hovering the
            // list does not change the highlighted pin. Mouse coordinates are used as bitmap
            // coordinates.
            if (_currentMouseLocation.Y >= connectorArea.Bottom) return;

            string? nearestPin = VisualisorPDMConnectorDisplay.Instance
                                     .GetNearestPinNameOnGraphical((PointF)_currentMouseLocation);

            // A redraw and label update happen only when the nearest pin changes, ignoring case; a
            // steady mouse causes no redraw.
            if (!string.Equals(nearestPin, _lastHoveredPin, StringComparison.OrdinalIgnoreCase))
            {
                _lastHoveredPin = nearestPin;
                DrawAll(nearestPin);
                UpdateNearestPinLabel(nearestPin);
            }
        }

        private void UpdateNearestPinLabel(string? nearestPin)
        {
            // A null or blank result resets the label to its default "PIN:" text.
            if (string.IsNullOrWhiteSpace(nearestPin))
            {
                lblNearestPin.Text = "PIN:";
                return;
            }

            // Tries the stored text first, then a "name | MENaming" built from PinsController, and
            // lastly just the pin name.
            if (_pinTooltipText.TryGetValue(nearestPin, out string? tooltip))
                lblNearestPin.Text = tooltip;
            else
            {
                var rwPin = PinsController.Instance.GetPinbyConnectionPinName(nearestPin);
                lblNearestPin.Text = rwPin != null
                    ? $"{nearestPin} | {rwPin.MENaming}"
                    : $"PIN: {nearestPin}";
            }
        }

        // ─────────────────────────────────────────────────────────────────
        // Filter checkbox change
        // ─────────────────────────────────────────────────────────────────
        private void filter_CheckedChanged(object sender, EventArgs e)
        {
            // Ignores changes that come before Load has created the drawing surface.
            if (g == null) return;
            // Redraws with the last hovered pin, so the highlight survives a filter change.
            DrawAll(_lastHoveredPin);
        }

        // ─────────────────────────────────────────────────────────────────
        // Close
        // ─────────────────────────────────────────────────────────────────
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Closing through the button gives a Cancel result to a caller that used ShowDialog.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            // Standard designer dispose pattern for components held in the container.
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        // ─────────────────────────────────────────────────────────────────
        // Designer-generated component declarations
        // ─────────────────────────────────────────────────────────────────
        private System.ComponentModel.IContainer? components;
        /// <summary>
        /// Its designer size of 666 wide is the width that Load divides by to get the display
        /// scale.
        /// </summary>
        private System.Windows.Forms.PictureBox picPins;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label lblNearestPin;
        private System.Windows.Forms.FlowLayoutPanel pnlFilters;
        private System.Windows.Forms.CheckBox chkAlwaysOn;
        private System.Windows.Forms.CheckBox chkPowerOutputs;
        private System.Windows.Forms.CheckBox chkDigitalInputs;
        private System.Windows.Forms.CheckBox chkAnalogInputs;
        private System.Windows.Forms.CheckBox chkFreqInputs;

        /// <summary>
        /// Builds the layout: a 32 px filter strip docked at the top, the picture box below it that
        /// grows with the form, and the label and Close button anchored to the bottom. All five
        /// filters start checked, so every category is visible at first.
        /// </summary>
        private void InitializeComponent()
        {
            this.picPins = new System.Windows.Forms.PictureBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblNearestPin = new System.Windows.Forms.Label();
            this.pnlFilters = new System.Windows.Forms.FlowLayoutPanel();
            this.chkAlwaysOn = new System.Windows.Forms.CheckBox();
            this.chkPowerOutputs = new System.Windows.Forms.CheckBox();
            this.chkDigitalInputs = new System.Windows.Forms.CheckBox();
            this.chkAnalogInputs = new System.Windows.Forms.CheckBox();
            this.chkFreqInputs = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.picPins)).BeginInit();
            this.SuspendLayout();

            // ── pnlFilters ───────────────────────────────────────────────
            this.pnlFilters.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFilters.Location = new System.Drawing.Point(0, 0);
            this.pnlFilters.Name = "pnlFilters";
            this.pnlFilters.Size = new System.Drawing.Size(672, 32);
            this.pnlFilters.TabIndex = 4;
            this.pnlFilters.AutoSize = false;
            this.pnlFilters.WrapContents = false;
            this.pnlFilters.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.pnlFilters.Padding = new System.Windows.Forms.Padding(6, 4, 6, 4);

            // ── chkAlwaysOn ──────────────────────────────────────────────
            this.chkAlwaysOn.Name = "chkAlwaysOn";
            this.chkAlwaysOn.AutoSize = true;
            this.chkAlwaysOn.Checked = true;
            this.chkAlwaysOn.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAlwaysOn.Text = "Always-On";
            this.chkAlwaysOn.ForeColor = System.Drawing.Color.White;
            this.chkAlwaysOn.Margin = new System.Windows.Forms.Padding(0, 4, 12, 0);
            this.chkAlwaysOn.CheckedChanged += new System.EventHandler(this.filter_CheckedChanged);

            // ── chkPowerOutputs ──────────────────────────────────────────
            this.chkPowerOutputs.Name = "chkPowerOutputs";
            this.chkPowerOutputs.AutoSize = true;
            this.chkPowerOutputs.Checked = true;
            this.chkPowerOutputs.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkPowerOutputs.Text = "Power Outputs";
            this.chkPowerOutputs.ForeColor = System.Drawing.Color.White;
            this.chkPowerOutputs.Margin = new System.Windows.Forms.Padding(0, 4, 12, 0);
            this.chkPowerOutputs.CheckedChanged += new System.EventHandler(this.filter_CheckedChanged);

            // ── chkDigitalInputs ─────────────────────────────────────────
            this.chkDigitalInputs.Name = "chkDigitalInputs";
            this.chkDigitalInputs.AutoSize = true;
            this.chkDigitalInputs.Checked = true;
            this.chkDigitalInputs.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkDigitalInputs.Text = "Digital Inputs";
            this.chkDigitalInputs.ForeColor = System.Drawing.Color.White;
            this.chkDigitalInputs.Margin = new System.Windows.Forms.Padding(0, 4, 12, 0);
            this.chkDigitalInputs.CheckedChanged += new System.EventHandler(this.filter_CheckedChanged);

            // ── chkAnalogInputs ──────────────────────────────────────────
            this.chkAnalogInputs.Name = "chkAnalogInputs";
            this.chkAnalogInputs.AutoSize = true;
            this.chkAnalogInputs.Checked = true;
            this.chkAnalogInputs.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAnalogInputs.Text = "Analog Inputs";
            this.chkAnalogInputs.ForeColor = System.Drawing.Color.White;
            this.chkAnalogInputs.Margin = new System.Windows.Forms.Padding(0, 4, 12, 0);
            this.chkAnalogInputs.CheckedChanged += new System.EventHandler(this.filter_CheckedChanged);

            // ── chkFreqInputs ────────────────────────────────────────────
            this.chkFreqInputs.Name = "chkFreqInputs";
            this.chkFreqInputs.AutoSize = true;
            this.chkFreqInputs.Checked = true;
            this.chkFreqInputs.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkFreqInputs.Text = "Freq Inputs";
            this.chkFreqInputs.ForeColor = System.Drawing.Color.White;
            this.chkFreqInputs.Margin = new System.Windows.Forms.Padding(0, 4, 12, 0);
            this.chkFreqInputs.CheckedChanged += new System.EventHandler(this.filter_CheckedChanged);

            // ── picPins ──────────────────────────────────────────────────
            this.picPins.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.picPins.Location = new System.Drawing.Point(0, 32);
            this.picPins.Name = "picPins";
            this.picPins.Size = new System.Drawing.Size(666, 499);
            this.picPins.TabIndex = 0;
            this.picPins.TabStop = false;
            this.picPins.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picPins_MouseMove);

            // ── btnClose ─────────────────────────────────────────────────
            this.btnClose.Anchor = (System.Windows.Forms.AnchorStyles)(
                System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnClose.Location = new System.Drawing.Point(587, 537);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(79, 30);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);

            // ── lblNearestPin ────────────────────────────────────────────
            this.lblNearestPin.Anchor = (System.Windows.Forms.AnchorStyles)(
                System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.lblNearestPin.AutoSize = true;
            this.lblNearestPin.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.lblNearestPin.ForeColor = System.Drawing.Color.White;
            this.lblNearestPin.Location = new System.Drawing.Point(6, 543);
            this.lblNearestPin.Name = "lblNearestPin";
            this.lblNearestPin.Size = new System.Drawing.Size(37, 19);
            this.lblNearestPin.TabIndex = 2;
            this.lblNearestPin.Text = "PIN:";

            // ── form ─────────────────────────────────────────────────────
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(28, 28, 28);
            this.ClientSize = new System.Drawing.Size(672, 573);
            this.pnlFilters.Controls.Add(this.chkAlwaysOn);
            this.pnlFilters.Controls.Add(this.chkPowerOutputs);
            this.pnlFilters.Controls.Add(this.chkDigitalInputs);
            this.pnlFilters.Controls.Add(this.chkAnalogInputs);
            this.pnlFilters.Controls.Add(this.chkFreqInputs);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblNearestPin);
            this.Controls.Add(this.picPins);
            this.Controls.Add(this.pnlFilters);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(672, 573);
            this.Name = "frmInteractiveHeader";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Interactive Header";
            this.Load += new System.EventHandler(this.frmInteractiveHeader_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picPins)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
