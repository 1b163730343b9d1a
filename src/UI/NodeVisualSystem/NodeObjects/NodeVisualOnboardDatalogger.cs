/*
 * Draws a datalogger node on the node canvas, with a status row, a context tab and a pop-out
 * window. While a simulation runs, the node grows by a status row. That row shows a dot, which is
 * red while logging and grey otherwise, and then either the current log duration or IDLE.
 * GetNodeBounds and DrawSimulationControls test the same IsSimulationActive flag, so the row's
 * space is reserved exactly when the row is drawn. The pop-out turns the logger's SD-card status
 * code into a text line. It fills the rest of the window with one shared bar graph of storage use
 * and log duration, and refreshes that graph's bounds and values on every draw.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.UI.NodeVisualSystem.Common;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    /// <summary>
    /// Node visual for <see cref="objOnboardDatalogger"/>: SD-card state,
    /// storage use and logging duration.
    /// </summary>
    internal class NodeVisualOnboardDatalogger : NodeVisualBase
    {
        // Extra height for the simulation status row.
        private const float SimStatusHeight = 26f;

        /// <summary>
        /// Created once and reused for every pop-out draw; its 100 by 100 starting bounds are
        /// replaced by SetBounds before each Draw.
        /// </summary>
        private NodeSteelBarGraph barGraph;

        public NodeVisualOnboardDatalogger(PDMobjBaseClass obj)
        {
            NodeColor = Color.FromArgb(34, 120, 69);
            nodeObj = obj;

            barGraph = new NodeSteelBarGraph(new RectangleF(0, 0, 100, 100), true, true);
            offerContextMenu = true;
        }

        protected override string GetNodeTitleText()
        {
            return "[DATALOGGER]";
        }

        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
            // The live SD status, storage gauge and log time are shown in the pop-out window.
        }

        public override SizeF GetNodeBounds(bool isCompact = false)
        {
            SizeF size = base.GetNodeBounds(isCompact);
            // The row is added only for full-size nodes during simulation; at DpiScale 1.5 the
            // node grows by 26 * 1.5 = 39 units, and DrawSimulationControls places its row inside
            // that strip.
            if (!isCompact && IsSimulationActive)
            {
                size.Height += SimStatusHeight * DpiScale;
            }
            return size;
        }

        protected override void DrawSimulationControls(Graphics g, RectangleF rect)
        {
            // With no simulation running nothing is drawn, matching GetNodeBounds, which then
            // reserves no space.
            if (!IsSimulationActive)
            {
                return;
            }

            // Hard cast: a node object of any other type throws InvalidCastException here.
            var dataLogger = (objOnboardDatalogger)nodeObj;
            float scale = DpiScale;
            // An 18-unit row inset 8 units on each side with its top 22 units above the node
            // bottom, so it sits inside the 26-unit strip added by GetNodeBounds; all sizes are
            // multiplied by DpiScale.
            RectangleF r = new RectangleF(
                rect.Left + 8f * scale,
                rect.Bottom - 22f * scale,
                rect.Width - 16f * scale,
                18f * scale);

            // IsLogging is read as a float flag: values above 0.5 count as logging, so 1 means
            // logging and 0 means idle.
            bool logging = dataLogger.IsLogging > 0.5f;

            // REC indicator: a filled circle only while logging.
            float led = Math.Min(r.Height, 10f * scale);
            // The dot is at most 10 scaled units across and is centred in the row; at scale 1 in
            // the 18-unit row its top is 18 - 10 = 8, halved, so 4 units below the row top.
            float ledTop = r.Top + (r.Height - led) / 2f;
            using (var ledBrush = new SolidBrush(logging ? Color.Red : Color.FromArgb(70, 70, 70)))
            using (var ledPen = new Pen(Color.FromArgb(140, 255, 255, 255), Math.Max(1f, scale)))
            {
                g.FillEllipse(ledBrush, r.Left, ledTop, led, led);
                g.DrawEllipse(ledPen, r.Left, ledTop, led, led);
            }

            // Status text from IsLogging.
            string statusText = logging
                ? $"LOGGING {dataLogger.CurrentLogDurationS:0}s"
                : "IDLE";
            Color statusColor = logging ? Color.Red : Color.SlateGray;

            // Text fills the row to the right of the dot plus a 6-unit gap, so its width shrinks
            // by the dot width and the gap.
            RectangleF textRect = new RectangleF(r.Left + led + 6f * scale, r.Top, r.Width - led - 6f * scale, r.Height);
            // This font is sized by DpiScale, unlike the fixed-size fonts used in the context tab
            // and the pop-out.
            using (Font font = CustomFontLoader.GetCustomFont(9f * scale, FontStyle.Bold))
            {
                SimStatusGlyphs.DrawCenteredText(g, textRect, statusText, statusColor, font);
            }
        }

        protected override void DrawContextMenu(Graphics g, RectangleF contextMenuRect, bool contextBoxActive)
        {
            // The tab hangs below the current node bounds, so it moves down when the simulation
            // row adds height.
            var nodeRect = new RectangleF(new PointF(displayX, displayY), GetNodeBounds());

            // The points run along the node's bottom edge, then down the right side by
            // HeaderHeight, back to 30 units from the left, and up again to the start, which gives
            // the tab a slanted left edge.
            PointF[] arrowPoints = new PointF[]
            {
                new PointF(nodeRect.Left + 1, nodeRect.Bottom),
                new PointF(nodeRect.Right, nodeRect.Bottom),
                new PointF(nodeRect.Right, nodeRect.Bottom + HeaderHeight),
                new PointF(nodeRect.Left + 30, nodeRect.Bottom + HeaderHeight),
                new PointF(nodeRect.Left + 1, nodeRect.Bottom)
            };

            // Filled with the node colour while the context box is active, and with the theme's
            // context colour otherwise.
            using (Brush arrowBrush = new SolidBrush(contextBoxActive ? NodeColor : NodeVisualTheme.ContextBack))
            {
                g.FillPolygon(arrowBrush, arrowPoints);
            }

            using (Brush textBrush = new SolidBrush(NodeVisualTheme.NodeText))
            using (Font font = CustomFontLoader.GetCustomFont(10, FontStyle.Bold))
            {
                // The label is right-aligned in a HeaderHeight-tall strip directly under the node,
                // which keeps it away from the slanted left end of the tab.
                RectangleF textRect = new RectangleF(nodeRect.Left, nodeRect.Bottom, nodeRect.Width, HeaderHeight);
                StringFormat strFormat = new StringFormat
                {
                    Alignment = StringAlignment.Far,
                    LineAlignment = StringAlignment.Near
                };

                g.DrawString("Logging Status", font, textBrush, textRect, strFormat);
            }

            using (Pen borderPen = new Pen(NodeVisualTheme.NodeBorder, 2))
            {
                g.DrawPolygon(borderPen, arrowPoints);
            }
        }

        protected override void DrawObjectPopOutWindow(Graphics g, RectangleF nodeRect)
        {
            // The backing is asked for a window 10 units wider than the node and 30 units shorter
            // than the node's width; the returned rectangle is then inset by 2 units on every
            // side.
            var popoutRect = DrawPopOutBacking(g, nodeRect, nodeRect.Width + 10f, nodeRect.Width - 30f);
            popoutRect.X += 2;
            popoutRect.Y += 2;
            popoutRect.Height -= 4;
            popoutRect.Width -= 4;

            var dataLogger = (objOnboardDatalogger)nodeObj;

            // SD-card status line.
            const float statusLineHeight = 16f;
            // The status code is cast to the enum, so a number with no named member falls to the
            // last arm and shows, for example, as "Unknown (12)".
            string sdStatus = (objOnboardDatalogger.SDCardStatus_t)dataLogger.SDCardStatus switch
            {
                objOnboardDatalogger.SDCardStatus_t.SD_CARD_STATUS_INIT => "Initializing",
                objOnboardDatalogger.SDCardStatus_t.SD_CARD_STATUS_READY => "Ready",
                objOnboardDatalogger.SDCardStatus_t.SD_CARD_STATUS_LOGGING => "Logging",
                objOnboardDatalogger.SDCardStatus_t.SD_CARD_STATUS_ERROR_CARD => "Card Error",
                objOnboardDatalogger.SDCardStatus_t.SD_CARD_STATUS_ERROR => "Error",
                objOnboardDatalogger.SDCardStatus_t.SD_CARD_STATUS_NOT_FORMATTED => "Not Formatted",
                objOnboardDatalogger.SDCardStatus_t.SD_CARD_STATUS_FORMATTING => "Formatting...",
                objOnboardDatalogger.SDCardStatus_t.SD_CARD_STATUS_FORMATTED_DONE => "Format Done",
                _ => $"Unknown ({(int)dataLogger.SDCardStatus})"
            };

            using (Font statusFont = CustomFontLoader.GetCustomFont(9f, FontStyle.Bold))
            using (Brush textBrush = new SolidBrush(NodeVisualTheme.NodeText))
            {
                // The status line takes the top 16 units of the inset window, and the bar graph
                // below starts where this line ends.
                RectangleF statusRect = new RectangleF(popoutRect.X, popoutRect.Y, popoutRect.Width, statusLineHeight);
                StringFormat strFormat = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Near
                };
                g.DrawString($"SD Card: {sdStatus}", statusFont, textBrush, statusRect, strFormat);
            }

            // Storage-used gauge (0..100 %) plus current log duration (0..3600 s).
            RectangleF graphRect = new RectangleF(
                popoutRect.X,
                popoutRect.Y + statusLineHeight,
                popoutRect.Width,
                popoutRect.Height - statusLineHeight);

            // Bounds and values are set on every draw, so the shared graph follows the window's
            // position and the logger's latest readings.
            barGraph.SetBounds(graphRect);
            var barGraphValues = new List<BarGraphValue>
            {
                new BarGraphValue
                {
                    // Storage Used runs from 0 to 100 with Warn at 90, and Log Duration runs from
                    // 0 to 3600 seconds with Warn at 3000.
                    Label = "Storage Used",
                    Min = 0,
                    Max = 100,
                    Warn = 90,
                    Current = dataLogger.StorageUsedPercent
                },
                new BarGraphValue
                {
                    Label = "Log Duration",
                    Min = 0,
                    Max = 3600,
                    Warn = 3000,
                    Current = dataLogger.CurrentLogDurationS
                }
            };

            // The bars are replaced before Draw, so each frame shows only this frame's two values.
            barGraph.SetBars(barGraphValues);
            barGraph.Draw(g);
        }

        protected override void UpdateHistogramRange()
        {
            // No pop-out histogram: values are shown on the steel bar graph.
        }
    }
}
