/*
 * Lays out, finds and frames visual nodes on a square world canvas, and paints the background
 * grid, minimap and watermark. New objects are measured as one block, moved to a free slot near
 * the visible center, and then connections are inferred again. Repository sync only adds nodes for
 * objects that have none yet. FindObject, node centering and minimap clicks all change the pan
 * (_viewX/_viewY) with zoom and then call ClampView. DrawMiniMap records the minimap rectangle
 * that MoveViewportToMiniMapClick later reads, so clicks map correctly only after the minimap has
 * been drawn at least once.
 */
using EVLAZA.NodeLibrary;
using EVLAZA.UI.NodeVisualSystem.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace EVLAZA
{
    public partial class cnVisualDesigner : UserControl
    {
        // ── Fields ───────────────────────────────────────────────────────────
        private static readonly Font GroupLabelFont = CustomFontLoader.GetCustomFont(8f, FontStyle.Bold);

        /// <summary>
        /// Read-only pairing of an object with one output link name and a group, used to build a
        /// one-line label; the type name is taken once at construction from the object's runtime
        /// type.
        /// </summary>
        private sealed class LoggerChannelSelection
        {
            public PDMObjects.PDMobjBaseClass Object { get; }
            public string OutputLinkName { get; }
            public string Group { get; }
            public string TypeName { get; }
            public string DisplayText
            {
                get
                {
                    string group = string.IsNullOrWhiteSpace(Group) ? "Ungrouped" : Group;
                    string name = string.IsNullOrWhiteSpace(Object?.Name) ? "<no name>" : Object!.Name;
                    string channel = string.IsNullOrWhiteSpace(OutputLinkName) ? "<channel>" : OutputLinkName!;
                    string typeName = string.IsNullOrWhiteSpace(TypeName) ? "Unknown" : TypeName;
                    // Blank parts fall back to placeholders, e.g. Group null, Name "Pump",
                    // OutputLinkName "Speed", runtime type Foo gives "Ungrouped  |  Pump  |  Speed
                    // [Foo]".
                    return $"{group}  |  {name}  |  {channel}  [{typeName}]";
                }
            }

            public LoggerChannelSelection(PDMObjects.PDMobjBaseClass obj, string outputLinkName, string group)
            {
                Object = obj;
                OutputLinkName = outputLinkName;
                Group = group;
                // A null object yields "Unknown" here, and DisplayText then also shows "<no
                // name>".
                TypeName = obj?.GetType().Name ?? "Unknown";
            }
        }

        /// <summary>
        /// Returns a top-left origin, in display coordinates, where a block of the given size
        /// overlaps no group box or node, searching outward from the visible center; excluded
        /// objects are ignored so a block being moved does not collide with itself.
        /// </summary>
        private PointF FindFreeSpace(SizeF blockSize, IEnumerable<PDMObjects.PDMobjBaseClass> excludeObjects = null)
        {
            // Highest origin that keeps the block inside the world; floored at 0 so a block larger
            // than the world still has a valid range, and then only origin 0 passes the bounds
            // test on that axis.
            float maxOriginX = Math.Max(0, MaxWorldSize - blockSize.Width);
            float maxOriginY = Math.Max(0, MaxWorldSize - blockSize.Height);

            // Find the center of what is currently visible on the screen
            PointF viewportWorldCenter = GetVisibleWorldCenter();

            // Set the start coordinate so the TOP-LEFT of the new block is near the viewport center.
            // This guarantees the entirety of the new block will appear on the screen!
            float startOriginX = Math.Clamp(viewportWorldCenter.X - blockSize.Width / 2f, 0f, maxOriginX);
            // The block is centered on the viewport, e.g. center (1000, 800) and block 300×200
            // give start (850, 700) before clamping.
            float startOriginY = Math.Clamp(viewportWorldCenter.Y - blockSize.Height / 2f, 0f, maxOriginY);

            // 1. Create a HashSet of IDs to ignore
            HashSet<int> excludedIds = excludeObjects?
                .Select(o => o.ObjectID)
                .ToHashSet();

            // 2. Filter out nodes that belong to the newly placed objects
            var existingBounds = GetDynamicGroups()
                .Where(g => excludedIds == null || !excludedIds.Contains(g.ObjectID))
                .Select(g => g.BoundingBox).ToList();

            // Nodes are added alongside group bounding boxes, both filtered by the same excluded
            // IDs; a null exclusion list keeps everything.
            existingBounds.AddRange(graph.Nodes
                .Where(n => excludedIds == null || !excludedIds.Contains(n.nodeObj.ObjectID))
                .Select(n => new RectangleF(n.displayX, n.displayY, n.GetNodeBounds().Width, n.GetNodeBounds().Height)));

            // Each occupied rectangle is moved up and left by SelectionTolerance and grown by 30
            // in each dimension, so candidates keep a gap from existing content.
            var paddedOccupied = existingBounds.Select(r => new RectangleF(r.X - SelectionTolerance, r.Y - SelectionTolerance, r.Width + 30, r.Height + 30)).ToList();

            // Up to 100 rings spaced 150 units apart. Ring r checks 2r positions on each side, in
            // the order top, bottom, left, right for each i, and the first fit wins. For ring 1
            // the top row is (sx-150, sy-150) and (sx, sy-150), and the right column is (sx+150,
            // sy-150) and (sx+150, sy).
            for (int ring = 0; ring < 100; ring++)
            {
                int positionsInRing = ring == 0 ? 1 : ring * 2;
                float ringOffsetX = ring * 150f;

                if (ring == 0)
                {
                    if (CanPlaceAt(startOriginX, startOriginY))
                        return new PointF(startOriginX, startOriginY);
                }
                else
                {
                    for (int i = 0; i < positionsInRing; i++)
                    {
                        // Top
                        float topCandidateX = startOriginX - ringOffsetX + (i * 150f);
                        float topCandidateY = startOriginY - (ring * 150f);
                        if (CanPlaceAt(topCandidateX, topCandidateY))
                            return new PointF(topCandidateX, topCandidateY);

                        // Bottom
                        float bottomCandidateX = startOriginX - ringOffsetX + (i * 150f);
                        float bottomCandidateY = startOriginY + (ring * 150f);
                        if (CanPlaceAt(bottomCandidateX, bottomCandidateY))
                            return new PointF(bottomCandidateX, bottomCandidateY);

                        // Left
                        float leftCandidateX = startOriginX - ringOffsetX;
                        float leftCandidateY = startOriginY - (ring * 150f) + (i * 150f);
                        if (CanPlaceAt(leftCandidateX, leftCandidateY))
                            return new PointF(leftCandidateX, leftCandidateY);

                        // Right
                        float rightCandidateX = startOriginX + ringOffsetX;
                        float rightCandidateY = startOriginY - (ring * 150f) + (i * 150f);
                        if (CanPlaceAt(rightCandidateX, rightCandidateY))
                            return new PointF(rightCandidateX, rightCandidateY);
                    }
                }
            }

            // If no ring yields a fit, the start origin is returned even though it may overlap
            // existing content.
            return new PointF(startOriginX, startOriginY); // Fallback if no space is found nearby

            // A candidate origin fits when the whole block stays inside the world and touches no
            // padded occupied rectangle.
            bool CanPlaceAt(float x, float y)
            {
                // Candidates that would push the block past the world edges are rejected, so rings
                // that reach beyond the world just skip those positions.
                if (x < 0 || y < 0 || x > maxOriginX || y > maxOriginY)
                    return false;
                var candidate = new RectangleF(x, y, blockSize.Width, blockSize.Height);
                return !paddedOccupied.Any(r => r.IntersectsWith(candidate));
            }
        }

     
        /// <summary>
        /// Moves the nodes of the given objects as one rigid block into free space, keeping their
        /// relative layout. The objects must already have nodes in graph, because only existing
        /// nodes are moved.
        /// </summary>
        public void PlaceObjects(IEnumerable<PDMObjects.PDMobjBaseClass> newObjects)
        {
            foreach (var o in newObjects)
            {
                if (o.OwnerTab != CurrentTab)
                    o.OwnerTab = CurrentTab;
            }

            // 1. Capture current bounds of the new objects (relative to each other)
            var newNodes = graph.Nodes.Where(n => newObjects.Any(o => o.ObjectID == n.nodeObj.ObjectID)).ToList();
            // Tab reassignment above has already happened even when this returns early.
            if (!newNodes.Any()) return;

            float minX = newNodes.Min(n => n.displayX);
            float minY = newNodes.Min(n => n.displayY);
            float maxX = newNodes.Max(n => n.displayX + n.GetNodeBounds().Width);
            float maxY = newNodes.Max(n => n.displayY + n.GetNodeBounds().Height);
            // Example: nodes at (100,50) size 200×80 and (400,200) size 150×60 give min (100,50),
            // max (550,260) and a 450×210 block.
            SizeF blockSize = new SizeF(maxX - minX, maxY - minY);

            // 2. Find a slot that can fit the entire block
            var offset = FindFreeSpace(blockSize, newObjects);

            // 3. Shift all nodes so their combined top-left is at the freeOffset
            float offsetX = (offset.X - minX) / NodeVisualBase.DpiScale;
            float offsetY = (offset.Y - minY) / NodeVisualBase.DpiScale;

            foreach (var node in newNodes)
            {
                node.posX += offsetX;
                node.posY += offsetY;
                node.DiscardCache();
            }

            // Only the first node's group is selected, with "Ungrouped" when its GroupName is
            // null.
            var groupName = newNodes.FirstOrDefault()?.nodeObj.GroupName ?? "Ungrouped";
            SelectGroup(groupName);

            InferConnections();
            Invalidate();
        }
        /// <summary>
        /// Adds a visual node for each repository object that needs one and has none yet; it never
        /// removes nodes. It always runs on the UI thread, re-invoking itself when called from
        /// another thread.
        /// </summary>
        private void SyncFromRepository()
        {
            if (InvokeRequired) { Invoke(new Action(SyncFromRepository)); return; }
            if (Core.PDMApplicationCoordinator.Instance.Repository == null) return;

            var existingIds = new HashSet<int>(
                graph.Nodes.Select(n => n.nodeObj.ObjectID)
            );

            foreach (var obj in EnumerateRepositoryObjects())
            {
                if (!obj.hasVisualRepresentation) continue;
                // CAN input variables whose X and Y are both -9999 get no node.
                if (obj is PDMObjects.objCANInputVariable &&
                    obj.X == -9999f && obj.Y == -9999f) continue;

                // existingIds is built once before the loop, so it only holds nodes that existed
                // when the sync started.
                if (existingIds.Contains(obj.ObjectID)) continue;

                // NaN coordinates fall back to 0 on that axis only.
                var loc = new PointF(
                    float.IsNaN(obj.X) ? 0f : obj.X,
                    float.IsNaN(obj.Y) ? 0f : obj.Y);

                CreateVisualNodeOfObject(obj, loc);

                // Removing before adding keeps one subscription per object even when sync runs
                // repeatedly.
                obj.PropertyChanged -= PDMObject_PropertyChanged;
                obj.PropertyChanged += PDMObject_PropertyChanged;
            }

            InferConnections();
            needRepaint = true;
            Invalidate();
        }

      
        /// <summary>
        /// Lazily walks every PDMObjectType value and yields what the repository returns for each,
        /// reading the repository again for each type as enumeration proceeds.
        /// </summary>
        private IEnumerable<PDMObjects.PDMobjBaseClass> EnumerateRepositoryObjects()
        {
            foreach (PDMObjects.PDMObjectType type in Enum.GetValues(typeof(PDMObjects.PDMObjectType)))
            {
                foreach (var obj in Core.PDMApplicationCoordinator.Instance.Repository.FilterByType(type))
                    yield return obj;
            }
        }

        /// <summary>
        /// Draws 2×2 dots at multiples of GridSize across the clip area; a non-positive GridSize
        /// draws nothing.
        /// </summary>
        private void DrawGridBackground(Graphics g, RectangleF visibleClipBounds)
        {
            if (GridSize <= 0) return;

            // Integer division snaps down, e.g. Left 137 with GridSize 20 gives 120; Left -45
            // gives -40, which is then raised to 0.
            int startX = ((int)(visibleClipBounds.Left / GridSize)) * GridSize;
            int startY = ((int)(visibleClipBounds.Top / GridSize)) * GridSize;
            int maxX = (int)visibleClipBounds.Right;
            int maxY = (int)visibleClipBounds.Bottom;

            // Ensure negative alignment
            if (startX < 0) startX = 0;
            if (startY < 0) startY = 0;

            using (Brush gridBrush = new SolidBrush(NodeVisualTheme.GridDot))
            {
                for (int x = startX; x <= maxX; x += GridSize)
                {
                    for (int y = startY; y <= maxY; y += GridSize)
                    {
                        g.FillRectangle(gridBrush, x, y, 2, 2);
                    }
                }
            }
        }

      

        // ── FindObject ───────────────────────────────────────────────────────
        public bool FindObject(PDMObjects.PDMobjBaseClass obj, bool autoZoomToFit = true, float fitPaddingPx = 120f)
        {
            // Selects the node of the given object, optionally zooms to fit it, and centers it.
            // Returns false when the object, the graph or a matching node is missing.
            if (obj == null) return false;

            if (InvokeRequired)
                return (bool)Invoke(new Func<bool>(() => FindObject(obj, autoZoomToFit, fitPaddingPx)));

            if (graph == null) return false;

            var target = graph.Nodes.FirstOrDefault(n => n?.nodeObj?.ObjectID == obj.ObjectID);
            if (target == null) return false;

            // The tab is shown before deselecting, so GetVisibleNodes clears the nodes of the
            // target's tab.
            ShowTab(target.OwnerTab);

            // Clear previous selection then select the target.
            foreach (var n in GetVisibleNodes())
                n.IsSelected = false;
            target.IsSelected = true;

            if (autoZoomToFit)
            {
                // Determine how much to zoom so the node fits within the current control with padding.
                var bounds = target.GetNodeBounds();
                float wantW = Math.Max(1f, bounds.Width);
                float wantH = Math.Max(1f, bounds.Height);
                float availW = Math.Max(1f, this.Width - 2f * fitPaddingPx);
                float availH = Math.Max(1f, this.Height - 2f * fitPaddingPx);

                // Example: control 1000×700 with padding 120 gives 760×460 available; a 200×100
                // node fits at min(3.8, 4.6) = 3.8, then clamped to 3.0.
                float fit = Math.Min(availW / wantW, availH / wantH);
                // Clamp to a sensible zoom range.
                fit = Math.Max(0.2f, Math.Min(3.0f, fit));
                zoom = fit;
            }

            // Centering runs after the zoom change because the pan it computes depends on zoom.
            CenterViewportOnNode(target);

            OnNodeSelectionChanged?.Invoke(target.nodeObj);
            needRepaint = true;
            Invalidate();
            return true;
        }

        /// <summary>
        /// Resolves the ID to its node's object on the UI thread and then delegates; false when no
        /// node has that ID.
        /// </summary>
        public bool FindObject(int objectId, bool autoZoomToFit = true, float fitPaddingPx = 120f)
        {
            if (InvokeRequired)
                return (bool)Invoke(new Func<bool>(() => FindObject(objectId, autoZoomToFit, fitPaddingPx)));

            var target = graph?.Nodes?.FirstOrDefault(n => n?.nodeObj?.ObjectID == objectId);
            if (target?.nodeObj == null) return false;

            return FindObject(target.nodeObj, autoZoomToFit, fitPaddingPx);
        }

        private void CenterViewportOnNode(NodeVisualBase node)
        {
            if (node == null) return;

            // Isolate World Center of node
            SizeF bounds = node.GetNodeBounds();
            float nodeCenterWorldX = node.displayX + bounds.Width / 2f;
            float nodeCenterWorldY = node.displayY + bounds.Height / 2f;

            // Isolate Screen Center of view
            float viewCenterScreenX = Width / 2f;
            float viewCenterScreenY = Height / 2f;

            // Calculate translation so NodeWorldCenter * zoom + view = ViewScreenCenter
            _viewX = viewCenterScreenX - nodeCenterWorldX * zoom;
            _viewY = viewCenterScreenY - nodeCenterWorldY * zoom;

            ClampView();
        }

        private PointF GetLocationWithZoom(Point p) => ScreenToWorld(p);



        /// <summary>
        /// Side length of the square world in display units; both axes use it.
        /// </summary>
        private float WorldDisplayExtent => MaxWorldSize * NodeVisualBase.DpiScale;
      
        /// <summary>
        /// Keeps the pan between Width - extent*zoom and 0. Example: extent 4000, zoom 0.5, width
        /// 1000 allow _viewX from -1000 to 0. When the scaled world is smaller than the control,
        /// the pan is pinned to 0.
        /// </summary>
        private void ClampView()
        {
            float visW = WorldDisplayExtent * zoom;
            float visH = WorldDisplayExtent * zoom;

            float minX = this.Width - visW;
            float minY = this.Height - visH;

            // If world is smaller than the screen, clamp to 0 max
            if (minX > 0) minX = 0;
            if (minY > 0) minY = 0;

            _viewX = Math.Max(minX, Math.Min(0, _viewX));
            _viewY = Math.Max(minY, Math.Min(0, _viewY));
        }
        /// <summary>
        /// Draws a 200×200 overview in screen pixels at the bottom-right with a 20-pixel margin,
        /// then restores the saved transform. It also records the rectangle used for click mapping.
        /// </summary>
        private void DrawMiniMap(Graphics g)
        {
            if (!ShowMiniMap) return;

            var state = g.Save();
            g.ResetTransform();

            float mapW = 200, mapH = 200;
            float margin = 20;
            float mapX = this.Width - mapW - margin;
            float mapY = this.Height - mapH - margin;

            // Helper function to map a world coordinate to minimap X, Y
            PointF WorldToMap(float wx, float wy)
            {
                // Example: extent 4000 and map width 200 put world x 1000 at nx 0.25, i.e. mapX +
                // 50.
                float nx = wx / WorldDisplayExtent;
                float ny = wy / WorldDisplayExtent;
                return new PointF(mapX + (nx * mapW), mapY + (ny * mapH));
            }

            _currentMiniMapRect = new RectangleF(mapX, mapY, mapW, mapH);

            // 1. Background and Border
            using (var brush = new SolidBrush(NodeVisualTheme.MiniMapBack))
                g.FillRectangle(brush, _currentMiniMapRect);
            using (var pen = new Pen(NodeVisualTheme.MiniMapBorder))
                g.DrawRectangle(pen, mapX, mapY, mapW, mapH);

            _worldBoundsCache = new RectangleF(0, 0, WorldDisplayExtent, WorldDisplayExtent);

            // 2. Draw all dots representing visual objects
            foreach (var n in this.GetVisibleNodes())
            {
                PointF dotPos = WorldToMap(n.displayX, n.displayY);

                float dotW = (n.GetNodeBounds().Width / WorldDisplayExtent) * mapW;
                float dotH = (n.GetNodeBounds().Height / WorldDisplayExtent) * mapH;

                // Sizes are raised to 2 pixels so small nodes stay visible.
                if (dotW < 2) dotW = 2; // Ensure minimal visibility
                if (dotH < 2) dotH = 2;

                // Only draw if it's within minimap bounds
                if (_currentMiniMapRect.Contains(dotPos))
                {
                    using (var dotBrush = new SolidBrush(n.NodeColor))
                        g.FillRectangle(dotBrush, dotPos.X, dotPos.Y, dotW, dotH);
                }
            }

            // 3. Draw Viewport Indicator (The current visible screen area)
            float visibleStartX = -_viewX / zoom;
            // Inverts screen = world*zoom + view for the control's corners to get the visible
            // world rectangle.
            float visibleStartY = -_viewY / zoom;
            float visibleEndX = visibleStartX + (this.Width / zoom);
            float visibleEndY = visibleStartY + (this.Height / zoom);

            PointF viewRectStart = WorldToMap(visibleStartX, visibleStartY);
            PointF viewRectEnd = WorldToMap(visibleEndX, visibleEndY);

            var viewRect = new RectangleF(viewRectStart.X, viewRectStart.Y, viewRectEnd.X - viewRectStart.X, viewRectEnd.Y - viewRectStart.Y);

            // Clip the viewport indicator so it doesn't draw outside the border
            viewRect.Intersect(_currentMiniMapRect);

            using (var brush = new SolidBrush(NodeVisualTheme.MiniMapViewportFill))
            using (var pen = new Pen(NodeVisualTheme.MiniMapViewportBorder, 1f))
            {
                g.FillRectangle(brush, viewRect);
                g.DrawRectangle(pen, Rectangle.Round(viewRect));
            }

            g.Restore(state);
        }

        /// <summary>
        /// Draws overlayImage at 40% opacity, 15 pixels from the bottom-left corner, in screen
        /// pixels regardless of pan and zoom.
        /// </summary>
        private void DrawWatermark(Graphics g)
        {
            if (overlayImage == null) return;

            var state = g.Save();
            g.ResetTransform();

            // Calculate absolute screen position
            int x = 15;

            // DrawImage draws from Top-Left to Bottom-Right. 

            int y = this.Height - overlayImage.Height - 15;

            float transparency = 0.4f; // 40% Opacity

            using (var attr = new ImageAttributes())
            {

                // A new ColorMatrix is the identity, so setting Matrix33 only scales alpha.
                var matrix = new ColorMatrix { Matrix33 = transparency };
                attr.SetColorMatrix(matrix);

                g.DrawImage(overlayImage,
                    new Rectangle(x, y, overlayImage.Width, overlayImage.Height),
                    0, 0, overlayImage.Width, overlayImage.Height,
                    GraphicsUnit.Pixel,
                    attr);
            }

            g.Restore(state);
        }

        /// <summary>
        /// Inverts the minimap mapping using the rectangle recorded by the last DrawMiniMap, and
        /// centers the clicked world point before clamping.
        /// </summary>
        private void MoveViewportToMiniMapClick(Point screenClick)
        {
            // 1. Normalized coordinates (0.0 to 1.0) on the minimap
            float normalizedX = (screenClick.X - _currentMiniMapRect.X) / _currentMiniMapRect.Width;
            float normalizedY = (screenClick.Y - _currentMiniMapRect.Y) / _currentMiniMapRect.Height;

            // 2. Convert normalized coords to a world coordinate
            float targetWorldX = normalizedX * WorldDisplayExtent;
            float targetWorldY = normalizedY * WorldDisplayExtent;

            // 3. Find where the center of our screen is right now
            float targetScreenX = this.Width / 2f;
            float targetScreenY = this.Height / 2f;

            // 4. Update the pan values so that the world coordinate is now at the center of the screen
            _viewX = targetScreenX - (targetWorldX * zoom);
            _viewY = targetScreenY - (targetWorldY * zoom);

            ClampView();

            Invalidate();
        }
    }
}
