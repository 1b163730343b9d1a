using EVLAZA.Core;
using EVLAZA.Core.StateMachine;
using EVLAZA.PDMObjects;
using EVLAZA.UI.NodeVisualSystem.Common;
using System.Drawing.Drawing2D;

namespace EVLAZA.NodeLibrary
{
    /// <summary>
    /// Base of every node card on the design canvas: a header with the title, input sockets on the
    /// left edge, output sockets on the right edge, a body the subclass draws into, and an optional
    /// context tab under the node that opens a pop-out window.
    /// posX/posY are the object's unscaled world position; displayX/displayY are scaled by DpiScale.
    /// </summary>
    public class NodeVisualBase
    {
        /// <summary>Display scale of the canvas (DeviceDpi / 96), set by the designer before drawing.</summary>
        public static float DpiScale { get; set; } = 1f;

        /// <summary>Header height, DPI-scaled; the context tab under the node is as tall.</summary>
        public static float HeaderHeight => 24f * DpiScale;

        /// <summary>Gap between the header and the socket rows and between rows, DPI-scaled.</summary>
        public static float ComponentPadding => 4f * DpiScale;

        /// <summary>True while the offline simulation has been started.</summary>
        public static bool IsSimulationActive => PDMApplicationCoordinator.Instance.SimulationService.Enabled;

        /// <summary>True when values arrive, either from the connected PDM or from the simulation.</summary>
        public static bool IsLiveDataActive =>
            PDMApplicationCoordinator.Instance.CurrentState == WorkingOnlineState.Instance || IsSimulationActive;

        // Unscaled sizes of the card.
        private const float MinNodeWidth = 200f;
        private const float BodyHeight = 40f;

        public PDMobjBaseClass nodeObj;
        public NodesGraph ParentGraph { get; set; }
        public Color NodeColor { get; set; } = Color.Gray;
        public int Order { get; set; }
        public bool IsSelected { get; set; }
        /// <summary>True while the pop-out under the context tab is open.</summary>
        public bool IsExpanded { get; set; }
        /// <summary>Display-pixel offset of a node being dragged; committed to posX/posY on release.</summary>
        public PointF DragOffset { get; set; }

        /// <summary>Whether the node shows the context tab (and its pop-out) below its body.</summary>
        protected bool offerContextMenu;
        protected readonly Font customFont10 = CustomFontLoader.GetCustomFont(10f, FontStyle.Bold);
        protected readonly Font customFont12 = CustomFontLoader.GetCustomFont(12f, FontStyle.Bold);

        // Layout cache, dropped by DiscardCache.
        private List<SocketVisual> sockets;
        private SizeF cachedSize;
        private float cachedSizeScale;
        private float outputRowsBelowInputs;

        public float posX
        {
            get => nodeObj.X;
            set => nodeObj.X = value;
        }

        public float posY
        {
            get => nodeObj.Y;
            set => nodeObj.Y = value;
        }

        public float displayX => posX * DpiScale;
        public float displayY => posY * DpiScale;

        public int OwnerTab => nodeObj?.OwnerTab ?? 0;

        /// <summary>
        /// Sockets of the node: one per input link of the object, then one per output link, placed
        /// at the node's current display position (without DragOffset).
        /// </summary>
        public List<SocketVisual> GetSockets()
        {
            EnsureSockets();
            float width = GetNodeBounds(true).Width;
            float rowHeight = SocketVisual.SocketHeight;
            int inputRow = 0;
            int outputRow = 0;
            foreach (SocketVisual socket in sockets)
            {
                int row = socket.Input ? inputRow++ : outputRow++;
                socket.Width = rowHeight;
                socket.Height = rowHeight;
                // Input and output dots straddle the left and right edges (SocketVisual draws an
                // input dot at X+7..X+20 and an output dot at X+10..X+23), so a link dropped on
                // a dot lands inside the node and inside the socket's hit box.
                socket.X = socket.Input ? displayX - 15f * DpiScale : displayX + width - 15f * DpiScale;
                socket.Y = displayY + HeaderHeight + ComponentPadding + row * (rowHeight + ComponentPadding);
            }
            return sockets;
        }

        private void EnsureSockets()
        {
            if (sockets != null)
            {
                return;
            }
            sockets = new List<SocketVisual>();
            foreach (InputLink link in nodeObj.getInputLinks() ?? new List<InputLink>())
            {
                sockets.Add(new SocketVisual { Name = link.InputLinkName, Input = true });
            }
            foreach (OutPutLink link in nodeObj.OutputLinks ?? new List<OutPutLink>())
            {
                sockets.Add(new SocketVisual { Name = link.OutputLinkName, Input = false });
            }
        }

        /// <summary>
        /// Size of the card in display pixels. Compact is the header and socket rows only; the full
        /// size adds the body area (subclasses add their simulation strip to the full size). The
        /// body's extras are drawn on the left, under the inputs, so output rows running below the
        /// last input already give part of its room: the System card (2 inputs, 12 outputs) then
        /// ends with its tab above the Datalogger placed 300 below it in a new design.
        /// </summary>
        public virtual SizeF GetNodeBounds(bool isCompact = false)
        {
            if (cachedSizeScale != DpiScale || cachedSize.IsEmpty)
            {
                cachedSize = MeasureNode();
                cachedSizeScale = DpiScale;
            }

            SizeF size = cachedSize;
            if (!isCompact)
            {
                size.Height += Math.Max(0f, BodyHeight * DpiScale - outputRowsBelowInputs);
            }
            return size;
        }

        public SizeF GetHeaderSize()
        {
            return new SizeF(GetNodeBounds().Width, HeaderHeight);
        }

        /// <summary>Size of the context tab drawn under the node; empty when the node offers none.</summary>
        public SizeF GetNodeBoundsOfContextMenu()
        {
            return offerContextMenu ? new SizeF(GetNodeBounds().Width, HeaderHeight) : SizeF.Empty;
        }

        /// <summary>Drops the cached sockets and size so the next draw rebuilds them from the object.</summary>
        public void DiscardCache()
        {
            sockets = null;
            cachedSize = SizeF.Empty;
            UpdateHistogramRange();
        }

        /// <summary>
        /// Value arriving at the named input socket, or null when the socket has no source.
        /// </summary>
        public float? GetValueForInputSocket(string socketName)
        {
            InputLink link = nodeObj?.getInputLinks()?.FirstOrDefault(l => l.InputLinkName == socketName);
            if (link?.triggerSource == null || link.triggerSource.SourceObjectID == 0)
            {
                return null;
            }
            return link.triggerSource.GetValue();
        }

        public void Draw(Graphics g, Point mouseLocation, MouseButtons mouseButtons)
        {
            // The card is drawn at its display position moved by DragOffset; the mouse is moved
            // the same way so socket hover stays in the card's own coordinates.
            GraphicsState state = g.Save();
            g.TranslateTransform(DragOffset.X, DragOffset.Y);
            Point mouse = new Point(mouseLocation.X - (int)DragOffset.X, mouseLocation.Y - (int)DragOffset.Y);

            List<SocketVisual> nodeSockets = GetSockets();
            RectangleF rect = new RectangleF(new PointF(displayX, displayY), GetNodeBounds());
            RectangleF headerRect = new RectangleF(rect.Location, GetHeaderSize());

            if (IsSelected)
            {
                using (Pen glowPen = new Pen(NodeVisualTheme.SelectionGlow, 6f * DpiScale))
                {
                    g.DrawRectangle(glowPen, rect.X, rect.Y, rect.Width, rect.Height);
                }
            }

            using (Brush bodyBrush = new SolidBrush(NodeVisualTheme.NodeBodyBack))
            using (Brush headerBrush = new SolidBrush(IsSelected ? NodeColor : NodeVisualTheme.NodeHeaderBack))
            using (Pen accentPen = new Pen(NodeColor, 3f * DpiScale))
            using (Pen borderPen = new Pen(NodeVisualTheme.NodeBorder, 1f))
            using (Brush titleBrush = new SolidBrush(IsSelected ? NodeVisualTheme.SelectedHeaderText : NodeVisualTheme.NodeText))
            using (StringFormat titleFormat = new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.NoWrap
            })
            {
                g.FillRectangle(bodyBrush, rect);
                g.FillRectangle(headerBrush, headerRect);
                g.DrawLine(accentPen, headerRect.Left, headerRect.Bottom, headerRect.Right, headerRect.Bottom);
                g.DrawRectangle(borderPen, rect.X, rect.Y, rect.Width, rect.Height);
                RectangleF titleRect = new RectangleF(headerRect.X + 6f * DpiScale, headerRect.Y, headerRect.Width - 12f * DpiScale, headerRect.Height);
                g.DrawString(GetNodeTitleText(), customFont10, titleBrush, titleRect, titleFormat);
            }

            DrawBodyExtras(g, rect);

            foreach (SocketVisual socket in nodeSockets)
            {
                DrawSocket(g, socket, mouse, mouseButtons);
            }

            DrawSimulationControls(g, rect);

            if (offerContextMenu)
            {
                DrawContextMenu(g, new RectangleF(new PointF(rect.Left, rect.Bottom), GetNodeBoundsOfContextMenu()), IsExpanded);
                if (IsExpanded)
                {
                    DrawObjectPopOutWindow(g, rect);
                }
            }

            g.Restore(state);
        }

        /// <summary>
        /// Simulation control under the given world point, or null; nodes with a stimulus control
        /// override this.
        /// </summary>
        public virtual SimulationNodeHitTarget HitTestSimulationControl(PointF worldPoint)
        {
            return null;
        }

        protected virtual string GetNodeTitleText()
        {
            return "[" + nodeObj.GetObjectTypeAsString().ToUpper() + "] " + nodeObj.Name;
        }

        protected virtual void DrawBodyExtras(Graphics g, RectangleF rect)
        {
        }

        /// <summary>Draws one socket row; output dots take the node colour.</summary>
        protected virtual void DrawSocket(Graphics g, SocketVisual socket, Point mouseLocation, MouseButtons mouseButtons)
        {
            socket.Draw(g, mouseLocation, mouseButtons, NodeColor, this);
        }

        protected virtual void DrawSimulationControls(Graphics g, RectangleF rect)
        {
        }

        /// <summary>
        /// Draws the context tab hanging below the node; filled with the node colour while the
        /// pop-out is open.
        /// </summary>
        protected virtual void DrawContextMenu(Graphics g, RectangleF contextMenuRect, bool contextBoxActive)
        {
            RectangleF nodeRect = new RectangleF(new PointF(displayX, displayY), GetNodeBounds());
            PointF[] corners = new PointF[]
            {
                new PointF(nodeRect.Left + 1, nodeRect.Bottom),
                new PointF(nodeRect.Right, nodeRect.Bottom),
                new PointF(nodeRect.Right, nodeRect.Bottom + HeaderHeight),
                new PointF(nodeRect.Left + 30, nodeRect.Bottom + HeaderHeight),
                new PointF(nodeRect.Left + 1, nodeRect.Bottom)
            };

            using (Brush backBrush = new SolidBrush(contextBoxActive ? NodeColor : NodeVisualTheme.ContextBack))
            using (Brush textBrush = new SolidBrush(NodeVisualTheme.NodeText))
            using (Pen borderPen = new Pen(NodeVisualTheme.NodeBorder, 2))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Near })
            {
                g.FillPolygon(backBrush, corners);
                g.DrawString("Real-Time Data", customFont10, textBrush,
                    new RectangleF(nodeRect.Left, nodeRect.Bottom, nodeRect.Width, HeaderHeight), format);
                g.DrawPolygon(borderPen, corners);
            }
        }

        protected virtual void DrawObjectPopOutWindow(Graphics g, RectangleF nodeRect)
        {
        }

        /// <summary>
        /// Called when the cache is discarded; nodes with a pop-out histogram reset its range here.
        /// </summary>
        protected virtual void UpdateHistogramRange()
        {
        }

        /// <summary>
        /// Draws the pop-out backing centred under the context tab and returns its rectangle.
        /// </summary>
        protected RectangleF DrawPopOutBacking(Graphics g, RectangleF nodeRect, float width, float height)
        {
            RectangleF backing = new RectangleF(
                nodeRect.Left + (nodeRect.Width - width) / 2f,
                nodeRect.Bottom + HeaderHeight,
                width,
                height);

            using (Brush backBrush = new SolidBrush(NodeVisualTheme.PopOutBack))
            using (Pen borderPen = new Pen(NodeColor, 1f))
            {
                g.FillRectangle(backBrush, backing);
                g.DrawRectangle(borderPen, backing.X, backing.Y, backing.Width, backing.Height);
            }
            return backing;
        }

        /// <summary>
        /// Header and socket rows, wide enough for the title and for an input and an output label
        /// side by side.
        /// </summary>
        private SizeF MeasureNode()
        {
            int inputs = 0;
            int outputs = 0;
            float widestInput = 0f;
            float widestOutput = 0f;
            float titleWidth;
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                titleWidth = g.MeasureString(GetNodeTitleText(), customFont10).Width;
                EnsureSockets();
                foreach (SocketVisual socket in sockets)
                {
                    float labelWidth = g.MeasureString(socket.Name ?? "", customFont10).Width;
                    if (socket.Input)
                    {
                        inputs++;
                        widestInput = Math.Max(widestInput, labelWidth);
                    }
                    else
                    {
                        outputs++;
                        widestOutput = Math.Max(widestOutput, labelWidth);
                    }
                }
            }

            float width = Math.Max(MinNodeWidth * DpiScale,
                Math.Max(titleWidth + 12f * DpiScale, widestInput + widestOutput + 40f * DpiScale));
            float height = HeaderHeight + ComponentPadding
                + Math.Max(inputs, outputs) * (SocketVisual.SocketHeight + ComponentPadding);
            outputRowsBelowInputs = Math.Max(0, outputs - inputs) * (SocketVisual.SocketHeight + ComponentPadding);
            return new SizeF(width, height);
        }
    }
}
