using EVLAZA.NodeLibrary;
using System.Drawing;

namespace EVLAZA.UI.NodeVisualSystem.Common
{
	/// <summary>
	/// A named collection of nodes that can be dragged together as a single unit.
	/// Bounding box is auto‑expanded to include all member nodes with padding.
	/// </summary>
	public class NodeGroup
	{
		/// <summary>
		/// Display label rendered in the group title bar.
		/// </summary>
		public string Label { get; set; }

		/// <summary>
		/// List of nodes that move together when the group is dragged.
		/// </summary>
		public List<NodeVisualBase> Nodes { get; private set; } = new List<NodeVisualBase>();

		/// <summary>
		/// Auto-calculated bounding box including padding for title and borders.
		/// </summary>
		public RectangleF BoundingBox { get; private set; }

		/// <summary>
		/// True when this group is the last clicked (top of z-order).
		/// </summary>
		public bool IsSelected { get; set; }

		/// <summary>
		/// True while the user is dragging this group by its title bar.
		/// </summary>
		public bool IsDragging { get; set; }

		/// <summary>
		/// Screen-space offset from the bounding box origin to the initial drag anchor.
		/// </summary>
		public PointF DragOffset { get; private set; }

		/// <summary>
		/// Tab index this group belongs to; set to the first member node's OwnerTab.
		/// </summary>
		public int OwnerTab { get; set; }

		/// <summary>
		/// ObjectID of the first member node's object; 0 for an empty group.
		/// </summary>
		public int ObjectID { get; private set; }

		/// <summary>
		/// Creates a group from an initial list of nodes and derives OwnerTab from the first node.
		/// </summary>
		public NodeGroup(string label, List<NodeVisualBase> nodes)
		{
			Label = label;
			// The nodes are copied into the group's own list, so later changes to the caller's
			// list do not affect the group.
			Nodes.AddRange(nodes);
			NodeVisualBase firstNode = nodes.FirstOrDefault();
			// With an empty list or no model object, OwnerTab keeps its default of 0.
			if (firstNode?.nodeObj != null)
			{
				OwnerTab = firstNode.nodeObj.OwnerTab;
				ObjectID = firstNode.nodeObj.ObjectID;
			}
			UpdateBoundingBox();
		}

		/// <summary>
		/// Recalculates the bounding box to tightly enclose all member nodes with padding.
		/// </summary>
		public void UpdateBoundingBox()
		{
			// An empty group keeps its previous bounding box; it is not collapsed.
			if (Nodes.Count == 0)
			{
				return;
			}
			float dpiScale = NodeVisualBase.DpiScale;
			float padding = 10f * dpiScale;
			float minX = Nodes.Min((NodeVisualBase n) => n.displayX);
			float minY = Nodes.Min((NodeVisualBase n) => n.displayY);
			float maxX = Nodes.Max((NodeVisualBase n) => n.displayX + n.GetNodeBounds().Width);
			float maxY = Nodes.Max((NodeVisualBase n) => n.displayY + n.GetNodeBounds().Height);
			// For example, nodes spanning x 100..300 with padding 10 give X = 90 and Width = 220.
			BoundingBox = new RectangleF(minX - padding, minY - padding, maxX - minX + 2f * padding, maxY - minY + 2f * padding);
		}

		/// <summary>
		/// Gets the bounds of the title bar area (above the group border).
		/// </summary>
		public RectangleF GetTitleBounds()
		{
			float titleHeight = 20f * NodeVisualBase.DpiScale;
			// The title bar sits directly above BoundingBox, so it lies outside it and
			// ContainsPoint does not include it.
			return new RectangleF(BoundingBox.X, BoundingBox.Y - titleHeight, BoundingBox.Width, titleHeight);
		}

		/// <summary>
		/// Returns true if the point is within the group's title bar.
		/// </summary>
		public bool IsPointInTitle(PointF point)
		{
			return GetTitleBounds().Contains(point);
		}

		/// <summary>
		/// Stores the anchor offset so MoveGroup can track the mouse accurately.
		/// </summary>
		public void StartDragging(PointF startMousePos)
		{
			IsDragging = true;
			// Keeping the grab offset stops the group from jumping so its corner meets the cursor.
			DragOffset = new PointF(startMousePos.X - BoundingBox.X, startMousePos.Y - BoundingBox.Y);
		}

		public void StopDragging()
		{
			IsDragging = false;
		}

		/// <summary>
		/// Translates all member nodes by the delta between the old and new group origin.
		/// </summary>
		public void MoveGroup(PointF newMousePos)
		{
			if (!IsDragging)
			{
				return;
			}
			float newX = newMousePos.X - DragOffset.X;
			float newY = newMousePos.Y - DragOffset.Y;
			// The delta is measured from the stored box before that box is overwritten, so the box
			// must be updated after this line and not before.
			float deltaX = newX - BoundingBox.X;
			float deltaY = newY - BoundingBox.Y;
			BoundingBox = new RectangleF(newX, newY, BoundingBox.Width, BoundingBox.Height);
			float dpiScale = NodeVisualBase.DpiScale;
			foreach (NodeVisualBase node in Nodes)
			{
				// Display coordinates are scaled, but posX/posY are stored unscaled. For example,
				// a 20 px drag at scale 2 moves posX by 10.
				node.posX += deltaX / dpiScale;
				node.posY += deltaY / dpiScale;
				// Cached rendering is discarded so each node redraws at its new position.
				node.DiscardCache();
			}
		}

		/// <summary>
		/// Returns true if the given point lies within this group's bounding box.
		/// </summary>
		public bool ContainsPoint(PointF point)
		{
			return BoundingBox.Contains(point);
		}
	}
}
