/*
 * Draws one node socket: its label, an optional live value readout, and a short horizontal bar.
 * GetBounds gives the hover hit box. Draw shows the socket's name and relabels a PWM output's
 * trigger input as a duty cycle. DrawForConnector shows ">>" in the label's place and has no input
 * readout. Both record hover state in mouseIsOver and remember the last colour for GetColour.
 * Drawing offsets are scaled by SocketHeight / BaseSocketHeight, which equals
 * NodeVisualBase.DpiScale. Text is drawn in fast modes, then the graphics is switched to
 * anti-aliased, high-quality modes for the bar, and stays in those modes after the call returns.
 */
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EVLAZA.UI.NodeVisualSystem.Common
{
    public class SocketVisual
    {
        /// <summary>
        /// When true, the socket bounds are drawn as a red pen outline
        /// in Draw and DrawForConnector. Set to false to hide the diagnostic box again.
        /// </summary>
        public static bool DebugSocketBounds = false;

        /// <summary>
        /// Rewritten on every Draw or DrawForConnector call, so it reflects the mouse position at
        /// the last draw.
        /// </summary>
        public bool mouseIsOver;

        // Spec: 10 pt bold; socket row height scales with DPI.
        readonly static Font LabelFont = CustomFontLoader.GetCustomFont(10f, FontStyle.Bold);
        readonly static StringFormat InputLabelFormat = new StringFormat
        {
            Alignment = StringAlignment.Near,
            LineAlignment = StringAlignment.Center
        };
        readonly static StringFormat OutputLabelFormat = new StringFormat
        {
            Alignment = StringAlignment.Far,
            LineAlignment = StringAlignment.Center
        };
        readonly static StringFormat ValueRightAlignFormat = new StringFormat
        {
            Alignment = StringAlignment.Far,
            LineAlignment = StringAlignment.Center
        };

        /// <summary>
        /// At a DpiScale of 1.5, SocketHeight is 24 and every scaled offset below is multiplied by
        /// 1.5.
        /// </summary>
        private const float BaseSocketHeight = 16f;

        /// <summary>Socket row height, DPI-scaled (makes the grid node taller too).</summary>
        public static float SocketHeight => BaseSocketHeight * NodeVisualBase.DpiScale;

        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public string Name { get; set; }
        public bool Input { get; set; }

        /// <summary>Per-object dot colour as last passed to Draw or DrawForConnector.</summary>
        internal Color GetColour() => outObjectCol;

        private Color outObjectCol = Color.White;

        public void Draw(Graphics g, Point mouseLocation, MouseButtons mouseButtons, Color objColour, NodeVisualBase parentNode)
        {
            RectangleF boundingBox = GetBounds();

            // Hover is tested against GetBounds before any inflation; the Inflate below only
            // widens the debug outline.
            bool mouseOverSocket = boundingBox.Contains(mouseLocation);

            Brush textBrush = NodeVisualTheme.NodeTextBrush;
            outObjectCol = objColour;
            if (mouseOverSocket)
            {
                // Grows the box by 4 on each side, so a 50×16 box becomes 58×24.
                boundingBox.Inflate(4, 4);
                textBrush = NodeVisualTheme.SocketHoverTextBrush;
                mouseIsOver = true;
            }
            else
            {
                mouseIsOver = false;
            }

            // Fast modes are set before text and the bar modes after it; callers inherit whichever
            // modes are set last.
            g.SmoothingMode = SmoothingMode.HighSpeed;
            g.InterpolationMode = InterpolationMode.NearestNeighbor;

            if (Input)
            {
                string drawName = Name;

                // A PWM output in its default trigger mode shows its trigger input as a duty cycle.
                var powerOutput = parentNode?.nodeObj as objPowerOutput;
                // Applies only to a PWM output whose trigger mode is the enum's default value and
                // whose socket is named Trigger, ignoring case.
                if (powerOutput != null && powerOutput.PWMType == PowerOutputType.PWM
                    && powerOutput.TriggerMode == default
                    && string.Equals(Name, "Trigger", StringComparison.OrdinalIgnoreCase))
                {
                    drawName = "Duty (0-100) based on (0-" + powerOutput.PWMMaxScale.ToString() + ")";
                }

                // The label starts 10 scaled units past the socket's right edge; the 1000-wide box
                // leaves room for long labels, and Near alignment pins text to its left side.
                g.DrawString(drawName, LabelFont, textBrush,
                    new RectangleF(X + Width + 10 * (SocketHeight / BaseSocketHeight), Y, 1000, Height), InputLabelFormat);

                // Optional numeric readout to the LEFT of the green dot,
                // same size as the socket label — toggled by ShowConnectionValues.
                if (AppSettings.Instance.ShowConnectionValues)
                {
                    // A null cached value draws nothing; a value such as 3.14159 is shown as
                    // "3.14".
                    var cached = parentNode.GetValueForInputSocket(Name);
                    if (cached.HasValue)
                    {
                        string valText = cached.Value.ToString("0.00");
                        float dpiVal = SocketHeight / BaseSocketHeight;
                        // At scale 1 the box runs from X-40 to X+10 and from Y-6 to Y+6, and right
                        // alignment makes the digits end near the bar.
                        RectangleF valRect = new RectangleF(
                                        X - 40 * dpiVal, Y - 6 * dpiVal,
                                        50 * dpiVal, 12 * dpiVal);
                        g.DrawString(valText, LabelFont, NodeVisualTheme.NodeTextBrush, valRect, ValueRightAlignFormat);
                    }
                }
            }
            else
            {
                // The box ends at X+7 and extends 1000 to the left, so Far alignment right-aligns
                // the label against the socket.
                g.DrawString(Name, LabelFont, textBrush,
                    new RectangleF(X - 1000 + 7, Y, 1000, Height), OutputLabelFormat);

                // Optional numeric readout to the RIGHT of the type dot,
                // same size as the socket label — toggled by ShowConnectionValues.
                if (AppSettings.Instance.ShowConnectionValues)
                {
                    // The text comes from the node object's output, not from a cache; null skips
                    // the readout, which is drawn at a point with no clipping box.
                    string valText = parentNode.nodeObj.GetOutputValueAsString(Name);
                    if (valText != null)
                    {
                        float dpiVal = SocketHeight / BaseSocketHeight;
                        g.DrawString(valText, LabelFont, NodeVisualTheme.NodeTextBrush,
                                        X + 22 * dpiVal, Y - 6 * dpiVal);
                    }
                }
            }

            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Same factor as in the text section; it equals NodeVisualBase.DpiScale.
            float dpi = SocketHeight / BaseSocketHeight;

            if (Input)
            {
                // A 13×3 bar, 6 scaled units down; input bars start 7 units right of X and output
                // bars 10, at scale 1.
                RectangleF renderBox = new RectangleF(
                    X + 7 * dpi, Y + 6 * dpi,
                    13 * dpi, 3 * dpi);

                // Input bars use a fixed theme colour; output bars use the colour passed in.
                using (var b = new SolidBrush(NodeVisualTheme.SocketInputFill))
                {
                    g.FillRectangle(b, renderBox);
                }
            }
            else
            {
                RectangleF renderBox = new RectangleF(
                    X + 10 * dpi, Y + 6 * dpi,
                    13 * dpi, 3 * dpi);

                using (Brush b = new SolidBrush(objColour))
                {
                    g.FillRectangle(b, renderBox);
                }
            }

            // Outlines the possibly inflated box, rounded to whole pixels.
            if (DebugSocketBounds)
            {
                RectangleF dbg = boundingBox;
                using (Pen dbgPen = new Pen(Color.Red, 1f))
                {
                    g.DrawRectangle(dbgPen, Rectangle.Round(dbg));
                }
            }
        }

        /// <summary>
        /// Mirrors Draw except for the label: "&gt;&gt;" replaces the socket name, with no
        /// duty-cycle relabel and no input readout.
        /// </summary>
        public void DrawForConnector(Graphics g, Point mouseLocation, MouseButtons mouseButtons, Color objColour, NodeVisualBase parentNode)
        {
            RectangleF boundingBox = GetBounds();

            bool mouseOverSocket = boundingBox.Contains(mouseLocation);

            Brush textBrush = NodeVisualTheme.NodeTextBrush;
            outObjectCol = objColour;
            if (mouseOverSocket)
            {
                boundingBox.Inflate(4, 4);
                textBrush = NodeVisualTheme.SocketHoverTextBrush;
                mouseIsOver = true;
            }
            else
            {
                mouseIsOver = false;
            }

            g.SmoothingMode = SmoothingMode.HighSpeed;
            g.InterpolationMode = InterpolationMode.NearestNeighbor;

            if (Input)
            {
                // Offset by a fixed 7 pixels, not scaled by DPI as in Draw.
                g.DrawString(">>", LabelFont, textBrush,
                    new RectangleF(X + Width + 7, Y, 1000, Height), InputLabelFormat);
            }
            else
            {
                // driven-only output: a ">>" indicator in the spot of the socket label
                g.DrawString(">>", LabelFont, textBrush,
                    new RectangleF(X - 1000 + 7, Y, 1000, Height), OutputLabelFormat);

                if (AppSettings.Instance.ShowConnectionValues)
                {
                    string valText = parentNode.nodeObj.GetOutputValueAsString(Name);
                    if (valText != null)
                    {
                        float dpiVal = SocketHeight / BaseSocketHeight;
                        g.DrawString(valText, LabelFont, NodeVisualTheme.NodeTextBrush,
                                        X + 22 * dpiVal, Y - 6 * dpiVal);
                    }
                }
            }

            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            float dpi = SocketHeight / BaseSocketHeight;

            if (Input)
            {
                RectangleF renderBox = new RectangleF(
                    X + 7 * dpi, Y + 6 * dpi,
                    13 * dpi, 3 * dpi);

                using (var b = new SolidBrush(NodeVisualTheme.SocketInputFill))
                {
                    g.FillRectangle(b, renderBox);
                }
            }
            else
            {
                RectangleF renderBox = new RectangleF(
                    X + 10 * dpi, Y + 6 * dpi,
                    13 * dpi, 3 * dpi);

                using (Brush b = new SolidBrush(objColour))
                {
                    g.FillRectangle(b, renderBox);
                }
            }

            if (DebugSocketBounds)
            {
                RectangleF dbg = boundingBox;
                using (Pen dbgPen = new Pen(Color.Red, 1f))
                {
                    g.DrawRectangle(dbgPen, Rectangle.Round(dbg));
                }
            }
        }

        /// <summary>
        /// Hit boxes are unscaled pixel offsets. With X 100 and Width 10, an input covers x 115 to
        /// 165, and an output covers 85 to 131 (X-15, width Width+36).
        /// </summary>
        public RectangleF GetBounds()
        {
            float size = 5;

            if (Input)
            {
                int numberlength = 40;
                return new RectangleF(X + 15f, Y, Width + numberlength, Height);
            }
            else
            {
                return new RectangleF(X - size - 10, Y, Width + 26 + size * 2, Height);
            }
        }
    }
}
