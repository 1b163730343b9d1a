using System.Drawing;
using System.Drawing.Drawing2D;

namespace EVLAZA.UI.NodeVisualSystem.Common
{
	/// <summary>
	/// Stateless helpers that paint glow effects along paths and draw the
	/// node status image.
	/// </summary>
	internal static class NodeEffects
	{
		/// <summary>
		/// Effect bitmap, loaded on first use and reused.
		/// </summary>
		private static Image? EEImage;

		/// <summary>
		/// Fills a quadrilateral between two points with a linear gradient that
		/// begins at <paramref name="startAlpha" /> on the start edge and fades to
		/// <paramref name="endAlpha" /> on the far edge.
		/// </summary>
		public static void ApplyAngledGlow(Graphics g, PointF start, PointF end, Color baseColor, int startAlpha, int endAlpha, float angleDegrees, float glowThickness)
		{
			// The offset is glowThickness along the given angle, so the quad is the segment swept
			// sideways by that distance.
			float radians = (float)((double)angleDegrees * Math.PI / 180.0);
			// Rounded so that 90 degrees gives an exact 0: Mono's GDI+ refuses a gradient whose
			// direction is off the vertical by a rounding error (OutOfMemory in FillPath).
			float offsetX = (float)Math.Round(Math.Cos(radians) * glowThickness, 4);
			float offsetY = (float)Math.Round(Math.Sin(radians) * glowThickness, 4);
			PointF startPoint = new PointF(start.X, start.Y);
			PointF endPoint = new PointF(end.X, end.Y);
			PointF offsetStart = new PointF(start.X + offsetX, start.Y + offsetY);
			PointF offsetEnd = new PointF(end.X + offsetX, end.Y + offsetY);
			Color startColor = Color.FromArgb(startAlpha, baseColor);
			Color endColor = Color.FromArgb(endAlpha, baseColor);
			using LinearGradientBrush brush = new LinearGradientBrush(startPoint, offsetStart, startColor, endColor);
			using GraphicsPath path = new GraphicsPath();
			PointF[] points = new PointF[4] { startPoint, endPoint, offsetEnd, offsetStart };
			path.AddPolygon(points);
			g.FillPath(brush, path);
		}

		/// <summary>
		/// Paints a perpendicular glow strip along each segment of <paramref name="path" />
		/// and adds circular bulges at interior corners to keep the effect smooth.
		/// </summary>
		public static void PathGlow(Graphics g, GraphicsPath path, Color baseColor, int startAlpha, int endAlpha, float glowThickness, bool isLeftSide)
		{
			PointF[] pathPoints = path.PathPoints;
			// A path needs at least one segment before any glow can be drawn.
			if (pathPoints.Length < 2)
			{
				return;
			}
			for (int i = 0; i < pathPoints.Length - 1; i++)
			{
				PointF segmentStart = pathPoints[i];
				PointF segmentEnd = pathPoints[i + 1];
				float deltaX = segmentEnd.X - segmentStart.X;
				// Adding ±90° to the segment direction turns the glow perpendicular, to the left
				// or right of the direction of travel.
				float angle = (float)((float)Math.Atan2(segmentEnd.Y - segmentStart.Y, deltaX) * 180.0 / Math.PI) + (isLeftSide ? 90f : (-90f));
				// This normalises the angle to 0..360. Cos and sin would give the same result
				// without it.
				angle = (angle + 360f) % 360f;
				ApplyAngledGlow(g, segmentStart, segmentEnd, baseColor, startAlpha, endAlpha, angle, glowThickness);
			}
			for (int j = 1; j < pathPoints.Length - 1; j++)
			{
				PointF previous = pathPoints[j - 1];
				PointF corner = pathPoints[j];
				PointF next = pathPoints[j + 1];
				PointF incoming = new PointF(corner.X - previous.X, corner.Y - previous.Y);
				PointF outgoing = new PointF(next.X - corner.X, next.Y - corner.Y);
				float cross = incoming.X * outgoing.Y - incoming.Y * outgoing.X;
				// The sign of the cross product tells which way the path turns. A bulge is added
				// only on the outer side of a corner, where adjacent strips leave a wedge-shaped
				// gap.
				if ((isLeftSide && cross < 0f) || (!isLeftSide && cross > 0f))
				{
					using GraphicsPath graphicsPath = new GraphicsPath();
					graphicsPath.AddEllipse(corner.X - glowThickness, corner.Y - glowThickness, 2f * glowThickness, 2f * glowThickness);
					using PathGradientBrush brush = new PathGradientBrush(graphicsPath);
					brush.CenterColor = Color.FromArgb(startAlpha, baseColor);
					brush.SurroundColors = new Color[1] { Color.FromArgb(endAlpha, baseColor) };
					g.FillPath(brush, graphicsPath);
				}
			}
		}

		/// <summary>
		/// Draws the EEA status image offset from the node position.
		/// </summary>
		public static void NodeEEA(Graphics g, PointF position)
		{
			// The image is loaded once from a path relative to the working directory and kept for
			// the process lifetime.
			if (EEImage == null)
			{
				EEImage = Image.FromFile(Path.Combine("UI", "Images", "eea1.png"));
			}
			// A fixed, unscaled offset places the image up and to the right of the given position.
			position.Y -= 50f;
			position.X += 100f;
			g.DrawImage(EEImage, position);
		}
	}
}
