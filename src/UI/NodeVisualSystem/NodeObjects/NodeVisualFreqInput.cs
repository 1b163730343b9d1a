/*
 * Draws a frequency-input node: the title adds a label looked up from the source pin, the body
 * shows the formatted source pin, and the pop-out plots the node's current frequency on a 0–500 Hz
 * histogram. While a simulation is active the node grows by a fixed strip that holds a slider.
 * DrawSimulationControls paints the slider from the stored stimulus, and HitTestSimulationControl
 * returns a target whose handler writes a new stimulus back. Drawing and click handling compute
 * the same bounds and track geometry, so a click lands where the thumb is drawn.
 */
using EVLAZA.Core;
using EVLAZA.Core.Simulation;
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
	public class NodeVisualFreqInput : NodeVisualBase
	{
		/// <summary>
		/// The cast runs on every read, so a nodeObj of another type throws instead of giving null;
		/// it is null only when nodeObj itself is null.
		/// </summary>
		private objFreqInput _freq => (objFreqInput)nodeObj;
		/// <summary>
		/// Built once in the constructor, then fed one sample on each pop-out draw.
		/// </summary>
		private NodeHistogram histoRawFreq;
		/// <summary>
		/// Height added in unscaled units while simulating. The 26-unit control strip, which ends 8
		/// units above the bottom, fits inside it.
		/// </summary>
		private const float SimulationControlHeight = 40f;
		/// <summary>
		/// Fraction of the track reserved at each end for the OFF and ON zones. The 0.92 in
		/// SetFrequencyStimulusFromPoint equals 1 minus this value.
		/// </summary>
		private const float SliderEndCapRatio = 0.08f;
		string menaming = "";

		public NodeVisualFreqInput(PDMobjBaseClass obj)
		{
			nodeObj = obj ?? throw new ArgumentNullException(nameof(obj));
			NodeColor = System.Drawing.Color.FromArgb(140, 220, 160);
			// The starting rectangle does not matter, because SetTraceRect replaces it on every
			// pop-out draw.
			histoRawFreq = new NodeHistogram(new System.Drawing.RectangleF(0f, 0f, 100f, 100f), false, true);
			histoRawFreq.TraceColor = NodeColor;
			histoRawFreq.SetMinMax(0f, 500f);
			histoRawFreq.SetUnit("Hz");
			histoRawFreq.SetTimeBase(10f);
			histoRawFreq.LockMinValue(0f);
			offerContextMenu = true;
		}

		protected override string GetNodeTitleText()
		{
			return "[Frequency A" + GetMENaming() + "] " + nodeObj.Name;
		}

		/// <summary>
		/// Returns empty when no source pin is set (blank or "0"), when the pin lookup finds
		/// nothing, or when the pin has no MENaming.
		/// </summary>
		string GetMENaming()
		{
			string sname = (nodeObj as objFreqInput).SourcePin;
			if (string.IsNullOrWhiteSpace(sname) || sname == "0")
			{
				return string.Empty;
			}

			return PinsController.Instance.GetPinbyConnectionPinName(sname)?.MENaming ?? string.Empty;
		}

		protected override void DrawBodyExtras(System.Drawing.Graphics g, System.Drawing.RectangleF rect)
		{
			if (_freq == null)
			{
				return;
			}

			string Pinstring = "SET PIN!";

			Pinstring = "PIN: " + _freq.GetFormattedSourcePin();

			menaming = GetMENaming();

			g.DrawString(Pinstring, customFont12, NodeVisualTheme.NodeTextBrush, new System.Drawing.PointF(displayX + 5f, displayY + NodeVisualBase.HeaderHeight + NodeVisualBase.ComponentPadding));
		}

		public override SizeF GetNodeBounds(bool isCompact = false)
		{
			SizeF bounds = base.GetNodeBounds(isCompact);
			// Compact layout never gets the strip, so the simulation controls depend on the
			// full-size bounds.
			if (!isCompact && NodeVisualBase.IsSimulationActive)
			{
				bounds.Height += SimulationControlHeight * NodeVisualBase.DpiScale;
			}

			return bounds;
		}

		protected override void DrawSimulationControls(Graphics g, RectangleF rect)
		{
			if (!NodeVisualBase.IsSimulationActive)
			{
				return;
			}

			SimulationFrequencyInputStimulus stimulus =
				PDMApplicationCoordinator.Instance.SimulationService.Stimuli.GetFrequencyInputStimulus(nodeObj.ObjectID);
			DrawFrequencySlider(g, stimulus);
		}

		public override SimulationNodeHitTarget HitTestSimulationControl(PointF worldPoint)
		{
			if (!NodeVisualBase.IsSimulationActive)
			{
				return null;
			}

			// Recomputed from the node's current position, so hit testing follows the node when it
			// moves.
			RectangleF bounds = GetSimulationControlBounds();
			if (!bounds.Contains(worldPoint))
			{
				return null;
			}

			// The framework passes the clicked world point to Handle, which turns it into a new
			// stimulus.
			return new SimulationNodeHitTarget
			{
				Bounds = bounds,
				Cursor = Cursors.Hand,
				Handle = SetFrequencyStimulusFromPoint
			};
		}

		private RectangleF GetSimulationControlBounds()
		{
			float scale = NodeVisualBase.DpiScale;
			// Uses the full, non-compact size so the strip sits at the bottom of the enlarged
			// node.
			RectangleF nodeBounds = new RectangleF(new PointF(displayX, displayY), GetNodeBounds(false));
			float padding = 8f * scale;
			return new RectangleF(
				nodeBounds.Left + padding,
				nodeBounds.Bottom - 34f * scale,
				nodeBounds.Width - padding * 2f,
				26f * scale);
		}

		/// <summary>
		/// Maps the click X to a stimulus. The position across the track is clamped to 0..1. The
		/// first 8% sets always-off, the last 8% sets always-on, and the middle 84% maps linearly
		/// onto 0–500 Hz. Example: ratio 0.5 gives (0.5-0.08)/0.84 = 0.5, which is 250 Hz.
		/// </summary>
		private void SetFrequencyStimulusFromPoint(PointF point)
		{
			RectangleF localBounds = GetSimulationControlBounds();
			float scale = NodeVisualBase.DpiScale;
			// The track starts 44 units in, after the "SIM Hz" label.
			float sliderLeft = localBounds.Left + 44f * scale;
			// Leaves 42 units on the right for the value label. Max(1) keeps the division defined
			// when the node is very narrow.
			float sliderWidth = Math.Max(1f, localBounds.Width - 86f * scale);
			float ratio = Math.Max(0f, Math.Min(1f, (point.X - sliderLeft) / sliderWidth));
			SimulationStimulusStore stimuli = PDMApplicationCoordinator.Instance.SimulationService.Stimuli;
			if (ratio <= SliderEndCapRatio)
			{
				stimuli.SetFrequencyInputAlwaysOff(nodeObj.ObjectID);
			}
			else if (ratio >= 0.92f)
			{
				stimuli.SetFrequencyInputAlwaysOn(nodeObj.ObjectID);
			}
			else
			{
				float frequencyRatio = (ratio - SliderEndCapRatio) / (1f - SliderEndCapRatio * 2f);
				stimuli.SetFrequencyInputFrequency(nodeObj.ObjectID, frequencyRatio * 500f);
			}
		}

		private void DrawFrequencySlider(Graphics g, SimulationFrequencyInputStimulus stimulus)
		{
			RectangleF localBounds = GetSimulationControlBounds();
			float scale = NodeVisualBase.DpiScale;
			float sliderLeft = localBounds.Left + 44f * scale;
			float sliderY = localBounds.Top + 13f * scale;
			float sliderWidth = Math.Max(1f, localBounds.Width - 86f * scale);
			// Inverse of the click mapping. 250 Hz gives 0.08 + 0.5*0.84 = 0.5. Frequencies are
			// clamped to 0–500 so the thumb stays on the track, and OFF/ON pin the thumb to the
			// ends.
			float position = stimulus.Mode switch
			{
				SimulationFrequencyInputStimulusMode.AlwaysOff => 0f,
				SimulationFrequencyInputStimulusMode.AlwaysOn => 1f,
				_ => SliderEndCapRatio + Math.Max(0f, Math.Min(500f, stimulus.FrequencyHz)) / 500f * (1f - SliderEndCapRatio * 2f)
			};
			float thumbX = sliderLeft + position * sliderWidth;
			string label = stimulus.Mode switch
			{
				SimulationFrequencyInputStimulusMode.AlwaysOff => "OFF",
				SimulationFrequencyInputStimulusMode.AlwaysOn => "ON",
				_ => $"{stimulus.FrequencyHz:0}Hz"
			};
			using Font font = CustomFontLoader.GetCustomFont(8f * scale, FontStyle.Bold);

			using (Brush brush = new SolidBrush(NodeVisualTheme.NodeText))
			using (Pen trackPen = new Pen(Color.FromArgb(180, NodeColor), 3f * scale))
			using (Pen offOnPen = new Pen(Color.FromArgb(230, Color.Orange), 3f * scale))
			using (Brush thumbBrush = new SolidBrush(NodeColor))
			using (Pen thumbPen = new Pen(NodeVisualTheme.NodeBorder, 1f * scale))
			{
				g.DrawString("SIM Hz", font, brush, localBounds.Left, localBounds.Top + 3f * scale);
				g.DrawLine(trackPen, sliderLeft, sliderY, sliderLeft + sliderWidth, sliderY);
				// The orange ticks mark the OFF and ON ends of the track.
				g.DrawLine(offOnPen, sliderLeft, sliderY - 4f * scale, sliderLeft, sliderY + 4f * scale);
				g.DrawLine(offOnPen, sliderLeft + sliderWidth, sliderY - 4f * scale, sliderLeft + sliderWidth, sliderY + 4f * scale);
				g.FillEllipse(thumbBrush, thumbX - 5f * scale, sliderY - 5f * scale, 10f * scale, 10f * scale);
				g.DrawEllipse(thumbPen, thumbX - 5f * scale, sliderY - 5f * scale, 10f * scale, 10f * scale);
				g.DrawString(label, font, brush, localBounds.Right - 38f * scale, localBounds.Top + 3f * scale);
			}
		}

		protected override void DrawObjectPopOutWindow(Graphics g, System.Drawing.RectangleF nodeRect)
		{
			System.Drawing.RectangleF popOutBounds = DrawPopOutBacking(g, nodeRect, nodeRect.Width + 10, 65);
			popOutBounds.X += 2f;
			popOutBounds.Y += 2f;
			popOutBounds.Height = 65f;
			popOutBounds.Width -= 4f;

			// Milliseconds, since a DateTime tick is 100 ns.
			long time = DateTime.Now.Ticks / 10000L;
			objFreqInput node = (objFreqInput)nodeObj;

			bool isLiveDataActive = NodeVisualBase.IsLiveDataActive;

			// Push live state only when it changes
			if (histoRawFreq.IsOnline() != isLiveDataActive)
			{
				histoRawFreq.SetOnline(isLiveDataActive);
			}

			// Adds one sample per pop-out repaint, so the sample rate follows the repaint rate.
			histoRawFreq.AddData(time, node.CurrentFreq);
			histoRawFreq.SetTraceRect(popOutBounds);
			histoRawFreq.Draw(g, NodeColor, true);

			using var brush = new SolidBrush(NodeVisualTheme.NodeText);
			g.DrawString("Freq.", customFont10, brush, popOutBounds.X, popOutBounds.Y);
		}
	}
}
