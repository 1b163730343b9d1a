using EVLAZA.UI.NodeVisualSystem.Common;

namespace EVLAZA.NodeLibrary
{
    public class NodesGraph
    {
        /// <summary>
        /// Being thread-static, each drawing thread gets its own copy of this field.
        /// </summary>
        [ThreadStatic]
        private static PointF[] _connectionBuffer;

        internal List<NodeVisualBase> Nodes = new List<NodeVisualBase>();
        internal List<NodeConnection> Connections = new List<NodeConnection>();

        public void AddNode(NodeVisualBase node)
        {
            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }

            node.ParentGraph = this;
            Nodes.Add(node);
        }

        public void Draw(Graphics g, Point mouseLocation, MouseButtons mouseButtons,
            Func<NodeVisualBase, bool>? nodeFilter = null)
        {
            try
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Low;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;

                // Apply node filter if provided (e.g. to render only the currently visible dock tab)
                var filteredNodes = nodeFilter == null ? Nodes : Nodes.Where(nodeFilter).ToList();
                // A connection is kept only when both of its end nodes pass the filter, so no link
                // is drawn to a hidden node.
                var filteredConnections = nodeFilter == null ? Connections
                    : Connections.Where(c => nodeFilter(c.OutputNode) && nodeFilter(c.InputNode)).ToList();

                // Pre-compute self-loop sort order so all loops for a node are spread out.
                // loopOrder: connection → (index among self-loops of that node, total self-loops)
                var selfLoopConnections = filteredConnections.Where(c => c.OutputNode == c.InputNode).ToList();
                var loopOrder = new Dictionary<NodeConnection, (int idx, int total)>();
                // Indices restart at zero for each node, so every node's loops are spread
                // independently; e.g. three loops on one node get (0,3), (1,3) and (2,3).
                foreach (var group in selfLoopConnections.GroupBy(c => c.OutputNode))
                {
                    var sorted = group.OrderBy(c => GetSelfLoopSortKey(c)).ToList();
                    for (int i = 0; i < sorted.Count; i++)
                        loopOrder[sorted[i]] = (i, sorted.Count);
                }

                foreach (var connection in filteredConnections)
                {
                    var outputSocket = connection.OutputNode.GetSockets()
                        .FirstOrDefault(x => x.Name == connection.OutputSocketName);
                    // A connection whose socket name matches no socket on the node is skipped
                    // rather than drawn to a wrong point.
                    if (outputSocket == null) continue;
                    var outBounds = outputSocket.GetBounds();

                    var inputSocket = connection.InputNode.GetSockets()
                        .FirstOrDefault(x => x.Name == connection.InputSocketName);
                    if (inputSocket == null) continue;
                    var inBounds = inputSocket.GetBounds();

                    PointF outputPoint = outBounds.Location + new SizeF(outBounds.Width / 2, outBounds.Height / 2);
                    PointF inputPoint = inBounds.Location + new SizeF(inBounds.Width / 2, inBounds.Height / 2);

                    // DragOffset is added after the socket centre is found, so links follow a node
                    // while it is being dragged.
                    outputPoint.X += connection.OutputNode.DragOffset.X;
                    outputPoint.Y += connection.OutputNode.DragOffset.Y;

                    inputPoint.X += connection.InputNode.DragOffset.X;
                    inputPoint.Y += connection.InputNode.DragOffset.Y;

                    var connectionColor = outputSocket.GetColour();

                    // Checking loopOrder too keeps a self-loop with no entry on the ordinary curve
                    // path.
                    if (connection.OutputNode == connection.InputNode &&
                        loopOrder.TryGetValue(connection, out var loopInfo))
                    {
                        DrawSelfLoopConnection(g, connection.OutputNode, outputPoint, inputPoint, connectionColor,
                            loopInfo.idx, loopInfo.total);
                    }
                    else
                    {
                        DrawConnection(g, outputPoint, inputPoint, connectionColor);
                    }
                }

                // Draw nodes after connections
                foreach (var node in filteredNodes.OrderBy(x => x.Order).ToList())
                {
                    node.Draw(g, mouseLocation, mouseButtons);
                }
            }
            catch (Exception e)
            {
                // Any drawing failure is logged and the frame is abandoned, so an exception never
                // leaves this method.
                AppLogger.LogInformation(e.ToString());
            }
        }

        /// <summary>
        /// Returns a sort key used to order self-loop connections from top to bottom.
        /// The key is the average Y-midpoint of the output and input sockets for the
        /// connection.
        /// </summary>
        private static float GetSelfLoopSortKey(NodeConnection connection)
        {
            var outSocket = connection.OutputNode.GetSockets()
                .FirstOrDefault(x => x.Name == connection.OutputSocketName);
            var inSocket = connection.InputNode.GetSockets()
                .FirstOrDefault(x => x.Name == connection.InputSocketName);
            // Loops with a missing socket all sort with key 0, ahead of every loop with a positive
            // socket position.
            if (outSocket == null || inSocket == null)
                return 0f;
            var outBounds = outSocket.GetBounds();
            var inBounds = inSocket.GetBounds();
            float outMidY = outBounds.Top + (float)outBounds.Height / 2f;
            float inMidY = inBounds.Top + (float)inBounds.Height / 2f;
            return ((float)outMidY + (float)inMidY) / 2f;
        }

        // Self-loop: connection from a node back to itself
        public static void DrawSelfLoopConnection(Graphics g, NodeVisualBase node, PointF output, PointF input,
            Color lineCol, int loopIndex, int totalLoops)
        {
            if (node == null) return;

            // This switches the shared Graphics to high quality and does not restore it; later
            // drawing in the same frame inherits these modes.
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;

            // Output should start a bit to the right of the output socket
            output = new PointF(output.X + 11, output.Y - 1);

            // Input should be a bit to the left of the input socket
            input = new PointF(input.X - 23, input.Y - 1);

            // Node geometry
            var bounds = node.GetNodeBounds(false);
            var rect = new RectangleF(
                node.posX + node.DragOffset.X,
                node.posY + node.DragOffset.Y,
                bounds.Width,
                bounds.Height
            );

            // Each additional loop on the same node is pushed further right and sits lower,
            // so overlapping loops are visible as distinct curves side by side.
            // The offsets are scaled by loopIndex/(totalLoops-1) so the first loop
            // (index 0) is at the minimum horizontal offset and the last loop
            // (index totalLoops-1) is at the maximum horizontal offset.
            float normalizedIndex = totalLoops <= 1 ? 0f : (float)loopIndex / (float)(totalLoops - 1);
            const float baseLoopStep = 50f;   // minimum horizontal offset
            const float extraLoopStep = 40f;  // additional horizontal offset spread across all loops
            float loopStep = baseLoopStep + extraLoopStep * normalizedIndex;

            const float baseRadiusStep = 30f; // minimum top clearance above the node face
            const float extraRadiusStep = 35f; // extra clearance spread across all loops
            // Reverse (1 - normalizedIndex) so the FIRST loop (index 0) gets the most top
            // clearance and the LAST loop (index totalLoops-1) sits lowest.
            float radiusOffset = baseRadiusStep + extraRadiusStep * (1f - normalizedIndex);
            // topY depends only on the node's top edge, so the loop clears the node whatever
            // height the sockets sit at.
            float topY = rect.Top - radiusOffset;

            // Corner rounding radius for the pipe look
            const float cornerRadius = 20f;

            // Route: output → loop right → up above node → loop left → back to input
            // Using right angles for a pipe / right-angle loop appearance
            var pts = new List<PointF>
            {
                output,
                new PointF(output.X + loopStep, output.Y),
                new PointF(output.X + loopStep, topY),
                new PointF(input.X - loopStep, topY),
                new PointF(input.X - loopStep, input.Y),
                input
            };

            // Draw rounded right-angle path
            using (var path = BuildRoundedBezierPath(pts, cornerRadius))
            {
                using (var pen = new Pen(lineCol, 3))
                {
                    g.DrawPath(pen, path);

                    // Draw arrowheads at each midpoint segment
                    for (int i = 0; i < pts.Count - 1; i++)
                    {
                        var p1 = pts[i];
                        var p2 = pts[i + 1];
                        float dx = p2.X - p1.X;
                        float dy = p2.Y - p1.Y;
                        float dist = (float)Math.Sqrt(dx * dx + dy * dy);
                        // Segments shorter than a pixel get no arrow, since their direction cannot
                        // be normalised reliably.
                        if (dist < 1f) continue;
                        var mid = new PointF((p1.X + p2.X) / 2f, (p1.Y + p2.Y) / 2f);
                        // The tail point sits 10 units back along the segment, so the arrow points
                        // the way the link travels from output to input.
                        var from = new PointF(mid.X - (dx / dist) * 10f, mid.Y - (dy / dist) * 10f);
                        DrawArrowHead(g, mid, from, lineCol);
                    }
                }
            }
        }

        // Approximates a rounded-right-angle polyline with cubic Bezier segments
        private static System.Drawing.Drawing2D.GraphicsPath BuildRoundedBezierPath(
            List<PointF> pts, float radius)
        {
            var path = new System.Drawing.Drawing2D.GraphicsPath();
            if (pts == null || pts.Count < 2) return path;

            path.StartFigure();
            PointF current = pts[0];
            for (int i = 1; i < pts.Count; i++)
            {
                // The final segment is never rounded because no further point exists to turn
                // towards.
                if (i == pts.Count - 1)
                {
                    // Last segment – straight line to the end
                    path.AddLine(current, pts[i]);
                    current = pts[i];
                    break;
                }

                var v0 = pts[i];
                var prev = pts[i - 1];
                var next = pts[i + 1];

                // Unit direction towards v0 from prev, and towards next from v0
                var d1 = new PointF(v0.X - prev.X, v0.Y - prev.Y);
                var d2 = new PointF(next.X - v0.X, next.Y - v0.Y);

                float len1 = (float)Math.Sqrt(d1.X * d1.X + d1.Y * d1.Y);
                float len2 = (float)Math.Sqrt(d2.X * d2.X + d2.Y * d2.Y);
                // A repeated point gives a zero-length direction; it is passed through as a
                // straight line to avoid dividing by zero.
                if (len1 < 0.001f || len2 < 0.001f)
                {
                    path.AddLine(current, v0);
                    current = v0;
                    continue;
                }

                // The radius is capped at half the shorter adjacent segment, so neighbouring
                // corners never overlap; e.g. a 30-unit segment limits r to 15.
                float r = Math.Min(radius, Math.Min(len1, len2) / 2f);
                d1 = new PointF(d1.X / len1, d1.Y / len1);
                d2 = new PointF(d2.X / len2, d2.Y / len2);

                // Point where the straight part ends and the curve begins
                var arcStart = new PointF(v0.X - d1.X * r, v0.Y - d1.Y * r);
                var arcEnd = new PointF(v0.X + d2.X * r, v0.Y + d2.Y * r);

                // Straight line up to the arc start
                path.AddLine(current, arcStart);

                // Quarter-circle arc approximated by a cubic Bezier
                // Control points are placed along the incoming/outgoing directions
                bool isHorizontalFirst = Math.Abs(d1.X) > Math.Abs(d1.Y);
                bool isHorizontalSecond = Math.Abs(d2.X) > Math.Abs(d2.Y);

                PointF c1, c2;
                // Both control points sit on the corner's axes, which turns the Bezier toward the
                // corner and gives a near quarter-circle for right-angle turns.
                if (isHorizontalFirst)
                {
                    c1 = new PointF(arcStart.X, v0.Y);
                }
                else
                {
                    c1 = new PointF(v0.X, arcStart.Y);
                }

                if (isHorizontalSecond)
                {
                    c2 = new PointF(v0.X, arcEnd.Y);
                }
                else
                {
                    c2 = new PointF(arcEnd.X, v0.Y);
                }

                path.AddBezier(arcStart, c1, c2, arcEnd);
                current = arcEnd;
            }

            return path;
        }

        // Draws a small filled arrowhead pointing in the direction from tail to tip.
        private static void DrawArrowHead(Graphics g, PointF tip, PointF from, Color col)
        {
            using (var brush = new SolidBrush(col))
            {
                float dx = tip.X - from.X;
                float dy = tip.Y - from.Y;
                float dist = (float)Math.Sqrt(dx * dx + dy * dy);
                // A zero-length direction has no orientation, so no arrowhead is drawn.
                if (dist < 0.001f) return;

                float ux = dx / dist;
                float uy = dy / dist;
                float sz = 10f;     // arrowhead length
                float perp = sz * 0.5f; // half-width

                // b1 and b2 are the base corners: 10 units back from the tip and 5 units to either
                // side along the perpendicular (-uy, ux).
                var b1 = new PointF(tip.X - ux * sz + (-uy) * perp, tip.Y - uy * sz + ux * perp);
                var b2 = new PointF(tip.X - ux * sz - (-uy) * perp, tip.Y - uy * sz - ux * perp);

                g.FillPolygon(brush, new[] { tip, b1, b2 });
            }
        }

        public static void DrawConnection(Graphics g, PointF output, PointF input, Color lineCol)
        {
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            float scale = NodeVisualBase.DpiScale;
            // Offset the connection endpoint slightly above and to the outside of the node borders.
            output.Y -= 1;
            // Only the X offset scales with DPI, while Y moves a fixed 1 pixel.
            output.X += 11 * scale;

            input.Y -= 1;
            input.X -= 11 * scale;

            // The check comes after the offsets, so it compares the adjusted endpoints.
            if (input == output)
                return;

            using (var path = new System.Drawing.Drawing2D.GraphicsPath())
            {
                // Horizontal and vertical distance between output and input.
                float horizontalDistance = input.X - output.X;
                float verticalDistance = input.Y - output.Y;

                // Absolute distances
                float absX = Math.Abs(horizontalDistance);
                float absY = Math.Abs(verticalDistance);

                // Tangent offset based on the horizontal distance
                float offset = Math.Max(absX * 0.5f, 50f * scale);

                // If the input lies to the left of the output, widen the tangents
                if (horizontalDistance < 0)
                {
                    // A backwards link gets tangents longer than the gap itself, so the curve bows
                    // out past both nodes instead of folding back through them.
                    offset = Math.Max(absX + (absY * 0.5f), 100f * scale);
                }

                PointF outputTan = new PointF(output.X + offset, output.Y);
                PointF inputTan = new PointF(input.X - offset, input.Y);

                path.AddBezier(output, outputTan, inputTan, input);
                // The wider shadow is drawn first so the coloured line sits on top of it with an
                // outline.
                using (Pen pen = new Pen(NodeVisualTheme.ConnectionShadow, 5 * scale))
                {
                    pen.EndCap = pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                    g.DrawPath(pen, path);
                }

                using (Pen pen = new Pen(lineCol, 2.5f * scale))
                {
                    pen.EndCap = pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                    g.DrawPath(pen, path);
                }
            }

            return;
        }

        #region Math

        /// <summary>
        /// Clamps x to the range [0, 1].
        /// </summary>
        public static double Sat(double x)
        {
            if (x < 0d)
                return 0d;
            if (x > 1d)
                return 1d;
            return x;
        }

        public static double Scale(double x, double a, double b, double c, double d)
        {
            // Maps x linearly from [a, b] to [c, d]; e.g. 5 in [0, 10] becomes 50 in [0, 100]; a
            // equal to b divides by zero.
            return (x - a) / (b - a) * (d - c) + c;
        }

        public static float Lerp(float a, float b, float amount)
        {
            return a * (1 - amount) + b * amount;
        }

        public static PointF Lerp(PointF a, PointF b, float amount)
        {
            return new PointF()
            {
                X = a.X * (1 - amount) + b.X * amount,
                Y = a.Y * (1 - amount) + b.Y * amount
            };
        }

        #endregion
    }
}
