/*
 * Paints a pannable, zoomable node-graph canvas and handles the keyboard shortcuts and
 * double-clicks that act on its nodes. Each paint clears the surface, applies the pan and zoom
 * transform, then draws layers in a fixed order: grid, watermark, graph, selection marquee, drag
 * preview, group boxes, minimap and text overlays. The coordinate helpers use the same zoom,
 * _viewX and _viewY as that transform, so hit tests agree with what is drawn. Visual connections
 * are either rebuilt from the objects' trigger sources or created one at a time for a new CAN
 * output node. Many methods set needRepaint, which a paint clears only when it completes, and
 * paint timings are shared with a report timer under _paintStatsLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.UI.NodeVisualSystem.Common;
using EVLAZA.UI.Wizards;
using EVLAZA.Core;
using EVLAZA.Wizards;
using Serilog;
using EVLAZA.UI.WizardsGeneral;

namespace EVLAZA
{
    public partial class cnVisualDesigner : UserControl
    {
        #region Drawing
        public void SelectGroup(string groupName)
        {
            // The name is stored so DrawNodeGroupsBoxes can draw this group with the selected pen
            // and fill.
            this.selectedGroupName = groupName;
            // The selection is replaced, not added to: every node is set true or false, so nodes
            // outside the group or on another tab end up deselected.
            foreach (var node in graph.Nodes)
            {
                node.IsSelected = IsNodeOnCurrentTab(node) && node.nodeObj.GroupName == groupName;
            }
            // Only the flag is set here; the control is not invalidated by this method.
            needRepaint = true;
        }

        /// <summary>
        /// Draws a box with a label around each node group
        /// </summary>
        private void DrawNodeGroupsBoxes(Graphics g)
        {
            // An empty or null group list means nothing to draw, so the method returns before any
            // GDI objects are created.
            var groups = GetDynamicGroups();
            if (groups == null || groups.Count == 0)
                return;

            // The translucent group fill is skipped during a mouse press, group drag, marquee,
            // socket drag, or when zoom is below 0.6. This keeps the canvas easier to read while
            // the user is busy with it.
            bool activelyInteracting = mdown || draggingGroup != null || selectionStart != PointF.Empty || dragSocket != null || zoom < 0.6f;

            foreach (var group in groups)
            {
                // A group counts as selected when its label equals the name stored by SelectGroup,
                // so groups that share a label highlight together.
                bool isSelected = group.Label == selectedGroupName;

                // The pens and brushes are made and disposed once per group, because the using
                // block sits inside the loop.
                using (var borderPen = new Pen(NodeVisualTheme.GroupBorder, 2))
                using (var selectedPen = new Pen(NodeVisualTheme.GroupSelectedBorder, 2))
                using (var labelBrush = new SolidBrush(NodeVisualTheme.GroupLabelText))
                using (var titleBrushSelected = new SolidBrush(NodeVisualTheme.GroupTitleSelected))
                using (var titleBrushUnselected = new SolidBrush(NodeVisualTheme.GroupTitleUnselected))
                using (var areaBrush = new SolidBrush(NodeVisualTheme.GroupFillSelected))
                {
                    // Draw thicker border for selected group
                    var pen = isSelected ? selectedPen : borderPen;

                    // Bounding box of group
                    RectangleF rectF = group.BoundingBox;
                    // A box with zero or negative width or height is skipped, so the title and
                    // label for that group are not drawn either.
                    if (rectF.Width <= 0 || rectF.Height <= 0)
                        continue;

                    // The border is drawn from the rounded integer rectangle, while the fills use
                    // the float bounds.
                    Rectangle groupRect = Rectangle.Round(rectF);

                    // Title bounds separated from whole bounds
                    RectangleF titleBounds = group.GetTitleBounds();
                    // The title strip gets its own outline on top of the group border, so the
                    // header stays clearly marked off from the body.
                    Rectangle titleRect = Rectangle.Round(titleBounds);

                    // Slight transparent fill only if selected AND we aren't dragging
                    if (!activelyInteracting && isSelected)
                        g.FillRectangle(areaBrush, rectF);

                    // Fill the Title background
                    g.FillRectangle(isSelected ? titleBrushSelected : titleBrushUnselected, titleBounds);

                    // Draw the entire group border
                    g.DrawRectangle(pen, groupRect);

                    // Highlight the Title bounds explicitly
                    g.DrawRectangle(pen, titleRect);

                    // Draw label text
                    PointF labelPos = new PointF(titleBounds.X + 8, titleBounds.Y + 3);
                    // The label is drawn last so no fill covers it, offset 8 units right and 3
                    // down from the title's top-left corner.
                    g.DrawString(group.Label, GroupLabelFont, labelBrush, labelPos);
                }
            }
        }

        /// <summary>
        /// Each tick requests a repaint without checking needRepaint.
        /// </summary>
        void TimerOnTick(object sender, EventArgs e)
        {
            // Invalidate only queues a paint message, so several ticks before the next paint can
            // merge into one repaint.
            Invalidate();
        }

        public PDMobjBaseClass GetSelectedObject()
        {
            // Returns the first selected node among the visible nodes in their enumeration order,
            // or null when none is selected. Only the underlying object is returned, not the
            // visual node.
            return this.GetVisibleNodes().FirstOrDefault(n => n.IsSelected)?.nodeObj;
        }

        /// <summary>
        /// Marks all node render caches as dirty and repaints the control.
        /// </summary>
        public void InvalidateSimulationVisuals()
        {
            // Calls from a non-UI thread are posted back to the UI thread and run later. The
            // caller does not wait for the caches to be discarded.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(InvalidateSimulationVisuals));
                return;
            }

            foreach (var node in graph.Nodes)
            {
                // Discarding every node's cache makes the next paint rebuild each node's look from
                // its current object state. This costs more than the tick variant below.
                node.DiscardCache();
            }

            needRepaint = true;
            Invalidate();
        }

        /// <summary>
        /// Repaints the control after a live value update without discarding node caches.
        /// </summary>
        public void InvalidateSimulationTick()
        {
            // Same thread hand-off as InvalidateSimulationVisuals, but the cached node renders are
            // kept, so only a repaint is requested.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(InvalidateSimulationTick));
                return;
            }

            needRepaint = true;
            Invalidate();
        }

        /// <summary>
        /// Performance report timer tick
        /// </summary>
        private void PerformanceReportTimer_Tick(object sender, System.EventArgs e)
        {
            lock (_paintStatsLock)
            {
                // A mean is computed only when there are samples, which avoids calling Average on
                // an empty queue.
                if (_paintCallsInCurrentSecond > 0 && _paintExecutionTimes.Count > 0)
                {
                    double avgPaintTimeMs = _paintExecutionTimes.Average() / TimeSpan.TicksPerMillisecond; // convert ticks to ms
                }

                // The counter, the sample queue and the report time are reset together under the
                // lock. This is needed because the paint handler adds to the same fields from its
                // finally block.
                _paintCallsInCurrentSecond = 0;
                _paintExecutionTimes.Clear();
                _lastStatsReport = DateTime.Now;
            }
        }

        /// <summary>
        /// Handles the Paint event. Drawing order sets what sits on top: the grid and watermark are
        /// lowest, the graph sits above them, and the overlays are drawn last.
        /// </summary>
        private void cnVisualDesigner_Paint(object sender, PaintEventArgs e)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();

            try
            {
                // Anti-aliasing and bicubic interpolation are set first so every later draw call
                // uses them.
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

                // Clearing happens before the transform is applied, so it fills the whole surface
                // regardless of pan or zoom.
                e.Graphics.Clear(NodeVisualTheme.CanvasBack);

                // Update DPI scaling
                NodeVisualBase.DpiScale = this.DeviceDpi / 96.0f;

                // Apply viewport pan + zoom transform
                e.Graphics.TranslateTransform(_viewX, _viewY);
                // Translate then scale with the default prepend order gives screen = world × zoom
                // + view, the same formula as WorldToScreen. For example, zoom 2 and _viewX 100
                // put world X 50 at pixel 200.
                e.Graphics.ScaleTransform(zoom, zoom);

                // Compute visible bounds in world space for grid + watermark culling
                RectangleF visibleWorldBounds = GetVisibleWorldBounds(e.Graphics.VisibleClipBounds);

                // Both layers are drawn before the graph, so nodes paint over them.
                DrawGridBackground(e.Graphics, visibleWorldBounds);
                DrawWatermark(e.Graphics);

                // Control.MousePosition is in screen pixels, so it becomes client pixels and then
                // world units before being handed to the graph for hover drawing.
                var mousePos = PointToClient(Control.MousePosition);
                PointF worldMousePos = ScreenToWorld(mousePos);
                // IsNodeOnCurrentTab is passed as the filter, so nodes on other tabs are left out
                // of the drawing.
                graph.Draw(e.Graphics, Point.Round(worldMousePos), Control.MouseButtons, IsNodeOnCurrentTab);

                // Selection rectangle
                if (selectionStart != PointF.Empty)
                {
                    // MakeRect normalises the two drag corners, so dragging up or to the left
                    // still gives a positive-size marquee.
                    var selRect = Rectangle.Round(MakeRect(selectionStart, selectionEnd));

                    using (var selBrush = new SolidBrush(NodeVisualTheme.SelectionFill))
                    using (var selPen = new Pen(NodeVisualTheme.SelectionBorder))
                    {
                        e.Graphics.FillRectangle(selBrush, selRect);
                        e.Graphics.DrawRectangle(selPen, selRect);
                    }
                }

                // Drag connection preview
                if (dragSocket != null)
                {
                    // The preview line is drawn from dragConnectionBegin to dragConnectionEnd
                    // while a socket drag is in progress.
                    NodesGraph.DrawConnection(e.Graphics, dragConnectionBegin, dragConnectionEnd, NodeVisualTheme.DragConnection);
                }

                // Node group outlines (drawn over nodes for visibility)
                DrawNodeGroupsBoxes(e.Graphics);

                // Minimap
                DrawMiniMap(e.Graphics);

                // The hint appears only while the repository reports FreshRepo.
                if (PDMApplicationCoordinator.Instance.Repository.FreshRepo)
                {
                    // We draw this to help the user see where to add new logical nodes 
                    DrawHintText(e.Graphics);
                }

                if (ShowBetaText)
                {
                    DrawBetaText(e.Graphics);
                }

                // Reset repaint flag after successful paint
                needRepaint = false;
            }
            finally
            {
                // This is in finally, so paints that throw are timed and counted too. needRepaint,
                // however, stays set when a paint fails.
                sw.Stop();
                // PERFORMANCE: Track paint time
                lock (_paintStatsLock)
                {
                    _paintCallsInCurrentSecond++;
                    // Elapsed time is stored in Stopwatch ticks, and the queue is capped at the
                    // 100 most recent samples by dropping the oldest.
                    _paintExecutionTimes.Enqueue(sw.ElapsedTicks);
                    if (_paintExecutionTimes.Count > 100)
                    {
                        _paintExecutionTimes.Dequeue();
                    }
                }
            }
        }

        /// <summary>
        /// Draws hintText centred on the parent form's client area. With no parent form, nothing is
        /// drawn.
        /// </summary>
        private void DrawHintText(Graphics g)
        {
            var parentForm = this.FindForm();
            if (parentForm == null) return;

            using (var font = new Font("Segoe UI", 14, FontStyle.Bold))
            using (var brush = new SolidBrush(NodeVisualTheme.HintText))
            {
                SizeF textSize = g.MeasureString(hintText, font);

                var clientSize = parentForm.ClientSize;
                // The form's client centre is taken in form coordinates (for example 800×600 gives
                // 400,300), then mapped to screen and back into this control's client coordinates.
                var parentCenterScreen = new Point(clientSize.Width / 2, clientSize.Height / 2);
                var formCenter = this.PointToClient(parentForm.PointToScreen(parentCenterScreen));

                // Half the measured text size is subtracted so the middle of the text, not its
                // top-left corner, lands on that centre.
                float x = formCenter.X - textSize.Width / 2;
                float y = formCenter.Y - textSize.Height / 2;

                g.DrawString(hintText, font, brush, x, y);
            }
        }

        private void DrawBetaText(Graphics g)
        {
            // overlayImage is only used for its height, but without it the text is not drawn.
            if (overlayImage == null) return;

            var gs = g.Save();
            // The transform is reset so the text is placed in plain client pixels, unaffected by
            // pan or zoom.
            g.ResetTransform();
            int x = 15;
            // The text is anchored near the bottom-left corner; for example, Height 600 with a
            // 40-pixel image gives y = 515.
            int y = this.Height - overlayImage.Height - 45;

            using (var font = new Font("Segoe UI", 14, FontStyle.Bold))
            using (var brush = new SolidBrush(NodeVisualTheme.HintText))
            {
                g.DrawString("BETA Testing: Please use Help>Report a Bug....", font, brush, x, y);
                // Restoring brings back the pan and zoom transform saved before the reset.
                g.Restore(gs);
            }
        }

        private static RectangleF MakeRect(PointF a, PointF b)
        {
            var x1 = a.X;
            var x2 = b.X;
            var y1 = a.Y;
            var y2 = b.Y;

            // Builds a rectangle from any two opposite corners. For example, (10,50) and (30,20)
            // give X 10, Y 20, width 20, height 30.
            return new RectangleF(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1));
        }
        #endregion
        /// <summary>
        /// Only objCANOutputMessage nodes are handled; any other new node returns without changes.
        /// Each other node in the graph is checked as a possible source for the message's broadcast
        /// trigger and each variable's trigger.
        /// </summary>
        private void TryAutoConnectNode(NodeVisualBase newNode)
        {
            PDMobjBaseClass nodeObj = newNode.nodeObj;

            if (nodeObj is objCANOutputMessage canOutput)
            {
                foreach (var existingNode in graph.Nodes)
                {
                    if (existingNode == newNode) continue;

                    // Connect Broadcast Trigger if the existing node is the source
                    var broadcastSource = canOutput.BroadCastTriggerSource;
                    if (broadcastSource != null)
                    {
                        // A node counts as the source only when its ObjectID equals the stored
                        // SourceObjectID.
                        var sourceNode = existingNode.nodeObj.ObjectID == broadcastSource.SourceObjectID ? existingNode : null;
                        if (sourceNode != null)
                        {
                            // The source socket is found by OutputLinkID. If that link is missing,
                            // or the node has no output links, no connection is made.
                            var outputLink = sourceNode.nodeObj.OutputLinks?.FirstOrDefault(l => l.OutputLinkID == broadcastSource.OutputLinkID);
                            if (outputLink != null)
                            {
                                CreateConnection(sourceNode, newNode, outputLink.OutputLinkName, "BroadcastTrigger");
                            }
                        }
                    }

                    // Connect Variables if the existing node is a source
                    for (int i = 0; i < canOutput.Variables.Count; i++)
                    {
                        var channel = canOutput.Variables[i];
                        var trigSource = channel.TriggerSource;
                        if (trigSource != null)
                        {
                            var sourceNode = existingNode.nodeObj.ObjectID == trigSource.SourceObjectID ? existingNode : null;
                            if (sourceNode != null)
                            {
                                var outputLink = sourceNode.nodeObj.OutputLinks?.FirstOrDefault(l => l.OutputLinkID == trigSource.OutputLinkID);
                                if (outputLink != null)
                                {
                                    // Channel sockets are numbered from one, so variable index 0
                                    // connects to "Channel1Trigger".
                                    CreateConnection(sourceNode, newNode, outputLink.OutputLinkName, $"Channel{i + 1}Trigger");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a visual connection between the named sockets and calls ApplyTriggerSource on it.
        /// It then raises TutorialConnectionChanged and refreshes both end nodes so their link
        /// names are redrawn.
        /// </summary>
        private void CreateConnection(NodeVisualBase outputNode, NodeVisualBase inputNode, string outputSocketName, string inputSocketName)
        {
            var connection = new NodeConnection
            {
                OutputNode = outputNode,
                OutputSocketName = outputSocketName,
                InputNode = inputNode,
                InputSocketName = inputSocketName
            };
            graph.Connections.Add(connection);
            // This is called only after the connection is in graph.Connections.
            connection.ApplyTriggerSource();
            TutorialConnectionChanged?.Invoke(this, EventArgs.Empty);

            // Refresh visual nodes to show link names
            RefreshObjectsVisualNode(inputNode.nodeObj);
            RefreshObjectsVisualNode(outputNode.nodeObj);
        }

        /// <summary>
        /// Infers and creates visual connections based on object triggers.
        /// </summary>
        public void InferConnections()
        {
            // The whole connection list is rebuilt from the objects' input links, so any visual
            // connection with no matching trigger source is lost.
            graph.Connections.Clear();

            foreach (var node in graph.Nodes)
            {
                // Nodes with a null or empty input-link list are skipped.
                var inputLinks = node.nodeObj.getInputLinks();
                if (inputLinks == null || inputLinks.Count == 0) continue;

                foreach (var inputLink in inputLinks)
                {
                    if (inputLink.triggerSource != null)
                    {
                        // The first node with the matching ObjectID is used. An unresolved source
                        // or output link is skipped without an error.
                        var sourceNode = graph.Nodes.FirstOrDefault(n => n.nodeObj.ObjectID == inputLink.triggerSource.SourceObjectID);
                        if (sourceNode != null)
                        {
                            var outputLink = sourceNode.nodeObj.OutputLinks?.FirstOrDefault(link => link.OutputLinkID == inputLink.triggerSource.OutputLinkID);
                            if (outputLink != null)
                            {
                                var connection = new NodeConnection
                                {
                                    OutputNode = sourceNode,
                                    OutputSocketName = outputLink.OutputLinkName,
                                    InputNode = node,
                                    InputSocketName = inputLink.InputLinkName
                                };
                                // Unlike CreateConnection, this neither calls ApplyTriggerSource
                                // nor raises events, because the data is read from the objects
                                // rather than written to them.
                                graph.Connections.Add(connection);
                            }
                        }
                    }
                }
            }

            // Caches are discarded so nodes redraw with their new connections. Only needRepaint is
            // set; no Invalidate call is made.
            foreach (var node in graph.Nodes) node.DiscardCache();
            needRepaint = true;
        }


        #region UI Events
        private bool IsConnectable(SocketVisual a, SocketVisual b)
        {
            return a.Input || !a.Input;
        }

        private void cnVisualDesigner_KeyDown(object sender, KeyEventArgs e)
        {
            // keysHandled makes each shortcut run once per press. Key auto-repeat keeps sending
            // KeyDown, but the key stays in the set until KeyUp removes it.
            if (keysHandled.Contains(e.KeyCode)) return;

            // Delete works with or without modifiers. The other shortcuts need Ctrl, and they
            // record only the letter key in keysHandled.
            if (e.KeyCode == Keys.Delete)
            {
                DeleteSelectedObjects(null);
                keysHandled.Add(e.KeyCode);
                e.Handled = true;
            }
            else if (e.Control && e.KeyCode == Keys.D)
            {
                DuplicateSelectedObjects();
                keysHandled.Add(e.KeyCode);
                e.Handled = true;
            }
            else if (e.Control && e.KeyCode == Keys.L)
            {
                LogSelectedObjects();
                keysHandled.Add(e.KeyCode);
                e.Handled = true;
            }
            else if (e.Control && e.KeyCode == Keys.G)
            {
                GroupSelectedNodes();
                keysHandled.Add(e.KeyCode);
                e.Handled = true;
            }
            else if (e.Control && e.KeyCode == Keys.U)
            {
                UngroupSelectedNodes();
                keysHandled.Add(e.KeyCode);
                e.Handled = true;
            }
        }

        private void cnVisualDesigner_KeyUp(object sender, KeyEventArgs e)
        {
            // Removing the released key lets the next press run its shortcut again.
            keysHandled.Remove(e.KeyCode);
        }

        private void cnVisualDesigner_KeyPress(object sender, KeyPressEventArgs e)
        {

        }

        // ---------------------------------------------------------------
        // Coordinate helpers
        // ---------------------------------------------------------------

        /// <summary>
        /// Converts a screen (mouse) point to world-model coordinates.
        /// </summary>
        private PointF ScreenToWorld(Point screenPt)
        {
            // Undoes the paint transform: subtract the pan, then divide by zoom. Despite the name,
            // the input is in client pixels, not screen pixels.
            return new PointF(
                (screenPt.X - _viewX) / zoom,
                (screenPt.Y - _viewY) / zoom);
        }

        /// <summary>
        /// Converts a world-model point to screen (control client) coordinates.
        /// </summary>
        private PointF WorldToScreen(PointF worldPt)
        {
            // Applies the same scale-then-offset as the paint transform.
            return new PointF(
                worldPt.X * zoom + _viewX,
                worldPt.Y * zoom + _viewY);
        }

        /// <summary>
        /// Returns the world-space rectangle currently visible in the control.
        /// </summary>
        private RectangleF GetVisibleWorldBounds(RectangleF screenClip)
        {
            // The world point at the client origin is found as −view ÷ zoom. Width and height are
            // divided by zoom, so at zoom 0.5 a 800-pixel-wide control shows 1600 world units.
            float wx = -_viewX / zoom;
            float wy = -_viewY / zoom;
            float ww = Width / zoom;
            float wh = Height / zoom;
            return new RectangleF(wx, wy, ww, wh);
        }

        private PointF GetMouseCoords()
        {
            // Returns the position stored the last time curMousePosition was set, not the live
            // cursor.
            return curMousePosition;
        }

        private PointF GetVisibleWorldCenter()
        {
            // The control's pixel centre is converted to world units, so the result moves with pan
            // and zoom.
            return ScreenToWorld(new Point(Width / 2, Height / 2));
        }

        private void cnVisualDesigner_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The click is converted once here, and the same point is used both for hit-testing
            // and as the position passed to each wizard.
            PointF loc = GetLocationWithZoom(e.Location);

            curMousePosition = loc;
            PointF mousePos = loc;

            // Try click a node
            var selectedNode = GetVisibleNodes().OrderByDescending(x => x.Order).FirstOrDefault(x => new RectangleF(new PointF(x.displayX, x.displayY), x.GetHeaderSize()).Contains(loc));
            if (selectedNode != null)
            {
                // Each case compares the exact runtime type, so a subclass of a listed type
                // matches nothing. A node type with no case does nothing.
                switch (selectedNode.nodeObj.GetType())
                {
                    //Global
                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objSystemStats):
                        frmWizSystemStats f = new frmWizSystemStats(selectedNode.nodeObj as objSystemStats);
                        f.ShowDialog();
                        break;
                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objOnboardDatalogger):
                        frmOnBoardLoggingSettings fd = new frmOnBoardLoggingSettings(selectedNode.nodeObj as objOnboardDatalogger);
                        fd.ShowDialog();
                        // Push the updated settings to the system immediately
                        PDMApplicationCoordinator.Instance.EditObjectToSystem(selectedNode.nodeObj);
                        break;
                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objAnalogInput):
                        ShowAnalogWizard(mousePos, selectedNode.nodeObj as objAnalogInput);
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objVariable):
                        var varObj = selectedNode.nodeObj as objVariable;
                        ShowVariableWizard(mousePos, varObj);
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objDigitalInput):
                        ShowDigitalInputWizard(mousePos, selectedNode.nodeObj as objDigitalInput);
                        break;
                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objPowerOutput):
                        ShowPowerOutputWizard(mousePos, selectedNode.nodeObj as objPowerOutput);
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objLogicBlock):
                        ShowLogicBlockWizard(mousePos, selectedNode.nodeObj as objLogicBlock);
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objMathsBlock):
                        ShowMathsBlockWizard(mousePos, selectedNode.nodeObj as objMathsBlock);
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objConstant):
                        ShowConstantWizard(mousePos, selectedNode.nodeObj as objConstant);
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objTransferFunction1D):
                        var tfObj = selectedNode.nodeObj as objTransferFunction1D;
                        using (var dlg = new frmWizTransferFunctionEditor(tfObj.TransferFunction, true))
                        {
                            // The edited function is assigned only when the dialog returns OK. The
                            // dialog is disposed by the using block either way.
                            if (dlg.ShowDialog() == DialogResult.OK)
                            {
                                var tf = dlg.FinalResult;
                                tfObj.TransferFunction = tf;
                            }
                        }
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objModuleWiper):
                        ShowWiperWizard(mousePos, selectedNode.nodeObj as objModuleWiper);
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objModuleBlinker):
                        ShowBlinkerWizard(mousePos, selectedNode.nodeObj as objModuleBlinker);
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objCounter):
                        ShowCounterWizard(mousePos, selectedNode.nodeObj as objCounter);
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objTimer):
                        ShowTimerWizard(mousePos, selectedNode.nodeObj as objTimer);
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objHysteresis):
                        ShowHysteresisWizard(mousePos, selectedNode.nodeObj as objHysteresis);
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objLevelSwitch):
                        ShowLevelSwitchWizard(mousePos, selectedNode.nodeObj as objLevelSwitch);
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objFreqInput):
                        ShowFreqInputQuickForm(mousePos, selectedNode.nodeObj as objFreqInput);
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objPidRegulator):
                        ShowPidWizard(mousePos, selectedNode.nodeObj as objPidRegulator);
                        break;
                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objModuleLighting):
                        ShowLightingWizard(mousePos, selectedNode.nodeObj as objModuleLighting);
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objBiDirMotor):
                        ShowBiDirMotorWizard(mousePos, selectedNode.nodeObj as objBiDirMotor);
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objDelay):
                        ShowDelayWizard(mousePos, selectedNode.nodeObj as objDelay);
                        break;

                    case Type _ when selectedNode.nodeObj.GetType() == typeof(objCANPOTriggering):
                        ShowCANPOTriggeringWizard(mousePos, selectedNode.nodeObj as objCANPOTriggering);
                        break;
                }
            }
        }
    }
    #endregion
}
