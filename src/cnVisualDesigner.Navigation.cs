/*
 * Navigation and bulk-edit operations for the designer canvas on the current tab. They find a node
 * by object ID and frame it, fit the camera to selected or loaded nodes, rebuild connections from
 * trigger usage data, delete nodes or groups with their dependents, mark downward dependents and
 * run a reference check. Node queries filter with IsNodeOnCurrentTab. Camera jumps by ID run
 * inside WithViewportBusy, so the busy flag is cleared even if the action throws. Delete and
 * marking operations run inside SafeInvoke.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Forms;
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Database;
using EVLAZA.UI.NodeVisualSystem.Common;
using EVLAZA.UI.NodeVisualSystem.NodeExtender;
using EVLAZA.UI.NodeVisualSystem.Placement;
using Microsoft.Win32;
using static EVLAZA.NodeLibrary.NodeVisualBase;



using static EVLAZA.PDMObjects.PDMobjBaseClass;

#nullable disable



namespace EVLAZA;

public partial class cnVisualDesigner : UserControl
{
    /// <summary>
    /// Runs FindObject with the viewport flagged busy and returns its result.
    /// </summary>
    public bool FindTrace(int objectId, bool autoZoomToFit = true, float fitPaddingPx = 100f)
        => WithViewportBusy(() => FindObject(objectId, autoZoomToFit, fitPaddingPx));

    private bool FindObject(int objectId, bool autoZoomToFit, float fitPaddingPx)
    {
        // The first node whose object ID matches wins, and nodes without a nodeObj are skipped.
        NodeVisualBase node = tabs[CurrentTab].Nodes.FirstOrDefault(n => n.nodeObj?.ObjectID == objectId);
        if (node == null)
        {
            PDMUITrace.User($"GO_TO_OBJECT ID={objectId} Status=NotFound");
            Invalidate();
            return false;
        }

        // With auto-fit the method returns true whatever status the fit reports; only the status
        // is logged.
        if (autoZoomToFit)
        {
            SelectSingleItem(node);
            PlacementResult result = ZoomSelectedNodesToFit(fitPaddingPx, animate: true);
            PDMUITrace.User($"GO_TO_OBJECT ID={objectId} Selected Status={result.Status}");
            Invalidate();
            return true;
        }

        // Without auto-fit the camera jumps straight to a fixed zoom of 3.0 instead of fitting.
        Rectangle viewportBounds = GetPlacementViewportBoundsInUiRect(new Rectangle(0, 0, Width, Height));
        const float framePaddingX = 24f;
        const float framePaddingY = 100f;
        const float visibleY = 3f;
        const float targetZoom = 3.0f;
        // Math.Max keeps maxX at or above framePaddingX, so the Clamp below never gets min greater
        // than max, which would throw. Example: a 1000 px wide viewport and a 100 px node give
        // 1000 - 24 - 300 = 676. A 400 px node gives a negative value, which is raised to 24.
        float maxX = Math.Max(framePaddingX, viewportBounds.Width - framePaddingX - (node.Size.Width * targetZoom));
        float maxY = Math.Max(framePaddingY, viewportBounds.Height - framePaddingY - (node.Size.Height * targetZoom));
        float visibleX = Math.Clamp(framePaddingX, framePaddingX, maxX);

        SelectSingleItem(node);
        // The camera offset is the target screen position minus the origin scaled by the zoom.
        // Example: origin X 200 at zoom 3 with visibleX 24 gives animCamX = 24 - 600 = -576.
        animCamX = visibleX - node.OriginPoint.X * targetZoom;
        animZoom = targetZoom;
        animCamY = visibleY - node.OriginPoint.Y * animZoom;
        // The animation targets are copied into the live camera, so the move takes effect at once
        // instead of being animated.
        camX = animCamX;
        camY = animCamY;
        zoom = animZoom;
        // A running arrow-key pan is stopped so it does not move the camera off the node just
        // placed.
        StopArrowCamPan();
        // The whiteout zoom state is reset to the new zoom, and the frozen whiteout is on only
        // when the zoom exceeds renderThresholdMax.
        lowZoomWhiteoutRenderZoom = zoom;
        lowZoomWhiteoutExitZoom = zoom;
        frozenWhiteoutZoomActive = zoom > renderThresholdMax;
        // Keeps this camera placement when the next resize happens.
        preserveViewportOnNextResize = true;

        PDMUITrace.User($"GO_TO_OBJECT ID={objectId} Select Status=ApplyZoom Zoom={zoom:F3} Camera={camX:F1},{camY:F1}");
        Invalidate();
        return true;
    }

    /// <summary>
    /// The lookup matches FindObject, but the node is selected before the branch. Without auto-fit
    /// the camera is left where it is and only the selection changes.
    /// </summary>
    public bool GoToObject(int objectId, bool autoZoomToFit = true, float fitPaddingPx = 100f)
        => WithViewportBusy(() =>
        {
            NodeVisualBase node = tabs[CurrentTab].Nodes.FirstOrDefault(n => n.nodeObj?.ObjectID == objectId);
            if (node == null)
            {
                PDMUITrace.User($"GO_TO_OBJECT ID={objectId} Status=NotFound");
                Invalidate();
                return false;
            }

            SelectSingleItem(node);
            if (autoZoomToFit)
            {
                PlacementResult result = ZoomSelectedNodesToFit(fitPaddingPx, animate: true);
                PDMUITrace.User($"GO_TO_OBJECT ID={objectId} Selected Status={result.Status}");
            }
            else
            {
                PDMUITrace.User($"GO_TO_OBJECT ID={objectId} Selected Status=Focused Zoom={zoom:F3} Camera={camX:F1},{camY:F1}");
            }

            Invalidate();
            return true;
        });

    /// <summary>
    /// try/finally turns the busy flag off even when the action throws, and the exception still
    /// propagates.
    /// </summary>
    private TResult WithViewportBusy<TResult>(Func<TResult> action)
    {
        SetViewportBusy(true);
        try
        {
            return action();
        }
        finally
        {
            SetViewportBusy(false);
        }
    }

    /// <summary>
    /// Only selected nodes that pass IsNodeOnCurrentTab are fitted. An empty selection returns
    /// EmptyInput without moving the camera.
    /// </summary>
    public PlacementResult ZoomSelectedNodesToFit(float paddingPx = 100f, bool animate = true)
    {
        List<NodeVisualBase> selectedNodes = tabs[CurrentTab].Nodes
            .Where(n => n.IsSelected && IsNodeOnCurrentTab(n))
            .ToList();
        if (selectedNodes.Count == 0)
        {
            PDMUITrace.User("SELECTED_NODE_FIT_TO_ZOOM Status=NoSelection");
            Invalidate();
            return new PlacementResult { Status = LayoutClusterStatus.EmptyInput };
        }

        return ZoomNodesToFit(selectedNodes, paddingPx, animate);
    }

    /// <summary>
    /// Unlike the selection fit, this does not animate by default.
    /// </summary>
    public PlacementResult ZoomAllLoadedObjectsToFit(float paddingPx = 100f, bool animate = false)
    {
        List<NodeVisualBase> loadedNodes = tabs[CurrentTab].Nodes
            .Where(n => IsNodeOnCurrentTab(n))
            .ToList();
        return ZoomNodesToFit(loadedNodes, paddingPx, animate);
    }

    /// <summary>
    /// Builds links from each consumer's trigger usages and reports four tallies: created, already
    /// present, unresolvable endpoints, and consumers with no free input.
    /// </summary>
    public void CreateLinks(out int newLinks, out int existingLinks, out int missingEndpoints, out int noBestPort)
    {
        int createdLinks = 0;
        int unchangedLinks = 0;
        int rejectedEndpoints = 0;
        int occupiedPorts = 0;

        foreach (NodeVisualBase consumerNode in tabs[CurrentTab].Nodes.Where(n => IsNodeOnCurrentTab(n)))
        {
            var consumerObject = consumerNode.nodeObj;
            if (consumerObject == null || consumerObject.TriggerUsageInfoList.Count == 0)
            {
                continue;
            }

            // Only usages whose consumer is on this tab are used. They are sorted by consumer,
            // provider and trigger index, so inputs are taken in a set order, since
            // FindOpenInputHandle hands out the next free input.
            foreach (TriggerUsageInfo usage in consumerObject.TriggerUsageInfoList
                .Where(u => u.ConsumerObject.OwnerTab == CurrentTab)
                .OrderBy(u => u.ConsumerID)
                .ThenBy(u => u.ProviderID)
                .ThenBy(u => u.TriggerIndex))
            {
                // If no node has the provider's ObjectID, the provider is looked up by its Key
                // instead. If both fail, the usage counts as a missing endpoint.
                NodeVisualBase providerNode = tabs[CurrentTab].Nodes.FirstOrDefault(
                                                  n => n.nodeObj?.ObjectID == usage.ProviderObject.ObjectID)
                                              ?? tabs[CurrentTab].Nodes.FirstOrDefault(
                                                  n => n.nodeObj?.Key == usage.ProviderObject.Key);

                if (providerNode == null)
                {
                    rejectedEndpoints++;
                    continue;
                }

                // A usage where the node provides for itself is counted as existing, and no
                // self-loop is drawn.
                if (ReferenceEquals(providerNode, consumerNode))
                {
                    unchangedLinks++;
                    continue;
                }

                // A provider with no output handle for this trigger index is counted as a missing
                // endpoint.
                ConnectionEndpoint output = FindOutputHandleForTriggerIndex(providerNode, usage.TriggerIndex);
                if (output == null)
                {
                    rejectedEndpoints++;
                    continue;
                }

                // An input already wired to this same provider node is left alone and counted as
                // existing.
                ConnectionEndpoint existingInput = FindInputHandleForProviderObject(consumerNode, usage.ProviderObject.ObjectID);
                if (existingInput != null && ReferenceEquals(existingInput.ConnectedTo?.Owner, providerNode))
                {
                    unchangedLinks++;
                    continue;
                }

                // When every input on the consumer is taken, the usage is counted in noBestPort
                // and skipped.
                ConnectionEndpoint input = FindOpenInputHandle(consumerNode);
                if (input == null)
                {
                    occupiedPorts++;
                    continue;
                }

                // The new connection goes only into the current tab's list, tagged with the
                // usage's port type.
                tabs[CurrentTab].Connections.Add(new NodeConnection(output, input, usage.TriggerPortType));
                createdLinks++;
            }
        }

        newLinks = createdLinks;
        existingLinks = unchangedLinks;
        missingEndpoints = rejectedEndpoints;
        noBestPort = occupiedPorts;
        Invalidate();
    }


    /// <summary>
    /// Nodes and groups stay in place, and connections on other tabs are not affected.
    /// </summary>
    public void ClearLinks() {

        tabs[CurrentTab].Connections.Clear();        // Removes all connections

    }



    public void DeleteSelectedNodesWithDependents()
        => SafeInvoke(() =>
        {
            var selectedNodes = tabs[CurrentTab].Nodes.Where(n => n.IsSelected && IsNodeOnCurrentTab(n)).ToList();
            if (selectedNodes.Count == 0)
            {
                PDMUITrace.User("Delete: no nodes selected, nothing to remove.");
                Invalidate();
                return;
            }

            // One fetcher instance serves every selected node in this pass.
            NodeDependencyFetcher.cnDependencyFetcher dependencyFetcher = new();

            // Collect all selected nodes AND their dependents recursively
            var nodesToDelete = new List<NodeVisualBase>();
            foreach (var node in selectedNodes)
            {
                nodesToDelete.AddRange(dependencyFetcher.FindAllDependents(node, PolicyControllerLib.Policy.PolicyAllObjects));
            }

            // Remove duplicates
            nodesToDelete = nodesToDelete.Distinct().ToList();

            PDMUITrace.User($"Total nodes marked for deletion: {nodesToDelete.Count}");

            // Find all connections to remove (both directions)
            var connectionsToRemove = tabs[CurrentTab].Connections.Where(
                conn => nodesToDelete.Contains(conn.OutputNode) || nodesToDelete.Contains(conn.InputNode)).ToList();

            // Remove connections
            foreach (var conn in connectionsToRemove)
            {
                // connectionsToRemove is a separate list built with ToList, so removing from
                // Connections here does not change the sequence being looped over.
                tabs[CurrentTab].Connections.Remove(conn);
            }

            // Remove all nodes from the canvas
            foreach (var node in nodesToDelete)
            {
                tabs[CurrentTab].Nodes.Remove(node);
            }

            PDMUITrace.User($"Deleted {nodesToDelete.Count} node(s) and {connectionsToRemove.Count} connection(s).");
            Invalidate();
        });

    /// <summary>
    /// Deletes the selected groups and their member nodes. Dependents outside the groups are only
    /// marked and are not removed.
    /// </summary>
    public void DeleteSelectedGroupsWithDependents()
        => SafeInvoke(() =>
        {
            var selectedGroups = tabs[CurrentTab].Groups.Where(g => g.IsSelected && IsNodeOnCurrentTab(g)).ToList();
            if (selectedGroups.Count == 0)
            {
                PDMUITrace.User("Delete Selected Group(s): no groups selected, nothing to remove.");
                Invalidate();
                return;
            }

            // Holds the ObjectIDs of every node in any selected group. A node in several groups is
            // counted once.
            var groupNodeIds = new HashSet<int>(selectedGroups.SelectMany(g => g.Nodes).Select(n => n.nodeObj.ObjectID));
            var dependencyFetcher = new NodeDependencyFetcher.cnDependencyFetcher();
            // Dependents are fetched from the fetcher's cache by ID and are used only for marking.
            var dependentNodes = selectedGroups
                .SelectMany(g => g.Nodes)
                .Where(n => n.nodeObj != null)
                .SelectMany(n => dependencyFetcher.GetCachedDependentsForObjectById(n.nodeObj.ObjectID))
                .ToList();

            PDMUITrace.User(
                $"Group dependency markup: parents={dependentNodes.Count}, selectedGroups={selectedGroups.Count}, groupNodes={groupNodeIds.Count}");

            // Existing marks are cleared before the dependents are marked as Consumer.
            NodeVisualBase.IsMark = false;
            NodeVisualBase.DrawGroup(dependentNodes, "Consumer");

            // These counts are taken before removal and are used only for logging.
            int nodesUnderSelectedGroups = tabs[CurrentTab].Nodes.Count(n => IsNodeOnCurrentTab(n) && n.nodeObj != null && groupNodeIds.Contains(n.nodeObj.ObjectID));
            int nodesMarkedAsParent = tabs[CurrentTab].Nodes.Count(n => IsNodeOnCurrentTab(n) && n.IsMark);
            int markedNodesUnderSelectedGroups = tabs[CurrentTab].Nodes.Count(n => IsNodeOnCurrentTab(n) && n.IsMark && n.nodeObj != null && groupNodeIds.Contains(n.nodeObj.ObjectID));
            PDMUITrace.User(
                $"Group delete check: nodesUnderSelectedGroups={nodesUnderSelectedGroups}, " +
                $"nodesMarkedAsParent={nodesMarkedAsParent}, markedNodesUnderSelectedGroups={markedNodesUnderSelectedGroups}");

            // A node is removed only if it belongs to this tab number and its ObjectID is in the
            // group set.
            tabs[CurrentTab].Nodes.RemoveAll(n =>
                n.OwnerTab == tabs[CurrentTab].TabNumber &&
                n.nodeObj != null &&
                groupNodeIds.Contains(n.nodeObj.ObjectID));

            // A connection is dropped when either end's object ID is in the group set.
            tabs[CurrentTab].Connections.RemoveAll(conn =>
                groupNodeIds.Contains(conn.OutputNode.nodeObj.ObjectID) ||
                groupNodeIds.Contains(conn.InputNode.nodeObj.ObjectID));

            // Only selected groups owned by this tab are removed.
            tabs[CurrentTab].Groups.RemoveAll(g => g.OwnerTab == tabs[CurrentTab].TabNumber && selectedGroups.Contains(g));

            PDMUITrace.User($"Deleted {selectedGroups.Count} selected group(s), {nodesUnderSelectedGroups} nested node(s), and affected connections.");
            PDMUITrace.DrawCommand($"Group delete counts: groups={selectedGroups.Count}, affectedNodes={nodesUnderSelectedGroups}");
            Invalidate();
        });

    public void HighlightUpwardDependency()
        => SafeInvoke(() =>
        {
            PDMUITrace.User("Downward Dependents clicked.");
            var selectedNodes = tabs[CurrentTab].Nodes.Where(n => n.IsSelected && IsNodeOnCurrentTab(n)).ToList();
            // With nothing selected, the shared mark flag is cleared and nothing is drawn.
            if (selectedNodes.Count == 0)
            {
                PDMUITrace.User("Downward Dependents: no nodes selected, clearing marks.");
                NodeVisualBase.IsMark = false;
                Invalidate();
                return;
            }

            NodeDependencyFetcher.cnDependencyFetcher dependencyFetcher = new();
            // A null result from the fetcher counts as empty, and Distinct merges dependents
            // shared by several selected nodes.
            var dependents = selectedNodes
                .SelectMany(n => dependencyFetcher.FindAllDownwardDependents(n, PolicyControllerLib.Policy.PolicyAllObjects) ?? [])
                .Distinct()
                .ToList();

            PDMUITrace.User($"Downward Dependents: {dependents.Count} node(s) marked.");
            PDMUITrace.DrawCommand($"Downward Dependents: {dependents.Count} node(s) marked.");
            // The merged dependents are marked with the "Provider" label.
            NodeVisualBase.DrawGroup(dependents, "Provider");
            Invalidate();
        });

    public ReferenceCheckResult ValidateVisibleObjectReferences()
    {
        // && binds tighter than ||. So the check returns null when there is neither a dragged node
        // nor a drag selection, and also when currentDraggingNode is not on the current tab.
        if (currentDraggingNode == null && selectedNodesForDragging.Count == 0
            || !IsNodeOnCurrentTab(currentDraggingNode))
        {
            PDMUITrace.User("Reference check: no object selected.");
            Invalidate();
            return null;
        }

        NodeDependencyFetcher.cnDependencyFetcher dependencyFetcher = new();
        List<NodeVisualBase> references = dependencyFetcher.CheckAllReferences(currentDraggingNode);

        // Each reference is both marked and selected, and the shared Selection flag is set on
        // every pass.
        foreach (var reference in references)
        {
            NodeVisualBase.Selection = true;
            reference.IsMark = true;
            reference.IsSelected = true;
        }

        List<NodeConnection> referenceConnections = [];
        // ValidateAllConnections fills referenceConnections, which then feeds both the result and
        // the report.
        ValidateAllConnections(references, referenceConnections);
        // MarkedObjects and HierarchyPath are built from the same reference list in the same
        // order.
        ReferenceCheckResult result = new ReferenceCheckResult
        {
            RootObject = DescribeNode(currentDraggingNode),
            MarkedObjects = references.Select(DescribeNode).ToList(),
            HierarchyPath = references.Select(DescribeNode).ToList(),
            HighlightedConnections = referenceConnections.Select(DescribeConnection).ToList()
        };
        // The report file is written before the result is returned, and its path is only logged.
        string reportPath = GenerateValidationReport(currentDraggingNode, references, referenceConnections);
        PDMUITrace.User($"Reference check complete. Report saved to {reportPath}.");
        Invalidate();
        return result;
    }
}
