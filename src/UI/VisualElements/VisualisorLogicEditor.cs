/*
 * Runs an interactive logic-graph editor drawn on a WinForms PictureBox, with input, output, gate,
 * comparison and constant nodes joined by wires. The constructor hooks the box's paint, mouse and
 * resize events and builds the first board. Mouse handlers add nodes from a toolbox band at the
 * top, move nodes, draw or re-route wires, and delete or edit nodes; each change repaints, and
 * structural edits raise GraphChanged. LoadLogicString parses a text expression into nodes and
 * wires and lays them out in depth columns. GetLogicString walks back from the output node to turn
 * the wired graph into that same text form. The node and wire lists are the shared state read by
 * layout, painting, hit-testing and both conversions.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System;
using System.Linq;
using EVLAZA.HelperClasses;

namespace EVLAZA.UI.VisualElements
{
    // --- Main Editor Logic ---
    public class VisualisorLogicEditor
    {
        // State
        private List<LogicNode> _nodes = new List<LogicNode>();
        /// <summary>
        /// Each wire joins one node's output pin to another node's input pin. Mouse-up replaces any
        /// wire already on the target pin, so an input pin holds at most one wire, while an output
        /// pin may feed many.
        /// </summary>
        private List<Wire> _wires = new List<Wire>();
        private PictureBox _pictureBox;
        private ContextMenuStrip _contextMenu;
        /// <summary>
        /// Set by a right-click on a deletable node and read by the Delete menu item, which clears
        /// it again.
        /// </summary>
        private LogicNode _contextNode;
        private LogicNode _draggingNode = null;
        /// <summary>
        /// Distance from the node's top-left corner to the cursor when the drag began, so the node
        /// keeps its grip point instead of jumping to the cursor.
        /// </summary>
        private PointF _dragOffset;

        // Layout & Connection state
        private ConnectionPoint _connectingStart = null;
        private Wire _detachedWire = null; // Tracks a wire being re-connected
        /// <summary>
        /// Last mouse position, shared with painting so the rubber-band wire and the toolbox ghost
        /// follow the cursor.
        /// </summary>
        private Point _currentMousePos;
        private bool _isConnecting = false;
        /// <summary>
        /// Holds a GateType, a ComparisonType or the string "CONST" while a toolbox item is being
        /// dragged, and null otherwise.
        /// </summary>
        private object _draggingToolItem = null;

        // Layout Constants (Keep nodes out of the toolbox area)
        private const float ToolboxHeight = 100f;
        /// <summary>
        /// Margin kept free at the canvas edges when columns are sized and spaced.
        /// </summary>
        private const float CanvasMargin = 20f;
        private const float ColumnGap = 20f;
        private const float PreferredColWidth = 120f;
        private const float MinColWidth = 70f;
        private const float InputRowSpacing = 40f;
        private const float PreferredRowSpacing = 70f;
        private const float MinRowSpacing = 15f;

        // Event triggered whenever the graph structurally changes
        public event EventHandler GraphChanged;

        /// <summary>
        /// No handler can be subscribed while the constructor runs, so the GraphChanged raised by
        /// InitializeBoard at the end goes unheard; callers see only later changes.
        /// </summary>
        public VisualisorLogicEditor(PictureBox pictureBox, List<string> inputVariables)
        {
            _pictureBox = pictureBox;

            // Reflection to enable DoubleBuffering on PictureBox to stop flickering
            var prop = _pictureBox.GetType().GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // DoubleBuffered is a protected Control property, so it is reached through non-public
            // reflection; if the lookup returns null the box simply stays single-buffered.
            prop?.SetValue(_pictureBox, true);

            _contextMenu = new ContextMenuStrip();
            var deleteItem = _contextMenu.Items.Add("Delete");
            deleteItem.Click += DeleteItem_Click;

            _pictureBox.Paint += PictureBox_Paint;
            _pictureBox.MouseDown += PictureBox_MouseDown;
            _pictureBox.MouseMove += PictureBox_MouseMove;
            _pictureBox.MouseUp += PictureBox_MouseUp;
            _pictureBox.MouseDoubleClick += PictureBox_MouseDoubleClick;
            _pictureBox.KeyDown += PictureBox_KeyDown;
            _pictureBox.Resize += PictureBox_Resize;

            InitializeBoard(inputVariables);
        }

        private void DrawHelp(Graphics g)
        {
            string[] lines = {
                "• Start by adding some input variables on the left",
                "• Drag items from this toolbar to add",
                "• Drag from Yellow pins to connect",
                "• Right-Click a node to Delete",
                "• Double-Click Constants to edit value"
            };
            using (Font helpFont = new Font("Segoe UI", 8, FontStyle.Italic))
            using (Brush helpBrush = new SolidBrush(Color.FromArgb(180, 255, 255, 255)))
            {
                // Fit the help block into the toolbox band
                float lineHeight = Math.Min(helpFont.GetHeight(g) + 2, (ToolboxHeight - 15) / lines.Length);
                // Lines are right-aligned 10 pixels from the right edge, keeping them clear of the
                // toolbox icons that start at the left.
                float rightX = _pictureBox.Width - 10;
                float y = 10f;
                StringFormat rightFormat = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Near };
                for (int i = 0; i < lines.Length; i++)
                {
                    g.DrawString(lines[i], helpFont, helpBrush, rightX, y + i * lineHeight, rightFormat);
                }
            }
        }

        /// <summary>
        /// Discards every node and wire and starts again with one Input node per name plus a single
        /// Output node labelled "OUT".
        /// </summary>
        public void InitializeBoard(List<string> inputs)
        {
            _nodes.Clear();
            _wires.Clear();

            foreach (var input in inputs)
            {
                // Created at (0,0); the real positions come from the placement calls below.
                _nodes.Add(new LogicNode(0, 0, LogicNodeType.Input) { Label = input });
            }

            _nodes.Add(new LogicNode(0, 0, LogicNodeType.Output) { Label = "OUT" });

            // Initial positioning
            PlaceOutputNode();
            // Only inputs and the output exist at this point, so these two calls are the whole
            // layout.
            PlaceInputColumn(InputNodes());

            _pictureBox.Invalidate();
            OnGraphChanged();
        }

        public void RefreshVariables(List<string> inputs)
        {
            // Rebuilds the board from scratch, so any gates, constants and wires already drawn are
            // lost.
            InitializeBoard(inputs);
        }

        private void OnGraphChanged()
        {
            GraphChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Replaces everything except the current Input nodes and the first Output node with the
        /// graph parsed from the expression. A blank expression leaves the board as it is.
        /// </summary>
        public void LoadLogicString(string expression)
        {
            if (string.IsNullOrWhiteSpace(expression)) return;

            // 1. Clear existing non-input nodes (keep IO nodes)
            var existingInputs = _nodes.Where(n => n.Type == LogicNodeType.Input).ToList();
            // Expects the Output node that InitializeBoard adds; any further Output nodes are
            // dropped by the clear below.
            var oldOutput = _nodes.First(n => n.Type == LogicNodeType.Output);

            _nodes.Clear();
            _wires.Clear();

            _nodes.AddRange(existingInputs);
            _nodes.Add(oldOutput);

            // 2. Parse Recursively
            try
            {
                // Parsing adds nodes and wires to the live lists as it goes. If it throws, the
                // catch shows the message and the graph stays as far as parsing got, without
                // layout or a GraphChanged event.
                LogicNode? resultNode = BuildNodeFromExpression(expression);
                if (resultNode != null)
                {
                    // Connect the computed result to the Output Node
                    _wires.Add(new Wire(resultNode.Output, oldOutput.Inputs[0]));
                }

                DoAutoLayout();
                _pictureBox.Invalidate();
                OnGraphChanged();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error parsing logic: " + ex.Message);
            }
        }

        /// <summary>
        /// Recursive-descent parser that creates each node as it is recognised and returns the node
        /// whose output carries the value. It returns null for empty or unrecognised text. Binary
        /// operators are tried first, then a NOT prefix, then $variables, then numbers.
        /// </summary>
        private LogicNode? BuildNodeFromExpression(string expr)
        {
            if (string.IsNullOrWhiteSpace(expr)) return null;
            expr = expr.Trim();

            // Strip outer parentheses if they wrap the entire expression
            while (expr.StartsWith("(") && expr.EndsWith(")") && IsBalanced(expr.Substring(1, expr.Length - 2)))
            {
                // Example: "((a AND b))" loses both pairs. "(a) AND (b)" is kept, because its
                // inner text "a) AND (b" goes below zero depth and IsBalanced rejects it.
                expr = expr.Substring(1, expr.Length - 2).Trim();
            }

            // 1. Find Operator at Wrapper Level (0 parenthesis depth)
            // Order of operations: OR/NOR -> XOR -> AND/NAND -> Comparisons
            string[] ops = { " OR ", " NOR ", " XOR ", " AND ", " NAND ", " = ", " == ", " != ", " >= ", " <= ", " > ", " < " };

            foreach (var op in ops)
            {
                // Takes the leftmost match, so "a OR b OR c" becomes OR(a, OR(b, c)).
                int splitIndex = FindSplitIndex(expr, op);
                if (splitIndex != -1)
                {
                    string lhsStr = expr.Substring(0, splitIndex);
                    string rhsStr = expr.Substring(splitIndex + op.Length);

                    LogicNode lhsNode = BuildNodeFromExpression(lhsStr);
                    LogicNode rhsNode = BuildNodeFromExpression(rhsStr);

                    // If either side fails to parse, this split is dropped and the next operator
                    // in the list is tried. Nodes already built for the side that did parse stay
                    // in the list.
                    if (lhsNode != null && rhsNode != null)
                    {
                        LogicNode opNode = CreateNodeFromOp(op.Trim());
                        _nodes.Add(opNode);
                        _wires.Add(new Wire(lhsNode.Output, opNode.Inputs[0]));
                        _wires.Add(new Wire(rhsNode.Output, opNode.Inputs[1]));
                        return opNode;
                    }
                }
            }

            // 2. Handle NOT
            if (expr.StartsWith("NOT ", StringComparison.OrdinalIgnoreCase))
            {
                string inner = expr.Substring(4);
                LogicNode innerNode = BuildNodeFromExpression(inner);
                if (innerNode != null)
                {
                    LogicNode notNode = new LogicNode(0, 0, LogicNodeType.Gate, GateType.NOT);
                    _nodes.Add(notNode);
                    _wires.Add(new Wire(innerNode.Output, notNode.Inputs[0]));
                    return notNode;
                }
            }

            // 3. Handle Variable ($Name)
            if (expr.StartsWith("$"))
            {
                // Example: "$Speed" looks up the Input node labelled "Speed". Labels are compared
                // exactly, with no case folding.
                string varName = expr.Substring(1).Trim();
                // Find existing input node
                var existing = _nodes.FirstOrDefault(n => n.Type == LogicNodeType.Input && n.Label == varName);
                // A name with no matching input gets a new Input node, which then takes part in
                // layout like any other input.
                if (existing == null)
                {
                    // Should technically exist from table headers, but if missing, create it
                    existing = new LogicNode(0, 0, LogicNodeType.Input) { Label = varName };
                    _nodes.Add(existing);
                }
                return existing;
            }

            // 4. Handle Constant
            if (float.TryParse(expr, out float val))
            {
                var constNode = new LogicNode(0, 0, LogicNodeType.Constant, val);
                _nodes.Add(constNode);
                return constNode;
            }

            return null;
        }

        // Finds operator index ignoring parentheses
        private int FindSplitIndex(string expr, string op)
        {
            // The depth counter stays at 0 outside parentheses, so an operator inside "(...)"
            // never matches. Comparison is case-insensitive, so " or " splits like " OR ".
            int depth = 0;
            // The loop stops op.Length - 1 characters short of the end, since no match could start
            // there; parentheses in that tail are never counted.
            for (int i = 0; i <= expr.Length - op.Length; i++)
            {
                char c = expr[i];
                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (depth == 0)
                {
                    if (string.Compare(expr.Substring(i, op.Length), op, true) == 0)
                        return i;
                }
            }
            return -1;
        }

        private LogicNode CreateNodeFromOp(string op)
        {
            // AND, OR, XOR, NAND and NOR parse as gate names, ignoring case; any other symbol is
            // looked up as a comparison below.
            if (Enum.TryParse<GateType>(op, true, out GateType g))
            {
                return new LogicNode(0, 0, LogicNodeType.Gate, g);
            }
            else
            {
                ComparisonType comp;
                switch (op)
                {
                    case ">": comp = ComparisonType.GT; break;
                    case "<": comp = ComparisonType.LT; break;
                    case "==":
                    // Both "=" and "==" produce the same equality node.
                    case "=": comp = ComparisonType.EQ; break;
                    case "!=": comp = ComparisonType.NEQ; break;
                    case ">=": comp = ComparisonType.GTE; break;
                    case "<=": comp = ComparisonType.LTE; break;
                    default: return null;
                }
                return new LogicNode(0, 0, LogicNodeType.Comparison, comp);
            }
        }

        /// <summary>
        /// True when parentheses pair up and the running count never goes negative; for example,
        /// ")(" fails at its first character.
        /// </summary>
        private bool IsBalanced(string s)
        {
            int count = 0;
            foreach (char c in s)
            {
                if (c == '(') count++;
                else if (c == ')') count--;
                if (count < 0) return false;
            }
            return count == 0;
        }

        /// <summary>
        /// Gives every node a depth equal to the longest wire path from an input, then places depth
        /// 0 in the left column and each later depth in its own column. The Output node is pinned
        /// to the right edge.
        /// </summary>
        private void DoAutoLayout()
        {
            // Reset depths so stale values from a previous layout can't distort this pass
            foreach (var n in _nodes) n.LayoutDepth = -1;

            // 1. Inputs (All Level 0)
            foreach (var n in _nodes.Where(n => n.Type == LogicNodeType.Input).ToList()) n.LayoutDepth = 0;

            // 2. Calculate Depth for gates/operators. Iterate to a fixed point so nodes can be
            // added in any order.
            bool changed = true;
            // Caps the fixed-point loop at 100 passes, so a wire loop that keeps raising depths
            // cannot run forever.
            int guard = 100;
            while (changed && guard-- > 0)
            {
                changed = false;
                foreach (var node in _nodes)
                {
                    if (node.Type == LogicNodeType.Input) continue;

                    int maxInputDepth = -1;
                    bool hasDef = true;
                    // Scans all wires for each node on each pass, so a pass costs nodes × wires.
                    var incoming = _wires.Where(w => w.Target.Owner == node).ToList();

                    // If a gate has no inputs (constant), treat as 0
                    if (incoming.Count == 0 && node.Type == LogicNodeType.Constant) maxInputDepth = 0;
                    else if (incoming.Count == 0 && node.Type != LogicNodeType.Input) hasDef = false;

                    foreach (var w in incoming)
                    {
                        // Waits until every source has a depth. Example: with inputs A and B at 0,
                        // AND(A,B) gets 1 and NOT(AND) gets 2; if NOT comes first in the list it
                        // picks up its depth on the next pass.
                        if (w.Source.Owner.LayoutDepth == -1) { hasDef = false; break; }
                        maxInputDepth = Math.Max(maxInputDepth, w.Source.Owner.LayoutDepth);
                    }

                    if (!hasDef) continue;

                    int newDepth = maxInputDepth + 1;
                    if (node.LayoutDepth != newDepth) { node.LayoutDepth = newDepth; changed = true; }
                }
            }

            // 3. Place Output Node
            PlaceOutputNode();

            // 4. Place Inputs & Constants at Level 0
            var level0 = InputNodes();
            level0.AddRange(_nodes.Where(n => n.Type == LogicNodeType.Constant && n.LayoutDepth == 0));
            PlaceInputColumn(level0);

            // 5. Place Gates in Columns based on Depth x (dynamic columns that span the canvas)
            var gateDepths = _nodes
                .Where(n => n.LayoutDepth > 0 && n.Type != LogicNodeType.Input && n.Type != LogicNodeType.Output)
                .GroupBy(n => n.LayoutDepth)
                .OrderBy(g => g.Key)
                .ToList();

            if (gateDepths.Count > 0)
            {
                float inputWidth = level0.Count > 0 ? level0.Max(n => n.Bounds.Width) : 0f;
                // Uses the widest gate-column node as the width reserved beside the output node.
                float outputWidth = gateDepths.SelectMany(l => l).Max(n => n.Bounds.Width);
                float firstColX = CanvasMargin + inputWidth + ColumnGap;
                float lastColX = OutputNodeX() - CanvasMargin - outputWidth;
                int maxDepth = gateDepths.Last().Key;
                float colWidth = PreferredColWidth;
                if (maxDepth > 1)
                {
                    // Spreads columns between firstColX and lastColX, clamped to 70..120. Example:
                    // width 800, input width 60, gate width 50 gives firstColX 100 and lastColX
                    // 650. With maxDepth 4, 550/3 ≈ 183 is capped to 120, putting columns at 100,
                    // 220, 340 and 460; with maxDepth 10, 550/9 ≈ 61 rises to 70.
                    colWidth = Math.Max(MinColWidth, Math.Min(PreferredColWidth, (lastColX - firstColX) / (maxDepth - 1)));
                }
                foreach (var column in gateDepths)
                {
                    // Gate columns start at y 130 with a preferred row spacing of 70.
                    PlaceColumn(column.ToList(), firstColX + (column.Key - 1) * colWidth, 130f, 70f);
                }
            }

            // 6. Clamp everything within canvas bounds
            foreach (var node in _nodes)
            {
                ClampToCanvas(node);
            }
        }

        private List<LogicNode> InputNodes() => _nodes.Where(n => n.Type == LogicNodeType.Input).ToList();

        // Output node sits on the right edge, vertically centered
        private float OutputNodeX() => _pictureBox.Width - 80;

        private void PlaceOutputNode()
        {
            var outputNode = _nodes.FirstOrDefault(n => n.Type == LogicNodeType.Output);
            if (outputNode == null) return;
            // The Y is the top edge at the midpoint of the band below the toolbox; for example,
            // height 500 gives (100 + 500) / 2 = 300.
            outputNode.Bounds.Location = new PointF(
                OutputNodeX(),
                (ToolboxHeight + _pictureBox.Height) / 2f);
            // Pins are stored positions, so they must be recomputed whenever Bounds moves.
            outputNode.UpdatePinPositions();
        }

        private void PlaceInputColumn(List<LogicNode> column)
        {
            // Inputs go at x 20 starting at y 120, just below the 100-pixel toolbox, with 40-pixel
            // preferred spacing.
            PlaceColumn(column, 20f, PreferredColWidth, InputRowSpacing);
        }

        // Vertical columns must stay below the toolbox and fit inside the canvas height:
        // spacing compresses when rows are many, and everything is clamped at the end
        private void PlaceColumn(List<LogicNode> column, float x, float startY, float preferredSpacing)
        {
            // Stacks the nodes top to bottom at x in list order.
            if (column.Count == 0) return;

            float spacing = preferredSpacing;
            if (column.Count > 1)
            {
                float maxHeight = column.Max(n => n.Bounds.Height);
                float available = _pictureBox.Height - CanvasMargin - startY - maxHeight;
                // Example: height 500, startY 130, tallest node 40 gives 500 - 20 - 130 - 40 = 310
                // available. Six nodes get min(70, 310/5 = 62) = 62; thirty nodes get max(15,
                // 310/29 ≈ 10.7) = 15, and the clamp then piles the overflow at the bottom.
                spacing = Math.Max(MinRowSpacing, Math.Min(preferredSpacing, available / (column.Count - 1)));
            }

            float currentY = startY;
            foreach (var node in column)
            {
                node.Bounds.Location = new PointF(x, currentY);
                ClampToCanvas(node);
                currentY += spacing;
            }
        }

        private void ClampToCanvas(LogicNode node)
        {
            // The Math.Max floors keep the limits valid on a canvas smaller than the node; there
            // the node sits at x 0 or y 100 and overhangs the far edge.
            float maxX = Math.Max(0, _pictureBox.Width - node.Bounds.Width);
            float maxY = Math.Max(ToolboxHeight, _pictureBox.Height - node.Bounds.Height);

            float newX = Math.Min(Math.Max(node.Bounds.X, 0), maxX);
            // Keeps every node's top edge at or below the toolbox band, so nodes never cover the
            // toolbox.
            float newY = Math.Min(Math.Max(node.Bounds.Y, ToolboxHeight), maxY);

            node.Bounds.Location = new PointF(newX, newY);
            node.UpdatePinPositions();
        }

        /// <summary>
        /// Only the output node and the input column are re-placed; gates and constants keep their
        /// positions and are just pulled back inside the new bounds.
        /// </summary>
        private void PictureBox_Resize(object sender, EventArgs e)
        {
            // Nothing to lay out against while the control has no size
            if (_pictureBox.Width <= 0 || _pictureBox.Height <= 0) return;

            // Re-calculate layout on resize to keep alignment
            PlaceOutputNode();
            PlaceInputColumn(InputNodes());

            foreach (var node in _nodes)
            {
                ClampToCanvas(node);
            }

            _pictureBox.Invalidate();
        }

        // --- Rendering ---

        private void PictureBox_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;
            // Draw order sets stacking: toolbox and help first, then wires, the rubber-band wire,
            // nodes over the wires, and the dragged ghost on top.
            g.Clear(Color.FromArgb(30, 30, 40));

            DrawToolbox(g);
            DrawHelp(g);

            foreach (var wire in _wires)
            {
                DrawWire(g, wire.Source.Position, wire.Target.Position, Color.Cyan);
            }

            if (_isConnecting && _connectingStart != null)
            {
                // Rubber-band wire from the pin being connected to the cursor, shown in gray until
                // it is dropped.
                DrawWire(g, _connectingStart.Position, _currentMousePos, Color.Gray);
            }

            foreach (var node in _nodes)
            {
                DrawNode(g, node);
            }

            if (_draggingToolItem != null)
            {
                DrawGhost(g, _currentMousePos.X, _currentMousePos.Y, _draggingToolItem);
            }
        }

        private void DrawToolbox(Graphics g)
        {
            RectangleF header = new RectangleF(0, 0, _pictureBox.Width, ToolboxHeight);
            // The brush created here is not wrapped in a using block, unlike the brushes in
            // DrawHelp and DrawBoxNode.
            g.FillRectangle(new SolidBrush(Color.FromArgb(50, 50, 60)), header);
            g.DrawLine(Pens.Gray, 0, ToolboxHeight, _pictureBox.Width, ToolboxHeight);

            // These offsets must match GetToolAt: icons start at x 20 on a 65-pixel pitch, with
            // gates at y 10 and comparisons at y 55.
            float startX = 20, startY = 10, buttonSpacing = 65;
            float currentX = startX;
            float iconY = startY;

            foreach (GateType t in Enum.GetValues(typeof(GateType)))
            {
                // Gate icons are 40 × 30; the width argument takes InputRowSpacing, whose value is
                // 40.
                DrawGate(g, currentX, iconY, InputRowSpacing, 30, t, Color.FromArgb(200, 200, 200), true);
                currentX += buttonSpacing;
            }

            currentX = startX;
            float opY = 55;
            foreach (ComparisonType t in Enum.GetValues(typeof(ComparisonType)))
            {
                DrawBoxNode(g, currentX, opY, InputRowSpacing, 30, GetOpSymbol(t), Color.FromArgb(100, 60, 100));
                currentX += buttonSpacing;
            }
            // CONST sits one slot past the last comparison, which is where GetToolAt's index ==
            // Length case finds it.
            DrawBoxNode(g, currentX, opY, 60, 30, "CONST", Color.FromArgb(180, 100, 0));
        }

        private void DrawNode(Graphics g, LogicNode node)
        {
            // Refreshes pins before drawing, so pin dots and wire ends follow any change to
            // Bounds.
            node.UpdatePinPositions();
            RectangleF rect = node.Bounds;

            if (node.Type == LogicNodeType.Gate && node.Gate.HasValue)
            {
                DrawGate(g, rect.X, rect.Y, rect.Width, rect.Height, node.Gate.Value, Color.White, false);
            }
            else
            {
                Color fill = Color.Gray;
                string text = node.Label;
                switch (node.Type)
                {
                    case LogicNodeType.Input: fill = Color.FromArgb(0, 100, 180); break;
                    case LogicNodeType.Output: fill = Color.FromArgb(0, 150, 0); break;
                    // Constants show their numeric value rather than the label.
                    case LogicNodeType.Constant: fill = Color.FromArgb(180, 100, 0); text = node.ConstantValue.ToString(); break;
                    case LogicNodeType.Comparison: fill = Color.FromArgb(100, 60, 100); text = GetOpSymbol(node.Comparison.Value); break;
                }
                DrawBoxNode(g, rect.X, rect.Y, rect.Width, rect.Height, text, fill);
            }

            float pinSize = 6f;
            foreach (var pin in node.Inputs)
                g.FillEllipse(Brushes.Yellow, pin.Position.X - pinSize / 2, pin.Position.Y - pinSize / 2, pinSize, pinSize);

            if (node.Output != null)
                g.FillEllipse(Brushes.Yellow, node.Output.Position.X - pinSize / 2, node.Output.Position.Y - pinSize / 2, pinSize, pinSize);
        }

        /// <summary>
        /// Draws a gate outline inside the box (x, y, w, h) with its output tip at the right edge.
        /// isIcon adds the type name under the shape for the toolbox.
        /// </summary>
        private void DrawGate(Graphics g, float x, float y, float w, float h, GateType type, Color color, bool isIcon)
        {
            using (Pen pen = new Pen(color, 2))
            using (GraphicsPath path = new GraphicsPath())
            {
                float right = x + w;
                float bottom = y + h;
                float midY = y + h / 2;

                switch (type)
                {
                    case GateType.AND:
                    case GateType.NAND:
                        path.AddLine(x, y, x + w / 2, y);
                        // Sweeping 180° from 270° traces the right half of the ellipse from top to
                        // bottom, giving AND and NAND their round front and flat back.
                        path.AddArc(x, y, w, h, 270, 180);
                        path.AddLine(x + w / 2, bottom, x, bottom);
                        path.CloseFigure();
                        break;
                    case GateType.OR:
                    case GateType.NOR:
                        // The back of OR, NOR and XOR is the right half of an ellipse centred on
                        // x, so it curves into the body; the two Béziers meet at the tip (right,
                        // midY).
                        path.AddArc(x - w / 4, y, w / 2, h, 270, 180);
                        path.AddBezier(x + w / 8, y, x + w / 2, y, x + w * 0.7f, y, right, midY);
                        path.AddBezier(right, midY, x + w * 0.7f, bottom, x + w / 2, bottom, x + w / 8, bottom);
                        break;
                    case GateType.XOR:
                        // Extra concave arc, offset to the left of the body
                        g.DrawArc(pen, x - w / 4 - 5, y, w / 2, h, 270, 180);
                        path.AddArc(x - w / 4, y, w / 2, h, 270, 180);
                        path.AddBezier(x + w / 8, y, x + w / 2, y, x + w * 0.7f, y, right, midY);
                        path.AddBezier(right, midY, x + w * 0.7f, bottom, x + w / 2, bottom, x + w / 8, bottom);
                        break;
                    case GateType.NOT:
                        path.AddLine(x, y, right, midY);
                        path.AddLine(right, midY, x, bottom);
                        path.CloseFigure();
                        break;
                }
                g.DrawPath(pen, path);

                if (type == GateType.NOT || type == GateType.NAND || type == GateType.NOR)
                {
                    float bubbleX = type == GateType.NOT ? right : right;
                    // Inversion bubble: a 6-pixel circle at the right edge, filled black and then
                    // outlined, for NOT, NAND and NOR.
                    g.FillEllipse(Brushes.Black, bubbleX, midY - 3, 6, 6);
                    g.DrawEllipse(pen, bubbleX, midY - 3, 6, 6);
                }
                if (isIcon)
                {
                    using (Font f = new Font("Arial", 7))
                    {
                        StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                        // Label centred 8 pixels below the icon, inside the toolbox band.
                        g.DrawString(type.ToString(), f, new SolidBrush(color), x + w / 2, y + h + 8, format);
                    }
                }
            }
        }

        private void DrawBoxNode(Graphics g, float x, float y, float w, float h, string text, Color fill)
        {
            RectangleF r = new RectangleF(x, y, w, h);
            using (SolidBrush sb = new SolidBrush(fill))
            {
                g.FillRectangle(sb, r);
                g.DrawRectangle(Pens.White, x, y, w, h);
            }
            StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            g.DrawString(text, SystemFonts.DefaultFont, Brushes.White, r, format);
        }

        private void DrawGhost(Graphics g, float x, float y, object item)
        {
            // The ghost is drawn with its top-left at the cursor, matching where MouseUp creates
            // the node.
            if (item is GateType) DrawGate(g, x, y, 50, 40, (GateType)item, Color.Gray, false);
            else if (item is ComparisonType) DrawBoxNode(g, x, y, 50, 40, GetOpSymbol((ComparisonType)item), Color.Gray);
            else DrawBoxNode(g, x, y, 60, 30, "CONST", Color.Gray);
        }

        private void DrawWire(Graphics g, PointF p1, PointF p2, Color c)
        {
            using (Pen pen = new Pen(c, 2))
            {
                // Control points sit half the horizontal gap out from each end, at least 20.
                // Example: x 100 to 300 gives d 100 and controls at x 200, an S-curve; a target
                // left of its source still gets outward controls, so the wire loops back.
                float d = Math.Abs(p1.X - p2.X) / 2;
                if (d < 20) d = 20;
                g.DrawBezier(pen, p1, new PointF(p1.X + d, p1.Y), new PointF(p2.X - d, p2.Y), p2);
            }
        }

        // --- Interaction Logic ---

        private void PictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            _currentMousePos = e.Location;

            // Right-click only opens the delete menu, and only over a gate, comparison or
            // constant; Input and Output nodes can't be deleted.
            if (e.Button == MouseButtons.Right)
            {
                foreach (var node in _nodes)
                {
                    if (node.Bounds.Contains(e.Location) && node.Type != LogicNodeType.Input && node.Type != LogicNodeType.Output)
                    {
                        _contextNode = node;
                        _contextMenu.Show(_pictureBox, e.Location);
                        break;
                    }
                }
                return;
            }

            if (e.Y < ToolboxHeight)
            {
                // Pressing a blank part of the toolbox gives null, so nothing is dragged.
                _draggingToolItem = GetToolAt(e.X, e.Y);
                return;
            }

            foreach (var node in _nodes)
            {
                // Pins are hit within 10 pixels. For each node the output pin is checked before
                // its inputs, and the first hit in list order wins.
                if (node.Output != null && Dist(node.Output.Position, e.Location) < 10)
                {
                    _connectingStart = node.Output;
                    _isConnecting = true;
                    return;
                }
                foreach (var inp in node.Inputs)
                {
                    if (Dist(inp.Position, e.Location) < 10)
                    {
                        var existing = _wires.FirstOrDefault(w => w.Target == inp);
                        if (existing != null)
                        {
                            _wires.Remove(existing);
                            _detachedWire = existing; // Save original wire state
                            _connectingStart = existing.Source;
                            _isConnecting = true;
                            _pictureBox.Invalidate(); // Update view to remove wire immediately
                        }
                        // An unwired input pin is a no-op, and returning here also stops a press
                        // on it from starting a node drag.
                        return;
                    }
                }
            }

            foreach (var node in _nodes)
            {
                // Only gates, comparisons and constants can be dragged; input and output positions
                // come from layout alone.
                if (node.Bounds.Contains(e.Location) && node.Type != LogicNodeType.Input && node.Type != LogicNodeType.Output)
                {
                    _draggingNode = node;
                    _dragOffset = new PointF(e.X - node.Bounds.X, e.Y - node.Bounds.Y);
                    return;
                }
            }
        }

        private void DeleteItem_Click(object sender, EventArgs e)
        {
            if (_contextNode != null)
            {
                // Wires are removed first so none is left pointing at the deleted node.
                _wires.RemoveAll(w => w.Source.Owner == _contextNode || w.Target.Owner == _contextNode);
                _nodes.Remove(_contextNode);
                _contextNode = null;
                _pictureBox.Invalidate();
                OnGraphChanged();
            }
        }

        private void PictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            _currentMousePos = e.Location;
            if (_draggingToolItem != null || _isConnecting)
            {
                _pictureBox.Invalidate();
            }

            if (_draggingNode != null)
            {
                // Subtracting the stored offset keeps the grip point under the cursor; the clamp
                // then stops the node entering the toolbox or leaving the canvas.
                _draggingNode.Bounds.Location = new PointF(e.X - _dragOffset.X, e.Y - _dragOffset.Y);
                ClampToCanvas(_draggingNode);
                _pictureBox.Invalidate();
            }
        }

        private void PictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            bool graphChanged = false;

            if (_draggingToolItem != null)
            {
                // A drop on the toolbox band cancels the new node.
                if (e.Y > ToolboxHeight)
                {
                    LogicNode? newNode = null;
                    if (_draggingToolItem is GateType g)
                        newNode = new LogicNode(e.X, e.Y, LogicNodeType.Gate, g);
                    else if (_draggingToolItem is ComparisonType c)
                        newNode = new LogicNode(e.X, e.Y, LogicNodeType.Comparison, c);
                    else if (_draggingToolItem is string s && s == "CONST")
                        newNode = new LogicNode(e.X, e.Y, LogicNodeType.Constant, null);

                    if (newNode != null)
                    {
                        ClampToCanvas(newNode);
                        _nodes.Add(newNode);
                        graphChanged = true;
                    }
                }
                _draggingToolItem = null;
            }
            else if (_isConnecting)
            {
                ConnectionPoint target = null;
                foreach (var node in _nodes)
                {
                    foreach (var inp in node.Inputs)
                    {
                        // Every input pin within 15 pixels (MinRowSpacing) is checked and the loop
                        // does not break, so when pins overlap the last match in list order wins.
                        if (Dist(inp.Position, e.Location) < MinRowSpacing)
                            target = inp;
                    }
                }

                // Wiring a node to itself is refused. Dropping a lifted wire back on its own pin
                // counts as a new connection and raises GraphChanged.
                if (target != null && _connectingStart != null && target.Owner != _connectingStart.Owner)
                {
                    // Replaces any wire already on the target, keeping one wire per input pin.
                    _wires.RemoveAll(w => w.Target == target);
                    _wires.Add(new Wire(_connectingStart, target));
                    graphChanged = true;
                }
                else if (_detachedWire != null)
                {
                    // Revert connection if dropped on invalid target
                    _wires.Add(_detachedWire);
                }

                _detachedWire = null;
                _isConnecting = false;
                _connectingStart = null;
            }
            else
            {
                // Moving a node changes no connections, so it does not raise GraphChanged.
                _draggingNode = null;
            }

            _pictureBox.Invalidate();
            if (graphChanged) OnGraphChanged();
        }

        private void PictureBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            foreach (var node in _nodes)
            {
                if (node.Bounds.Contains(e.Location) && node.Type == LogicNodeType.Constant)
                {
                    // Opens a modal VB input box seeded with the current value; a cancelled or
                    // non-numeric entry fails to parse and leaves the constant unchanged.
                    string? input = Microsoft.VisualBasic.Interaction.InputBox("Enter Constant Value:", "Edit Constant", node.ConstantValue.ToString());
                    if (float.TryParse(input, out float val))
                    {
                        node.ConstantValue = val;
                        // The label is kept in step, although constants are drawn from
                        // ConstantValue.
                        node.Label = val.ToString();
                        _pictureBox.Invalidate();
                        OnGraphChanged();
                    }
                    return;
                }
            }
        }

        private void PictureBox_KeyDown(object sender, KeyEventArgs e) { }

        private object GetToolAt(float x, float y)
        {
            // Mirrors DrawToolbox: icons start at startX (20) on a 65px pitch, in two rows
            float startX = 20f, buttonSpacing = 65f;
            // Rows split at y 50, between the gate icons (y 10–40) and the comparison boxes (y
            // 55–85).
            if (y < 50)
            {
                // The index comes from truncating (x - 20) / 65; for example, x 150 gives 2, the
                // third gate. Truncation toward zero also maps x below 20 to index 0, and the gaps
                // between icons go to the icon on their left.
                int index = (int)((x - startX) / buttonSpacing);
                Array values = Enum.GetValues(typeof(GateType));
                if (index >= 0 && index < values.Length) return (GateType)values.GetValue(index);
            }
            else if (y < ToolboxHeight)
            {
                int index = (int)((x - startX) / buttonSpacing);
                Array values = Enum.GetValues(typeof(ComparisonType));
                if (index >= 0 && index < values.Length) return (ComparisonType)values.GetValue(index);
                if (index == values.Length) return "CONST";
            }
            return null;
        }

        private string GetOpSymbol(ComparisonType t)
        {
            switch (t)
            {
                case ComparisonType.GT: return ">";
                case ComparisonType.LT: return "<";
                // The single "=" is for display; ParseNode turns it into "==" for text output.
                case ComparisonType.EQ: return "=";
                case ComparisonType.NEQ: return "!=";
                case ComparisonType.GTE: return ">=";
                case ComparisonType.LTE: return "<=";
                default: return "?";
            }
        }

        private float Dist(PointF p1, PointF p2)
        {
            return (float)Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }

        // --- Logic Extraction ---

        public string GetLogicString()
        {
            var outputNode = _nodes.FirstOrDefault(n => n.Type == LogicNodeType.Output);
            if (outputNode == null) return "0";

            var wire = _wires.FirstOrDefault(w => w.Target == outputNode.Inputs[0]);
            if (wire == null) return "0";

            var visited = new HashSet<LogicNode>();
            return ParseNode(wire.Source.Owner, visited);
        }

        private string ParseNode(LogicNode node, HashSet<LogicNode> visited)
        {
            // visited tracks only the nodes on the current recursion path, since finally removes
            // each one. A wire loop therefore yields "FALSE", while a node shared by two branches
            // is written out in full under each.
            if (visited.Contains(node)) return "FALSE";
            visited.Add(node);

            try {
                if (node.Type == LogicNodeType.Input) return $"${node.Label}";
                if (node.Type == LogicNodeType.Constant) return node.ConstantValue.ToString();

                // An unconnected input pin contributes "0"; for example, an AND with only $A wired
                // gives "($A AND 0)".
                string lhs = "0", rhs = "0";

                if (node.Inputs.Count > 0)
                {
                    var w1 = _wires.FirstOrDefault(w => w.Target == node.Inputs[0]);
                    if (w1 != null) lhs = ParseNode(w1.Source.Owner, visited);
                }

                if (node.Inputs.Count > 1)
                {
                    var w2 = _wires.FirstOrDefault(w => w.Target == node.Inputs[1]);
                    if (w2 != null) rhs = ParseNode(w2.Source.Owner, visited);
                }

                if (node.Type == LogicNodeType.Comparison && node.Comparison.HasValue)
                {
                    string op = GetOpSymbol(node.Comparison.Value);
                    if (op == "=") op = "=="; // DSL compatibility
                    // Every binary result is parenthesised with spaced operators, so
                    // LoadLogicString can parse the text back.
                    return $"({lhs} {op} {rhs})";
                }
                else if (node.Type == LogicNodeType.Gate && node.Gate.HasValue)
                {
                    switch (node.Gate.Value)
                    {
                        case GateType.AND: return $"({lhs} AND {rhs})";
                        case GateType.OR: return $"({lhs} OR {rhs})";
                        case GateType.XOR: return $"({lhs} XOR {rhs})";
                        case GateType.NOT: return $"(NOT {lhs})";
                        // NAND and NOR become NOT around AND or OR, so reloading this text gives
                        // separate NOT and AND/OR nodes rather than one NAND or NOR node.
                        case GateType.NAND: return $"(NOT ({lhs} AND {rhs}))";
                        case GateType.NOR: return $"(NOT ({lhs} OR {rhs}))";
                    }
                }
                return "0";
            } finally { visited.Remove(node); }
        }
    }
}
