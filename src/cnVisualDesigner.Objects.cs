/*
 * Creates, edits, deletes, duplicates and groups the objects shown as nodes in the visual
 * designer, working on the shared graph and on the current tab. New objects from the wizards and
 * block builders take the spawn point, CurrentTab and MouseGroupName, and are handed to
 * PDMApplicationCoordinator.Instance.AddObjectToSystem. Deletion first checks the coordinator's
 * state, then clears the inputs of surviving nodes that fed from the deleted ones, then removes
 * the objects. Grouping only sets GroupName on node objects, raises GroupsUpdated and sets
 * needRepaint so the canvas is redrawn.
 */
using EVLAZA.Core;
using EVLAZA.Core.StateMachine;
using EVLAZA.HelperClasses;
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.UI.NodeVisualSystem;
using EVLAZA.UI.NodeVisualSystem.Common;
using EVLAZA.Wizards;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows.Forms.VisualStyles;
using Color = System.Drawing.Color;
using FontStyle = System.Drawing.FontStyle;
using Point = System.Drawing.Point;
using EVLAZA.UI.Wizards;
using System.Linq;

namespace EVLAZA
{
    public partial class cnVisualDesigner : UserControl
    {
        /// <summary>
        /// With passedObject set, the wizard edits that object and only its node is refreshed, so
        /// spawnPoint is ignored; with null, a new module is built and placed at spawnPoint.
        /// </summary>
        private void ShowLightingWizard(PointF spawnPoint, objModuleLighting passedObject = null)
        {
            if (passedObject != null)
            {
                using var wizard = new frmWizModuleLighting(passedObject);
                if (wizard.ShowDialog() == DialogResult.OK)
                {
                    RefreshObjectsVisualNode(passedObject);
                }
                return;
            }
            using (var wizard = new frmWizModuleLighting(null))
            {
                if (wizard.ShowDialog() == DialogResult.OK)
                {
                    // A null result after OK adds nothing and shows a warning.
                    objModuleLighting newModuleLightingObject = wizard.FinalResult;

                    if (newModuleLightingObject == null)
                    {
                        MessageBox.Show("Failed to create Lighting Module.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    newModuleLightingObject.X = spawnPoint.X;
                    newModuleLightingObject.Y = spawnPoint.Y;
                    newModuleLightingObject.GroupName = MouseGroupName;
                    newModuleLightingObject.OwnerTab = CurrentTab;
                    // Position, group and tab are all set before the object is added, so it goes
                    // into the system already on the right tab and group.
                    PDMApplicationCoordinator.Instance.AddObjectToSystem(newModuleLightingObject);
                }
            }
        }

        /// <summary>
        /// A null passedAnaInput builds a new input at spawnPoint; otherwise the wizard's result is
        /// copied onto the existing instance field by field.
        /// </summary>
        private void ShowAnalogWizard(PointF spawnPoint, objAnalogInput passedAnaInput)
        {
            if (passedAnaInput == null)
            {
                using (var wizard = new frmWizAnalogInput(null))
                {
                    if (wizard.ShowDialog() == DialogResult.OK)
                    {
                        objAnalogInput anaInput = wizard.FinalResult;

                        anaInput.X = spawnPoint.X;
                        anaInput.Y = spawnPoint.Y;
                        anaInput.OwnerTab = CurrentTab;
                        anaInput.GroupName = MouseGroupName;
                        PDMApplicationCoordinator.Instance.AddObjectToSystem(anaInput);
                    }
                }
            }
            else
            {
                using (var wizard = new frmWizAnalogInput(passedAnaInput))
                {
                    if (wizard.ShowDialog() == DialogResult.OK)
                    {
                        var updated = wizard.FinalResult;

                        // Copying onto passedAnaInput keeps the instance already in the system,
                        // with its ID, position, tab and group.
                        passedAnaInput.Name = updated.Name;
                        passedAnaInput.SourcePin = updated.SourcePin;
                        passedAnaInput.ReportingUnit = updated.ReportingUnit;
                        passedAnaInput.Pullup = updated.Pullup;
                        passedAnaInput.FilterLevel = updated.FilterLevel;
                        passedAnaInput.TransferFunction = updated.TransferFunction;
                        // Each link becomes a new OutPutLink carrying only its ID and name, so the
                        // stored list holds none of the result's link instances; a null list stays
                        // null.
                        passedAnaInput.OutputLinks = updated.OutputLinks?
                            .Select(o => new OutPutLink { OutputLinkID = o.OutputLinkID, OutputLinkName = o.OutputLinkName })
                            .ToList();
                        RefreshObjectsVisualNode(passedAnaInput);
                    }
                }
            }
        }

        /// <summary>
        /// gateType is matched case-sensitively, so "AND" gives Name "AND Gate" and Description
        /// "AND Logic Gate" but "and" matches no case. An unmatched type still adds the block, with
        /// no Expression or mappings set here.
        /// </summary>
        private void AddLogicGate(string gateType, PointF spawnPoint)
        {
            var dummyTriggerSources = new Dictionary<string, TriggerSource>();
            var logicBlock = new objLogicBlock(
                PDMApplicationCoordinator.Instance.GetNewObjectVersion(),
                "",
                dummyTriggerSources)
            {
                Name = gateType + " Gate",
                Description = gateType + " Logic Gate",
                X = spawnPoint.X,
                Y = spawnPoint.Y,
                OwnerTab = CurrentTab,
                GroupName = this.MouseGroupName
            };

            switch (gateType)
            {
                case "AND":
                    // Each $ variable in the expression gets a mapping to source object 0, link 0.
                    // The deletion path uses the same source when it disconnects an input, so the
                    // new inputs start unwired.
                    logicBlock.Expression = "($A AND $B)";
                    // Dynamic Pinning: Create default mappings
                    logicBlock.SetVariableMapping("A", new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 });
                    logicBlock.SetVariableMapping("B", new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 });
                    break;

                case "OR":
                    logicBlock.Expression = "($A OR $B)";
                    logicBlock.SetVariableMapping("A", new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 });
                    logicBlock.SetVariableMapping("B", new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 });
                    break;

                case "NOT":
                    // NOT has a single operand, so only A is mapped.
                    logicBlock.Expression = "NOT($A)";
                    logicBlock.SetVariableMapping("A", new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 });
                    break;
            }

            PDMApplicationCoordinator.Instance.AddObjectToSystem(logicBlock);
        }

        /// <summary>
        /// Unlike AddLogicGate, the type is upper-cased before matching, so "add" and "Add" both
        /// give "$A + $B". An unknown type shows an error and adds nothing.
        /// </summary>
        private void AddMathBlock(string blockType, PointF spawnPoint)
        {
            var dummyTriggerSources = new Dictionary<string, TriggerSource>();
            var mathsBlock = new objMathsBlock(
                PDMApplicationCoordinator.Instance.GetNewObjectVersion(),
                "",
                dummyTriggerSources)
            {
                Name = blockType + " Block",
                Description = blockType + " Maths Block",
                X = spawnPoint.X,
                Y = spawnPoint.Y,
                GroupName = this.MouseGroupName,
                OwnerTab = CurrentTab
            };

            switch (blockType.ToUpper())
            {
                case "ADD":
                    mathsBlock.Expression = "$A + $B";
                    mathsBlock.SetVariableMapping("A", new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 });
                    mathsBlock.SetVariableMapping("B", new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 });
                    break;

                case "SUB":
                    mathsBlock.Expression = "$A - $B";
                    mathsBlock.SetVariableMapping("A", new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 });
                    mathsBlock.SetVariableMapping("B", new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 });
                    break;

                case "MULTI":
                    mathsBlock.Expression = "$A * $B";
                    mathsBlock.SetVariableMapping("A", new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 });
                    mathsBlock.SetVariableMapping("B", new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 });
                    break;

                case "DIV":
                    mathsBlock.Expression = "$A / $B";
                    mathsBlock.SetVariableMapping("A", new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 });
                    mathsBlock.SetVariableMapping("B", new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 });
                    break;

                default:
                    MessageBox.Show("Unknown math block type: " + blockType, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
            }

            // Only reached through one of the four known cases.
            PDMApplicationCoordinator.Instance.AddObjectToSystem(mathsBlock);
        }

        /// <summary>
        /// Writes the position onto the object before the factory runs, so the new node is built at
        /// that position.
        /// </summary>
        private void CreateVisualNodeOfObject(PDMobjBaseClass obj, PointF position)
        {
            obj.X = position.X;
            obj.Y = position.Y;

            NodeVisualBase node = NodeVisualFactory.Create(obj);

            // A type the factory does not handle yields null, and nothing is added to the graph.
            if (node == null)
                return; 
            // Order takes the count before the add, so it is one past the last existing order;
            // with 5 nodes the new one gets 5.
            node.Order = graph.Nodes.Count;
            graph.AddNode(node);
            // Auto-connection runs only after the node is in the graph.
            TryAutoConnectNode(node);
        }

        



        /// <summary>
        /// Runs in seven steps, and any early return before step 4 leaves the graph and objects
        /// unchanged.
        /// </summary>
        private void DeleteSelectedObjects(string? GroupName = null)
        {
            if (!IsDeletionAllowed())
                return;
            // 1. Gather nodes to delete
            var nodesToDelete = GetVisibleNodes().Where(n => n.IsSelected)
                                                  .ToList();

            if (!nodesToDelete.Any())
                return;

            // 2. Block protected objects
            if (nodesToDelete.Any(n => n is UI.NodeVisualSystem.NodeObjects.NodeVisualSystemStats))
            {
                MessageBox.Show("Internal system objects cannot be deleted.", "Protected Object", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // 3. Cross-tab Guard rail
            var objectsToDelete = nodesToDelete.Select(n => n.nodeObj).ToList();
            // IDs of every object being deleted, used to ignore usages that come from objects
            // deleted together with them.
            var deletionPendingIDs = new HashSet<int>(objectsToDelete.Select(o => o.ObjectID));

            var allUsages = new List<PDMobjBaseClass.TriggerUsageInfo>();
            foreach (var obj in objectsToDelete)
            {
                var usages = obj.GetReferencingObjectsWithInputs();
                // An object with no usage list adds nothing.
                if (usages == null) continue;
                foreach (var u in usages)
                {
                    if (u.ConsumerObject != null && !deletionPendingIDs.Contains(u.ConsumerObject.ObjectID))
                        allUsages.Add(u);
                }
            }

            // Keeps one entry per consumer and tab; a consumer that takes two of the deleted
            // objects on two inputs is listed once, under the first input found.
            allUsages = allUsages
                .GroupBy(u => new { u.ConsumerObject.ObjectID, u.ConsumerObject.OwnerTab })
                .Select(g => g.First())
                .ToList();

            // Only usages on other tabs trigger the prompt; usages on the current tab are handled
            // below without asking.
            var otherTabUsages = allUsages
                .Where(u => u.ConsumerObject.OwnerTab != this.CurrentTab)
                .ToList();

            if (otherTabUsages.Any())
            {
                var sb = new StringBuilder();
                sb.AppendLine("The object(s) you are trying to delete are still used as trigger sources on OTHER tabs:");
                sb.AppendLine();
                // The list is sorted by tab, then by consumer name, so entries from one tab appear
                // together.
                foreach (var u in otherTabUsages.OrderBy(x => x.ConsumerObject.OwnerTab).ThenBy(x => x.ConsumerObject.Name))
                {
                    var consumer = u.ConsumerObject;
                    var tabName = PDMobjBaseClass.GetTabName(consumer.OwnerTab);
                    var inputName = u.InputLink?.InputLinkName ?? string.Empty;
                    var typeStr = consumer.GetObjectTypeAsString();
                    sb.AppendLine($" - Tab {tabName}: {typeStr} '{consumer.Name}' (input '{inputName}')");
                }
                sb.AppendLine();
                sb.AppendLine("Do you still want to delete these objects?");

                var result = MessageBox.Show(sb.ToString(), "Objects In Use On Other Tabs", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                // Answering No returns before any connection or object is changed.
                if (result == DialogResult.No)
                    return;
            }

            // 4. Identify connections to remove
            System.Collections.Generic.List<EVLAZA.UI.NodeVisualSystem.Common.NodeConnection> connectionsToRemove = graph.Connections
                .Where(c => nodesToDelete.Contains(c.FromNode) || nodesToDelete.Contains(c.ToNode))
                .ToList();

            // 5. Reset dependent nodes and update objects
            foreach (var depNode in connectionsToRemove.Where(c => !nodesToDelete.Contains(c.FromNode)).Select(c => c.FromNode).Distinct().ToList())
            {
                foreach (var conn in connectionsToRemove.Where(c => c.FromNode == depNode).ToList())
                {
                    // The connection's InputSocketName names the input on the FromNode's object
                    // that is reset.
                    string inputName = conn.InputSocketName;

                    // Dynamic Pinning: Remove variable mapping
                    if (depNode.nodeObj is objLogicBlock logicBlock)
                    {
                        // Logic and maths blocks keep inputs as variable mappings, so only a
                        // mapping that already exists is reset to source 0, link 0.
                        if (logicBlock.HasVariableMapping(inputName))
                            logicBlock.SetVariableMapping(inputName, new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 });
                    }
                    else if (depNode.nodeObj is objMathsBlock mathsBlock)
                    {
                        if (mathsBlock.HasVariableMapping(inputName))
                            mathsBlock.SetVariableMapping(inputName, new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 });
                    }
                    else
                    {
                        // Other objects have the named trigger source set to source 0, link 0,
                        // with no check that it exists.
                        depNode.nodeObj.SetTriggerSource(inputName, new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 });
                    }
                }
            }

            // Removes every connection collected above from the graph before any object is
            // removed.
            graph.Connections.RemoveAll(c => connectionsToRemove.Contains(c));

            // 6. Handle physical deletion vs position marking for specific types
            foreach (var n in nodesToDelete)
            {
                // CAN input variables stay in storage and are moved to -9999, -9999 in place of
                // being removed.
                if (n.nodeObj is objCANInputVariable canVar)
                {
                    // Keep object in storage - mark position to hide it
                    canVar.X = -9999f;
                    canVar.Y = -9999f;
                    AppLogger.LogInformation($"🗑️ Deleted CAN Input Variable: {canVar.Name} (set to X=-9999, Y=-9999)");
                    needRepaint = true;
                }
                else
                {
                    AppLogger.LogInformation($"🗑️ Deleted {n.nodeObj.Name} (ID: {n.nodeObj.ObjectID})");
                    // Every other type is removed from the system by its ObjectID.
                    PDMApplicationCoordinator.Instance.RemoveObjectFromSystemById(n.nodeObj.ObjectID);
                }
            }

            // 7. Cleanup and Repaint
            graph.Connections.RemoveAll(c => nodesToDelete.Contains(c.ToNode));
            InferConnections();
            
            needRepaint = true;
        }

        /// <summary>
        /// Deletion is allowed only in the online or offline working state; any other state,
        /// including null, shows a warning and returns false.
        /// </summary>
        private bool IsDeletionAllowed()
        {
            var state = PDMApplicationCoordinator.Instance.CurrentState;

            bool allowed = (state == WorkingOnlineState.Instance ||
                            state == WorkingOfflineState.Instance);

            if (!allowed)
            {
                // Replace removes each "State" in the type name, so a type named ConnectingState
                // is shown as "Connecting"; a null state is shown as "Unknown".
                string stateName = state?.GetType().Name.Replace("State", "") ?? "Unknown";
                MessageBox.Show(
                    $"Deletion is not allowed while the system is in the '{stateName}' state.\n\n" +
                    "Please wait for the process to complete or return to Offline/Online mode.",
                    "Operation Blocked",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }

            return allowed;
        }

        /// <summary>
        /// One internal type in the selection blocks the whole duplication; an empty selection does
        /// nothing.
        /// </summary>
        private void DuplicateSelectedObjects()
        {
            var selectedNodes = GetVisibleNodes().Where(n => n.IsSelected)
                                                 .ToList();

            // 🛡️ Protect internal objects from being duplicated
            if (selectedNodes.Any(n => PDMObjects.InternalObjectIDs.IsInternalType(n.nodeObj.ObjectType)))
            {
                MessageBox.Show("Internal system objects cannot be duplicated.", "Protected Object", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            foreach (var node in selectedNodes)
            {
                var originalObj = node.nodeObj;

                if (originalObj != null)
                {
                    // Each copy is a deep clone, so its own fields start as those of the original.
                    var newObj = originalObj.DeepClone<PDMobjBaseClass>();

                    // A "Pump" copy is named "Pump_Copy", and copying that gives "Pump_Copy_Copy".
                    newObj.Name = originalObj.Name + "_Copy";
                    // The copy is offset by 90 on both axes, so an original at 100, 200 gets a
                    // copy at 190, 290.
                    newObj.X = originalObj.X + 90;
                    newObj.Y = originalObj.Y + 90;
                    // A fresh ID from the repository replaces the cloned one before the copy is
                    // added.
                    newObj.ObjectID = PDMApplicationCoordinator.Instance.Repository.GetNextUserObjectID();
                    // Add the pristine copy to the system
                    PDMApplicationCoordinator.Instance.AddObjectToSystem(newObj);

                    AppLogger.LogInformation($"✅ Duplicated {originalObj.Name} -> {newObj.Name}", "DuplicateSelectedObjects");
                }
            }
        }

        /// <summary>
        /// Builds groups from nodes on the current tab whose GroupName is not blank. Names are
        /// grouped with the default string comparer, so "Pumps" and "pumps" form two groups.
        /// </summary>
        List<NodeGroup> GetDynamicGroups()
        {
            return graph.Nodes
                .Where(n => IsNodeOnCurrentTab(n) && !string.IsNullOrWhiteSpace(n.nodeObj.GroupName))
                .GroupBy(n => n.nodeObj.GroupName)
                .Select(g => new NodeGroup(g.Key, g.ToList()))
                .ToList();
        }

        /// <summary>
        /// Only sets GroupName on visible selected nodes; it does not raise GroupsUpdated.
        /// </summary>
        void AssignGroupToSelectedNodes(string groupName)
        {
            foreach (var node in GetVisibleNodes().Where(n => n.IsSelected))
                node.nodeObj.GroupName = groupName;

            needRepaint = true;
        }

        void GroupSelectedNodes()
        {
            // The count covers every selected node in the graph, while AssignGroupToSelectedNodes
            // only changes visible selected nodes.
            var selectedNodes = graph.Nodes.Where(n => n.IsSelected).ToList();
            if (selectedNodes.Count < 2)
            {
                MessageBox.Show("Select at least two nodes to create a group.", "Grouping Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string input = HelperClasses.GeneralDialogs.ShowInputDialog("Group Label", "Enter a name for this group:");
            // A cancelled or blank name leaves all groups unchanged.
            if (string.IsNullOrWhiteSpace(input)) return;
            AssignGroupToSelectedNodes(input);
            GroupsUpdated?.Invoke();
            needRepaint = true;
        }


        /// <summary>
        /// Clearing GroupName to null takes each node out of GetDynamicGroups, since blank names
        /// are skipped there.
        /// </summary>
        void UngroupSelectedNodes()
        {
            var selectedGrouped = GetVisibleNodes()
                .Where(n => n.IsSelected && !string.IsNullOrWhiteSpace(n.nodeObj.GroupName))
                .ToList();

            if (!selectedGrouped.Any())
            {
                MessageBox.Show("No grouped nodes selected to ungroup.", "Ungrouping Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            foreach (var node in selectedGrouped)
            {
                node.nodeObj.GroupName = null;
            }
            GroupsUpdated?.Invoke();
            needRepaint = true;
        }

    }
}
