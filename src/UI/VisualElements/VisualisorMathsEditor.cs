/*
 * Implements an interactive node-graph editor for arithmetic formulas, drawn on a PictureBox.
 * Input-variable nodes sit in a left column, a single RESULT node sits near the right edge, and
 * operation and constant nodes are wired between them. Mouse handlers drag new operations or
 * constants out of a toolbox strip along the top, move nodes, draw or re-route wires from output
 * pins to input pins, delete nodes through a context menu and edit constants by double-click.
 * LoadMathString parses text into nodes and wires and lays them out by depth, and GetMathString
 * walks wires back from RESULT to rebuild parenthesised text. The shared node and wire lists are
 * read by painting, hit testing, layout and serialisation, and GraphChanged fires after resets,
 * loads, adds, deletions, new connections and constant edits, but not after a node is moved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace EVLAZA.UI.VisualElements
{
    public class VisualisorMathsEditor
    {
        private PictureBox _pictureBox;
        private List<MathNode> _nodes = new List<MathNode>();
        private List<MathWire> _wires = new List<MathWire>();

        private ContextMenuStrip _contextMenu;
        /// <summary>
        /// Node the context menu was opened on; set by a right-click in PictureBox_MouseDown and
        /// consumed by DeleteItem_Click.
        /// </summary>
        private MathNode? _contextNode;

        public event EventHandler? GraphChanged;

        private MathNode? _draggingNode;
        private PointF _dragOffset;
        /// <summary>
        /// Output pin a wire is being dragged from, either a fresh drag or the source of a wire
        /// lifted off an input pin.
        /// </summary>
        private MathConnectionPoint? _connectingStart;
        /// <summary>
        /// Wire lifted off an input pin, kept so PictureBox_MouseUp can put it back if the drop
        /// finds no valid target.
        /// </summary>
        private MathWire? _detachedWire;
        private Point _currentMousePos;
        private bool _isConnecting = false;
        /// <summary>
        /// Holds either a MathOpType value or the string "CONST", as returned by GetToolAt;
        /// PictureBox_MouseUp and DrawGhost test for exactly these two shapes.
        /// </summary>
        private object? _draggingToolItem = null;

        /// <summary>
        /// Height of the toolbox strip; ClampToCanvas never lets a node's top go above it.
        /// </summary>
        private const float ToolboxHeight = 100f;

        private const float CanvasMargin = 20f;
        private const float ColumnGap = 20f;
        private const float PreferredColWidth = 100f;
        private const float MinColWidth = 70f;
        /// <summary>
        /// Also used as the width and height of operation icons in the toolbox and the drag ghost.
        /// </summary>
        private const float InputRowSpacing = 40f;
        private const float PreferredRowSpacing = 70f;
        private const float MinRowSpacing = 15f;

        public VisualisorMathsEditor(PictureBox pictureBox, List<string> inputVariables)
        {
            _pictureBox = pictureBox;

            // DoubleBuffered is a protected Control property, so it is switched on through
            // reflection; this reduces flicker from the repaints that run on every mouse move
            // during drags.
            var prop = _pictureBox.GetType().GetProperty("DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            prop?.SetValue(_pictureBox, true, null);

            _contextMenu = new ContextMenuStrip();
            var deleteItem = _contextMenu.Items.Add("Delete");
            deleteItem.Click += DeleteItem_Click;

            _pictureBox.Paint += PictureBox_Paint;
            _pictureBox.MouseDown += PictureBox_MouseDown;
            _pictureBox.MouseMove += PictureBox_MouseMove;
            _pictureBox.MouseUp += PictureBox_MouseUp;
            _pictureBox.MouseDoubleClick += PictureBox_MouseDoubleClick;
            _pictureBox.Resize += PictureBox_Resize;

            // Runs after the handlers are attached, and positions nodes using the PictureBox's
            // current size.
            InitializeBoard(inputVariables);
        }

        private void OnGraphChanged()
        {
            GraphChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Discards every node and wire and rebuilds one Input node per name plus a RESULT Output
        /// node, then positions them. An empty list leaves only RESULT, and a name listed twice
        /// produces two separate nodes.
        /// </summary>
        public void InitializeBoard(List<string> inputs)
        {
            _nodes.Clear();
            _wires.Clear();

            foreach (var v in inputs)
            {
                _nodes.Add(new MathNode(0, 0, MathNodeType.Input) { Label = v });
            }
            _nodes.Add(new MathNode(0, 0, MathNodeType.Output) { Label = "RESULT" });

            PlaceOutputNode();
            PlaceInputColumn(InputNodes());

            _pictureBox.Invalidate();
            OnGraphChanged();
        }

        /// <summary>
        /// A full reset, so any wired formula is discarded along with the old variables.
        /// </summary>
        public void RefreshVariables(List<string> inputs)
        {
            InitializeBoard(inputs);
        }

        /// <summary>
        /// Keeps the current Input nodes and the Output node but drops every operation and constant
        /// before parsing. First throws if there is no Output node, but InitializeBoard, which the
        /// constructor calls, always adds one. Any exception from parsing or layout is swallowed,
        /// so no GraphChanged is raised in that case.
        /// </summary>
        public void LoadMathString(string expression)
        {
            if (string.IsNullOrWhiteSpace(expression)) return;

            var inputs = _nodes.Where(n => n.Type == MathNodeType.Input).ToList();
            var outputNode = _nodes.First(n => n.Type == MathNodeType.Output);

            _nodes.Clear();
            _wires.Clear();

            _nodes.AddRange(inputs);
            _nodes.Add(outputNode);

            try
            {
                var rootNode = BuildNodeFromExpression(expression);
                if (rootNode != null)
                {
                    // A null root (text that does not parse) leaves RESULT unwired, so
                    // GetMathString then returns "0".
                    _wires.Add(new MathWire(rootNode.Output, outputNode.Inputs[0]));
                }

                DoAutoLayout();
                _pictureBox.Invalidate();
                OnGraphChanged();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Recursive parser that returns the root node of expr, adding nodes and wires to the
        /// shared lists as it goes. Splitting is tried for + and - first, then * / %, then ^, so
        /// the lowest-precedence operator outside parentheses becomes the root. Leaves are "$name"
        /// (an existing Input node with that label is reused, otherwise a new one is added) or a
        /// number, which always gets a new Constant node. Any other text returns null, which makes
        /// the enclosing split fail.
        /// </summary>
        private MathNode? BuildNodeFromExpression(string expr)
        {
            if (string.IsNullOrWhiteSpace(expr)) return null;
            expr = expr.Trim();

            // Outer parentheses are stripped only when the inside is balanced on its own. For
            // "(a)+(b)" the inside "a)+(b" closes before it opens, so the loop stops and the +
            // split still sees the whole expression.
            while (expr.StartsWith("(") && expr.EndsWith(")"))
            {
                if (IsBalanced(expr.Substring(1, expr.Length - 2)))
                    expr = expr.Substring(1, expr.Length - 2).Trim();
                else
                    break;
            }

            string[] addSub = { "+", "-" };
            if (TrySplit(expr, addSub, out MathNode? node)) return node;

            string[] mulDiv = { "*", "/", "%" };
            if (TrySplit(expr, mulDiv, out node)) return node;

            string[] power = { "^" };
            if (TrySplit(expr, power, out node)) return node;

            if (expr.StartsWith("$"))
            {
                string varName = expr.Substring(1).Trim();
                var existing = _nodes.FirstOrDefault(n => n.Type == MathNodeType.Input && n.Label == varName);
                if (existing == null)
                {
                    existing = new MathNode(0, 0, MathNodeType.Input) { Label = varName };
                    _nodes.Add(existing);
                }
                return existing;
            }

            if (float.TryParse(expr, out float val))
            {
                var constNode = new MathNode(0, 0, MathNodeType.Constant, val);
                _nodes.Add(constNode);
                return constNode;
            }

            return null;
        }

        /// <summary>
        /// Scans right to left, so the rightmost top-level operator is the split point and chains
        /// group to the left: "a-b-c" splits into "a-b" and "c", giving (a-b)-c, and "2^3^2"
        /// likewise becomes (2^3)^2.
        /// </summary>
        private bool TrySplit(string expr, string[] ops, out MathNode? resultNode)
        {
            resultNode = null;
            for (int i = expr.Length - 1; i >= 0; i--)
            {
                if (IsOperatorAt(expr, i, ops))
                {
                    if (IsDepthZero(expr, i))
                    {
                        string op = expr.Substring(i, 1);
                        string left = expr.Substring(0, i);
                        string right = expr.Substring(i + 1);

                        // Counts recorded before building the sides let a failed attempt remove
                        // every node and wire its sub-parses added, so the scan can continue
                        // leftwards cleanly.
                        int nodeCount = _nodes.Count;
                        int wireCount = _wires.Count;
                        MathNode? n1 = BuildNodeFromExpression(left);
                        MathNode? n2 = BuildNodeFromExpression(right);

                        if (n1 != null && n2 != null)
                        {
                            resultNode = CreateNodeFromOp(op);
                            _nodes.Add(resultNode);
                            // The left operand always feeds Inputs[0] and the right feeds
                            // Inputs[1], which ParseNode relies on to keep operand order.
                            _wires.Add(new MathWire(n1.Output, resultNode.Inputs[0]));
                            _wires.Add(new MathWire(n2.Output, resultNode.Inputs[1]));
                            return true;
                        }
                        // This rollback is what lets a leading sign parse as a number. For "-3",
                        // the only '-' has an empty left side, so the split fails, nothing is
                        // kept, and float.TryParse then reads -3 as a constant.
                        _nodes.RemoveRange(nodeCount, _nodes.Count - nodeCount);
                        _wires.RemoveRange(wireCount, _wires.Count - wireCount);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The operators are single characters, so this checks whether one of ops sits at index.
        /// </summary>
        private bool IsOperatorAt(string expr, int index, string[] ops)
        {
            string sub = expr.Substring(index);
            foreach (var op in ops) if (sub.StartsWith(op)) return true;
            return false;
        }

        /// <summary>
        /// Counts parentheses before index. A net depth of zero means the operator is outside every
        /// bracket pair.
        /// </summary>
        private bool IsDepthZero(string expr, int index)
        {
            int depth = 0;
            for (int i = 0; i < index; i++)
            {
                if (expr[i] == '(') depth++;
                if (expr[i] == ')') depth--;
            }
            return depth == 0;
        }

        /// <summary>
        /// Returns false as soon as a ')' appears before its matching '(', as well as when the
        /// counts differ at the end.
        /// </summary>
        private bool IsBalanced(string s)
        {
            int d = 0;
            foreach (var c in s) { if (c == '(') d++; else if (c == ')') d--; if (d < 0) return false; }
            return d == 0;
        }

        /// <summary>
        /// Callers only pass characters from the +, -, *, /, % and ^ sets, so every call hits a
        /// case; Add is only the initial value.
        /// </summary>
        private MathNode CreateNodeFromOp(string op)
        {
            MathOpType type = MathOpType.Add;
            switch (op) { case "+": type = MathOpType.Add; break; case "-": type = MathOpType.Subtract; break; case "*": type = MathOpType.Multiply; break; case "/": type = MathOpType.Divide; break; case "^": type = MathOpType.Power; break; case "%": type = MathOpType.Modulus; break; }
            return new MathNode(0, 0, MathNodeType.Operation, type);
        }

        /// <summary>
        /// Gives every node a column depth: Input nodes are 0, and any other node is one more than
        /// the deepest node wired into it. Passes repeat until nothing changes, capped at 100
        /// passes. A constant with no incoming wire counts as having a source at depth 0, so it
        /// lands at depth 1. An operation or Output node with no incoming wires stays at -1 and is
        /// not placed.
        /// </summary>
        private void DoAutoLayout()
        {
            foreach (var n in _nodes) n.LayoutDepth = -1;
            foreach (var n in _nodes.Where(n => n.Type == MathNodeType.Input).ToList()) n.LayoutDepth = 0;

            bool changed = true;
            int safety = 100;
            while (changed && safety-- > 0)
            {
                changed = false;
                foreach (var node in _nodes)
                {
                    if (node.Type == MathNodeType.Input) continue;

                    int maxSourceDepth = -1;
                    bool allSourcesResolved = true;
                    var inputWires = _wires.Where(w => w.Target.Owner == node).ToList();

                    // Example for "$a + 2": a stays 0, the constant 2 becomes 1, the Add node
                    // becomes 2 once both sources are resolved, and RESULT becomes 3, but it is
                    // excluded from the middle columns and placed separately.
                    if (inputWires.Count == 0 && node.Type == MathNodeType.Constant) maxSourceDepth = 0;
                    else if (inputWires.Count == 0 && node.Type != MathNodeType.Input) allSourcesResolved = false;
                    else
                    {
                        foreach (var w in inputWires)
                        {
                            if (w.Source.Owner.LayoutDepth == -1) allSourcesResolved = false;
                            else maxSourceDepth = Math.Max(maxSourceDepth, w.Source.Owner.LayoutDepth);
                        }
                    }

                    if (allSourcesResolved)
                    {
                        int newDepth = maxSourceDepth + 1;
                        if (node.LayoutDepth != newDepth) { node.LayoutDepth = newDepth; changed = true; }
                    }
                }
            }

            PlaceOutputNode();

            var inputCol = InputNodes();
            var constantsAtZero = _nodes.Where(n => n.Type == MathNodeType.Constant && n.LayoutDepth == 0).ToList();
            inputCol.AddRange(constantsAtZero);
            PlaceInputColumn(inputCol);

            // Middle columns are operation and constant nodes with a resolved depth, grouped and
            // sorted so depth 1 is the leftmost.
            var middleGroups = _nodes
                .Where(n => n.LayoutDepth > 0 && n.Type != MathNodeType.Input && n.Type != MathNodeType.Output)
                .GroupBy(n => n.LayoutDepth)
                .OrderBy(g => g.Key)
                .ToList();

            if (middleGroups.Count > 0)
            {
                float inputColumnWidth = inputCol.Count > 0 ? inputCol.Max(n => n.Bounds.Width) : 0f;
                float middleColumnWidth = middleGroups.SelectMany(l => l).Max(n => n.Bounds.Width);
                float startX = CanvasMargin + inputColumnWidth + ColumnGap;
                float endX = OutputNodeX() - CanvasMargin - middleColumnWidth;
                int maxDepth = middleGroups.Last().Key;
                // With more than one middle column, the gap between the input column and the
                // output node is shared across maxDepth-1 steps, clamped to 70..100. For example,
                // startX 100, endX 660 and maxDepth 3 give 280, which is cut to 100; maxDepth 9
                // gives 560/8 = 70. Below 70 columns can run past endX, and the final clamp keeps
                // them on the canvas.
                float step = PreferredColWidth;
                if (maxDepth > 1)
                {
                    step = Math.Max(MinColWidth, Math.Min(PreferredColWidth, (endX - startX) / (maxDepth - 1)));
                }

                foreach (var group in middleGroups)
                {
                    // Each column starts at y 130 with 70 px preferred spacing, and sits at startX
                    // plus (depth-1) steps.
                    PlaceColumn(group.ToList(), startX + (group.Key - 1) * step, 130f, PreferredRowSpacing);
                }
            }

            // Also clamps nodes left at depth -1, which keep their previous positions.
            foreach (var node in _nodes)
            {
                ClampToCanvas(node);
            }
        }

        private List<MathNode> InputNodes()
        {
            return _nodes.Where(n => n.Type == MathNodeType.Input).ToList();
        }

        /// <summary>
        /// The output node's left edge is a fixed 80 px in from the right edge of the canvas.
        /// </summary>
        private float OutputNodeX()
        {
            return _pictureBox.Width - 80;
        }

        private void PlaceOutputNode()
        {
            var output = _nodes.FirstOrDefault(n => n.Type == MathNodeType.Output);
            if (output == null) return;
            // Y is the midpoint between the toolbox bottom and the canvas bottom, used as the
            // node's top edge; for a 500 px tall canvas that is 300.
            output.Bounds.Location = new PointF(OutputNodeX(), (ToolboxHeight + _pictureBox.Height) / 2f);
            output.UpdatePinPositions();
        }

        private void PlaceInputColumn(List<MathNode> column)
        {
            PlaceColumn(column, CanvasMargin, ToolboxHeight + CanvasMargin, InputRowSpacing);
        }

        /// <summary>
        /// Stacks nodes top to bottom at x. Spacing shrinks so the last node fits: the height left
        /// after the margin, startY and the tallest node is divided over count-1 gaps and clamped
        /// between 15 and preferredSpacing. For example, height 400, startY 120, tallest 30 and 12
        /// nodes give 230/11, about 20.9. Past the 15 px floor, ClampToCanvas piles the lowest
        /// nodes against the bottom edge.
        /// </summary>
        private void PlaceColumn(List<MathNode> column, float x, float startY, float preferredSpacing)
        {
            if (column.Count == 0) return;

            float rowSpacing = preferredSpacing;
            if (column.Count > 1)
            {
                float maxNodeHeight = column.Max(n => n.Bounds.Height);
                float availableHeight = _pictureBox.Height - CanvasMargin - startY - maxNodeHeight;
                rowSpacing = Math.Max(MinRowSpacing, Math.Min(preferredSpacing, availableHeight / (column.Count - 1)));
            }

            float y = startY;
            foreach (var node in column)
            {
                node.Bounds.Location = new PointF(x, y);
                ClampToCanvas(node);
                y += rowSpacing;
            }
        }

        /// <summary>
        /// Keeps the node wholly inside the canvas and below the toolbox. When the canvas is
        /// smaller than the node, the Max calls pin it to the left edge and the toolbox bottom.
        /// Pins are refreshed because a node's pins follow its bounds.
        /// </summary>
        private void ClampToCanvas(MathNode node)
        {
            float maxX = Math.Max(0, _pictureBox.Width - node.Bounds.Width);
            float maxY = Math.Max(ToolboxHeight, _pictureBox.Height - node.Bounds.Height);
            float x = Math.Min(Math.Max(node.Bounds.X, 0), maxX);
            float y = Math.Min(Math.Max(node.Bounds.Y, ToolboxHeight), maxY);
            node.Bounds.Location = new PointF(x, y);
            node.UpdatePinPositions();
        }

        /// <summary>
        /// A zero size (for example, a minimised window) is skipped. Only the input and output
        /// columns are re-placed; middle nodes are just clamped, and no GraphChanged is raised.
        /// </summary>
        private void PictureBox_Resize(object? sender, EventArgs e)
        {
            if (_pictureBox.Width <= 0 || _pictureBox.Height <= 0) return;
            PlaceOutputNode();
            PlaceInputColumn(InputNodes());
            foreach (var node in _nodes)
            {
                ClampToCanvas(node);
            }
            _pictureBox.Invalidate();
        }

        /// <summary>
        /// Draw order sets layering: toolbox and help under wires, wires under nodes so pins stay
        /// visible, and the drag ghost on top.
        /// </summary>
        private void PictureBox_Paint(object? sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Color.FromArgb(30, 30, 40));

            DrawToolbox(g);
            DrawHelp(g);

            foreach (var w in _wires) DrawWire(g, w.Source.Position, w.Target.Position, Color.Orange);
            if (_isConnecting && _connectingStart != null) DrawWire(g, _connectingStart.Position, _currentMousePos, Color.Gray);
            foreach (var node in _nodes) DrawNode(g, node);
            if (_draggingToolItem != null) DrawGhost(g, _currentMousePos.X, _currentMousePos.Y, _draggingToolItem);
        }

        private void DrawHelp(Graphics g)
        {
            string[] helpLines = {
                "• First, create Input Variables on the left",
                "• Drag Math Ops from toolbar",
                "• Drag Yellow pins to connect",
                "• Right-Click to Delete",
                "• Double-Click Constants to edit"
            };

            using (Font font = new Font("Segoe UI", 8, FontStyle.Italic))
            using (Brush brush = new SolidBrush(Color.FromArgb(180, 255, 255, 255)))
            {
                // Line height is capped so all five lines fit within 85 px of the 100 px toolbox
                // strip (17 px each here).
                float lineHeight = Math.Min(font.GetHeight(g) + 2, 85f / helpLines.Length);
                float x = _pictureBox.Width - 10;
                float y = 10;
                StringFormat sf = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Near };
                for (int i = 0; i < helpLines.Length; i++)
                {
                    g.DrawString(helpLines[i], font, brush, x, y + (i * lineHeight), sf);
                }
            }
        }

        /// <summary>
        /// Icons are placed from x 20 in 55 px steps, one per MathOpType value in enum order, then
        /// CONST. GetToolAt hit-tests with the same start and spacing, so both must change
        /// together.
        /// </summary>
        private void DrawToolbox(Graphics g)
        {
            RectangleF palette = new RectangleF(0, 0, _pictureBox.Width, ToolboxHeight);
            g.FillRectangle(new SolidBrush(Color.FromArgb(50, 50, 60)), palette);
            g.DrawLine(Pens.Gray, 0, ToolboxHeight, _pictureBox.Width, ToolboxHeight);

            float startX = CanvasMargin;
            float y = 20;
            float spacing = 55;

            foreach (MathOpType op in Enum.GetValues(typeof(MathOpType)))
            {
                DrawMathOp(g, startX, y, InputRowSpacing, InputRowSpacing, op, Color.FromArgb(200, 200, 200));
                startX += spacing;
            }
            DrawBoxNode(g, startX + 10, y + 5, 60, 30, "CONST", Color.FromArgb(180, 100, 0));
        }

        private void DrawNode(Graphics g, MathNode node)
        {
            // Pins are recomputed before drawing so they match the bounds after any move.
            node.UpdatePinPositions();

            if (node.Type == MathNodeType.Operation && node.Operation != null)
                DrawMathOp(g, node.Bounds.X, node.Bounds.Y, node.Bounds.Width, node.Bounds.Height, node.Operation.Value, Color.White);
            else
            {
                Color c = Color.Gray;
                string txt = node.Label;
                if (node.Type == MathNodeType.Input) c = Color.FromArgb(0, 100, 180);
                else if (node.Type == MathNodeType.Output) c = Color.FromArgb(0, 150, 0);
                else if (node.Type == MathNodeType.Constant) { c = Color.FromArgb(180, 100, 0); txt = node.ConstantValue.ToString(); }
                DrawBoxNode(g, node.Bounds.X, node.Bounds.Y, node.Bounds.Width, node.Bounds.Height, txt, c);
            }

            float pinS = 6;
            foreach (var p in node.Inputs)
                g.FillEllipse(Brushes.Yellow, p.Position.X - pinS / 2, p.Position.Y - pinS / 2, pinS, pinS);
            if (node.Output != null)
                g.FillEllipse(Brushes.Yellow, node.Output.Position.X - pinS / 2, node.Output.Position.Y - pinS / 2, pinS, pinS);
        }

        private void DrawMathOp(Graphics g, float x, float y, float w, float h, MathOpType type, Color color)
        {
            RectangleF r = new RectangleF(x, y, w, h);
            using (Brush b = new SolidBrush(Color.FromArgb(80, 80, 90)))
            { g.FillEllipse(b, r); using (Pen p = new Pen(color, 2)) g.DrawEllipse(p, r); }
            string sym = "?";
            switch (type) { case MathOpType.Add: sym = "+"; break; case MathOpType.Subtract: sym = "-"; break; case MathOpType.Multiply: sym = "×"; break; case MathOpType.Divide: sym = "÷"; break; case MathOpType.Power: sym = "^"; break; case MathOpType.Modulus: sym = "%"; break; }
            using (Font f = new Font("Arial", 14, FontStyle.Bold)) { StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center }; g.DrawString(sym, f, new SolidBrush(color), r, sf); }
        }

        private void DrawBoxNode(Graphics g, float x, float y, float w, float h, string text, Color fill)
        {
            RectangleF r = new RectangleF(x, y, w, h);
            using (var b = new SolidBrush(fill))
            { g.FillRectangle(b, r); g.DrawRectangle(Pens.White, x, y, w, h); }
            StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            g.DrawString(text, SystemFonts.DefaultFont, Brushes.White, r, sf);
        }

        private void DrawGhost(Graphics g, float x, float y, object item)
        {
            if (item is MathOpType)
            {
                DrawMathOp(g, x, y, InputRowSpacing, InputRowSpacing, (MathOpType)item, Color.Gray);
            }
            else
            {
                DrawBoxNode(g, x, y, 60, 30, "CONST", Color.Gray);
            }
        }

        /// <summary>
        /// A cubic Bezier with horizontal tangents. The control offset is half the horizontal
        /// distance, at least 20 px, so wires leave outputs to the right and enter inputs from the
        /// left; x 100 to 300 gives an offset of 100.
        /// </summary>
        private void DrawWire(Graphics g, PointF p1, PointF p2, Color c)
        {
            using (Pen p = new Pen(c, 2)) { float dx = Math.Abs(p1.X - p2.X) / 2; if (dx < 20) dx = 20; g.DrawBezier(p, p1, new PointF(p1.X + dx, p1.Y), new PointF(p2.X - dx, p2.Y), p2); }
        }

        /// <summary>
        /// Handling is checked in this order: a right-click opens the menu on an operation or
        /// constant node; a press in the toolbox starts a tool drag; within 10 px of an output pin
        /// starts a new wire; within 10 px of a wired input pin lifts that wire; otherwise a press
        /// inside an operation or constant starts a move. Nodes are tested in list order, with pins
        /// checked before bodies.
        /// </summary>
        private void PictureBox_MouseDown(object? sender, MouseEventArgs e)
        {
            _currentMousePos = e.Location;

            if (e.Button == MouseButtons.Right)
            {
                foreach (var node in _nodes)
                {
                    if (node.Bounds.Contains(e.Location) && node.Type != MathNodeType.Input && node.Type != MathNodeType.Output)
                    {
                        _contextNode = node;
                        _contextMenu.Show(_pictureBox, e.Location);
                        return;
                    }
                }
                return;
            }

            if (e.Y < ToolboxHeight)
            {
                _draggingToolItem = GetToolAt(e.X, e.Y);
                return;
            }

            foreach (var node in _nodes)
            {
                if (node.Output != null && Dist(node.Output.Position, e.Location) < 10)
                { _connectingStart = node.Output; _isConnecting = true; return; }
                foreach (var inp in node.Inputs)
                {
                    if (Dist(inp.Position, e.Location) < 10)
                    {
                        var existingWire = _wires.FirstOrDefault(w => w.Target == inp);
                        if (existingWire != null)
                        {
                            _wires.Remove(existingWire);
                            _detachedWire = existingWire;
                            _connectingStart = existingWire.Source;
                            _isConnecting = true;
                            _pictureBox.Invalidate();
                        }
                        // Pressing an unwired input pin returns without starting anything.
                        return;
                    }
                }
            }

            // The offset between the cursor and the node corner is kept so the node does not jump
            // to the cursor while it is moved.
            foreach (var n in _nodes) if (n.Bounds.Contains(e.Location) && n.Type != MathNodeType.Input && n.Type != MathNodeType.Output) { _draggingNode = n; _dragOffset = new PointF(e.X - n.Bounds.X, e.Y - n.Bounds.Y); return; }
        }

        private void DeleteItem_Click(object? sender, EventArgs e)
        {
            if (_contextNode != null)
            {
                // Every wire touching the node is removed first so no wire is left pointing at a
                // removed node.
                _wires.RemoveAll(w => w.Source.Owner == _contextNode || w.Target.Owner == _contextNode);
                _nodes.Remove(_contextNode);
                _contextNode = null;
                _pictureBox.Invalidate();
                OnGraphChanged();
            }
        }

        private void PictureBox_MouseMove(object? sender, MouseEventArgs e)
        {
            _currentMousePos = e.Location;

            // Repaints while a tool or wire is being dragged so the ghost or the grey wire follows
            // the cursor.
            if (_draggingToolItem != null || _isConnecting) _pictureBox.Invalidate();

            if (_draggingNode != null)
            {
                _draggingNode.Bounds.Location = new PointF(e.X - _dragOffset.X, e.Y - _dragOffset.Y);
                ClampToCanvas(_draggingNode);
                _pictureBox.Invalidate();
            }
        }

        /// <summary>
        /// Ends whichever drag is active; tool drags take priority, then wires, then node moves.
        /// </summary>
        private void PictureBox_MouseUp(object? sender, MouseEventArgs e)
        {
            bool connectionChanged = false;
            if (_draggingToolItem != null)
            {
                if (e.Y > ToolboxHeight)
                {
                    MathNode? newNode = null;
                    // The new node's top-left corner is the drop point, before clamping.
                    if (_draggingToolItem is MathOpType type)
                        newNode = new MathNode(e.X, e.Y, MathNodeType.Operation, type);
                    else if (_draggingToolItem is string s && s == "CONST")
                        newNode = new MathNode(e.X, e.Y, MathNodeType.Constant);

                    if (newNode != null)
                    {
                        ClampToCanvas(newNode);
                        _nodes.Add(newNode);
                        connectionChanged = true;
                    }
                }
                _draggingToolItem = null;
            }
            else if (_isConnecting)
            {
                MathConnectionPoint? foundTarget = null;
                // A drop counts within 15 px (MinRowSpacing reused as a radius), wider than the 10
                // px pickup radius; if several pins are in range, the last one in list order wins.
                foreach (var n in _nodes) foreach (var inp in n.Inputs) if (Dist(inp.Position, e.Location) < MinRowSpacing) foundTarget = inp;
                // Rejects a wire into the source's own node, and any wire whose target node
                // already feeds the source, since that would close a loop which ParseNode and
                // DoAutoLayout cannot finish.
                if (foundTarget != null && _connectingStart != null && foundTarget.Owner != _connectingStart.Owner && !IsUpstream(foundTarget.Owner, _connectingStart.Owner))
                {
                    // Any wire already on the target is replaced, so each input pin holds at most
                    // one wire.
                    _wires.RemoveAll(w => w.Target == foundTarget);
                    _wires.Add(new MathWire(_connectingStart, foundTarget));
                    connectionChanged = true;
                }
                else if (_detachedWire != null)
                {
                    // An invalid drop restores the lifted wire unchanged and raises no
                    // GraphChanged.
                    _wires.Add(_detachedWire);
                }
                _detachedWire = null;
                _isConnecting = false;
                _connectingStart = null;
            }
            else { _draggingNode = null; }

            _pictureBox.Invalidate();
            if (connectionChanged) OnGraphChanged();
        }

        /// <summary>
        /// Only constant nodes react. A cancelled or non-numeric InputBox leaves the value as it
        /// was, because the text fails float.TryParse.
        /// </summary>
        private void PictureBox_MouseDoubleClick(object? sender, MouseEventArgs e)
        {
            foreach (var n in _nodes)
            {
                if (n.Bounds.Contains(e.Location) && n.Type == MathNodeType.Constant)
                {
                    string input = Interaction.InputBox("Enter Constant Value:", "Edit Constant", n.ConstantValue.ToString());
                    if (float.TryParse(input, out float val))
                    {
                        n.ConstantValue = val;
                        n.Label = val.ToString();
                        _pictureBox.Invalidate();
                        OnGraphChanged();
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Maps x to a toolbox column and ignores y. The int cast truncates toward zero, so x
        /// between 0 and 20 also yields index 0. Example: x 100 gives (100-20)/55 = 1.45, which
        /// becomes index 1, the second enum value. Index equal to the enum count selects "CONST",
        /// and anything further right returns null.
        /// </summary>
        private object? GetToolAt(float x, float y)
        {
            float startX = CanvasMargin;
            float spacing = 55;
            int index = (int)((x - startX) / spacing);
            Array ops = Enum.GetValues(typeof(MathOpType));
            if (index >= 0 && index < ops.Length) return (MathOpType)ops.GetValue(index)!;
            if (index == ops.Length) return "CONST";
            return null;
        }

        private float Dist(PointF p1, PointF p2) { return (float)Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2)); }

        /// <summary>
        /// Depth-first walk backwards from node along incoming wires; returns true if candidate is
        /// reached, meaning candidate already feeds node. The seen set stops shared sub-graphs from
        /// being walked more than once.
        /// </summary>
        private bool IsUpstream(MathNode candidate, MathNode node)
        {
            var stack = new Stack<MathNode>();
            var seen = new HashSet<MathNode>();
            stack.Push(node);
            while (stack.Count > 0)
            {
                var cur = stack.Pop();
                if (cur == candidate) return true;
                if (!seen.Add(cur)) continue;
                foreach (var w in _wires) if (w.Target.Owner == cur) stack.Push(w.Source.Owner);
            }
            return false;
        }

        /// <summary>
        /// Returns "0" when there is no Output node or RESULT has no wire.
        /// </summary>
        public string GetMathString()
        {
            var outputNode = _nodes.FirstOrDefault(n => n.Type == MathNodeType.Output);
            if (outputNode == null) return "0";
            var w = _wires.FirstOrDefault(x => x.Target == outputNode.Inputs[0]);
            if (w == null) return "0";
            return ParseNode(w.Source.Owner);
        }

        /// <summary>
        /// Rebuilds text recursively from the wires. Inputs become "$label", constants their value,
        /// and each operation "(left op right)", with an unwired operand written as "0". A node
        /// whose output fans out to several inputs is written out once per use, so a parse back
        /// creates separate constants for each copy while reusing Input nodes by label.
        /// </summary>
        private string ParseNode(MathNode node)
        {
            if (node.Type == MathNodeType.Input) return "$" + node.Label;
            if (node.Type == MathNodeType.Constant) return node.ConstantValue.ToString();
            string left = "0", right = "0";
            if (node.Inputs.Count > 0) { var w = _wires.FirstOrDefault(x => x.Target == node.Inputs[0]); if (w != null) left = ParseNode(w.Source.Owner); }
            if (node.Inputs.Count > 1) { var w = _wires.FirstOrDefault(x => x.Target == node.Inputs[1]); if (w != null) right = ParseNode(w.Source.Owner); }
            if (node.Type == MathNodeType.Operation && node.Operation.HasValue)
            {
                switch (node.Operation.Value)
                {
                    case MathOpType.Add: return $"({left} + {right})";
                    case MathOpType.Subtract: return $"({left} - {right})";
                    case MathOpType.Multiply: return $"({left} * {right})";
                    case MathOpType.Divide: return $"({left} / {right})";
                    case MathOpType.Power: return $"({left} ^ {right})";
                    case MathOpType.Modulus: return $"({left} % {right})";
                }
            }
            return "0";
        }
    }
}
