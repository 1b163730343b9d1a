/*
 * Shows a modal picker where the user chooses one connector pin by hovering over and clicking
 * either a drawn connector schematic at the top or a pin list at the bottom. Both are painted into
 * one off-screen bitmap that a PictureBox shows. The constructor precomputes three
 * case-insensitive name sets (pins already assigned, pins rated below a required current, pins
 * missing on the 16-channel unit) and a map from each pin to its owners. Drawing, label updates
 * and click checks all read these sets without rebuilding them. Load must run before any drawing:
 * it creates the bitmap and Graphics, splits the picture into two areas and may render a current
 * heat map, and only then starts a 30 ms timer that turns stored mouse positions into hover
 * redraws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using EVLAZA.Core;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;
using EVLAZA.UI.VisualElements;
using EVLAZA.UI.WizardsGeneral;

namespace EVLAZA
{
    public class frmPinSelector : Form
    {
        /// <summary>
        /// Off-screen surface that both the schematic and the list are drawn into. It is created in
        /// Load and disposed in OnFormClosing, so all drawing has to happen between those two
        /// points.
        /// </summary>
        private Bitmap bmp;
        private Graphics g;

        /// <summary>
        /// Set once in the constructor. When false, the heat-map bitmap is never built and stays
        /// null.
        /// </summary>
        private readonly bool _showCurrentHeatMap;
        private Bitmap _currentHeatMapBitmap;

        /// <summary>
        /// Set only by a successful pin click. It stays null when the form closes through Clear Pin
        /// or Cancel, so callers tell those two cases apart by DialogResult.
        /// </summary>
        public objRWPin SelectedPin { get; private set; }

        /// <summary>
        /// Scaling factor used to correctly hit‑test the rendered connector image.
        /// Lets users pick anywhere in the logical 666‑px wide area even after upsizing.
        /// </summary>

        private float _displayScale = 1f;

        /// <summary>
        /// Holds pins already referenced by repository objects or passed in as extras. All three
        /// sets compare case-insensitively, so "a1" and "A1" count as one pin.
        /// </summary>
        private readonly HashSet<string> usedPinNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Filled only when a positive required current was passed to the constructor.
        /// </summary>
        private readonly HashSet<string> unsuitablePinNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Filled only when enforceApex16Availability is true.
        /// </summary>
        private readonly HashSet<string> apex16UnavailablePinNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Maps a pin name to the repository objects that reference it. A pin that came only from
        /// the extras list gets a key with an empty list, so it counts as used but has no owner
        /// name to show.
        /// </summary>
        private readonly Dictionary<string, List<PDMobjBaseClass>> pinUsageMap = new Dictionary<string, List<PDMobjBaseClass>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Null means no type filter: every pin is checked against the current rating, and clicks
        /// skip the type test.
        /// </summary>
        private readonly PDMPinsType? allowedPinType;
        /// <summary>
        /// Trimmed copy of the pin passed in. It is null when none was passed or the value was
        /// blank.
        /// </summary>
        private readonly string currentPinName;
        private readonly double? requiredCurrent;

        private RectangleF listArea;
        private RectangleF connectorArea;

        /// <summary>
        /// Last pin the timer drew as hovered. Each tick compares the new hit with it and redraws
        /// only when the two differ.
        /// </summary>
        private string _lastHoveredPin = string.Empty;
        private readonly bool enforceApex16Availability;
        private readonly bool reselectPins;
        /// <summary>
        /// The mouse handlers only record the position and an over-control flag. This timer does
        /// the hit test and redraw, so redraws happen at most once per tick rather than on every
        /// mouse-move event.
        /// </summary>
        private System.Windows.Forms.Timer _uiUpdateTimer;
        private Point _currentMouseLocation;
        private bool _mouseIsOverControl = false;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox picPins;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblNearestPin;
        private System.Windows.Forms.Button btnClearPin; // Reset to null button

        public frmPinSelector(
            PDMPinsType? allowedType = null,
            string selectedPin = null,
            List<string> extrasAssigned = null,
            bool reselectPins = false,
            double? requiredCurrent = null,
            bool showCurrentHeatMap = false,
            bool enforceApex16Availability = false)
        {
            // Must run first, because the lines below wire events on picPins.
            InitializeComponent();
            allowedPinType = allowedType;
            currentPinName = NormalizePinName(selectedPin);
            this.reselectPins = reselectPins;
            this.requiredCurrent = requiredCurrent;
            this._showCurrentHeatMap = showCurrentHeatMap;
            this.enforceApex16Availability = enforceApex16Availability;

            // The sets are built here, before Load, because the first DrawPins and label update in
            // Load read them.
            BuildUsedPinsAndUsageMap(extrasAssigned);
            BuildUnsuitablePinsList();
            BuildApex16UnavailablePinsList();

            // Replaces the white background that InitializeComponent sets.
            this.BackColor = Color.FromArgb(28, 28, 28);

            // Initialize and configure the UI update timer.
            _uiUpdateTimer = new System.Windows.Forms.Timer();
            _uiUpdateTimer.Interval = 30; // Corresponds to ~33.3 Hz
            // The timer is started only at the end of Load, after the bitmap and Graphics exist,
            // so the tick handler never draws into a missing surface.
            _uiUpdateTimer.Tick += UiUpdateTimer_Tick;
            
            // Clears the over-control flag when the pointer leaves, so ticks stop hit-testing
            // stale positions.
            this.picPins.MouseLeave += picPins_MouseLeave;

            
        }

        // =========================================================
        // UI LOAD and LAYOUT
        // =========================================================
        private void frmPinSelector_Load(object sender, EventArgs e)
        {
            // Align the buttons in a row on the right
            WizardLayoutHelper.PlaceRightRow(
                this,
                this.CurrentAutoScaleDimensions, 
                this.AutoScaleDimensions,
                6, 6, 6,
                btnClearPin, btnCancel
            );

            // Drawing setup
            bmp = new Bitmap(picPins.Width, picPins.Height);
            // Speed-oriented settings, because every hover change repaints the whole picture.
            g = Graphics.FromImage(bmp);

            g.CompositingMode = CompositingMode.SourceOver;
            g.CompositingQuality = CompositingQuality.HighSpeed;
            g.InterpolationMode = InterpolationMode.Low;
            g.SmoothingMode = SmoothingMode.HighSpeed;
            g.PixelOffsetMode = PixelOffsetMode.HighSpeed;

            // The PictureBox shows this bitmap itself, so later drawing through g becomes visible
            // only after picPins is invalidated.
            picPins.Image = bmp;

            // Calculate display‑scaling factor for accurate hit testing.
            _displayScale = picPins.Width / 666f;

            // Split area between connector (top) and pin list (bottom)
            float topHeight = 193f * _displayScale;            // keep proportions
            // Worked example: at the designer width of 666 the scale is 1, the connector area is
            // 193 px tall, and the list starts at y 200 with 531 - 200 = 331 px. At width 999 the
            // scale is 1.5, the top becomes 289.5 px and the list starts at 296.5. The 7 px gap is
            // not scaled.
            float bottomYStart = topHeight + 7;                // small gap
            connectorArea = new RectangleF(0, 0, picPins.Width, topHeight);
            listArea = new RectangleF(0, bottomYStart, picPins.Width, picPins.Height - bottomYStart);

            // The heat map is rendered once for the connector area's size and reused on every
            // redraw, so hovering never rebuilds it.
            if (_showCurrentHeatMap)
            {
                _currentHeatMapBitmap = BuildCurrentHeatMapBitmap(connectorArea);
            }

            // Bold font for the label
            lblNearestPin.Font = CustomFontLoader.GetCustomFont(10f, FontStyle.Bold);
            // Initial paint highlights the current pin, if any, before there is any mouse input.
            DrawPins(currentPinName);
            UpdateNearestPinLabel(currentPinName);

            // Start the UI update timer
            _uiUpdateTimer.Start();

        }

        /// <summary>
        /// Stops the timer before the Graphics and bitmap are disposed, so no later tick can call
        /// DrawPins on disposed objects.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Stop and dispose the timer to prevent memory leaks
            _uiUpdateTimer.Stop();
            _uiUpdateTimer.Dispose();

            // Important: dispose GDI+ objects
            g?.Dispose();
            bmp?.Dispose();
            _currentHeatMapBitmap?.Dispose();
            base.OnFormClosing(e);
        }

        // =========================================================
        // DATA PREP
        // =========================================================
        private void BuildApex16UnavailablePinsList()
        {
            // Cleared first so a repeat call does not keep stale names.
            apex16UnavailablePinNames.Clear();

            if (!enforceApex16Availability)
                return;

            // Names are built as connector name followed by pin number, the same form the click
            // checks build, so set lookups match.
            foreach (objRWPin pin in PinsController.Instance.GetPins())
            {
                if (pin.isAvailOn16Channel)
                    continue;

                string pinName = NormalizePinName($"{pin.ConnectorName}{pin.PinNumber}");
                if (string.IsNullOrEmpty(pinName))
                    continue;

                apex16UnavailablePinNames.Add(pinName);
            }
        }

        /// <summary>
        /// Returns a new set holding the union of the used, unsuitable and 16-channel-unavailable
        /// names. The three source sets are left unchanged.
        /// </summary>
        private HashSet<string> BuildVisuallyBlockedPins()
        {
            var blocked = new HashSet<string>(usedPinNames, StringComparer.OrdinalIgnoreCase);

            foreach (var p in unsuitablePinNames)
                blocked.Add(p);

            foreach (var p in apex16UnavailablePinNames)
                blocked.Add(p);

            return blocked;
        }

        /// <summary>
        /// Scans every repository object by reflection for public instance string properties named
        /// SourcePin or OutputPin (in any case). Each real pin value found is marked as used by
        /// that object. Extras are marked afterwards with no owner.
        /// </summary>
        private void BuildUsedPinsAndUsageMap(List<string> extrasAssigned)
        {
            usedPinNames.Clear();
            pinUsageMap.Clear();

            // Scan repository objects
            var allObjects = PDMApplicationCoordinator.Instance.Repository.GetAll().ToList();
            foreach (PDMobjBaseClass obj in allObjects)
            {
                var props = obj.GetType().GetProperties(
                    System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.Instance
                );

                foreach (var prop in props)
                {
                    // Only string-typed properties are read, so a SourcePin of any other type is
                    // skipped.
                    if (prop.PropertyType != typeof(string))
                        continue;

                    if (prop.Name.Equals("SourcePin", StringComparison.OrdinalIgnoreCase) ||
                        prop.Name.Equals("OutputPin", StringComparison.OrdinalIgnoreCase))
                    {
                        string assigned = NormalizePinName(prop.GetValue(obj) as string);
                        // Blank, "0" and "-" mean no pin, so they never enter the used set.
                        if (!IsRealPin(assigned))
                            continue;

                        MarkPinUsed(assigned, obj);
                    }
                }
            }

            if (extrasAssigned != null)
            {
                foreach (string extra in extrasAssigned)
                {
                    string normalized = NormalizePinName(extra);
                    if (!IsRealPin(normalized))
                        continue;

                    MarkPinUsed(normalized, null);
                }
            }
        }

        private void BuildUnsuitablePinsList()
        {
            unsuitablePinNames.Clear();

            // With no requirement, or one of zero or less, no pin is unsuitable and the set stays
            // empty.
            if (!requiredCurrent.HasValue || requiredCurrent.Value <= 0)
                return;

            foreach (objRWPin pin in PinsController.Instance.GetPins())
            {
                // Only pins of the allowed type are rated, since pins of other types are rejected
                // on click anyway.
                if (allowedPinType.HasValue && pin.pinType != allowedPinType.Value)
                    continue;

                // A pin rated exactly at the requirement passes. For a 10 A requirement, a 10 A
                // pin is fine and a 7.5 A pin is marked unsuitable.
                if (pin.MaxCurrent < requiredCurrent.Value)
                {
                    string pinName = NormalizePinName($"{pin.ConnectorName}{pin.PinNumber}");
                    if (!string.IsNullOrEmpty(pinName))
                        unsuitablePinNames.Add(pinName);
                }
            }
        }

        /// <summary>
        /// Treats blank text, and "0" or "-" after trimming, as placeholders that mean no pin is
        /// assigned.
        /// </summary>
        private static bool IsRealPin(string pinName)
        {
            if (string.IsNullOrWhiteSpace(pinName))
                return false;

            pinName = pinName.Trim();

            if (pinName == "0" || pinName == "-")
                return false;

            return true;
        }

        /// <summary>
        /// Returns null for null or whitespace and the trimmed text otherwise, so " A1 " and "A1"
        /// match. Callers must allow for null.
        /// </summary>
        private static string NormalizePinName(string pinName)
        {
            return string.IsNullOrWhiteSpace(pinName)
                ? null
                : pinName.Trim();
        }

        /// <summary>
        /// Adds the pin to the used set and records the owner once. A null owner still creates the
        /// map entry, but leaves its list empty.
        /// </summary>
        private void MarkPinUsed(string pinName, PDMobjBaseClass owner)
        {
            if (!usedPinNames.Contains(pinName))
                usedPinNames.Add(pinName);

            if (!pinUsageMap.TryGetValue(pinName, out var owners))
            {
                owners = new List<PDMobjBaseClass>();
                pinUsageMap[pinName] = owners;
            }

            if (owner != null && !owners.Contains(owner))
                owners.Add(owner);
        }

        /// <summary>
        /// Returns the Name of the first object recorded for the pin. It returns null when the pin
        /// is null, unknown, or known only through extras.
        /// </summary>
        private string GetFirstUserNameOfPin(string pinName)
        {
            if (pinName == null)
                return null;

            if (pinUsageMap.TryGetValue(pinName, out var owners) && owners.Count > 0)
                return owners[0]?.Name;

            return null;
        }

        /// <summary>
        /// Draws one radial spot per pin carrying current, sized and coloured by that pin's share
        /// of the largest load, onto a transparent premultiplied-ARGB bitmap the size of the
        /// connector area.
        /// </summary>
        private Bitmap BuildCurrentHeatMapBitmap(RectangleF area)
        {
            var perPin = BuildPerPinCurrentMap();

            // If no data found, return empty heatmap (so picPins still renders cleanly)
            if (perPin.Count == 0)
                return new Bitmap((int)Math.Ceiling(area.Width), (int)Math.Ceiling(area.Height));

            // Worked example: with 5 A and 20 A pins, maxVal is 20, so t is 0.25 and 1. If the
            // highest load is 4 A, the floor of 10 gives t 0.4, so light loads never look fully
            // hot.
            double maxVal = Math.Max(10.0, perPin.Values.Max()); // at least 10A scale
            var bmpLocal = new Bitmap(
                (int)Math.Ceiling(area.Width),
                (int)Math.Ceiling(area.Height),
                System.Drawing.Imaging.PixelFormat.Format32bppPArgb
                );

            using (var gg = Graphics.FromImage(bmpLocal))
            {
                gg.CompositingMode = CompositingMode.SourceOver;
                gg.SmoothingMode = SmoothingMode.AntiAlias;
                gg.InterpolationMode = InterpolationMode.HighQualityBilinear;
                gg.PixelOffsetMode = PixelOffsetMode.HighQuality;

                foreach (var kv in perPin)
                {
                    string pinName = kv.Key;
                    double val = kv.Value;
                    if (val <= 0.01) continue;

                    float t = (float)Math.Max(0d, Math.Min(1d, val / maxVal));

                    // Larger radius = visible even if zoomed
                    float radius = 34f + 42f * t;

                    // The radius grows from 34 at t 0 to 76 at t 1; t 0.25 gives 44.5. Pin
                    // positions come from the connector display, so the spots line up with the
                    // schematic drawn from the same source.
                    PointF p = VisualisorPDMConnectorDisplay.Instance.GetPinPositionOnGraphical(pinName);

                    using var path = new GraphicsPath();
                    path.AddEllipse(p.X - radius, p.Y - radius, radius * 2f, radius * 2f);

                    // The gradient runs from the heat colour at the pin to the same colour at zero
                    // alpha on the ellipse edge, giving a soft spot. Overlapping spots blend
                    // through SourceOver.
                    using var brush = new PathGradientBrush(path);
                    brush.CenterPoint = p;
                    brush.CenterColor = GetHeatColor(t);
                    brush.SurroundColors = new[] { Color.FromArgb(0, brush.CenterColor) };

                    gg.FillEllipse(brush, p.X - radius, p.Y - radius, radius * 2f, radius * 2f);
                }
            }

            return bmpLocal;
        }

        /// <summary>
        /// Sums estimated amps per output pin, case-insensitively. For example, two outputs on one
        /// pin at 10 A and 5 A give 15 A. Outputs with a blank pin or no estimate are skipped.
        /// </summary>
        private Dictionary<string, double> BuildPerPinCurrentMap()
        {
            var dict = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);

            var powerOutputs = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objPowerOutput>();
            foreach (var po in powerOutputs)
            {
                string pin = NormalizePinName(po.OutputPin);
                if (string.IsNullOrWhiteSpace(pin))
                    continue;

                // If objPowerOutput doesn't expose fuse/amps, this will be 0
                double amps = TryGetApproxCurrentFromPowerOutput(po);
                if (amps <= 0.01)
                    continue;

                if (dict.ContainsKey(pin))
                    dict[pin] += amps;
                else
                    dict[pin] = amps;
            }

            return dict;
        }

        /// <summary>
        /// Tries to estimate current from objPowerOutput.
        /// This currently supports "Fuse" / "FuseAmps" style properties if present.
        /// If the model doesn't include fuse amps anywhere, the heatmap just shows empty gracefully.
        /// </summary>
        private static double TryGetApproxCurrentFromPowerOutput(objPowerOutput po)
        {
            // Property names are looked up in the listed order, ignoring case, and the first one
            // that yields a usable value wins. Numeric types are widened to double.
            var t = po.GetType();

            // Option A: numeric fuse property
            string[] numericProps =
            {
                "FuseAmps", "FuseCurrent", "FuseRating", "FuseRatingAmps", "FuseValue",
                "CurrentLimit", "MaxCurrent", "RatedCurrent", "Fuse"
            };

            foreach (var name in numericProps)
            {
                var p = t.GetProperty(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.IgnoreCase);
                if (p == null) continue;

                // A property that exists but holds a type not listed below, or a string with no
                // positive number, falls through to the next name.
                var v = p.GetValue(po);
                if (v == null) continue;

                // Accept numeric directly
                if (v is byte b) return b;
                if (v is short s) return s;
                if (v is int i) return i;
                if (v is long l) return l;
                if (v is float f) return f;
                if (v is double d) return d;
                if (v is decimal m) return (double)m;

                // Accept numeric string
                if (v is string str && TryParseAmpsFromText(str, out double amps))
                    return amps;
            }

            // Option B: fuse string property (e.g. "15A", "DC15", etc.)
            string[] stringProps =
            {
                "FuseSetting", "FuseType", "FuseSize", "FuseOption"
            };

            // Non-string values here are read through ToString. For example, a value whose text is
            // "15A" yields 15.
            foreach (var name in stringProps)
            {
                var p = t.GetProperty(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.IgnoreCase);
                if (p == null) continue;

                var v = p.GetValue(po);
                if (v == null) continue;

                if (v is string str)
                {
                    if (TryParseAmpsFromText(str, out double amps))
                        return amps;
                }
                else
                {
                    string txt = v.ToString();
                    if (!string.IsNullOrWhiteSpace(txt) && TryParseAmpsFromText(txt, out double amps))
                        return amps;
                }
            }

            // Zero means no estimate. The caller skips anything at or below 0.01.
            return 0d;
        }
        /// <summary>
        /// Takes the first run of digits, with an optional fractional part. "15A" gives 15, "DC15"
        /// gives 15, "7.5 A" gives 7.5 and "10/20A" gives 10. A zero result returns false.
        /// </summary>
        private static bool TryParseAmpsFromText(string text, out double amps)
        {
            amps = 0d;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            var m = System.Text.RegularExpressions.Regex.Match(text, @"(\d+(?:\.\d+)?)");
            if (!m.Success)
                return false;

            if (!double.TryParse(m.Groups[1].Value, out amps))
                return false;

            return amps > 0d;
        }

        // Very simple default heat ramp
        // t=0 => green
        // t=0.5 => yellow
        // t=1 => red
        // Alpha increases a bit with t so hot spots pop.
        private static Color GetHeatColor(float t)
        {
            // Clamped here as well, so callers can pass values outside 0..1.
            t = Math.Max(0f, Math.Min(1f, t));

            int r, g, b;

            // Worked example: t 0.25 gives u 0.5, so r is 127 and g is 255 (yellow-green). t 0.75
            // gives u 0.5 in the upper half, so r is 255 and g is 127 (orange).
            if (t < 0.5f)
            {
                float u = t / 0.5f;
                r = (int)(255f * u);
                g = 255;
                b = 0;
            }
            else
            {
                float u = (t - 0.5f) / 0.5f;
                r = 255;
                g = (int)(255f * (1f - u));
                b = 0;
            }

            // Alpha runs from 25 at t 0 to 165 at t 1, and t 0.25 gives 60. The clamp to 180 keeps
            // the result inside a valid range.
            int a = (int)(25f + 140f * t);
            a = Math.Max(0, Math.Min(180, a));

            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Repaints the whole bitmap for one hover state, starting from a transparent clear so
        /// nothing of the previous state remains. Both the schematic and the list get the same sets
        /// and current pin, so their markings agree.
        /// </summary>
        private void DrawPins(string hoverPinName)
        {
            g.Clear(Color.Transparent);

            // A blank hover falls back to the current pin, so it stays highlighted when the cursor
            // is over empty space.
            string effectiveHover = !string.IsNullOrWhiteSpace(hoverPinName) ? hoverPinName : currentPinName;

            Color pinColorHilight = Color.Orange;
            // Only PowerOutput changes the colour to dark red. Every other type, and no filter at
            // all, keeps orange.
            if (allowedPinType == PDMPinsType.PowerOutput)
                pinColorHilight = Color.DarkRed;
            else if (allowedPinType == PDMPinsType.AnalogInput)
                pinColorHilight = Color.Orange;

            // Determine “blocked” pins
            HashSet<string> blocked = BuildVisuallyBlockedPins();

            // Draw top schematic
            VisualisorPDMConnectorDisplay.Instance.DisplayAndHighlightPinsByType(
                g,
                connectorArea,
                _displayScale,
                allowedPinType,
                pinColorHilight,
                effectiveHover,
                usedPinNames,
                unsuitablePinNames,
                apex16UnavailablePinNames,
                currentPinName,
                _showCurrentHeatMap ? _currentHeatMapBitmap : null);

            // ---------- Pin list below ----------
            VisualisorPDMConnectorDisplay.Instance.RenderPinList(
                g,
                listArea,
                allowedPinType,
                effectiveHover,
                usedPinNames,
                unsuitablePinNames,
                apex16UnavailablePinNames,
                currentPinName
            );


            // Needed because the PictureBox is not told when its Image bitmap changes.
            picPins.Invalidate();
        }

        private void picPins_MouseMove(object sender, MouseEventArgs e)
        {
            _currentMouseLocation = e.Location;
            _mouseIsOverControl = true;
        }
        private void picPins_MouseLeave(object sender, EventArgs e)
        {
            _mouseIsOverControl = false;
        }

        /// <summary>
        /// Hit-tests the last recorded position. A Y above the bottom of the connector area
        /// searches the schematic, and anything lower searches the list, the same split the click
        /// handler uses.
        /// </summary>
        private void UiUpdateTimer_Tick(object sender, EventArgs e)
        {
            // A timer tick doesn't need to do anything if the mouse isn't over the control.
            if (!_mouseIsOverControl)
            {
                return;
            }

            string pinUnderCursor;

            // Check if mouse is over the graphical part or the list
            if (_currentMouseLocation.Y < connectorArea.Bottom)
            {
                pinUnderCursor = VisualisorPDMConnectorDisplay.Instance
                    .GetNearestPinNameOnGraphical(_currentMouseLocation);
            }
            else
            {
                pinUnderCursor = VisualisorPDMConnectorDisplay.Instance
                    .GetNearestPinNameOnList(_currentMouseLocation, listArea, allowedPinType);
            }

            // Only redraw if the hovered pin has changed
            if (!string.Equals(pinUnderCursor, _lastHoveredPin, StringComparison.OrdinalIgnoreCase))
            {
                // The case-insensitive comparison keeps the same pin from causing repeat redraws.
                // The picture and the label are updated together, so they always describe the same
                // pin.
                _lastHoveredPin = pinUnderCursor;
                DrawPins(pinUnderCursor);
                UpdateNearestPinLabel(pinUnderCursor);
            }
        }

        /// <summary>
        /// Builds the label from the pin record when one is found, otherwise shows "PIN: " plus the
        /// raw name, then appends the status flags. Blank input returns early, leaving the previous
        /// text and colour in place.
        /// </summary>
        private void UpdateNearestPinLabel(string nearestPin)
        {
            if (string.IsNullOrWhiteSpace(nearestPin))
                return;

            string normalizedPin = NormalizePinName(nearestPin);
            objRWPin pin = PinsController.Instance.GetPinbyConnectionPinName(nearestPin);

            if (pin != null)
            {
                lblNearestPin.Text = $"{pin.ConnectorName}{pin.PinNumber} | {pin.MENaming}";

                // Max-current
                if (requiredCurrent != null && pin.MaxCurrent > 0)
                {
                    // The rating is shown only when a required current was given and the pin
                    // reports a positive rating.
                    lblNearestPin.Text += $" ({pin.MaxCurrent}A)";
                }
            }
            else
            {
                lblNearestPin.Text = "PIN: " + nearestPin;
            }

            // Current in Use
            if (string.Equals(normalizedPin, currentPinName, StringComparison.OrdinalIgnoreCase))
            {
                lblNearestPin.Text += " | CURRENTLY SELECTED";
            }

            // When both flags apply, the 16-channel message takes priority and only it is shown.
            // White is set in the remaining case so that red from an earlier hover does not stick.
            bool isApex16Unavailable = apex16UnavailablePinNames.Contains(normalizedPin);
            bool isCurrentUnsuitable = unsuitablePinNames.Contains(normalizedPin);

            // set values 
            if (isApex16Unavailable)
            {
                lblNearestPin.Text += " | NOT AVAILABLE IN APEX 16 CHANNEL";
                lblNearestPin.ForeColor = Color.Red;
            }
            else if (isCurrentUnsuitable)
            {
                lblNearestPin.Text += " | INSUFFICIENT CURRENT";
                lblNearestPin.ForeColor = Color.Red;
            }
            else
            {
                lblNearestPin.ForeColor = Color.White;
            }


            // used by
            string firstUser = GetFirstUserNameOfPin(nearestPin);
            // Pins known only from the extras list have no owner, so no "In use by" text is added
            // for them.
            if (!string.IsNullOrWhiteSpace(firstUser))
            {
                lblNearestPin.Text += " | In use by " + firstUser;
            }
        }

        /// <summary>
        /// Resolves the clicked pin the same way as the hover timer, then runs the checks in order.
        /// A wrong type is ignored silently. The 16-channel check, current rating, current pin and
        /// used-elsewhere checks each show a message and leave the form open. Only a pin that
        /// passes all of them is returned.
        /// </summary>
        private void picPins_Click(object sender, EventArgs e)
        {
            // Relies on the PictureBox's Click arguments being MouseEventArgs.
            Point mousePt = ((MouseEventArgs)e).Location;

            string nearest;

            if (mousePt.Y < connectorArea.Bottom)      // click in the schematic part
            {
                nearest = VisualisorPDMConnectorDisplay.Instance
                             .GetNearestPinNameOnGraphical(mousePt);
            }
            else                                       // click in the list part
            {
                nearest = VisualisorPDMConnectorDisplay.Instance
                             .GetNearestPinNameOnList(mousePt, listArea, allowedPinType);
            }

            if (string.IsNullOrWhiteSpace(nearest))     // nothing found – ignore
                return;

            objRWPin pin = PinsController.Instance.GetPinbyConnectionPinName(nearest);
            if (pin == null)
                return;

            // ---------------------------------------------------
            // selection checks
            // ---------------------------------------------------
            if (allowedPinType.HasValue && pin.pinType != allowedPinType.Value)
                return;

            // The name is rebuilt from the pin's own connector and number rather than taken from
            // the hit-test string, so lookups use the same form the sets were built with.
            string normalizedPin = NormalizePinName($"{pin.ConnectorName}{pin.PinNumber}");
            bool isCurrentPin = string.Equals(normalizedPin, currentPinName, StringComparison.OrdinalIgnoreCase);
            bool isUsedByOther = usedPinNames.Contains(normalizedPin);
            bool isCurrentUnsuitable = unsuitablePinNames.Contains(normalizedPin);
            bool isApex16Unavailable = apex16UnavailablePinNames.Contains(normalizedPin);

            // Check APEX 
            if (isApex16Unavailable)
            {
                MessageBox.Show(
                    $"The pin '{normalizedPin}' is not available on the APEX 16 Channel unit.\n\nPlease select a different pin.",
                    "Pin Unavailable",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }
            // check current
            if (isCurrentUnsuitable)
            {
                MessageBox.Show(
                    $"This pin is rated for {pin.MaxCurrent}A.\n" +
                    $"You require {requiredCurrent}A.\n\n" +
                    "Please select a pin with a higher current rating.",
                    "Insufficient Current",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // Check current pin 
            if (isCurrentPin && !reselectPins)
            {
                // Without reselectPins, clicking the current pin only shows a reminder, and Cancel
                // is the way to keep it.
                MessageBox.Show(
                    $"'{normalizedPin}' is the currently assigned pin.\n" +
                    "Click Cancel to keep it.",
                    "Current Pin");
                return;
            }

            // Check if used elsewhere 
            if (isUsedByOther)
            {
                // The current pin can itself be in the used set when a repository object
                // references it. With reselectPins it passes this check and can be chosen again;
                // any other used pin is rejected with its first owner's name.
                if (!isCurrentPin || !reselectPins)
                {
                    string firstUser = GetFirstUserNameOfPin(normalizedPin);
                    string msg = $"The pin '{normalizedPin}' is already in use.";
                    if (!string.IsNullOrWhiteSpace(firstUser))
                        msg += $"\n\nIn use by: {firstUser}";
                    msg += "\n\nPlease select a different pin.";

                    MessageBox.Show(msg, "Pin Unavailable", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            SelectedPin = pin;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnClearPin_Click(object sender, EventArgs e)
        {
            // Closing with OK and a null pin, rather than Cancel, lets the caller tell "clear the
            // assignment" apart from "keep it".
            SelectedPin = null;
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // =========================================================
        // Designer-compatible InitializeComponent
        // =========================================================
        private void InitializeComponent()
        {
            this.picPins = new System.Windows.Forms.PictureBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblNearestPin = new System.Windows.Forms.Label();
            this.btnClearPin = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.picPins)).BeginInit();
            this.SuspendLayout();
            // 
            // picPins
            // 
            this.picPins.Location = new System.Drawing.Point(0, 0);
            this.picPins.Name = "picPins";
            this.picPins.Size = new System.Drawing.Size(666, 531);
            this.picPins.TabIndex = 0;
            this.picPins.TabStop = false;
            this.picPins.Click += new System.EventHandler(this.picPins_Click);
            this.picPins.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picPins_MouseMove);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(587, 537);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(79, 30);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblNearestPin
            // 
            this.lblNearestPin.AutoSize = true;
            this.lblNearestPin.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.lblNearestPin.ForeColor = System.Drawing.Color.White;
            this.lblNearestPin.Location = new System.Drawing.Point(0, 534);
            this.lblNearestPin.Name = "lblNearestPin";
            this.lblNearestPin.Size = new System.Drawing.Size(37, 19);
            this.lblNearestPin.TabIndex = 2;
            this.lblNearestPin.Text = "PIN:";
            // 
            // btnClearPin
            // 
            this.btnClearPin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClearPin.Location = new System.Drawing.Point(499, 537);
            this.btnClearPin.Name = "btnClearPin";
            this.btnClearPin.Size = new System.Drawing.Size(82, 30);
            this.btnClearPin.TabIndex = 3;
            this.btnClearPin.Text = "Clear Pin";
            this.btnClearPin.UseVisualStyleBackColor = true;
            this.btnClearPin.Click += new System.EventHandler(this.btnClearPin_Click);
            // 
            // frmPinSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(672, 573);
            this.Controls.Add(this.btnClearPin);
            this.Controls.Add(this.lblNearestPin);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.picPins);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(672, 573);
            this.Name = "frmPinSelector";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Pin Selector";
            this.Load += new System.EventHandler(this.frmPinSelector_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picPins)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
