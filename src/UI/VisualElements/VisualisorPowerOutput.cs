/*
 * Animates a simulated current-versus-time trace for a power output inside a PictureBox, cycling
 * through four demo scenarios whose shapes come from the output's configured limits. A WinForms
 * timer advances the simulation clock on each tick, computes one current sample through the
 * physics model, appends it to the trace and invalidates the box. The Paint handler then redraws
 * the grid, trigger marker, threshold lines, trace with gradient fill, status banner and axis
 * labels. DrawGraph recomputes the plot rectangle and scales on every paint, and the drawing
 * helpers read those shared fields, so they must run only after DrawGraph has set them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using EVLAZA.PDMObjects;

namespace EVLAZA.UI.VisualElements
{
        public class VisualisorPowerOutput
        {
                private PictureBox pictureBox;
                private objPowerOutput powerOutput;
                private Timer animTimer;

                // Simulation State
                private float currentTime = 0f;
                /// <summary>
                /// Simulated seconds in one scenario run, also the x-axis span; reaching it moves
                /// to the next scenario and clears the trace.
                /// </summary>
                private const float MaxWindowTime = 10f;
                /// <summary>
                /// Current stays at zero for the first second of each run, and the dashed trigger
                /// line is drawn at this x position.
                /// </summary>
                private const float TriggerTime = 1.0f;

                // Scenarios
                private enum Scenario { NormalStart, InrushEvent, FaultTrip, RetryCycle }
                /// <summary>
                /// Declaration order matters: UpdateSimulation advances by the enum's integer value
                /// and wraps back to 0 after the last member.
                /// </summary>
                private Scenario currentScenario = Scenario.NormalStart;

                // Graph Data
                private List<PointF> tracePoints = new List<PointF>();
                /// <summary>
                /// Trace points are kept in simulation units (seconds, amps) and converted to
                /// pixels only while painting, so a resize rescales the existing trace.
                /// </summary>
                private RectangleF graphRect;
                private RectangleF plotRect; // Actual data area
                /// <summary>
                /// Pixels per simulated second; for example, a 500 px wide plot gives 50 px per
                /// second.
                /// </summary>
                private float xScale; // Time to Pixels
                private float yScale; // Current (Amps) to Pixels
                /// <summary>
                /// Current at the top edge of the plot: 1.5 times the larger of the inrush limit
                /// and fuse current, with a floor of 5 A.
                /// </summary>
                private float iMaxY; // Top of graph (Current)

                public VisualisorPowerOutput(PictureBox pictureBox, objPowerOutput powerOutput)
                {
                        // Both arguments are required; the timer is started here, so the animation
                        // runs from construction onward.
                        this.pictureBox = pictureBox ?? throw new ArgumentNullException(nameof(pictureBox));
                        this.powerOutput = powerOutput ?? throw new ArgumentNullException(nameof(powerOutput));

                        // Double Buffering
                        var type = pictureBox.GetType();
                        // DoubleBuffered is a protected Control property, so it is reached through
                        // reflection with NonPublic; if the lookup returns null the set is skipped
                        // and painting stays unbuffered.
                        var prop = type.GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                        prop?.SetValue(pictureBox, true);

                        // Init Timer
                        animTimer = new Timer();
                        // With the fast step of 0.06 s per tick a 10 s window takes about 167
                        // ticks (about 5 s of real time); the slow 0.015 s step takes about 667
                        // ticks (about 20 s).
                        animTimer.Interval = 30; // ~33 FPS
                        animTimer.Tick += (s, e) => UpdateSimulation();
                        animTimer.Start();

                        // Bind Paint
                        pictureBox.Paint += (s, e) => DrawGraph(e.Graphics);
                        // The layout depends on the box size, so a resize forces a repaint that
                        // recomputes it.
                        pictureBox.Resize += (s, e) => pictureBox.Invalidate();
                }

                /// <summary>
                /// Restarts at the first scenario with an empty trace; the timer keeps running, so
                /// sampling resumes from time zero on the next tick.
                /// </summary>
                public void Refresh()
                {
                        ResetSimulation();
                        pictureBox.Invalidate();
                }

                private void ResetSimulation()
                {
                        tracePoints.Clear();
                        currentTime = 0f;
                        currentScenario = Scenario.NormalStart; // Start with normal
                }

                /// <summary>
                /// Simulated seconds added per timer tick; only the retry scenario runs four times
                /// slower, so its short pulses stay visible.
                /// </summary>
                private float GetTimeStep()
                {
                        // Retry Logic: Slow motion (realistic visuals)
                        // Others: Faster motion (show completion)

                        if (currentScenario == Scenario.RetryCycle)
                        {
                                return 0.015f; // Sim time per frame (slow)
                        }
                        return 0.06f; // Sim time per frame (fast)
                }

                private void UpdateSimulation()
                {
                        currentTime += GetTimeStep();
                        // At the end of a window the scenario advances and the clock resets, so
                        // the sample taken on this same tick is computed at time 0 of the new
                        // scenario.
                        if (currentTime >= MaxWindowTime)
                        {
                                // Cycle scenarios
                                int next = (int)currentScenario + 1;
                                // After RetryCycle (3), the value 4 is not defined, so the cycle
                                // wraps to NormalStart.
                                if (!Enum.IsDefined(typeof(Scenario), next)) next = 0;
                                currentScenario = (Scenario)next;

                                currentTime = 0;
                                tracePoints.Clear();
                        }

                        // Calculate Current
                        float iSim = CalculateSimulatedCurrent(currentScenario, currentTime);

                        // Add noise
                        if (iSim > 0.1f)
                        {
                                // NextDouble is in [0,1), so the noise lies in [-2.5%, +2.5%) of
                                // the sample; at 10 A that is -0.25 A to just under +0.25 A.
                                // Samples at or below 0.1 A get no noise, so zero stretches stay
                                // flat.
                                float noise = (float)(new Random().NextDouble() - 0.5) * (iSim * 0.05f);
                                iSim += noise;
                        }

                        // One point is added per tick and the list is cleared only on a window
                        // change or Refresh, so it holds at most about 667 points.
                        tracePoints.Add(new PointF(currentTime, iSim));

                        pictureBox.Invalidate();
                }

                // Physics Model
                private float CalculateSimulatedCurrent(Scenario scenario, float t)
                {
                        // Returns amps at simulated time t for the given scenario, reading the
                        // limits live from powerOutput on each call.
                        if (t < TriggerTime) return 0f;

                        // Time since the trigger. Nominal load is half the fuse current with a 1 A
                        // floor; a 10 A fuse gives 5 A.
                        float tRun = t - TriggerTime;

                        // Nominal Load (assumed usage at runtime)
                        float iNominal = Math.Max(1.0f, powerOutput.FuseCurrent * 0.5f);

                        // Start Ramp (Soft Start)
                        float startTime = powerOutput.SoftStartDurationMs / 1000f;
                        // Without soft start, or once its duration has passed, ramp stays 1 and
                        // the full value is returned.
                        float ramp = 1.0f;
                        if (powerOutput.SoftStart && tRun < startTime)
                        {
                                // Linear 0-to-1 ramp; the divisor floor of 0.01 s avoids dividing
                                // by zero. With a 200 ms soft start, tRun 0.05 s gives ramp 0.25.
                                ramp = tRun / Math.Max(0.01f, startTime);
                        }

                        switch (scenario)
                        {
                                case Scenario.NormalStart:
                                        // Just stable run
                                        return iNominal * ramp;

                                case Scenario.InrushEvent:
                                        // Initial spike decaying
                                        float peak = powerOutput.InrushLimit * 0.95f;
                                        // Decay floor of 0.1 s. Because exp(-3) is about 0.05, the
                                        // spike has lost about 95% of its excess over nominal once
                                        // InrushTimerMs has elapsed.
                                        float decay = Math.Max(0.1f, powerOutput.InrushTimerMs / 1000f);
                                        float spikeFactor = (float)Math.Exp(-tRun * (3.0f / decay));
                                        // Peak is 95% of the inrush limit, so the spike stays just
                                        // under the red threshold line; the soft-start ramp scales
                                        // the whole value.
                                        return (iNominal + (peak - iNominal) * spikeFactor) * ramp;

                                case Scenario.FaultTrip:
                                        // Run -> Fault at t_fault
                                        float tFault = 1.5f; // Fault happens 1.5s after trigger
                                        // The fault starts 1.5 s after the trigger, at 2.5 s of
                                        // simulated time.
                                        if (tRun < tFault) return iNominal * ramp; // Normal run

                                        float tFaultRun = tRun - tFault;
                                        // Massive current then drop to 0
                                        float tripPeak = powerOutput.FuseCurrent * 1.5f;
                                        // The trip current of 1.5 times the fuse current is held
                                        // for 0.15 s without the soft-start ramp; after that the
                                        // output reads zero for the rest of the window.
                                        if (tFaultRun < 0.15f) return tripPeak; // Peak before trip
                                        else return 0f; // Tripped

                                case Scenario.RetryCycle:
                                        // Retry wait in seconds, with a 0.2 s floor.
                                        float intervalSec = Math.Max(0.2f, powerOutput.RetryIntervalMs / 1000f);
                                        float cyclePeriod = 0.15f + intervalSec; // fault duration + interval
                                        // Cycle 0 is the first fault, so RetryAttempts retries
                                        // give RetryAttempts + 1 pulses. With a 500 ms wait and 3
                                        // attempts the period is 0.65 s, pulses start at tRun 0,
                                        // 0.65, 1.3 and 1.95 s, and current is zero from 2.6 s.
                                        int cycleIndex = (int)(tRun / cyclePeriod);
                                        
                                        if (cycleIndex > powerOutput.RetryAttempts) return 0f; // Gave up
                                        
                                        float tInCycle = tRun - (cycleIndex * cyclePeriod);
                                        // Each cycle opens with a 0.15 s fault pulse and then
                                        // waits at zero for the rest of the period.
                                        if (tInCycle < 0.15f)
                                        {
                                                // Fault occurring (Very Fast)
                                                float faultRamp = tInCycle / 0.05f;
                                                // The fault current rises over the first 0.05 s,
                                                // then holds at 1.5 times the fuse current.
                                                if (faultRamp > 1) faultRamp = 1.0f;
                                                return powerOutput.FuseCurrent * 1.5f * faultRamp;
                                        }
                                        else
                                        {
                                                return 0f; // Wait
                                        }
                        }

                        // Reached only for a scenario value outside the four handled cases.
                        return 0f;
                }

                // --- Drawing ---

                private void DrawGraph(Graphics g)
                {
                        g.Clear(Color.FromArgb(20, 20, 30));
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                        int pad = 5;
                        // 5 px padding on every side; the plot leaves 40 px on the left for
                        // labels, 30 px at the top for the banner, 10 px on the right and 20 px
                        // below.
                        graphRect = new RectangleF(pad, pad, pictureBox.Width - 2 * pad, pictureBox.Height - 2 * pad);
                        plotRect = new RectangleF(
                            graphRect.X + 40, // Left Axis Labels
                            graphRect.Y + 30,
                            graphRect.Width - 50,
                            graphRect.Height - 50
                        );

                        // Example: a 20 A inrush limit and a 10 A fuse give a 30 A top of scale.
                        iMaxY = Math.Max(powerOutput.InrushLimit, powerOutput.FuseCurrent) * 1.5f;
                        if (iMaxY < 5) iMaxY = 5; // Minimum visual range

                        xScale = plotRect.Width / MaxWindowTime;
                        // A 300 px tall plot with a 30 A top gives 10 px per amp.
                        yScale = plotRect.Height / iMaxY;

                        // Draw Grid
                        DrawGrid(g);

                        // Draw Defaults (Trigger Line etc.)
                        float xTrigger = plotRect.X + TriggerTime * xScale;
                        using (Pen triggerPen = new Pen(Color.Lime, 1))
                        {
                                triggerPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                                g.DrawLine(triggerPen, xTrigger, plotRect.Top, xTrigger, plotRect.Bottom);
                                using (Font f = new Font("Arial", 8, FontStyle.Bold))
                                        g.DrawString("TRIGGER", f, Brushes.Lime, xTrigger + 2, plotRect.Bottom - 20);
                        }

                        // Draw Thresholds
                        DrawThresholds(g);

                        // Draw Trace
                        if (tracePoints.Count > 1)
                        {
                                // Screen y grows downward, so amps are subtracted from the bottom
                                // edge; at 10 px per amp, 5 A sits 50 px above the bottom.
                                // DrawLines needs at least two points, which is why the check
                                // above is there.
                                PointF[] pts = tracePoints.Select(p => new PointF(
                                        plotRect.X + p.X * xScale,
                                        plotRect.Bottom - (p.Y * yScale)
                                )).ToArray();

                                using (Pen p = new Pen(Color.Cyan, 2))
                                        g.DrawLines(p, pts);

                                // Fill area
                                var fillPts = new List<PointF>(pts);
                                // Two points on the baseline close the polygon under the trace;
                                // the 90° gradient fades from semi-transparent cyan at the top of
                                // the plot to transparent at the bottom.
                                fillPts.Add(new PointF(pts.Last().X, plotRect.Bottom));
                                fillPts.Add(new PointF(pts.First().X, plotRect.Bottom));
                                using (Brush b = new System.Drawing.Drawing2D.LinearGradientBrush(plotRect, Color.FromArgb(100, 0, 255, 255), Color.Transparent, 90f))
                                        g.FillPolygon(b, fillPts.ToArray());
                        }

                        // Status Banner
                        DrawStatusOverlay(g);

                        // Axis labels are drawn last so they sit on top of the trace and banner.
                        DrawAxes(g);
                }

                private void DrawThresholds(Graphics g)
                {
                        DrawThresholdLine(powerOutput.InrushLimit, Color.Red, "Inrush Limit");
                        DrawThresholdLine(powerOutput.FuseCurrent, Color.Orange, "Fuse Limit");
                        DrawThresholdLine(powerOutput.MinCurrent, Color.Gray, "Min Load");

                        void DrawThresholdLine(float val, Color c, string label)
                        {
                                // Clamped to the plot edges so an out-of-range value, such as a
                                // MinCurrent above the scale, still shows as a line at the
                                // boundary. Its label is placed 80 px left of the right edge and
                                // 13 px above the line.
                                float y = plotRect.Bottom - (val * yScale);
                                if (y < plotRect.Top) y = plotRect.Top;
                                if (y > plotRect.Bottom) y = plotRect.Bottom;
                                using (Pen p = new Pen(c, 1))
                                {
                                        p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                                        g.DrawLine(p, plotRect.Left, y, plotRect.Right, y);
                                }
                                using (Font f = new Font("Arial", 7))
                                using (Brush b = new SolidBrush(c))
                                        g.DrawString($"{label} ({val:0.#}A)", f, b, plotRect.Right - 80, y - 13);
                        }
                }

                private void DrawStatusOverlay(Graphics g)
                {
                        string title = "";
                        string sub = "";
                        Color titleCol = Color.White;

                        // Banner text and colour follow the active scenario; the inrush and retry
                        // subtitles show the configured values.
                        switch (currentScenario)
                        {
                                case Scenario.NormalStart:
                                        title = "DEMO 1: NORMAL START (FAST)";
                                        sub = "0A -> Trigger -> Ramp to nominal.";
                                        titleCol = Color.LimeGreen;
                                        break;
                                case Scenario.InrushEvent:
                                        title = "DEMO 2: INRUSH SPIKE (FAST)";
                                        sub = $"Spike < Inrush Limit ({powerOutput.InrushLimit}A) allowed.";
                                        titleCol = Color.Yellow;
                                        break;
                                case Scenario.FaultTrip:
                                        title = "DEMO 3: FAULT TRIP (FAST)";
                                        sub = "Run -> Short Circuit -> Trip.";
                                        titleCol = Color.Red;
                                        break;
                                case Scenario.RetryCycle:
                                        title = "DEMO 4: AUTO-RETRY (SLOW)";
                                        sub = $"Attempts: {powerOutput.RetryAttempts}. Wait: {powerOutput.RetryIntervalMs}ms.";
                                        titleCol = Color.Cyan;
                                        break;
                        }

                        var bannerRect = new RectangleF(graphRect.X, graphRect.Y, graphRect.Width, 25);

                        using (Brush bgB = new SolidBrush(Color.FromArgb(200, 0, 0, 0)))
                                g.FillRectangle(bgB, bannerRect);

                        using (Font f = new Font("Segoe UI", 9, FontStyle.Bold))
                        using (Font f2 = new Font("Segoe UI", 9, FontStyle.Regular))
                        {
                                g.DrawString(title, f, new SolidBrush(titleCol), bannerRect.X + 5, bannerRect.Y + 4);
                                var s1 = g.MeasureString(title, f);
                                // The subtitle starts after the measured title width, leaving a 10
                                // px gap.
                                g.DrawString(sub, f2, Brushes.LightGray, bannerRect.X + 15 + s1.Width, bannerRect.Y + 4);
                        }

                        // Progress Bar
                        float progress = currentTime / MaxWindowTime;
                        // A 2 px bar along the banner's bottom edge, with width in proportion to
                        // elapsed window time; 4 s fills 40%.
                        g.FillRectangle(new SolidBrush(titleCol), bannerRect.X, bannerRect.Bottom - 2, bannerRect.Width * progress, 2);
                }

                private void DrawGrid(Graphics g)
                {
                        using (Pen p = new Pen(Color.FromArgb(50, 80, 100)))
                        {
                                // Horizontal (Current)
                                for (int i = 0; i <= 5; i++)
                                {
                                        // Five bands, each worth iMaxY / 5 amps.
                                        float y = plotRect.Top + (plotRect.Height / 5f) * i;
                                        g.DrawLine(p, plotRect.Left, y, plotRect.Right, y);
                                }
                                // Vertical (Time)
                                for (int i = 0; i <= 10; i++)
                                {
                                        // Eleven lines spaced at plot width / MaxWindowTime, so
                                        // with a 10 s window there is one line per second.
                                        float x = plotRect.Left + (plotRect.Width / MaxWindowTime) * i;
                                        g.DrawLine(p, x, plotRect.Top, x, plotRect.Bottom);
                                }
                        }
                }

                private void DrawAxes(Graphics g)
                {
                        using (Font f = new Font("Arial", 8))
                        using (Brush b = new SolidBrush(Color.White))
                        {
                                // The top label shows iMaxY rounded to whole amps.
                                g.DrawString($"{iMaxY:0}A", f, b, graphRect.Left, plotRect.Top - 5);
                                g.DrawString($"0A", f, b, graphRect.Left + 10, plotRect.Bottom - 5);
                                g.DrawString("Time (10s)", f, Brushes.Gray, plotRect.X + plotRect.Width / 2 - 20, plotRect.Bottom + 5);
                        }
                }
        }
}
