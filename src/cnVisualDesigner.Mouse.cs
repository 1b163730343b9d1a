/*
 * Turns pointer input on the node canvas into selection, node dragging, rubber-band selection,
 * group dragging, socket-to-socket connections, panning and zooming, and opens context menus for
 * sockets, nodes and groups. MouseDown picks one gesture and records it in shared fields
 * (activeSimulationHitTarget, _isDraggingMiniMap, dragSocket, draggingGroup, selectionStart,
 * initialNodePositions, mdown). MouseMove updates that gesture, and MouseUp commits it and resets
 * the fields. A node drag is held as a per-node DragOffset in display units until release, when it
 * is folded into posX/posY. Deleting a socket's connections first resets the input object's
 * mapping or trigger source, and a group can be exported to a project file through CircuitManager.
 */
using System.Drawing.Drawing2D;
using EVLAZA.Core;
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.UI;
using EVLAZA.UI.CircuitBuilder;
using EVLAZA.UI.NodeVisualSystem.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;

namespace EVLAZA
{
    public partial class cnVisualDesigner : UserControl
    {
        /// <summary>
        /// Gestures are tried in a fixed order, and each one found returns or breaks: minimap
        /// first, then a simulation control (left button only), then the button-specific handling
        /// below.
        /// </summary>
        private void cnVisualDesigner_MouseDown(object sender, MouseEventArgs e)
        {
            // loc is in world coordinates and is used for hit tests against nodes and groups.
            // e.Location stays in control pixels for the minimap, the menus and lastmpos.
            PointF loc = ScreenToWorld(e.Location);
            curMousePosition = loc;
            // Because the minimap is tested first, a press on it never selects or drags nodes. The
            // flag makes MouseMove keep moving the viewport and makes MouseUp only clear the flag.
            if (ShowMiniMap && _currentMiniMapRect.Contains(e.Location))
            {
                _isDraggingMiniMap = true;
                MoveViewportToMiniMapClick(e.Location);
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                // Nodes are scanned from the highest Order down, so the frontmost node's control
                // wins. A candidate counts only when it is non-null and its Bounds contain loc.
                // While this target is set, MouseMove feeds it positions and MouseUp only clears
                // it.
                activeSimulationHitTarget = this.GetVisibleNodes().OrderByDescending((NodeVisualBase x) => x.Order).Select((NodeVisualBase n) => n.HitTestSimulationControl(loc)).FirstOrDefault((SimulationNodeHitTarget t) => t != null && t.Bounds.Contains(loc));
                if (activeSimulationHitTarget != null)
                {
                    activeSimulationHitTarget.Handle(loc);
                    Cursor = activeSimulationHitTarget.Cursor;
                    needRepaint = true;
                    Invalidate();
                    return;
                }
            }

            // mdown is true only for the left button. MouseMove also checks activeDragButton, so
            // right or middle presses never move nodes.
            mdown = e.Button == MouseButtons.Left;
            activeDragButton = e.Button;
            switch (e.Button)
            {
                case MouseButtons.Right:
                    {
                        // Ends up holding the label of the first group whose body or title
                        // contains loc, or null when no group does.
                        MouseGroupName = null;
                        foreach (NodeGroup group in GetDynamicGroups())
                        {
                            if (!(group.ContainsPoint(loc) || group.GetTitleBounds().Contains(loc)))
                                continue;
                            MouseGroupName = group.Label;
                            break;
                        }

                        SocketVisual socketUnderCursor = null;
                        NodeVisualBase parentNode = null;

                        // The socket under the cursor comes from each socket's mouseIsOver flag,
                        // not from loc. The first visible node that has such a socket owns it.
                        foreach (NodeVisualBase n in GetVisibleNodes())
                        {
                            socketUnderCursor = n.GetSockets()
                                .FirstOrDefault(s => s.mouseIsOver);
                            if (socketUnderCursor != null)
                            {
                                parentNode = n;
                                break;
                            }
                        }
                        if (socketUnderCursor != null)
                        {
                            // A right press on a socket opens only the socket menu, and this takes
                            // precedence over any node or group menu.
                            ShowSocketContextMenu(parentNode, socketUnderCursor, e.Location);
                            return;
                        }
                        // Any part of the node's bounds counts here. Among overlapping nodes, the
                        // first in ascending Order is taken.
                        NodeVisualBase node = GetVisibleNodes().OrderBy(x => x.Order).FirstOrDefault(x => new RectangleF(new PointF(x.displayX, x.displayY), x.GetNodeBounds()).Contains(loc));

                        if (node == null)
                        {
                            // A press on a group's title bar opens the group menu on that group,
                            // selected as Delete Group expects; elsewhere the add menu opens.
                            clickedGroupForContextMenu = GetDynamicGroups().FirstOrDefault(g => g.GetTitleBounds().Contains(loc));
                            // Selecting the group first means group menu actions find it as the
                            // selected group.
                            if (clickedGroupForContextMenu != null)
                            {
                                SelectGroup(clickedGroupForContextMenu.Label);
                                groupContextMenu.Show(this, e.Location);
                            }
                            else
                                addObjectContextMenu.Show(this, e.Location);
                        }
                        else
                        {
                            // Other selected nodes keep their state, so the object menu opens with
                            // this node added to any existing selection.
                            node.IsSelected = true;
                            onObjectContextMenu.Show(this, e.Location);
                        }

                        return;
                    }

                case MouseButtons.Left:
                    {
                        // PointF.Empty marks "no selection box". MouseMove and MouseUp test for it
                        // before touching selectionEnd or selecting by box.
                        selectionStart = PointF.Empty;
                        Focus();
                        // Without Shift, every node in the graph is deselected, including ones not
                        // currently visible. With Shift, the click adds to the selection.
                        if ((Control.ModifierKeys & Keys.Shift) == 0)
                        {
                            graph.Nodes.ForEach((NodeVisualBase x) => x.IsSelected = false);
                        }

                        // Only the header area selects and starts a drag. A press on a node body
                        // falls through to the socket, group and selection-box checks.
                        NodeVisualBase s = GetVisibleNodes().OrderByDescending(x => x.Order)
                            .FirstOrDefault(x => new RectangleF(new PointF(x.displayX, x.displayY), x.GetHeaderSize()).Contains(loc));
                        if (s != null)
                        {
                            s.IsSelected = true;
                            // Max+1 lifts the node above all others, and the loop below renumbers
                            // every node to 0..Count-1. Example: orders 0,1,2 and the node at 0 is
                            // clicked; it becomes 3, the sorted list is 1,2,3, and the renumbering
                            // gives 0,1,2 with the clicked node at 2.
                            s.Order = graph.Nodes.Max((NodeVisualBase x) => x.Order) + 1;

                            // normalize orders as they rise quickly
                            List<NodeVisualBase> list2 = graph.Nodes.OrderBy(x => x.Order).ToList();
                            for (int j = 0; j < list2.Count; j++)
                            {
                                list2[j].Order = j;
                            }

                            OnNodeSelectionChanged?.Invoke(s?.nodeObj);
                            needRepaint = true;
                            // Start drag if clicked on a node
                            dragStartMousePos = e.Location;
                            initialNodePositions.Clear();
                            // Every selected visible node, including Shift-selected ones, gets its
                            // starting posX/posY snapshot, so all of them move together. Nodes
                            // missing from this map are never moved by MouseMove.
                            foreach (var node in GetVisibleNodes().Where(x => x.IsSelected))
                            {
                                initialNodePositions[node] = new PointF(node.posX, node.posY);
                                node.DragOffset = PointF.Empty;
                            }
                            // The break skips the socket, group and selection-box checks, but
                            // lastmpos is still updated below.
                            break;
                        }

                        SocketVisual socket = null;
                        NodeVisualBase nodeVisualBase = null;

                        foreach (NodeVisualBase n in GetVisibleNodes())
                        {
                            socket = n.GetSockets()
                                .FirstOrDefault(s => s.mouseIsOver);
                            if (socket != null)
                            {
                                nodeVisualBase = n;
                                break;
                            }
                        }

                        // A press on a socket starts a connection drag. MouseUp completes it only
                        // if the release lands on a compatible socket.
                        if (socket != null)
                        {
                            dragSocket = socket;
                            dragSocketNode = nodeVisualBase;
                            dragConnectionBegin = loc;

                            // for visual cue
                            dragConnectionBegin.X -= 10f;
                            dragConnectionEnd = loc;
                            dragConnectionEnd.X += 30f;
                            break;
                        }

                        bool titleHeaderClick = false;

                        for (int i = 0; i < GetDynamicGroups().Count(); i++)
                        {
                            NodeGroup group = GetDynamicGroups().ElementAt(i);


                            // A press on a group title starts a group drag. draggingGroup stays
                            // set until MouseUp, and MouseMove passes it each world point.
                            if (group.IsPointInTitle(loc))
                            {
                                draggingGroup = group;
                                draggingGroup.StartDragging(loc);
                                titleHeaderClick = true;
                                break;
                            }
                        }
                        // Only a press that hit no header, socket or group title starts a
                        // selection box, which begins with zero size at loc.
                        if (!titleHeaderClick) 
                        {
                            selectionStart = selectionEnd = loc;
                        }
                        break;
                    }
            }
            // lastmpos holds control pixels, and MouseMove uses it to compute middle-button pan
            // steps.
            lastmpos = e.Location;
        }
        /// <summary>
        /// A simulation-control or minimap gesture ends here with nothing else done. Otherwise the
        /// release commits the group drag, node moves, box selection and any new connection, then
        /// resets the drag state.
        /// </summary>
        private void cnVisualDesigner_MouseUp(object sender, MouseEventArgs e)
        {
            if (activeSimulationHitTarget != null)
            {
                activeSimulationHitTarget = null;
                Cursor = Cursors.Default;
                return;
            }

            if (_isDraggingMiniMap)
            {
                _isDraggingMiniMap = false;
                return;
            }
            // This release point is used only to find the node under the cursor when a socket drag
            // ends.
            PointF locationZoom = GetLocationWithZoom(e.Location);
            
            if (draggingGroup != null)
            {
                draggingGroup.StopDragging();
                draggingGroup = null;
                needRepaint = true;
            }

            // A non-empty DragOffset marks a node moved by MouseMove. The offset is in display
            // units, so dividing by DpiScale converts it to position units. Example: DpiScale 1.5
            // and an offset of 30 add 20 to posX.
            List<NodeVisualBase> nodesToUpdate = GetVisibleNodes().Where(n => !n.DragOffset.IsEmpty).ToList();
            if (nodesToUpdate.Any())
            {
                foreach (NodeVisualBase np in nodesToUpdate)
                {
                    np.posX += np.DragOffset.X / NodeVisualBase.DpiScale;
                    np.posY += np.DragOffset.Y / NodeVisualBase.DpiScale;
                    np.DragOffset = PointF.Empty;
                    // The node's position changed, so its cache is discarded.
                    np.DiscardCache();
                }

                // update containing group
                foreach (NodeGroup ng in GetDynamicGroups())
                {
                    ng.UpdateBoundingBox();
                }

                // This runs only when some node actually moved, so a plain click does not raise a
                // design change.
                PDMApplicationCoordinator.NotifyDesignChanged();
            }

            if (selectionStart != PointF.Empty)
            {
                // A node ends up selected only if its whole bounds lie inside the box. Every other
                // visible node is deselected, including Shift-selected ones.
                RectangleF box = MakeRect(selectionStart, selectionEnd);
                foreach (NodeVisualBase n in GetVisibleNodes())
                {
                    n.IsSelected = box.Contains(new RectangleF(new PointF(n.displayX, n.displayY), n.GetNodeBounds()));
                }

                selectionStart = PointF.Empty;
            }
            if (dragSocket != null)
            {

                // The node under the release point is looked up first. The target socket is then
                // taken from mouseIsOver across all visible nodes, not only from that node.
                NodeVisualBase n = GetVisibleNodes().OrderBy(x => x.Order).FirstOrDefault(x => new RectangleF(new PointF(x.displayX, x.displayY), x.GetNodeBounds()).Contains(locationZoom));
                if (n != null)
                {

                    SocketVisual socket = GetVisibleNodes().SelectMany((x) => x.GetSockets()).FirstOrDefault((SocketVisual s) => s.mouseIsOver);
                    // A link is made only when the two sockets are connectable and one is an input
                    // while the other is an output. The connection is always stored as output to
                    // input, whichever end the drag started from.
                    if (socket != null && IsConnectable(dragSocket, socket) && dragSocket.Input != socket.Input)
                    {
                        NodeConnection nc = new NodeConnection();
                        if (!dragSocket.Input)
                        {

                            nc.OutputNode = dragSocketNode;
                            nc.OutputSocketName = dragSocket.Name;
                            nc.InputNode = n;
                            nc.InputSocketName = socket.Name;
                        }
                        else
                        {
                            nc.InputNode = dragSocketNode;
                            nc.InputSocketName = dragSocket.Name;
                            nc.OutputNode = n;
                            nc.OutputSocketName = socket.Name;
                        }
                        // new connection        
                        graph.Connections.RemoveAll((NodeConnection x) => x.InputNode == nc.InputNode && x.InputSocketName == nc.InputSocketName);
                        graph.Connections.Add(nc);

                        // try to apply connection at nodeobj
                        nc.ApplyTriggerSource();

                        TutorialConnectionChanged?.Invoke(this, EventArgs.Empty);
                        RefreshObjectsVisualNode(n.nodeObj);
                    }
                    // The target node's cache is discarded even when no connection was made.
                    n.DiscardCache();
                }


            }
            // The drag state resets on every release. The selection-changed callback then receives
            // the first selected visible node's object, or null if none is selected.
            dragSocket = null;
            mdown = false;
            activeDragButton = MouseButtons.None;
            var firstSel = GetVisibleNodes().FirstOrDefault(n => n.IsSelected);
            OnNodeSelectionChanged?.Invoke(firstSel?.nodeObj);
            initialNodePositions.Clear();
        }
        private void cnVisualDesigner_MouseWheel(object sender, MouseEventArgs e)
        {
            // 1) Mauswheel erkennen
            float zoomDelta = 0.1f;
            // The world point under the cursor is taken before the zoom changes, so that the same
            // point can be kept under the cursor afterwards.
            PointF worldPos = ScreenToWorld(e.Location);

            // neuen Zoom berechnen
            if (e.Delta > 0)
                zoom += zoomDelta;
            else
                zoom -= zoomDelta;

            // Einschränken etc...
            if (zoom < 0.2f) zoom = 0.2f;
            // Each wheel notch moves the zoom by 0.1, and the result is held within 0.2 to 3.0.
            if (zoom > 3.0f) zoom = 3.0f;

            // Hier paralles: Wir fixieren weiterhin, wo die Maus in der Welt liegt
            // (wie vorher) => also drehen wir _viewX/_viewY so,
            // dass worldPos - alt wieder steht wie die Maus
            // => wir rechnen 
            //  screenMouse = (worldPos*zoom) + newOffset
            //  => newOffset = screenMouse - (worldPos*zoom)

            float screenMouseX = e.X;
            float screenMouseY = e.Y;
            // Example: zoom goes from 1.0 to 1.1, worldPos is (100,50) and the cursor is at
            // (300,200). Then _viewX = 300 - 110 = 190 and _viewY = 200 - 55 = 145.
            _viewX = screenMouseX - worldPos.X * zoom;
            _viewY = screenMouseY - worldPos.Y * zoom;

            // ClampView runs after the anchoring, so the point under the cursor stays fixed only
            // when clamping leaves the view unchanged.
            ClampView();
            ZoomChanged?.Invoke(zoom, e.Location);

            // Mono raises MouseWheel with a plain MouseEventArgs; .NET with HandledMouseEventArgs.
            if (e is HandledMouseEventArgs handledArgs) handledArgs.Handled = true;

            // The status callback receives the cursor in screen coordinates together with the new
            // zoom.
            OnStatusUpdate?.Invoke(this.PointToScreen(e.Location), zoom);
            Invalidate();
        }

        /// <summary>
        /// No button is checked, so any click records the group under the cursor in
        /// selectedGroupName (null over empty space). The click also toggles IsExpanded on a node.
        /// </summary>
        private void cnVisualDesigner_MouseClick(object sender, MouseEventArgs e)
        {
            PointF locationZoom = GetLocationWithZoom(e.Location);
            
            string groupName = null;
            foreach (NodeGroup group in GetDynamicGroups())
            {
                if (!(group.ContainsPoint(locationZoom) || group.GetTitleBounds().Contains(locationZoom)))
                    continue;
                groupName = group.Label;
                break;
            }
            selectedGroupName = groupName;

            // The hit area starts just below the node body, at displayY plus the node height, and
            // is sized by GetNodeBoundsOfContextMenu. Among matches, the node with the lowest
            // Order is taken.
            NodeVisualBase node = (from x in GetVisibleNodes()
                orderby x.Order
                where new RectangleF(new PointF(x.displayX, x.displayY + x.GetNodeBounds().Height), x.GetNodeBoundsOfContextMenu()).Contains(locationZoom)
                select x).FirstOrDefault();
            if (node != null)
            {
                node.IsExpanded = !node.IsExpanded;
            }

            needRepaint = true;
        }
        /// <summary>
        /// The simulation-control and minimap gestures return early. Group drag, box resize,
        /// panning, node drag and socket drag can each run in the same move.
        /// </summary>
        private void cnVisualDesigner_MouseMove(object sender, MouseEventArgs e)
        {
            PointF currentPoint = ScreenToWorld(e.Location);

            curMousePosition = currentPoint;

            // Each move is forwarded to the active simulation control, which handles it in world
            // coordinates.
            if (activeSimulationHitTarget != null)
            {
                activeSimulationHitTarget.Handle(currentPoint);
                needRepaint = true;
                Invalidate();
                return;
            }

            if (_isDraggingMiniMap)
            {
                MoveViewportToMiniMapClick(e.Location);
                return;
            }
            if (draggingGroup != null)
            {
                draggingGroup.MoveGroup(currentPoint);
            }
            // While a selection box is active, its second corner follows the cursor, and MouseUp
            // uses both corners.
            if (selectionStart != PointF.Empty)
            {
                selectionEnd = currentPoint;
            }
            // Middle-button panning adds the pixel delta straight to the view offsets, because
            // screen = world * zoom + view. The offsets therefore move in screen units whatever
            // the zoom.
            if (e.Button == MouseButtons.Middle)
            {
                //Compute the mouse movement delta
                float deltaX = e.X - lastmpos.X;
                float deltaY = e.Y - lastmpos.Y;

                //Apply movement directly to the view offset
                _viewX += deltaX;
                _viewY += deltaY;

                ClampView();
                needRepaint = true;
            }


            // Nodes are dragged only during a left drag that is neither a socket drag nor a
            // selection box. After a group-title press, initialNodePositions is empty, so no node
            // moves.
            if (mdown && activeDragButton == MouseButtons.Left && dragSocket == null && selectionStart == PointF.Empty)
            {
                // The distance is measured from the press point, not the last move. Dividing by
                // zoom and DpiScale gives world units. Example: zoom 2, DpiScale 1 and a 40-pixel
                // move give 20 world units.
                float deltaScreenX = e.X - dragStartMousePos.X;
                float deltaScreenY = e.Y - dragStartMousePos.Y;

                // Convert screen delta to world delta (divide by zoom amd DPI)
                float worldDeltaX = deltaScreenX / zoom / NodeVisualBase.DpiScale;
                float worldDeltaY = deltaScreenY / zoom / NodeVisualBase.DpiScale;

                foreach (var node in GetVisibleNodes().Where(x => x.IsSelected))
                {
                    if (initialNodePositions.TryGetValue(node, out PointF origPos))
                    {
                        float newX = origPos.X + worldDeltaX;
                        float newY = origPos.Y + worldDeltaY;

                        // Clamp or enforce world boundaries
                        if (newX < 0)
                            newX = 0;
                        if (newY < SelectionTolerance)
                            newY = SelectionTolerance;

                        // Node bounds are in display units, so dividing by DpiScale puts the width
                        // and height in the same units as newX and newY.
                        float nodeWidth = node.GetNodeBounds().Width / NodeVisualBase.DpiScale;
                        float nodeHeight = node.GetNodeBounds().Height / NodeVisualBase.DpiScale;

                        if (newX + nodeWidth > MaxWorldSize)
                        {
                            newX = MaxWorldSize - nodeWidth;
                        }
                        if (newY + nodeHeight > MaxWorldSize)
                        {
                            newY = MaxWorldSize - nodeHeight;
                        }

                        if (SnapToGrid)
                        {
                            // Snap each node to next grid coordinate. 
                            float snappedX = (float)Math.Round((newX / GridSize)) * GridSize;
                            float snappedY = (float)Math.Round((newY / GridSize)) * GridSize;

                            // drag offset = difference between snapped position and old position
                            node.DragOffset = new PointF(snappedX * NodeVisualBase.DpiScale - node.displayX,
                                                         snappedY * NodeVisualBase.DpiScale - node.displayY);
                        } else
                        {
                            node.DragOffset = new PointF(newX * NodeVisualBase.DpiScale - node.displayX,
                                                         newY * NodeVisualBase.DpiScale - node.displayY);
                        }
                    }
                }
                // The bounds of all selected nodes, shifted by their drag offsets, are joined into
                // one rectangle and passed to OnShowLocation.
                if (GetVisibleNodes().Any(x => x.IsSelected))
                {
                    var unionNode = GetVisibleNodes().First(x => x.IsSelected);
                    RectangleF unionBounds = new RectangleF(
                        unionNode.displayX + unionNode.DragOffset.X,
                        unionNode.displayY + unionNode.DragOffset.Y,
                        unionNode.GetNodeBounds().Width,
                        unionNode.GetNodeBounds().Height);

                    foreach (var node in GetVisibleNodes().Where(x => x.IsSelected))
                    {
                        RectangleF nodeBounds = new RectangleF(
                            node.displayX + node.DragOffset.X,
                            node.displayY + node.DragOffset.Y,
                            node.GetNodeBounds().Width,
                            node.GetNodeBounds().Height);
                        unionBounds = RectangleF.Union(unionBounds, nodeBounds);
                    }
                    OnShowLocation(unionBounds);
                }
            }
            // The line follows the cursor. When the drag started at an input socket, it runs from
            // the cursor to a point 20 units right of the socket's centre. When it started at an
            // output socket, it runs from the socket's centre to the cursor.
            if (dragSocket != null)
            {
                PointF pointF = new PointF(dragSocket.X + dragSocket.Width / 2f,
                    dragSocket.Y + dragSocket.Height / 2f);
                
                if (dragSocket.Input)
                {
                    dragConnectionBegin = currentPoint;
                    dragConnectionEnd.X = pointF.X + 20f;
                    dragConnectionEnd.Y = pointF.Y;
                }
                else
                {
                    dragConnectionBegin = pointF;
                    dragConnectionEnd = currentPoint;
                }
            }

            // lastmpos is updated on every move so the next pan step measures only the latest
            // movement.
            lastmpos = e.Location;
            OnStatusUpdate?.Invoke(this.PointToScreen(e.Location), zoom);
            needRepaint = true;
        }

    /// <summary>
    /// A fresh menu is built on each call, and its Click handler captures this node and socket, so
    /// the deletion acts on the pair that was right-clicked.
    /// </summary>
    private void ShowSocketContextMenu(NodeVisualBase node, SocketVisual socket, Point screenLocation)
    {
        var contextMenu = new ContextMenuStrip();
        var deleteConnMenuItem = new ToolStripMenuItem("Delete Connection(s)")
        {
            // This is the most important part: we handle the Click event
            // here, so we know exactly which Node and Socket triggered it.
        };
        deleteConnMenuItem.Click += (s, e) =>
        {
            this.DeleteSocketConnection(node, socket);
        };

        contextMenu.Items.Add(deleteConnMenuItem);

        // Show the menu at the mouse's location.
        contextMenu.Show(this, screenLocation);
    }

    /// <summary>
    /// Removes all connections from/to the specified socket. Marked circuits should now be reset later.
    /// </summary>
    /// <param name="node">The node of the node visual that was selected.</param>
    /// <param name="socket">The socket that was selected for deletion.</param>
    private void DeleteSocketConnection(NodeVisualBase node, SocketVisual socket)
    {
        // search for any connection that starts at this socket
        var connectionsToDelete = graph.Connections
            .Where(x =>
                (x.InputNode == node && x.InputSocketName == socket.Name) ||
                (x.OutputNode == node && x.OutputSocketName == socket.Name)
            )
            .ToList();
        // Every connection touching the socket in either direction is collected into a list first,
        // so removal cannot disturb the loop. For each one, the object on the input side is reset.
        foreach (var conn in connectionsToDelete)
        {
            if (conn.InputNode != null)
            {
                string inputVarName = conn.InputSocketName;
                // For logic and maths blocks, a mapping is reset only if one exists, using a
                // source whose IDs are both 0. Exceptions are swallowed only for logic blocks.
                if (conn.InputNode.nodeObj is objLogicBlock logicBlock)
                {
                    //Check if dynamic link exists and use it
                    if (logicBlock.HasVariableMapping(inputVarName))
                    {
                        try
                        {
                            var defaultSource = new TriggerSource
                            {
                                SourceObjectID = 0,
                                OutputLinkID = 0
                            };
                            logicBlock.SetVariableMapping(inputVarName, defaultSource);
                        }
                        catch
                        {
                            // no-op
                        }
                    }
                    Console.WriteLine("Connection deleted");

                }
                else if (conn.InputNode.nodeObj is objMathsBlock mathsBlock)
                {
                    //Check if dynamic link exists and use it
                    if (mathsBlock.HasVariableMapping(inputVarName))
                    {
                        var defaultSource = new TriggerSource
                        {
                            SourceObjectID = 0,
                            OutputLinkID = 0
                        };
                        mathsBlock.SetVariableMapping(inputVarName, defaultSource);
                    }
                }
                else if (conn.InputNode.nodeObj is objCANOutputMessage)
                {
                    // the input can be a variable from a signal...
                }
                else
                {
                    // reset nodeObj's trigger source of connection to default source
                    var defaultSource = new TriggerSource
                    {
                        SourceObjectID = 0, 
                        OutputLinkID = 0
                    };
                    // Any other object type has the trigger source named by the input socket reset
                    // to the source with IDs 0.
                    conn.InputNode.nodeObj.SetTriggerSource(inputVarName, defaultSource);
                }
            }
        }
        //Remove the visual 
        graph.Connections.RemoveAll(nc => connectionsToDelete.Contains(nc));
        // The connections are removed after the object resets, and a repaint is requested.
        needRepaint = true;
    }

    /// <summary>
    /// Generates a circuit (.pdmproj) from the nodes contained within the provided group.
    /// </summary>
    /// <param name="group">The group to export.</param>
    private void ExportGroupCircuit(NodeGroup group)
    {
        // A null group, or one with no nodes, shows a warning and writes nothing.
        if (group == null || group.Nodes == null || group.Nodes.Count == 0)
        {
            MessageBox.Show("No objects in the group to export.", "Export Error", MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            return;
        }

        // The group nodes are of type NodeVisualBase so create new references of type PDMobjBaseClass.
        List<PDMobjBaseClass> groupObjects = group.Nodes.Select(n => n.nodeObj).ToList();

        // Cancelling the dialog returns without any message. The suggested file name combines the
        // group label with _Circuit.pdmproj.
        using (SaveFileDialog sfd = new SaveFileDialog())
        {
            sfd.Filter = "ZalveVan Project Files (*.pdmproj)|*.pdmproj";
            sfd.FileName = group.Label + "_Circuit.pdmproj";
            if (sfd.ShowDialog() != DialogResult.OK)
                return;

            // The export receives the group's objects in group order and a new object version from
            // the coordinator. Only a success flag comes back, and it picks the message shown.
            bool success = CircuitManager.Instance.ExportPredefinedCircuit(sfd.FileName, groupObjects, PDMApplicationCoordinator.Instance.GetNewObjectVersion());
            if (success)
            {
                MessageBox.Show("Predefined circuit exported successfully!", "Export Complete", MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show("Export failed. See logs for details.", "Export Error", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
    }

    /// <summary>
    /// Check if the node graph is empty.
    /// </summary>
    private bool HasNoObjects => (PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<PDMobjBaseClass>() is null || PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<PDMobjBaseClass>().Count == 1);
    }
}
