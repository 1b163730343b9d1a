using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using EVLAZA.UI.NodeVisualSystem.Common;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using static System.Net.Mime.MediaTypeNames;
using EVLAZA.PDMObjects;
using EVLAZA.Core;
using EVLAZA.NodeLibrary;
using EVLAZA.UI.NodeVisualSystem;

namespace EVLAZA
{
    public partial class cnVisualDesigner : UserControl
    {
        private void cnVisualDesigner_Load(object sender, EventArgs e)
        {
            // Start the timer.
            timer.Interval = 30;
            timer.Tick += TimerOnTick;
            timer.Start();
            // Queued on the UI thread, so the sync runs after the Load handler has returned rather
            // than inside it.
            BeginInvoke(new Action(SyncFromRepository));
        }

        /// <summary>
        /// Clears the designer and re-initializes it from the repository.
        /// </summary>
        public void ReloadFromRepository()
        {
            // Clear UI state
            graph.Nodes.Clear();
            // Both collections are emptied first, otherwise the sync would add a second node and
            // connection set next to the old ones.
            graph.Connections.Clear();

            // Re-sync
            SyncFromRepository();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribe from the static event to prevent memory leaks and crashes.
                PDMApplicationCoordinator.Instance.Repository.ObjectAdded -= ControllerAddedObject;
                PDMApplicationCoordinator.Instance.Repository.ObjectRemoved -= ControllerRemovedObject;

                // Clean up other resources
                timer?.Dispose();
                // Both timers are disposed together with the control.
                _performanceReportTimer?.Dispose();
            }
            base.Dispose(disposing);
        }

        public void ShowTab(int tabIndex)
        {

            // Clamp to valid range
            if (tabIndex < 0)
            {
                // Only negative values are clamped; no upper bound is checked here.
                tabIndex = 0;
            }

            // Returning early means TabChanged fires only on a real change, and the view keeps its
            // offset.
            if (CurrentTab == tabIndex)
            {
                // Already displaying this tab - don't trigger refresh
                return;
            }

            CurrentTab = tabIndex;
            // Subscribers see the new tab before the deselection and view reset below.
            TabChanged?.Invoke(CurrentTab);

            // Clear any selections from hidden nodes
            foreach (var node in graph.Nodes)
            {
                // Nodes on other tabs are deselected so that selection-based actions never act on
                // nodes that cannot be seen.
                if (!IsNodeOnCurrentTab(node))
                    node.IsSelected = false;
            }

            // Reset view
            _viewX = 0;
            _viewY = 0;
            needRepaint = true;
            Invalidate();
        }

        public void DeleteCurrentPage(int pageNumber)
        {
            if (!IsDeletionAllowed())
                return;

            // Get nodes to delete from current page
            var nodesToDelete = graph.Nodes.Where(n => n.nodeObj.OwnerTab == pageNumber)
                                          .ToList();

            // An empty page returns without repainting or rebuilding connections.
            if (!nodesToDelete.Any())
                return;

            // Check for protected objects (those without visual representation)
            if (nodesToDelete.Any(n => !n.nodeObj.hasVisualRepresentation))
            {
                // Deletion is all or nothing: one node without a visual representation blocks the
                // whole page, and nothing is changed.
                MessageBox.Show("Internal system objects cannot be deleted.\n\n" +
                               "Please move them to another page before deleting this one.",
                               "Protected Object", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // This is captured before any removal, because the dependent inputs below are found
            // from these connections.
            var connectionsToRemove = graph.Connections
                .Where(c => nodesToDelete.Contains(c.OutputNode) || nodesToDelete.Contains(c.InputNode))
                .ToList();

            // Clear input dependencies
            var dependentNodes = connectionsToRemove
                .Where(c => !nodesToDelete.Contains(c.InputNode))
                .Select(c => c.InputNode)
                .Distinct()
                .ToList();

            // Dependents are surviving nodes fed by a deleted node. Each such input is reset to
            // source 0, link 0 so nothing refers to a removed object once the page is gone.
            foreach (var depNode in dependentNodes)
            {
                var inputsFromDeleted = connectionsToRemove
                    .Where(c => c.InputNode == depNode)
                    .ToList();

                foreach (var conn in inputsFromDeleted)
                {
                    var inputName = conn.InputSocketName;

                    // Logic and maths blocks keep their inputs as variable mappings, so they are
                    // cleared through the mapping, and only when that name exists. Every other
                    // type is cleared through SetTriggerSource.
                    if (depNode.nodeObj is objLogicBlock logicBlock)
                    {
                        if (logicBlock.HasVariableMapping(inputName))
                        {
                            logicBlock.SetVariableMapping(inputName, new TriggerSource
                            {
                                SourceObjectID = 0,
                                OutputLinkID = 0
                            });
                        }
                    }
                    else if (depNode.nodeObj is objMathsBlock mathsBlock)
                    {
                        if (mathsBlock.HasVariableMapping(inputName))
                        {
                            mathsBlock.SetVariableMapping(inputName, new TriggerSource
                            {
                                SourceObjectID = 0,
                                OutputLinkID = 0
                            });
                        }
                    }
                    else
                    {
                        depNode.nodeObj.SetTriggerSource(inputName, new TriggerSource
                        {
                            SourceObjectID = 0,
                            OutputLinkID = 0
                        });
                    }
                }
            }

            // Remove connections and delete objects
            graph.Connections.RemoveAll(c => connectionsToRemove.Contains(c));

            // CAN input variables stay in the repository and are only parked at -9999, -9999.
            // Their visual nodes are still taken out of the graph below.
            foreach (var node in nodesToDelete)
            {
                // Move CAN Input Variables far off screen instead of deleting
                if (node.nodeObj is objCANInputVariable)
                {
                    node.nodeObj.X = -9999;
                    node.nodeObj.Y = -9999;
                    AppLogger.LogInformation($"🗑️ Deleted CAN Input Variable: {node.nodeObj.Name} (set to X=-9999, Y=-9999)");
                    needRepaint = true;
                }
                else
                {
                    AppLogger.LogInformation($"🗑️ Deleted {node.nodeObj.Name} (ID: {node.nodeObj.ObjectID})");
                    PDMApplicationCoordinator.Instance.RemoveObjectFromSystemById(node.nodeObj.ObjectID);
                }
            }

            // Remove nodes and invalidate connections
            graph.Nodes.RemoveAll(n => nodesToDelete.Contains(n));
            // This runs again after the delete loop, so any connection to a removed node that was
            // rebuilt during object removal is dropped before InferConnections rebuilds the set.
            graph.Connections.RemoveAll(c => nodesToDelete.Contains(c.OutputNode) || nodesToDelete.Contains(c.InputNode));

            // Connections are inferred again from the remaining objects, including the inputs just
            // reset.
            InferConnections();
            needRepaint = true;
            Invalidate();
        }

        private void LogSelectedObjects()
        {
            // Collect currently selected nodes
            var selectedNodes = GetVisibleNodes().Where(n => n.IsSelected).ToList();
            // Only selected nodes on the current tab count.
            if (!selectedNodes.Any())
            {
                MessageBox.Show("No nodes selected.", "Logger", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            ShowLoggerChannelPicker(selectedNodes);
        }

        private void ShowLoggerChannelPicker(IEnumerable<NodeVisualBase> nodes)
        {
            // Build list of [Group] Object - OutputLink for all channels across all provided nodes
            var channelLabels = nodes
                .Where(n => n?.nodeObj != null && n.nodeObj.OutputLinks != null && n.nodeObj.OutputLinks.Count > 0)
                .SelectMany(n =>
                {
                    var obj = n.nodeObj;
                    var groupRaw = obj.GroupName;
                    // Blank or whitespace groups become "Ungrouped", and they sort under that name
                    // too.
                    var group = string.IsNullOrWhiteSpace(groupRaw) ? "Ungrouped" : groupRaw;
                    return obj.OutputLinks.Select(ol => new LoggerChannelSelection(obj, ol.OutputLinkName, group));
                })
                // Sort by Group, then Object name, then Output channel name for consistent grouping
                .OrderBy(ci => ci.Group)
                .ThenBy(ci => ci.Object.Name)
                .ThenBy(ci => ci.OutputLinkName)
                .ToList();

            // Nodes without output links were dropped above, so this covers a selection made up
            // entirely of such nodes.
            if (!channelLabels.Any())
            {
                MessageBox.Show("The selected node(s) do not have any output channels.", "Logger", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // If exactly one channel, no modal needed – just send a single request
            if (channelLabels.Count == 1)
            {
                // With a single channel the request is sent at once and no dialog is shown.
                var single = channelLabels[0];
                LoggerAddRequested?.Invoke(this, new UI.Logger.LoggerAddRequestEventArgs(single.Object, single.OutputLinkName, single.Group));
                return;
            }

            // Modal picker: allow multi-select and send a request for each selected channel with its respective group
            using (var form = new Form
            {
                Text = "Select Channels to Add to Logger",
                Width = 500,
                Height = 450,
                StartPosition = FormStartPosition.CenterParent,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MaximizeBox = false,
                MinimizeBox = false,
                ShowInTaskbar = false
            })
            {
                var list = new ListBox
                {
                    Dock = DockStyle.Fill,
                    SelectionMode = SelectionMode.MultiExtended,
                    HorizontalScrollbar = true
                };

                // Add display text only for the ListBox
                foreach (var ci in channelLabels)
                {
                    list.Items.Add(ci.DisplayText);
                }

                var buttons = new FlowLayoutPanel
                {
                    Dock = DockStyle.Bottom,
                    FlowDirection = FlowDirection.RightToLeft,
                    Height = 40,
                    Padding = new Padding(8)
                };

                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, AutoSize = true };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };

                // The panel flows right to left, so OK, added first, ends up rightmost.
                buttons.Controls.Add(ok);
                buttons.Controls.Add(cancel);

                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.Controls.Add(list);
                form.Controls.Add(buttons);

                // With an owner, CenterParent centres the dialog on the designer's form.
                var result = this.FindForm() is Form ownerForm ? form.ShowDialog(ownerForm) : form.ShowDialog();
                if (result != DialogResult.OK)
                    return;

                // OK with nothing selected sends no request.
                if (list.SelectedIndices.Count == 0)
                    return;

                foreach (int idx in list.SelectedIndices)
                {
                    // Items were added in channelLabels order and the ListBox is not sorted, so
                    // each selected index maps straight back to its channel. Sorting or filtering
                    // the list would break this lookup.
                    var ci = channelLabels[idx];
                    LoggerAddRequested?.Invoke(this, new UI.Logger.LoggerAddRequestEventArgs(ci.Object, ci.OutputLinkName, ci.Group));
                }
            }
        }

        // Helper to create menu items quickly
        private ToolStripMenuItem CreateMenuItem(string text, Action action, Keys shortcut = Keys.None)
        {
            var item = new ToolStripMenuItem(text);
            // Shortcut keys are set and displayed only when one is given.
            if (shortcut != Keys.None)
            {
                item.ShortcutKeys = shortcut;
                item.ShowShortcutKeys = true;
            }

            item.Click += (s, e) => action();
            return item;
        }
        void ControllerAddedObject(object? sender, PDMObjectEventArgs e)
        {
            // Repository events may arrive off the UI thread. Invoke blocks until the handler has
            // rerun on the UI thread, and the return stops the body from running twice.
            if (InvokeRequired)
            {
                Invoke(new Action(() => ControllerAddedObject(sender, e)));
                return;
            }

            HandleNewObject(e.PDMObject);
            // Notify that design changed (debounced save will happen automatically)
            PDMApplicationCoordinator.NotifyDesignChanged();
            // GroupsUpdated is raised after the node exists, so listeners can see the new object.
            GroupsUpdated?.Invoke();
        }

        /// <summary>
        /// Handles a PDM Object being dynamically added. This can be called from PDM-UI or via a script.
        /// </summary>
        /// <param name="obj"></param>
        void HandleNewObject(PDMobjBaseClass obj)
        {
            // Objects without a visual representation get no node and no PropertyChanged
            // subscription.
            if (!obj.hasVisualRepresentation) return;
            // An object added off the UI thread is in the repository before this runs, so a
            // repository sync in between (the Load handler's) may have drawn it already.
            if (graph.Nodes.Any(n => n.nodeObj.ObjectID == obj.ObjectID)) return;

            // Add to nodes.
            CreateVisualNodeOfObject(obj, new PointF(obj.X, obj.Y));

            // Make connections
            InferConnections();

            // Subscribe to changes that alter connections.
            obj.PropertyChanged += PDMObject_PropertyChanged;

            // Notify that design changed (debounced save will happen automatically)
            PDMApplicationCoordinator.NotifyDesignChanged();
        }

        /// <summary>
        /// Internal handler for ObjectRemoved events from controller/repository
        /// Handles dispatching to UI thread if needed
        /// </summary>
        void _ControllerRemovedObject(object? sender, PDMObjectEventArgs e)
        {
            HandleRemovedObject(e.PDMObject);
            // Notify that design changed (debounced save will happen automatically)
            PDMApplicationCoordinator.NotifyDesignChanged();
        }

        void ControllerRemovedObject(object? sender, PDMObjectEventArgs e)
        {
            if (InvokeRequired)
            {
                // Invoke is synchronous, so the node is gone from the graph before the
                // notification below.
                Invoke(new MethodInvoker(() => _ControllerRemovedObject(sender, e)));
            }
            else
            {
                _ControllerRemovedObject(sender, e);
            }

            // Notify that design changed (covers Undo operations that remove objects)
            PDMApplicationCoordinator.NotifyDesignChanged();
        }

        /// <summary>
        /// Handles a PDM Object being dynamically removed from UI. Called when undo/redo removes an object.
        /// </summary>
        void HandleRemovedObject(PDMobjBaseClass obj)
        {
            // Unsubscribe from PropertyChanged
            obj.PropertyChanged -= PDMObject_PropertyChanged;

            // Remove its visual node from the graph
            var nodeToRemove = graph.Nodes.FirstOrDefault(n => n.nodeObj.ObjectID == obj.ObjectID);
            // Null covers objects that never got a node, such as those without a visual
            // representation.
            if (nodeToRemove != null)
            {
                graph.Nodes.Remove(nodeToRemove);
            }

            // Recalculate connections
            InferConnections();

            // Notify that design changed (debounced save will happen automatically)
            PDMApplicationCoordinator.NotifyDesignChanged();
        }

        /// <summary>
        /// When an object has had any of it's properties change - through the UI or Scripting, this is called.
        /// It can do some logic to figure out what, if any, changes need to be requested for that object's visual node.
        /// e.g. recache the text label on the node.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PDMObject_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (sender is PDMobjBaseClass _object)
            {
                // Ignore position changes - these are handled by visual node only, not UI refresh
                if (e.PropertyName == "X" || e.PropertyName == "Y")
                    return;

                RefreshObjectsVisualNode(_object);
            }

            // Notify that design changed (debounced save will happen automatically)
            PDMApplicationCoordinator.NotifyDesignChanged();
        }

        void RefreshObjectsVisualNode(PDMobjBaseClass _object)
        {
            // Find the node to refresh (lightweight - only cache and invalidate)
            var nodeToRefresh = graph.Nodes.FirstOrDefault(n => n.nodeObj.ObjectID == _object.ObjectID);
            // Connections are rebuilt below even when no node matches.
            if (nodeToRefresh != null)
            {
                // Invalidate this node's cache so it re-renders with new property values
                nodeToRefresh.DiscardCache();
            }

            // Rebuild connections; this happens for Scripts and script window maintained objects but not when dragging
            InferConnections();
            // This only sets the flag. Nothing here calls Invalidate.
            needRepaint = true;
        }
        private void ShowBlinkerCircuitBuilder(PointF spawnPoint)
        {
            using (var dlg = new UI.CircuitBuilder.frmCBBlinkers(spawnPoint))
            {
                // Objects are placed only when the dialog returns OK and produced a list. Cancel
                // leaves the design untouched.
                if (dlg.ShowDialog() == DialogResult.OK && dlg.CreatedObjects != null)
                {
                    PlaceObjects(dlg.CreatedObjects);
                }
            }
        }
        private void ShowFuelPumpCircuitBuilder(PointF spawnPoint)
        {
            using (var dlg = new UI.CircuitBuilder.frmCBFuelPump(spawnPoint))
            {
                if (dlg.ShowDialog() == DialogResult.OK && dlg.CreatedObjects != null)
                {
                    PlaceObjects(dlg.CreatedObjects);
                }
            }
        }
        private void ShowWipersCircuitBuilder(PointF spawnPoint)
        {
            using (var dlg = new UI.CircuitBuilder.frmCBWipers(spawnPoint))
            {
                if (dlg.ShowDialog() == DialogResult.OK && dlg.CreatedObjects != null)
                {
                    PlaceObjects(dlg.CreatedObjects);
                }
            }
        }
        private void ShowSimpleSwitchCircuitBuilder(PointF spawnPoint)
        {
            using (var dlg = new UI.CircuitBuilder.frmCBSwitchBuilder(spawnPoint))
            {
                if (dlg.ShowDialog() == DialogResult.OK && dlg.CreatedObjects != null)
                {
                    PlaceObjects(dlg.CreatedObjects);
                }
            }
        }
        private void ShowAnalogTriggeredSwitchCircuitBuilder(PointF spawnPoint)
        {
            using (var dlg = new UI.CircuitBuilder.frmCBAnalogSwitch(spawnPoint))
            {
                if (dlg.ShowDialog() == DialogResult.OK && dlg.CreatedObjects != null)
                {
                    PlaceObjects(dlg.CreatedObjects);
                }
            }
        }
        private void ShowPidWizard(PointF spawnPoint, objPidRegulator? passedPid)
        {
            if (passedPid == null)
            {
                using (var wizard = new UI.Wizards.frmWizPidRegulator(null))
                {
                    if (wizard.ShowDialog() == DialogResult.OK)
                    {
                        var newPid = wizard.FinalResult;

                        // Spawn the object.
                        // This ensures it's added to the PDMApplicationCoordinator.Instance.Repository and the visual tab you are on.
                        newPid.X = spawnPoint.X;
                        newPid.Y = spawnPoint.Y;
                        newPid.GroupName = MouseGroupName;
                        newPid.OwnerTab = CurrentTab;
                        // Position, group and tab are set before adding, because HandleNewObject
                        // builds the new node from obj.X and obj.Y when the add is reported.
                        PDMApplicationCoordinator.Instance.AddObjectToSystem(newPid);
                    }
                }
            }
            else
            {
                using (var wizard = new UI.Wizards.frmWizPidRegulator(passedPid))
                {
                    if (wizard.ShowDialog() == DialogResult.OK)
                    {
                        // Edit mode changes the passed object in place, so only its node needs
                        // refreshing.
                        RefreshObjectsVisualNode(passedPid);
                    }
                }
            }
        }

        private void ShowDelayWizard(PointF spawnPoint, objDelay? passedObject = null)
        {
            if (passedObject == null)
            {
                using (var wizard = new UI.Wizards.frmWizDelay(null))
                {
                    if (wizard.ShowDialog() == DialogResult.OK)
                    {
                        // 1. Get the configured object from the wizard
                        objDelay newDelay = wizard.FinalResult!;

                        // FinalResult can still be null here despite the null-forgiving operator,
                        // so it is checked before use.
                        if (newDelay == null)
                        {
                            MessageBox.Show("Failed to retrieve the newly created Delay.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }

                        // 2. Spawn the object.
                        // This ensures it's added to the PDMApplicationCoordinator.Instance.Repository and the visual tab you are on.
                        newDelay.Y = spawnPoint.Y;
                        newDelay.X = spawnPoint.X;
                        newDelay.OwnerTab = CurrentTab;
                        newDelay.GroupName = MouseGroupName;
                        PDMApplicationCoordinator.Instance.AddObjectToSystem(newDelay);
                    }
                }
            }
            else
            {
                using (var wizard = new UI.Wizards.frmWizDelay(passedObject))
                {
                    if (wizard.ShowDialog() == DialogResult.OK)
                    {
                        // The node is refreshed for the object the wizard returns, which replaces
                        // the passed reference.
                        passedObject = wizard.FinalResult!;
                        RefreshObjectsVisualNode(passedObject);
                    }
                }
            }
        }
        private void ShowBiDirMotorWizard(PointF spawnPoint, objBiDirMotor? passedMotor)
        {
            if (passedMotor == null)
            {
                using (var wizard = new UI.WizardsGeneral.frmWizBiDirMotor(null))
                {
                    if (wizard.ShowDialog() == DialogResult.OK)
                    {
                        var newMotor = wizard.FinalResult;

                        // Spawn the object.
                        // This ensures it's added to the PDMApplicationCoordinator.Instance.Repository and the visual tab you are on.
                        newMotor.X = spawnPoint.X;
                        newMotor.Y = spawnPoint.Y;
                        newMotor.GroupName = MouseGroupName;
                        newMotor.OwnerTab = CurrentTab;
                        PDMApplicationCoordinator.Instance.AddObjectToSystem(newMotor);
                    }
                }
            }
            else
            {
                using (var wizard = new UI.WizardsGeneral.frmWizBiDirMotor(passedMotor))
                {
                    if (wizard.ShowDialog() == DialogResult.OK)
                    {
                        RefreshObjectsVisualNode(passedMotor);
                    }
                }
            }
        }
        private void ShowCanInputSelector(PointF spawnPoint, objVariable? passedVariable)
        {
            if (passedVariable == null)
            {
                // Create Mode
                using (var selector = new UI.frmPDMObjectsSelector(null, PDMObjectType.CANInputVariable))
                {
                    if (selector.ShowDialog() == DialogResult.OK)
                    {
                        // No selection yields 0, and only positive IDs are treated as a choice.
                        int selectedID = selector.SelectedTriggerSource?.SourceObjectID ?? 0;
                        if (selectedID > 0)
                        {
                            // The chosen ID is looked up among the variables of every CAN input
                            // message.
                            var inputVar = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objCANInputMessage>()
                                .SelectMany(msg => msg.Variables)
                                .FirstOrDefault(v => v.ObjectID == selectedID);

                            if (inputVar != null)
                            {
                                // The new variable reads output link 1 of the chosen CAN variable
                                // and takes its name with a "V_" prefix.
                                var objNewCanInput = new objVariable(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
                                {
                                    Name = "V_" + inputVar.Name,
                                    ValueSource = new TriggerSource
                                    {
                                        SourceObjectID = inputVar.ObjectID,
                                        OutputLinkID = 1
                                    },
                                    X = spawnPoint.X,
                                    Y = spawnPoint.Y,
                                    GroupName = MouseGroupName,
                                    OwnerTab = CurrentTab
                                };
                                PDMApplicationCoordinator.Instance.AddObjectToSystem(objNewCanInput);
                            }
                        }
                    }
                }
            }
            else
            {
                using (var selector = new UI.frmPDMObjectsSelector(passedVariable, PDMObjectType.CANInputVariable))
                {
                    if (selector.ShowDialog() == DialogResult.OK)
                    {
                        // Edit mode keeps the object and only swaps its value source.
                        passedVariable.ValueSource = selector.SelectedTriggerSource;
                        RefreshObjectsVisualNode(passedVariable);
                    }
                }
            }
        }
    }
}
