/*
 * Draws a connector pinout image with pin markers, draws a two-column list of pins with status
 * tags, and maps mouse positions back to pin names of the form connector letter plus number, such
 * as "A13". One lazily built instance loads the image once and is shared by all callers. Drawing
 * and hit-testing both get pin coordinates from CalculatePinPositionOnGraphical and list order
 * from GetOrderedPinsForList. The drawing methods cache scale, row height and pins per column, and
 * the hit-test methods read those caches. A hit test is only consistent after a draw made with the
 * same scale, area and pin type.
 */
using EVLAZA.Core;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;
using System.Text.RegularExpressions;

namespace EVLAZA.UI.VisualElements
{
    public class VisualisorPDMConnectorDisplay
    {
        /// <summary>
        /// Loaded once in the private constructor and held for as long as the single instance
        /// exists; every drawing method paints it first.
        /// </summary>
        private Image connectorImage;
        /// <summary>
        /// Lazy defers construction, and so the image load, until Instance is first read. With its
        /// default thread-safety mode only one instance is ever built, and an exception from the
        /// factory is cached and rethrown on later reads.
        /// </summary>
        private static readonly Lazy<VisualisorPDMConnectorDisplay> lazyInstance = new(() => new VisualisorPDMConnectorDisplay());

        // Cached layout values set during each render.
        private float _cachedRowHeight = 18f;
        /// <summary>
        /// Written by RenderPinList and read by GetNearestPinNameOnList. These defaults apply only
        /// if a list hit test runs before any list has been drawn.
        /// </summary>
        private int _cachedPinsPerColumn = 12;
        /// <summary>
        /// Written by DisplayAndHighlightPinsByType and DisplayPopulatedHeader, but not by
        /// DisplayAndHighlightPin, and read by GetNearestPinNameOnGraphical.
        /// </summary>
        private float _cachedDisplayScale = 1f;

        /// <summary>
        /// The relative path resolves against the process working directory. If loading fails, the
        /// failure surfaces on the first read of Instance.
        /// </summary>
        private VisualisorPDMConnectorDisplay()
        {
            // Load the connector image from disk
            connectorImage = Image.FromFile(Path.Combine("UI", "Images", "PDMApex24Pinout.png"));
        }
        public static VisualisorPDMConnectorDisplay Instance => lazyInstance.Value;

        /// <summary>
        /// Collects every pin named by a power output's OutputPin or a wired input's SourcePin,
        /// then adds any extra names, into a case-insensitive set. Repository values go in as
        /// stored, while extras are trimmed first. A pin shared by several objects appears once.
        /// </summary>
        public static HashSet<string> BuildUsedPinsList(IEnumerable<string>? extraPinsUsed = null)
        {
            var used = new HashSet<string>(
                PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<PDMobjBaseClass>()
                    .Where(obj =>
                        (obj is objPowerOutput powerOutput && !string.IsNullOrWhiteSpace(powerOutput.OutputPin)) ||
                        (obj is objWiredInput wiredInput && !string.IsNullOrWhiteSpace(wiredInput.SourcePin)))
                    .Select(obj => obj is objPowerOutput powerOutput ? powerOutput.OutputPin : ((objWiredInput)obj).SourcePin),
                StringComparer.OrdinalIgnoreCase);

            // Null extras are skipped entirely, and blank entries are dropped rather than added as
            // empty names.
            if (extraPinsUsed != null)
            {
                foreach (var p in extraPinsUsed)
                {
                    if (!string.IsNullOrWhiteSpace(p))
                        used.Add(p.Trim());
                }
            }

            return used;
        }

        /// <summary>
        /// Returns the first run of digits as an int. Blank text, text without digits, and digits
        /// too large for int all give int.MaxValue, so such items sort after every numbered one.
        /// For example, "Digital In 12" gives 12 and "PO" gives int.MaxValue.
        /// </summary>
        private static int ExtractFirstNumber(string? text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return int.MaxValue;

            var match = Regex.Match(text, @"\d+");
            return match.Success && int.TryParse(match.Value, out var number)
                ? number
                : int.MaxValue;
        }

        /// <summary>
        /// Returns the trimmed text before the first digit run, for example "Digital In 3" gives
        /// "Digital In". Text with no digits is returned whole and trimmed, so it groups by its
        /// full name.
        /// </summary>
        private static string ExtractTextPrefixBeforeNumber(string? text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;

            var match = Regex.Match(text, @"^(.*?)(\d+)");
            return match.Success ? match.Groups[1].Value.Trim() : text.Trim();
        }

        /// <summary>
        /// Converts PinNumber to a string and reuses the digit extraction, so a null pin, or one
        /// whose number has no digits, sorts last.
        /// </summary>
        private static int GetConnectorPinNumber(objRWPin pin)
        {
            if (pin == null)
                return int.MaxValue;

            return ExtractFirstNumber(pin.PinNumber.ToString());
        }

        /// <summary>
        /// Prefers the number that follows a power-output label, so "Power Out 4" gives 4 and
        /// "PO12" gives 12. Names without such a label fall back to their first number anywhere,
        /// for example "HS 7" gives 7.
        /// </summary>
        private static int GetPowerOutputSortNumber(objRWPin pin)
        {
            if (pin == null)
                return int.MaxValue;

            var name = pin.MENaming ?? string.Empty;
            // Matches "Power Out", "Power Output" or "PO" in any case, with optional spaces before
            // the captured number.
            var match = Regex.Match(name, @"(?:Power\s*Out(?:put)?|PO)\s*(\d+)", RegexOptions.IgnoreCase);
            if (match.Success && int.TryParse(match.Groups[1].Value, out var number))
                return number;

            return ExtractFirstNumber(name);
        }

        /// <summary>
        /// Same approach as the power-output key, but the label may be an analog, digital or
        /// frequency input name or its short form. The digit capture after the label wins over any
        /// earlier digits in the name.
        /// </summary>
        private static int GetInputSortNumber(objRWPin pin)
        {
            if (pin == null)
                return int.MaxValue;

            var name = pin.MENaming ?? string.Empty;

            // The "(?:In|Input)?" groups are optional, so "Analog 3", "Analogue Input 3" and "AI3"
            // all yield 3.
            var match = Regex.Match(
                name,
                @"(?:Analog(?:ue)?\s*(?:In|Input)?|AI|Digital\s*(?:In|Input)?|DI|Frequency\s*(?:In|Input)?|Freq\s*(?:In|Input)?|FI)\s*(\d+)",
                RegexOptions.IgnoreCase);

            if (match.Success && int.TryParse(match.Groups[1].Value, out var number))
                return number;

            return ExtractFirstNumber(name);
        }

        /// <summary>
        /// Gives the text before the first number in MENaming, used as the primary key for pin
        /// kinds that have no dedicated sort.
        /// </summary>
        private static string GetNaturalPrefix(objRWPin pin)
        {
            if (pin == null)
                return string.Empty;

            return ExtractTextPrefixBeforeNumber(pin.MENaming ?? string.Empty);
        }

        /// <summary>
        /// Both RenderPinList and GetNearestPinNameOnList call this, so changing the order here
        /// changes drawing and hit-testing together. A null result from the controller gives an
        /// empty list. Only PowerOutput and AnalogInput use a numeric label key, and every other
        /// kind, including null, sorts by prefix then number.
        /// </summary>
        private static List<objRWPin> GetOrderedPinsForList(PDMPinsType? pinType)
        {
            var pins = PinsController.Instance.GetPinsByType(pinType);
            if (pins == null)
                return new List<objRWPin>();

            // One unified sort strategy per pin kind, then connector fallback for stability.
            if (pinType == PDMPinsType.PowerOutput)
            {
                // Numeric first, so "PO2" comes before "PO10", which a plain string sort would
                // reverse. Connector, pin number and name then break ties so equal keys keep a
                // fixed order.
                return pins
                    .OrderBy(p => GetPowerOutputSortNumber(p))
                    .ThenBy(p => p.ConnectorName ?? string.Empty, StringComparer.OrdinalIgnoreCase)
                    .ThenBy(p => GetConnectorPinNumber(p))
                    .ThenBy(p => p.MENaming ?? string.Empty, StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }

            if (pinType == PDMPinsType.AnalogInput)
            {
                return pins
                    .OrderBy(p => GetInputSortNumber(p))
                    .ThenBy(p => p.ConnectorName ?? string.Empty, StringComparer.OrdinalIgnoreCase)
                    .ThenBy(p => GetConnectorPinNumber(p))
                    .ThenBy(p => p.MENaming ?? string.Empty, StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }

            // Groups by text prefix case-insensitively, then by number, so "Digital In 2" precedes
            // "Digital In 10". Pins without a number land at the end of their prefix group.
            return pins
                .OrderBy(p => GetNaturalPrefix(p), StringComparer.OrdinalIgnoreCase)
                .ThenBy(p => ExtractFirstNumber(p.MENaming ?? string.Empty))
                .ThenBy(p => p.ConnectorName ?? string.Empty, StringComparer.OrdinalIgnoreCase)
                .ThenBy(p => GetConnectorPinNumber(p))
                .ThenBy(p => p.MENaming ?? string.Empty, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        // PositionAndSize & PinName example. Connetor Name: A and PinNumber: 13 would be "A13"
        public void DisplayAndHighlightPin(Graphics g, RectangleF PositionAndSize, Single Scale, string pinName, Image? heatMapOverlay = null)
        {
            // The caller's width and height are replaced by the fixed image size times Scale; only
            // X and Y are taken from the argument. RectangleF is a struct, so the caller's value
            // is not changed.
            PositionAndSize.Width = 666f * Scale;
            PositionAndSize.Height = 193f * Scale;

            // Draw the image on the PdcbPinout control
            g.DrawImage(connectorImage, PositionAndSize);

            // Draw heat map overlay between image and pin highlight so the connector labels stay readable.
            if (heatMapOverlay != null)
                g.DrawImage(heatMapOverlay, PositionAndSize);

            // Highlight the pin
            PointF pinPosition = CalculatePinPositionOnGraphical(pinName);

            // Pin coordinates are in unscaled image units, so they are scaled like the image and
            // then offset by the image origin.
            pinPosition.X *= Scale;
            pinPosition.Y *= Scale;

            // Draw a larger rectangle for better visibility
            float rectSize = 3; // Size of the rectangle
            // A square centred on the pin. A blank or "0" name yields (0,0), which puts the mark
            // at the image's top-left corner. A connector letter other than A or B throws from the
            // position calculation.
            g.FillRectangle(Brushes.Red, PositionAndSize.X + pinPosition.X - rectSize / 2, PositionAndSize.Y + pinPosition.Y - rectSize / 2, rectSize, rectSize);
        }

        // PositionAndSize & PinName example. Connetor Name: A and PinNumber: 13 would be "A13"
        public void DisplayAndHighlightPinsByType(
            Graphics g,
            RectangleF PositionAndSize,
            Single Scale,
            PDMPinsType? pinType,
            Color highlightColor,
            string? HLpinName = null,
            HashSet<string>? usedPins = null,
            HashSet<string>? unsuitablePins = null,
            HashSet<string>? apex16UnavailablePins = null,
            string? currentPinName = null,
            Image? heatMapOverlay = null)
        {
            // Stored so GetNearestPinNameOnGraphical compares the mouse against pin positions at
            // the scale just drawn.
            _cachedDisplayScale = Scale;
            PositionAndSize.Width = 666f * Scale;
            PositionAndSize.Height = 193f * Scale;

            // Draw the image on the PdcbPinout control
            g.DrawImage(connectorImage, PositionAndSize);

            // Draw heat map overlay after the image and before pin markers.
            if (heatMapOverlay != null)
                g.DrawImage(heatMapOverlay, PositionAndSize);

            // Highlight the pin
            var pins = PinsController.Instance.GetPinsByType(pinType);

            // The 9-unit square marks pins of the requested type, and the 5-unit square drawn on
            // top of it shows a status; both are centred on the same point.
            float markSize = 9f;
            float usedMarkSize = 5f;

            // With a null pin type no per-pin markers are drawn, but the image, overlay and
            // highlight or banner still are.
            if (pinType != null && pins != null)
            {
                using (Brush highlightBrush = new SolidBrush(highlightColor))
                {
                    foreach (var pin in pins)
                    {
                        // Calculate the position within A or B Connector
                        string pinCompleteName = $"{pin.ConnectorName}{pin.PinNumber}";
                        PointF pinPosition = CalculatePinPositionOnGraphical(pinCompleteName);

                        pinPosition.X *= Scale;
                        pinPosition.Y *= Scale;

                        // Draw a larger rectangle for better visibility
                        g.FillRectangle(highlightBrush,
                            PositionAndSize.X + pinPosition.X - markSize / 2,
                            PositionAndSize.Y + pinPosition.Y - markSize / 2,
                            markSize,
                            markSize);

                        bool isUsed = usedPins != null && usedPins.Contains(pinCompleteName);
                        bool isUnsuitable = unsuitablePins != null && unsuitablePins.Contains(pinCompleteName);
                        bool isApex16Unavailable = apex16UnavailablePins != null && apex16UnavailablePins.Contains(pinCompleteName);

                        // Only one status square is drawn per pin, chosen in priority order: Apex
                        // 16 unavailable, then unsuitable, then used.
                        if (isApex16Unavailable)
                        {
                            using Brush apex16UnavailableBrush = new SolidBrush(Color.FromArgb(220, 180, 0, 0));
                            g.FillRectangle(apex16UnavailableBrush,
                                PositionAndSize.X + pinPosition.X - usedMarkSize / 2,
                                PositionAndSize.Y + pinPosition.Y - usedMarkSize / 2,
                                usedMarkSize,
                                usedMarkSize);
                        }
                        else if (isUnsuitable)
                        {
                            using Brush unsuitableBrush = new SolidBrush(Color.FromArgb(220, 160, 110, 0));
                            g.FillRectangle(unsuitableBrush,
                                PositionAndSize.X + pinPosition.X - usedMarkSize / 2,
                                PositionAndSize.Y + pinPosition.Y - usedMarkSize / 2,
                                usedMarkSize,
                                usedMarkSize);
                        }
                        else if (isUsed)
                        {
                            g.FillRectangle(Brushes.Black,
                                PositionAndSize.X + pinPosition.X - usedMarkSize / 2,
                                PositionAndSize.Y + pinPosition.Y - usedMarkSize / 2,
                                usedMarkSize,
                                usedMarkSize);
                        }

                        // The cursor outline is 2 units larger on each side than the 9-unit mark,
                        // giving a 13-unit square around it.
                        if (!string.IsNullOrWhiteSpace(currentPinName) &&
                            string.Equals(pinCompleteName, currentPinName, StringComparison.OrdinalIgnoreCase))
                        {
                            var cursorRect = new RectangleF(
                                PositionAndSize.X + pinPosition.X - markSize / 2 - 2,
                                PositionAndSize.Y + pinPosition.Y - markSize / 2 - 2,
                                markSize + 4,
                                markSize + 4);
                            using var cursorPen = new Pen(Color.Cyan, 2f);
                            g.DrawRectangle(cursorPen, cursorRect.X, cursorRect.Y, cursorRect.Width, cursorRect.Height);
                        }
                    }
                }
            }

            // Drawn after the loop, so the red highlight sits over any type marker on the same
            // pin. A blank or "0" name shows the banner instead, offset 120 units left of the
            // image centre.
            if (!string.IsNullOrWhiteSpace(HLpinName) && HLpinName != "0")
            {
                PointF pinPosition = CalculatePinPositionOnGraphical(HLpinName);
                pinPosition.X *= Scale;
                pinPosition.Y *= Scale;
                // Draw a larger rectangle for better visibility
                g.FillRectangle(Brushes.Red, PositionAndSize.X + pinPosition.X - markSize / 2, PositionAndSize.Y + pinPosition.Y - markSize / 2, markSize, markSize);
            }
            else
            {
                using Font BannerFont = new("Arial", 22f);
                g.DrawString("PIN NOT SET", BannerFont, Brushes.Red, PositionAndSize.X + PositionAndSize.Width / 2 - 120, PositionAndSize.Y + PositionAndSize.Height / 2);
            }
        }

        /// <summary>
        /// Draws the ordered pins top to bottom, then into the next column, and stores row height
        /// and pins per column for GetNearestPinNameOnList. Each row shows name, pin and channel or
        /// status text plus a short coloured tag at its right end.
        /// </summary>
        public void RenderPinList(Graphics g, RectangleF listArea, PDMPinsType? pinType, string? HLpinName = null, HashSet<string>? usedPins = null, HashSet<string>? unsuitablePins = null, HashSet<string>? apex16UnavailablePins = null, string? currentPinName = null)
        {
            // Define colors for the row background
            Color rowColor1 = Color.FromArgb(28, 28, 28); // Dark gray
            Color rowColor2 = Color.FromArgb(38, 38, 38); // Slightly lighter gray

            using Brush brush1 = new SolidBrush(rowColor1);
            using Brush brush2 = new SolidBrush(rowColor2);
            // Stock brushes from Brushes are shared and are not created here, so unlike the others
            // they are not wrapped in using.
            Brush textBrush = Brushes.White;
            using Brush usedBrush = new SolidBrush(Color.FromArgb(25, 123, 199));
            using Brush unavailableBrush = new SolidBrush(Color.FromArgb(89, 89, 89));
            using Brush unsuitableBrush = new SolidBrush(Color.DarkGoldenrod);
            using Brush apex16UnavailableBrush = new SolidBrush(Color.DarkRed);
            using Brush currentSelectionBrush = new SolidBrush(Color.CadetBlue);
            Brush highlightBrush = Brushes.Orange;

            // Define custom font
            using Font listFont = CustomFontLoader.GetCustomFont(10, FontStyle.Bold);

            // Clear the list area first
            g.FillRectangle(brush1, listArea);

            // Uses the same ordering as the list hit test, so a click maps to the row drawn under
            // it.
            var pins = GetOrderedPinsForList(pinType);

            // Build pin -> "Channel: <Name>" and pin -> "plausibility error" lookups up-front.
            // Power outputs use one channel per pin; wired inputs can be reused by many channels.
            var wiredInputChannels = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objWiredInput>()
                .Where(i => !string.IsNullOrWhiteSpace(i.SourcePin))
                .GroupBy(i => i.SourcePin.Trim(), StringComparer.OrdinalIgnoreCase)
                .ToDictionary(
                    grp => grp.Key,
                    grp => grp.First().Name,
                    StringComparer.OrdinalIgnoreCase);
            // Keys are trimmed and case-insensitive. Grouping before ToDictionary prevents
            // duplicate-key exceptions, and First keeps the name of the first repository object
            // when several share a pin.
            var powerOutputChannels = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objPowerOutput>()
                .Where(o => !string.IsNullOrWhiteSpace(o.OutputPin))
                .GroupBy(o => o.OutputPin.Trim(), StringComparer.OrdinalIgnoreCase)
                .ToDictionary(
                    grp => grp.Key,
                    grp => grp.First().Name,
                    StringComparer.OrdinalIgnoreCase);

            // Measure the height of the font by rendering a sample string
            var sampleSize = g.MeasureString("Ay", listFont);
            // The height is measured from a sample with an ascender and a descender, plus 2 units
            // of padding, and never falls below 18.
            var rowHeight = Math.Max(18, sampleSize.Height + 2); // Add padding for clarity

            // Calculate layout for two columns
            var colWidth = listArea.Width / 2; // Width of each column
            var xPadding = listArea.X + 5;
            var yPadding = listArea.Y + 5;
            // 10 is taken off for the 5-unit top and bottom padding. For example, a height of 400
            // with 20-unit rows gives 390/20 = 19.5, truncated to 19. The floor of 1 stops a zero
            // from pushing every pin into its own column.
            var pinsPerColumn = Math.Max(1, (int)((listArea.Height - 10) / rowHeight)); // Adjust for available height

            var index = 0; // Row index for alternating colors
            int columnIndex = 0;

            // Must be stored on every render, or list hit tests would use a stale layout after a
            // resize or font change.
            _cachedRowHeight = rowHeight;
            _cachedPinsPerColumn = pinsPerColumn;

            // Each time a column fills, x advances by a further colWidth and y restarts, so more
            // than twice pinsPerColumn pins continue in further columns to the right.
            foreach (var pin in pins)
            {
                // Move to the second column if first column is full
                if (index >= pinsPerColumn)
                {
                    columnIndex++;
                    index = 0;
                    xPadding = listArea.X + columnIndex * colWidth + 5;
                    yPadding = listArea.Y + 5; // Reset y for new column
                }

                // Combine connector name with pin number (e.g., A13)
                var pinCompleteName = $"{pin.ConnectorName}{pin.PinNumber}";

                // Form the final string: MENNaming - pinCompleteName
                var pinText = $"{pin.MENaming} - {pinCompleteName}";
                bool isUsed = usedPins != null && usedPins.Contains(pinCompleteName);
                bool isUnsuitable = unsuitablePins != null && unsuitablePins.Contains(pinCompleteName);
                bool isApex16Unavailable = apex16UnavailablePins != null && apex16UnavailablePins.Contains(pinCompleteName);
                bool isCurrentSelection = !string.IsNullOrWhiteSpace(currentPinName)
                                          && string.Equals(pinCompleteName, currentPinName, StringComparison.OrdinalIgnoreCase);

                // Decide the channel / error marker, color, and max text width for this pin.
                string markerText = "";
                string markerVariant = "Unused";
                Brush markerBrush = unavailableBrush;

                string fullText;
                // Tag priority is current selection, then Apex 16 unavailable, then unsuitable,
                // then used, then unused. Unused pins keep an empty markerText, so their row text
                // has no " | " suffix.
                if (isCurrentSelection)
                {
                    markerText = "Currently Selected";
                    markerVariant = "Current";
                    markerBrush = currentSelectionBrush;
                }
                else if (isApex16Unavailable)
                {
                    markerText = "Not available in Apex 16";
                    markerVariant = "No A16";
                    markerBrush = apex16UnavailableBrush;
                }
                else if (isUnsuitable)
                {
                    markerText = "Insufficient current";
                    markerVariant = "Low Amp";
                    markerBrush = unsuitableBrush;
                }
                else if (isUsed)
                {
                    // A wired input's name wins over a power output's name for the same pin. A pin
                    // in usedPins with neither, such as one added only through the extras of
                    // BuildUsedPinsList, shows "Used In Wizard".
                    string? wiredChannel = null;
                    wiredInputChannels.TryGetValue(pinCompleteName, out wiredChannel);
                    string? outputChannel = null;
                    powerOutputChannels.TryGetValue(pinCompleteName, out outputChannel);

                    if (!string.IsNullOrEmpty(wiredChannel))
                        markerText = wiredChannel;
                    else if (!string.IsNullOrEmpty(outputChannel))
                        markerText = outputChannel;
                    else
                        markerText = "Used In Wizard";

                    markerVariant = "In-Use";
                    markerBrush = usedBrush;
                }

                fullText = string.IsNullOrEmpty(markerText) ? pinText : $"{pinText} | {markerText}";

                // Draw the row background
                float xBackground = xPadding - 5; // Adjust for row background

                // The highlighted row is orange whatever its status. Otherwise colours alternate
                // by index, which resets per column, so each column starts with brush2.
                if (string.Equals(pinCompleteName, HLpinName, StringComparison.OrdinalIgnoreCase))
                    g.FillRectangle(highlightBrush, xBackground, yPadding, colWidth, rowHeight);
                else
                    g.FillRectangle(index % 2 == 0 ? brush2 : brush1, xBackground, yPadding, colWidth, rowHeight);

                // Draw the PDM MENaming + Connector name/pin number.
                g.DrawString(fullText, listFont, textBrush, xPadding, yPadding);

                // Draw channel / missing-data marker as a non-overlapping colored tag at the row end.
                var rowRight = xBackground + colWidth;
                var markerBannerTop = yPadding + 2;
                var markerBannerBottom = yPadding + rowHeight - 2;

                // The tag is sized from the short variant text, not from markerText. For example,
                // a 40-unit variant width gives markerWidth 44, so with rowRight at 300 the tag
                // spans from 246 at its top and 268 at its bottom to 300, slanting its left edge.
                var markerTextSize = g.MeasureString(markerVariant, listFont);
                float markerWidth = markerTextSize.Width + 4f;
                float markerRight = rowRight;
                float markerLeft = markerRight - markerWidth;
                float shapeCutWidth = 10f;

                var markerPoints = new PointF[]
                {
                    new PointF(markerLeft - shapeCutWidth, markerBannerTop),
                    new PointF(markerRight, markerBannerTop),
                    new PointF(markerRight, markerBannerBottom),
                    new PointF(markerLeft + 12f, markerBannerBottom)
                };

                g.FillPolygon(markerBrush, markerPoints);
                // Drawn after the row text and its tag, so a long row text may run beneath the
                // tag.
                g.DrawString(markerVariant, listFont, textBrush, markerLeft, yPadding);

                // Move to the next row
                yPadding += rowHeight;
                index++;
            }
        }
        // Function to calculate pin position based on pin name
        private PointF CalculatePinPositionOnGraphical(string pinName)
        {
            // Blank or "0" gives (0,0) before any parsing, which callers use for "no pin".
            if (string.IsNullOrWhiteSpace(pinName) || pinName == "0")
                return new PointF(0, 0);

            float pinSize = 80.0f; // Starting position
            float pinSpacing = 19f; // Pin row height
            float connYStart = 66.0f; // Starting vertical position
            float connYSpacing = 22f; // Pin column separation
            
            // The first character is the connector and the rest must parse as an int. A name such
            // as "A" with nothing after it throws FormatException, and a lowercase "a13" throws
            // ArgumentException because the letter comparison is case-sensitive.
            string connector = pinName.Substring(0, 1);
            int pinNumber = int.Parse(pinName.Substring(1));

            // Counts per pin group: 7+6+6+7 = 26 for A and 9+8+8+9 = 34 for B, matching the pin
            // counts in GetNearestPinNameOnGraphical.
            int[] pinsPerColumnArray;
            if (connector == "A")
                pinsPerColumnArray = new[] { 7, 6, 6, 7 };
            else if (connector == "B")
                pinsPerColumnArray = new[] { 9, 8, 8, 9 };
            else
                throw new ArgumentException("Invalid connector name");

            int pinCounter = 0;
            int columnIndex = 0;

            // Walks the groups, adding their counts until the pin fits. Position within a group
            // moves along X, and the group index moves down in Y. For example, A13 skips group one
            // (counter 7), fits group two at position 6, and gets x = 80 + 5*19 + 10 = 185 and y =
            // 66 + 22 = 88.
            while (true)
            {
                columnIndex++;
                // The modulo lets numbers past the connector's total keep walking into further
                // groups, placing them below the last group rather than failing.
                int columnNumber = (columnIndex - 1) % 4;
                int pinsPerColumn = pinsPerColumnArray[columnNumber];

                if (pinNumber <= pinCounter + pinsPerColumn)
                {
                    int positionInColumn = pinNumber - pinCounter;
                    float tmpPinXO = pinSize + (positionInColumn - 1) * pinSpacing;
                    if (columnNumber == 1 || columnNumber == 2)
                        tmpPinXO += 10; // Adjust for connector spacing

                    float tmpPinYO = connYStart + (columnIndex - 1) * connYSpacing;
                    // Groups after the second are pushed 3 more units down.
                    if (columnIndex > 2)
                        tmpPinYO += 3.0f; // Pin row separation adjustment

                    // B pins use the same layout as A, shifted 353 units right.
                    if (connector == "B")
                        tmpPinXO += 353f; // Connector B adjustment

                    return new PointF(tmpPinXO, tmpPinYO);
                }

                pinCounter += pinsPerColumn;
            }
        }

        /// <summary>
        /// Returns unscaled image coordinates; callers multiply by their scale and add the image
        /// origin themselves.
        /// </summary>
        public PointF GetPinPositionOnGraphical(string pinName)
        {
            return CalculatePinPositionOnGraphical(pinName);
        }

        /// <summary>
        /// Plain Euclidean distance between two points.
        /// </summary>
        private float CalculateDistance(PointF p1, PointF p2)
        {
            float dX = p1.X - p2.X;
            float dY = p1.Y - p2.Y;
            return (float)Math.Sqrt(dX * dX + dY * dY);
        }

        // Convert the mouse position on the graphical representation to the nearest pin name.
        public string? GetNearestPinNameOnGraphical(PointF mouseLocation)
        {
            // The mouse is compared with scaled pin positions without subtracting any image
            // origin, so mouseLocation must be relative to the image's top-left corner. There is
            // no distance limit, so some pin is returned for any point. Ties keep the earlier pin,
            // A before B and lower numbers first, because the test is strict less-than.
            string? nearestPin = null;
            float nearestDistance = float.MaxValue;
            string[] connectors = { "A", "B" };
            var pinCounts = new Dictionary<string, int> { { "A", 26 }, { "B", 34 } };
            float scale = _cachedDisplayScale;

            foreach (var connector in connectors)
            {
                for (int pinNumber = 1; pinNumber <= pinCounts[connector]; pinNumber++)
                {
                    string pinName = connector + pinNumber.ToString();
                    PointF pinPosition = CalculatePinPositionOnGraphical(pinName);
                    pinPosition.X *= scale;
                    pinPosition.Y *= scale;

                    float distance = CalculateDistance(mouseLocation, pinPosition);
                    if (distance < nearestDistance)
                    {
                        nearestDistance = distance;
                        nearestPin = pinName;
                    }
                }
            }

            return nearestPin;
        }

        /// <summary>
        /// Paint a color-coded marker on every pin belonging to a visible header category.
        /// </summary>
        public void DisplayPopulatedHeader(Graphics g, RectangleF positionAndSize, float scale,
            IReadOnlyDictionary<string, HeaderPinCategory> pinCategories,
            HashSet<HeaderPinCategory>? visibleCategories = null,
            string? hoveredPin = null)
        {
            // Caching the scale here lets GetNearestPinNameOnGraphical hit-test this view too.
            // This view draws no heat map overlay.
            _cachedDisplayScale = scale;
            positionAndSize.Width = 666f * scale;
            positionAndSize.Height = 193f * scale;

            g.DrawImage(connectorImage, positionAndSize);

            float markSize = 9f;
            foreach (var pin in EVLAZA.PDMObjects.Pins.PinsController.Instance.GetPins())
            {
                string pinName = $"{pin.ConnectorName}{pin.PinNumber}";
                // Pins missing from the dictionary, or with a null dictionary, are skipped. The
                // lookup uses whatever comparer the caller's dictionary has.
                if (pinCategories == null || !pinCategories.TryGetValue(pinName, out var category)) continue;
                if (category == HeaderPinCategory.Unused) continue;
                // A null visibleCategories shows every category except Unused.
                if (visibleCategories != null && !visibleCategories.Contains(category)) continue;

                var color = GetCategoryColor(category);
                PointF pos = CalculatePinPositionOnGraphical(pinName);
                pos.X *= scale;
                pos.Y *= scale;
                using var brush = new SolidBrush(color);
                g.FillRectangle(brush, positionAndSize.X + pos.X - markSize / 2, positionAndSize.Y + pos.Y - markSize / 2, markSize, markSize);
            }

            // The hovered outline is drawn last, so it frames the marker even when that pin's
            // category is hidden.
            if (!string.IsNullOrWhiteSpace(hoveredPin))
            {
                PointF pos = CalculatePinPositionOnGraphical(hoveredPin);
                pos.X *= scale;
                pos.Y *= scale;
                var hr = new RectangleF(positionAndSize.X + pos.X - markSize / 2 - 2, positionAndSize.Y + pos.Y - markSize / 2 - 2, markSize + 4, markSize + 4);
                using var cursorPen = new Pen(Color.Cyan, 2f);
                g.DrawRectangle(cursorPen, hr.X, hr.Y, hr.Width, hr.Height);
            }
        }

        /// <summary>Returns the marker color used for each header category.</summary>
        public static Color GetCategoryColor(HeaderPinCategory category) => category switch
        {
            HeaderPinCategory.AlwaysActive_Ground => Color.FromArgb(110, 110, 120),
            HeaderPinCategory.AlwaysActive_Supply => Color.FromArgb(70, 130, 200),
            HeaderPinCategory.AlwaysActive_Ignition => Color.FromArgb(255, 165, 0),
            HeaderPinCategory.AlwaysActive_CAN => Color.FromArgb(0, 160, 160),
            HeaderPinCategory.PowerOutput => Color.FromArgb(190, 50, 50),
            HeaderPinCategory.DigitalInput => Color.FromArgb(80, 170, 90),
            HeaderPinCategory.AnalogInput => Color.FromArgb(220, 175, 50),
            HeaderPinCategory.FreqInput => Color.FromArgb(170, 100, 200),
            _ => Color.FromArgb(89, 89, 89),
        };

        /// <summary>
        /// Replays RenderPinList's layout using the cached row height and pins per column, so it
        /// matches only when listArea and pinType equal those of the last render. A point outside
        /// every row returns null.
        /// </summary>
        public string? GetNearestPinNameOnList(Point location, RectangleF listArea, PDMPinsType? pinType)
        {
            // Get pins in list order
            var pins = GetOrderedPinsForList(pinType);

            // Use the same alignment settings as RenderPinList
            var rowHeight = _cachedRowHeight;
            var colWidth = listArea.Width / 2;
            var pinsPerColumn = _cachedPinsPerColumn;

            // Replicate the starting X,Y from the rendering code
            var xPadding = listArea.X + 5;
            var yPadding = listArea.Y + 5;

            var index = 0;
            var columnIndex = 0;

            foreach (var pin in pins)
            {
                // Move to the second column if first column is full
                if (index >= pinsPerColumn)
                {
                    columnIndex++;
                    index = 0;
                    xPadding = listArea.X + columnIndex * colWidth + 5;
                    yPadding = listArea.Y + 5; // Reset y for new column
                }

                // The drawing code offsets by 5 px for the background highlight
                float xBackground = xPadding - 5;
                float xBackgroundEnd = xBackground + colWidth;

                // Check if the mouse is within this row’s rectangle
                if (location.Y >= yPadding && location.Y <= yPadding + rowHeight &&
                    location.X >= xBackground && location.X <= xBackgroundEnd)
                {
                    // Found a pin row that is under the mouse
                    return $"{pin.ConnectorName}{pin.PinNumber}";
                }

                // Move to the next row
                yPadding += rowHeight;
                index++;
            }

            // Not found
            return null;
        }
    }
}
