/*
 * Draws the node for a one-dimensional transfer-function object. It shows a tagged title, a
 * tab-shaped strip under the node labelled "Real-Time Data", and a pop-out that hands the object's
 * transfer function and current input value to VisualisorTransferFunctionGraph.DrawThumbnail. The
 * body hook and the pop-out both cast nodeObj to objTransferFunction1D, so the constructor must be
 * given an object of that type.
 */
using Newtonsoft.Json;
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    public class NodeVisual1DTransferFunction : NodeVisualBase
    {
        public NodeVisual1DTransferFunction(PDMobjBaseClass obj) : base()
        {
            NodeColor = Color.FromArgb(0, 204, 204);
            this.nodeObj = obj;
            offerContextMenu = true;
            

        }
        protected override string GetNodeTitleText()
        {
            return "[1D Tfr] " + nodeObj.Name;
        }
      
        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
            var obj = (objTransferFunction1D)nodeObj;
            var tfr = obj.TransferFunction;


        }
        protected override void DrawContextMenu(Graphics g, RectangleF contextMenuRect, bool contextBoxActive)
        {
            // The rectangle is rebuilt from displayX/displayY and GetNodeBounds, so the strip is
            // anchored to the node's current bottom edge rather than to contextMenuRect.
            RectangleF NodeRect = new RectangleF(new PointF(displayX,displayY), GetNodeBounds()); 
            // Five points, with the last repeating the first to close the outline; the lower-left
            // corner sits at Left + 30 while the top starts at Left + 1, which gives the strip a
            // slanted tab edge HeaderHeight deep.
            var corners = new[]
            {
            new PointF(NodeRect.Left + 1, NodeRect.Bottom),
            new PointF(NodeRect.Right, NodeRect.Bottom),
            new PointF(NodeRect.Right, NodeRect.Bottom + HeaderHeight),
            new PointF(NodeRect.Left + 30, NodeRect.Bottom + HeaderHeight),
            new PointF(NodeRect.Left + 1, NodeRect.Bottom)
        };


            // An active context box is filled in the node colour, and an inactive one in the
            // theme's context background.
            using (Brush backBrush = new SolidBrush(contextBoxActive ? NodeColor : NodeVisualTheme.ContextBack))
                g.FillPolygon(backBrush, corners);

            using (Brush textBrush = new SolidBrush(NodeVisualTheme.NodeText))
            using (Font font = CustomFontLoader.GetCustomFont(10f, FontStyle.Bold))
            {
                // The label area spans the full node width and HeaderHeight, and the text is
                // centred horizontally and aligned to the top.
                RectangleF textRect = new RectangleF(NodeRect.Left, NodeRect.Bottom, NodeRect.Width, HeaderHeight);
                StringFormat format = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Near

                };
                g.DrawString("Real-Time Data", font, textBrush, textRect, format);
            }


            using (Pen contextPen = new Pen(NodeVisualTheme.NodeBorder, 2))
            {
                g.DrawPolygon(contextPen, corners);

            }


        }
        protected override void DrawObjectPopOutWindow(Graphics g, RectangleF nodeRect)
        {
            // The backing is requested square, width + 10 on both sides, and is then inset by 2 on
            // every side (X and Y +2, width and height -4).
            RectangleF bounds = DrawPopOutBacking(g, nodeRect, nodeRect.Width+10, nodeRect.Width + 10);
            bounds.X += 2;
            bounds.Y += 2;
            bounds.Height -= 4;
            bounds.Width -= 4;
            // Input stays 0 when the object has no input connected, so the thumbnail still draws
            // with a zero input.
            float input = 0.0f;
            if (((objTransferFunction1D)nodeObj).Input != null) 
                input = ((objTransferFunction1D)nodeObj).Input.GetValue();
            var transfer = (objTransferFunction1D)nodeObj;

            if (transfer !=  null)
            VisualisorTransferFunctionGraph.DrawThumbnail(g, bounds, ((objTransferFunction1D)nodeObj).TransferFunction, input, true);

        }
    }
}
