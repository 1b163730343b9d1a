/*
 * A WinForms control that plots live values from output links as scrolling line traces, stacked in
 * one equal-height row per channel group. A 33 ms timer samples every SimpleLoggerChannel and
 * repaints, and OnPaint redraws everything from channelGroups on each pass. GetCurrentEndTime is
 * the one place that picks the right edge of the time window (user-chosen, stopped, paused or
 * now), and painting, markers, zoom and drag all map between pixels and time through it. Pausing
 * unlocks mouse drag and zoom anchored at the cursor, and up to two markers show interpolated
 * values and their differences. Layouts are saved as JSON per unit id and rebound to repository
 * objects by id, then by name.
 */
using EVLAZA.Core;
using EVLAZA.PDMObjects;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;

namespace EVLAZA.UI.Logger
{
	/// <summary>
	/// Groups and channels can be added from outside or loaded from a layout, but only
	/// SimpleLoggerChannel instances are fed by the timer; other LoggerChannel types are drawn from
	/// whatever data they already hold.
	/// </summary>
	public class cnVisualLogger : UserControl
	{
		/// <summary>
		/// Line colors handed out in turn through colorIndex modulo the palette size, so with ten
		/// entries the eleventh channel added gets the first color again.
		/// </summary>
		public static readonly List<Color> modernPalette = new List<Color>
		{
			Color.FromArgb(52, 152, 219),  // Peter River (blue)
            Color.FromArgb(231, 76, 60),   // Alizarin (red)
            Color.FromArgb(46, 204, 113),  // Emerald (green)
            Color.FromArgb(155, 89, 182),  // Amethyst (purple)
            Color.FromArgb(241, 196, 15),  // Sunflower (yellow)
            Color.FromArgb(26, 188, 156),  // Turquoise (cyan)
            Color.FromArgb(230, 126, 34),  // Carrot (orange)
            Color.FromArgb(149, 165, 166), // Silver (light gray)
            Color.FromArgb(192, 57, 43),   // Pomegranate (dark red)
            Color.FromArgb(22, 160, 133),  // Green Sea (dark teal)
		};

		// Public access to channel groups
		public List<ChannelGroup> GetChannelGroups() => channelGroups;

		private System.Windows.Forms.Timer? updateTimer;
		/// <summary>
		/// Row order here is drawing order: row i spans from i * (Height / Count) down one row
		/// height, and GetHoveredChannel relies on the same division to map a mouse point back to a
		/// group.
		/// </summary>
		private List<ChannelGroup> channelGroups = new List<ChannelGroup>();
		private bool displayPaused = false; // Tracks if display is frozen
		private DateTime pauseTime; // Time of last update
		/// <summary>
		/// When set, this overrides every other source of the window end in GetCurrentEndTime;
		/// drag, zoom while paused and NavigateToTime set it, and only ResumeDisplay clears it.
		/// </summary>
		private DateTime? displayEndTime; // Controlled by slider
		/// <summary>
		/// Read only while loggerStopped is true, and only when no user-chosen end time was set at
		/// the moment of stopping.
		/// </summary>
		private DateTime? stoppedEndTime = null; // Holds the timestamp when the logger was stopped

		private PointF? mousePosition; // Mouse position for crosshair
		/// <summary>
		/// Passed to every SimpleLoggerChannel this control creates, as the number of samples it
		/// keeps.
		/// </summary>
		private readonly int bufferCapacity; // Fixed buffer size (e.g., number of data points)
		/// <summary>
		/// Holds at most two entries, in insertion order; AddMarker_Click drops the oldest when a
		/// third is added, and DrawHistograms shows differences only when exactly two exist.
		/// </summary>
		private readonly List<DateTime> markerTimes = new List<DateTime>(); // List of marker timestamps
		private ContextMenuStrip? contextMenu; // Context menu
		private PointF? contextMenuPosition; // Position where menu was opened
		private ToolStripMenuItem? removeMarkerItem; // Menu item for removal
		private ToolStripMenuItem? pauseToggleMenuItem; // Option item for adding markers during run mode
		private ToolStripMenuItem? removeChannelItem; // Option item for removing channel during run mode

		private const float MinTimeWindowSeconds = 1f;
		private const float MaxTimeWindowSeconds = 300f; // Arbitrary max; adjust as needed
		private const float ZoomFactor = 0.1f; // 10% change per wheel step
		/// <summary>
		/// Width of the visible window in seconds; every pixel-to-time mapping divides by this, so
		/// it must stay within MinTimeWindowSeconds..MaxTimeWindowSeconds.
		/// </summary>
		private float timeWindowSeconds = 30f; // Current zoom level (time window duration)
		/// <summary>
		/// Set on every mouse move and when the context menu opens; DrawChannelGroup highlights
		/// this label and RemoveChannel_Click removes this pair.
		/// </summary>
		private (ChannelGroup group, LoggerChannel channel)? hoveredChannel = null; // Tracks the hovered channel
		

		/// <summary>
		/// Drag state exists only while the display is paused: MouseDown starts it, MouseMove
		/// shifts displayEndTime relative to dragStartEndTime, and MouseUp clears it.
		/// </summary>
		bool isDragging = false;
		PointF? dragStartPosition = null;
		DateTime dragStartEndTime;

		// Caching for grid bitmaps
		private readonly Dictionary<Size, Bitmap> gridCache = new();

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Time window seconds property
		/// </summary>
		public float TimeWindowSeconds
		{
			// Values at or below zero are rejected outright; anything else is clamped, so 0.5
			// becomes 1 and 500 becomes 300.
			get => timeWindowSeconds;
			set
			{
				if (value <= 0) throw new ArgumentException("Time window must be positive.");
				timeWindowSeconds = Math.Max(MinTimeWindowSeconds, Math.Min(MaxTimeWindowSeconds, value));
				// Repaint so the new window width takes effect on the next paint without waiting
				// for a timer tick.
				Invalidate(); // Trigger repaint on change
			}
		}
		// for real time logging pane
		private System.Windows.Forms.Timer? realTimeLoggerTimer;
		// Color index for cycling through the palette
		private int colorIndex = 0;

		// private to mark logger as stopped when system stops (used for change of color control, if desired)
		private bool loggerStopped = false;

		/// <summary>
		/// Uses the default buffer of 1000 samples per channel.
		/// </summary>
		public cnVisualLogger() : this(1000)
		{
		}

		/// <summary>
		/// New: Constructor allowing bufferCapacity override, while keeping existing non-GUI constructor unchanged.
		/// </summary>
		/// <param name="bufferCapacity"> Buffer size in max number of data points. </param>
		/// <exception cref="ArgumentException"></exception>
		public cnVisualLogger(int bufferCapacity = 1000)
        {
            // The capacity must be set before any channel is created, because every
            // SimpleLoggerChannel built later reads it.
            if (bufferCapacity <= 0) throw new ArgumentException("Buffer capacity must be positive.");
            this.bufferCapacity = bufferCapacity;

            InitializeComponent();
            // Double buffering keeps the full repaint, done about 30 times a second, from
            // flickering.
            DoubleBuffered = true;

            // Setup context menu
            contextMenu = new ContextMenuStrip();
            var addMarkerItem = new ToolStripMenuItem("Add Marker", null, AddMarker_Click);
            removeMarkerItem = new ToolStripMenuItem("Remove Marker", null, RemoveMarker_Click);
            contextMenu.Items.Add(addMarkerItem);
            contextMenu.Items.Add(removeMarkerItem);
            contextMenu.Items.Add(new ToolStripSeparator());
            pauseToggleMenuItem = new ToolStripMenuItem("Pause Updates", null, TogglePause);
            contextMenu.Items.Add(pauseToggleMenuItem);
            removeChannelItem = new ToolStripMenuItem("Remove Channel", null, RemoveChannel_Click);
            contextMenu.Items.Add(removeChannelItem);

            var manageGroupsItem = new ToolStripMenuItem("Manage Groups", null, ShowChannelManager);
            contextMenu.Items.Add(manageGroupsItem);

            // Update context menu opening to set position and state
            contextMenu.Opening += (s, e) =>
            {
                contextMenuPosition = PointToClient(Control.MousePosition);
                bool markerExists = false;
                if (contextMenuPosition.HasValue)
                {
                    // Rebuilds the same window that was last painted so that marker pixel
                    // positions match what is on screen.
                    var endTime = GetCurrentEndTime(); // Consistent timeline
                    var startTime = endTime.AddSeconds(-timeWindowSeconds);
                    var totalSeconds = (float)(endTime - startTime).TotalSeconds;
                    // Check if a marker exists near the click (within 10px tolerance)
                    markerExists = markerTimes.Any(markerTime => Math.Abs((float)(markerTime - startTime).TotalSeconds / totalSeconds * Width - contextMenuPosition.Value.X) <= 10);
                }
                // A marker counts as removable when its x position, computed as (markerTime -
                // start) / window * Width, lies within 10 pixels of the right-click, the same
                // tolerance that RemoveMarker_Click uses.
                removeMarkerItem.Enabled = markerExists;
                
                // For channel removal
                hoveredChannel = GetHoveredChannel(Point.Round(contextMenuPosition.Value));
                // Remove Channel appears only when the right-click landed on a channel label,
                // since RemoveChannel_Click acts on hoveredChannel.
                removeChannelItem.Visible = hoveredChannel != null;
            };
            ContextMenuStrip = contextMenu;

			// Sampling and repainting share this one UI-thread timer; it stays idle until
			// StartRealTimeLoggingFromSystem is called.
			realTimeLoggerTimer = new()
			{
				Interval = 33 // Update rate: for approximately 30 updates per second (30 FPS)
			};
			realTimeLoggerTimer.Tick += RealTimeLoggerTimer_Tick;

			// The list is already empty here; this leaves the control with no rows until groups
			// are added or a layout is loaded.
			channelGroups.Clear();

            MouseMove += (s, e) =>
            {
                mousePosition = (PointF)e.Location;
                // Hover detection runs on every move so the label highlight follows the mouse even
                // while not dragging.
                hoveredChannel = GetHoveredChannel(e.Location); // Update hovered channel for highlight
                // Dragging pans only a paused display; live updates would otherwise move the end
                // time straight back to now.
                if (isDragging && displayPaused && dragStartPosition != null)
                {
                    // Calculate time shift based on horizontal drag
                    float dx = e.Location.X - dragStartPosition.Value.X;
                    var endTime = GetCurrentEndTime();
                    var startTime = endTime.AddSeconds(-timeWindowSeconds);
                    float totalSeconds = (float)(endTime - startTime).TotalSeconds;
                    // Example: a 30 s window at Width 600 gives 0.05 s per pixel, so dragging 100
                    // px to the right moves the end 5 s earlier.
                    float secondsPerPixel = totalSeconds / Width;
                    float timeShift = dx * secondsPerPixel;
                    // The shift is applied to the end time captured at MouseDown, not to the
                    // current one, so repeated move events do not add up.
                    DateTime newEnd = dragStartEndTime.AddSeconds(-timeShift);
                    displayEndTime = newEnd;
                    // pauseTime is kept equal to the new end so GetCurrentEndTime stays consistent
                    // if displayEndTime is later cleared while still paused.
                    pauseTime = newEnd; // Sync pause time
                    Invalidate();
                }
                else
                {
                    Invalidate(); // Refresh for interactivity
                }
            };

             MouseLeave += (s, e) =>
             {
                 mousePosition = null; // Clear on mouse leave
                 Invalidate();
             };

            MouseDown += (s, e) =>
            {
                // Only a left press on a paused display starts a drag; the right button is left
                // for the context menu.
                if (e.Button == MouseButtons.Left && displayPaused)
                {
                    isDragging = true;
                    dragStartPosition = (PointF)e.Location;
                    dragStartEndTime = GetCurrentEndTime();
                }
            };

            MouseUp += (s, e) =>
            {
                if (e.Button == MouseButtons.Left)
                {
                    isDragging = false;
                    dragStartPosition = null;
                }
            };


			MouseWheel += (s, e) =>
            {
                // Zooming needs a cursor position inside the control to anchor on; without one the
                // wheel is ignored.
                if (!mousePosition.HasValue) return;

                // Step 1: Calculate current timeline
                var endTime = GetCurrentEndTime();
                var startTime = endTime.AddSeconds(-timeWindowSeconds);
                var totalSeconds = (float)(endTime - startTime).TotalSeconds;

                // Step 2: Map mouse X to a timestamp
                // map mouse x position to absolute time, reference for zooming
                float xFraction = mousePosition.Value.X / Width;
                // Converts the cursor's fraction of the width into seconds from the window start,
                // for example x 300 of 600 in a 30 s window is 15 s in.
                float mouseSeconds = xFraction * totalSeconds;
                DateTime mouseTime = startTime.AddSeconds(mouseSeconds);

                // Step 3: Zoom in or out
                float zoomStep = e.Delta > 0 ? -ZoomFactor : ZoomFactor;
                // Each wheel notch scales the window by 10 percent: scrolling up shrinks 30 s to
                // 27 s, scrolling down grows it to 33 s.
                float newTimeWindow = timeWindowSeconds * (1 + zoomStep);
                newTimeWindow = Math.Max(MinTimeWindowSeconds, Math.Min(MaxTimeWindowSeconds, newTimeWindow)); // Clamp

                // While live, only the width changes and the right edge stays at now; while
                // paused, the end is moved so the time under the cursor stays put.
                if (displayPaused)
                {
                    // Step 4: Rebase the view so the mouseTime remains at the same screen position
                    float zoomedXIfSameTime = (mousePosition.Value.X / Width) * newTimeWindow;
                    // Example: end T, 30 s window, cursor at half width, so mouseTime is T-15;
                    // zooming to 27 s gives end T-15+27-13.5 = T-1.5, start T-28.5, and T-15 is
                    // again at half width.
                    DateTime newEnd = mouseTime.AddSeconds(newTimeWindow - zoomedXIfSameTime);

                    displayEndTime = newEnd;
                    // pauseTime follows the new end so resuming or clearing displayEndTime does
                    // not jump to a different time.
                    pauseTime = newEnd;   // once updates resume, avoid jump to latest time
                    timeWindowSeconds = newTimeWindow;                    
                }
                else
                {
                    timeWindowSeconds = newTimeWindow;
                }

                Invalidate();
            };

			Invalidate(); // Initial draw

		}

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Cached grid bitmaps are keyed by row size, which changes with the control size, so
            // old entries are dropped.
            gridCache.Clear(); // Clear cache to force recreation
        }

		/// <summary>
		/// Launch channel manager
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShowChannelManager(object sender, EventArgs e)
		{
			// The dialog receives the same list instance that is drawn here, so any change it
			// makes applies directly; repainting afterwards shows the result.
			using (var frm = new LoggerGroupsManagement(channelGroups))
			{
				frm.ShowDialog();
			}
			Invalidate();
		}

		/// <summary>
		/// Method to clear all contained channel groups
		/// </summary>
		public void ClearAll()
        {
                // Markers, zoom and pause state are kept; only the rows go away.
                channelGroups.Clear();
                Invalidate(); // Needed to resize maximum attainable height of all channels, regardless of shown                                
        }

        /// <summary>
        /// Track the hovered channel
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        private (ChannelGroup group, LoggerChannel channel)? GetHoveredChannel(Point location)
        {
            // Returning early also avoids dividing Height by a zero group count.
            if (channelGroups.Count == 0) return null;

            // Integer division, matching DrawHistograms, so hit testing and drawing agree on row
            // bounds.
            int rowHeight = Height / channelGroups.Count;
            for (int rowIndex = 0; rowIndex < channelGroups.Count; rowIndex++)
            {
                var group = channelGroups[rowIndex];
                var rect = new Rectangle(0, rowIndex * rowHeight, Width, rowHeight);
                if (rect.Contains(location))
                {
                    // The font and line spacing must stay the same as in DrawChannelGroup, or
                    // hover hits would not line up with the drawn labels.
                    using (var font = new Font("Arial", 8, FontStyle.Regular))
                    using (var g = CreateGraphics())
                    {
                        float lineHeight = font.GetHeight(g);
                        // Skips the group-name line at the top of the row: the first channel label
                        // begins one line height plus 2 px below the row top.
                        float topMargin = 2 + lineHeight;
                        for (int i = 0; i < group.Channels.Count; i++)
                        {
                            float x = rect.Left + 20;
                            // The hit box for each label starts 20 px in, where the label text
                            // starts, and reaches to the right edge of the control.
                            float y = rect.Top + topMargin + i * lineHeight;
                            var textBounds = new RectangleF(x, y, Width - x, lineHeight);
                            if (textBounds.Contains(location))
                            {
                                return (group, group.Channels[i]);
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Grab channel definition as PDM currently uses them
        /// </summary>
        /// <returns></returns>
        public IEnumerable<(int ObjId, int LinkId, string Group)> GetChannelDefinitions()
        {
            // Evaluated lazily, so the result reflects channelGroups at the moment of enumeration,
            // and changing the groups during enumeration fails.
            foreach (var chGroup in channelGroups)
                foreach (var ch in chGroup.Channels)
                {
                    // Channels without both a source object and a source link cannot be described
                    // by id and are left out.
                    if (ch.SourceObject != null && ch.SourceLink != null)
                        yield return (ch.SourceObject.ObjectID, ch.SourceLink.OutputLinkID, chGroup.Name);
                }
        }

        /// <summary>
        /// Toggle pausing mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TogglePause(object sender, EventArgs e)
        {
            // Only this path updates the menu text; the public pause methods change the state
            // without touching it.
            if (displayPaused)
            {
                ResumeDisplay();
                pauseToggleMenuItem.Text = "Pause Updates";
            }
            else
            {
                PauseDisplay();
                pauseToggleMenuItem.Text = "Resume Updates";
            }
        }

        /// <summary>
        /// Pause logger display
        /// </summary>
		public void PauseDisplay()
		{
			// Records the moment of pausing as the frozen end; an existing displayEndTime, if any,
			// still takes precedence in GetCurrentEndTime.
			displayPaused = true;
			pauseTime = DateTime.UtcNow;
			Invalidate();
		}

        /// <summary>
        /// Resume logger display
        /// </summary>
		public void ResumeDisplay()
		{
			displayPaused = false;
			// Clearing the user-chosen end lets GetCurrentEndTime fall back to now, or to the
			// stopped time if logging was stopped.
			displayEndTime = null;
			Invalidate();
		}

		/// <summary>
		/// Navigate to time, used when user scrolls in a paused logger
		/// </summary>
		/// <param name="targetTime"></param>
		public void NavigateToTime(DateTime targetTime)
		{
			// Navigation implies a paused display, since a live one would override the target on
			// the next tick.
			displayPaused = true;
			displayEndTime = targetTime;
			pauseTime = targetTime;
			Invalidate();
		}

		/// <summary>
		/// Add a group to the logger from object name, mainly used by PDM system to externally check.
		/// </summary>
		/// <param name="groupName"></param>
		/// <exception cref="ArgumentException"></exception>
		public void AddGroup(string groupName)
        {
            if (string.IsNullOrWhiteSpace(groupName)) throw new ArgumentException("Group name cannot be empty.");
            // Names are compared with ordinal equality, so groups differing only in case are both
            // allowed.
            if (channelGroups.Any(g => g.Name == groupName)) throw new ArgumentException($"Group '{groupName}' already exists.");

            channelGroups.Add(new ChannelGroup(groupName));
            Invalidate();
        }

        /// <summary>
        /// Add a channel to a group (must be called after AddGroup)
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="channel"></param>
        /// <exception cref="ArgumentException"></exception>
        public void AddChannelToGroup(string groupName, LoggerChannel channel)
        {
            // Throws instead of creating the group, so callers must add the group first; the same
            // channel may be added more than once.
            var group = channelGroups.FirstOrDefault(g => g.Name == groupName);
            if (group == null) throw new ArgumentException($"Group '{groupName}' does not exist. Create it first with AddGroup.");

            group.Channels.Add(channel);
            Invalidate();
        }

        /// <summary>
        /// Flag to set an explicit flag for pausing all updates, mainly used by PDM interface
        /// </summary>
        /// <param name="shouldPause"></param>
        public void PauseUpdates(bool shouldPause)
        {
            // Routes to the same methods as the context menu toggle, so both leave the same state.
            if (shouldPause)
                PauseDisplay();
            else
                ResumeDisplay();
        }

        // Override OnPaint to draw the histograms
        protected override void OnPaint(PaintEventArgs e)
        {
            // The traces are drawn first so the offline overlay, when shown, covers them.
            base.OnPaint(e);
            DrawHistograms(e.Graphics);

            // Show system offline overlay if logger stopped, all controls not functional
            if (loggerStopped)
            {
                // A semi-transparent dark fill dims the plot while still letting the frozen traces
                // show through.
                using (SolidBrush overlayBrush = new SolidBrush(Color.FromArgb(160, 50, 50, 50)))
                {
                    e.Graphics.FillRectangle(overlayBrush, ClientRectangle);
                }

                using (Font font = new Font("Segoe UI", 20, FontStyle.Bold))
                using (SolidBrush brush = new SolidBrush(Color.White))
                {
                    string msg = "SYSTEM OFFLINE";
                    SizeF size = e.Graphics.MeasureString(msg, font);
                    // Centers the text by measuring it with the same font it is drawn with.
                    float x = (Width - size.Width) / 2;
                    float y = (Height - size.Height) / 2;
                    e.Graphics.DrawString(msg, font, brush, x, y);
                }
            }

        }

        private void AddMarker_Click(object sender, EventArgs e)
        {
            // The position comes from the last Opening event of the context menu, not from the
            // current mouse location.
            if (!contextMenuPosition.HasValue) return;

            // Map click position to live timeline
            var endTime = GetCurrentEndTime();
            var startTime = endTime.AddSeconds(-timeWindowSeconds);
            var totalSeconds = (float)(endTime - startTime).TotalSeconds;
            // Maps the click to a time, for example x 150 of 600 in a 30 s window is 7.5 s after
            // the start.
            var markerTime = startTime.AddSeconds((contextMenuPosition.Value.X / Width) * totalSeconds);

            // The list holds at most two markers; a third removes the oldest at index 0 before
            // adding, so the newest pair is always the one measured.
            if (markerTimes.Count < 2)
            {
                markerTimes.Add(markerTime);
            }
            else
            {
                markerTimes.RemoveAt(0);
                markerTimes.Add(markerTime);
            }
            Invalidate();
        }

        private void RemoveMarker_Click(object sender, EventArgs e)
        {
            if (!contextMenuPosition.HasValue) return;

            // Map click position to live timeline
            var endTime = GetCurrentEndTime();
            var startTime = endTime.AddSeconds(-timeWindowSeconds);
            var totalSeconds = (float)(endTime - startTime).TotalSeconds;

            DateTime? markerToRemove = null;
            // When markers lie within 10 px of the click, the one nearest the click is removed,
            // and only that one.
            float minDistance = float.MaxValue;

            foreach (var markerTime in markerTimes)
            {
                float markerX = (float)((markerTime - startTime).TotalSeconds / totalSeconds) * Width;
                float distance = Math.Abs(markerX - contextMenuPosition.Value.X);
                if (distance <= 10 && distance < minDistance)
                {
                    minDistance = distance;
                    markerToRemove = markerTime;
                }
            }

            if (markerToRemove.HasValue)
            {
                // Removes by value, so the first entry with that exact timestamp goes.
                markerTimes.Remove(markerToRemove.Value);
                Invalidate();
            }
        }

        // Replaced core drawing functions
        private void DrawHistograms(Graphics g)
        {
            // Clearing to black on every paint means nothing from the previous frame remains; the
            // order below sets layering, with the crosshair drawn last on top.
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality; // Improves lines and fonts
            g.Clear(System.Drawing.Color.Black);

            if (channelGroups.Count == 0) return;

            // Rows share the height equally; any remainder pixels from the integer division stay
            // unused at the bottom.
            int rowHeight = Height / channelGroups.Count;
            // One end time is taken for the whole frame so that rows, axis, markers and
            // differences all use the same window.
            DateTime latest = GetCurrentEndTime();    // Use frozen time if paused
            DateTime start = latest.AddSeconds(-timeWindowSeconds);

            for (int rowIndex = 0; rowIndex < channelGroups.Count; rowIndex++)
            {
                var group = channelGroups[rowIndex];
                var rect = new System.Drawing.Rectangle(0, rowIndex * rowHeight, Width, rowHeight);

                // The dashed divider after this call is drawn at the bottom of every row but the
                // last.
                DrawChannelGroup(g, group, rect, start, latest);

                // Draw divider above each row except the first
                if (rowIndex < channelGroups.Count - 1)
                {
                    using (var dividerPen = new Pen(System.Drawing.Color.Gray, 1) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
                    {
                        int y = (rowIndex + 1) * rowHeight;
                        g.DrawLine(dividerPen, 1, y, Width - 1, y); // Full-width divider
                    }
                }
            }
            // The time axis is drawn across the bottom of the whole control, over the last row,
            // not inside each row.
            DrawTimeAxis(g, start, latest);

            // Draw markers and differences
            foreach (var markerTime in markerTimes)
            {
                float totalSeconds = (float)(latest - start).TotalSeconds;
                // Markers outside the current window are kept in the list but not drawn.
                if (markerTime < start || markerTime > latest) continue;
                float x = (float)((markerTime - start).TotalSeconds / totalSeconds) * Width;
                DrawMarker(g, x, markerTime, start, latest);
            }

            // Draw marker differences
            if (markerTimes.Count == 2)
            {
                // Both markers must map inside 0..Width, so the difference box appears only while
                // both are visible.
                float totalSeconds = (float)(latest - start).TotalSeconds;
                float x1 = (float)((markerTimes[0] - start).TotalSeconds / totalSeconds) * Width;
                float x2 = (float)((markerTimes[1] - start).TotalSeconds / totalSeconds) * Width;
                if (x1 >= 0 && x1 <= Width && x2 >= 0 && x2 <= Width)
                    DrawMarkerDifferences(g, x1, x2, start, latest);
            }

            // Draw crosshair
            if (mousePosition.HasValue)
            {
                // The crosshair and its value boxes are drawn last so they sit on top of the
                // traces and the markers.
                DrawCrosshair(g, mousePosition.Value);
            }
        }

        /// <summary>
        /// Draws the horizontal grid lines for one row from a bitmap cached per row size, so the
        /// dashed lines are rendered once per size rather than on every paint.
        /// </summary>
        private void DrawGrid(Graphics g, System.Drawing.Rectangle rect, float topMargin, float bottomMargin, int numGridLines)
        {
            // A row too small to hold pixels has no bitmap to create or draw.
            if (rect.Width <= 0 || rect.Height <= 0)
                return; // Skip re-drawing 

            // Retrieve cached bitmap, if any
            var key = new Size(rect.Width, rect.Height);
            if (!gridCache.TryGetValue(key, out var cachedBitmap) ||
                cachedBitmap.Width != rect.Width || cachedBitmap.Height != rect.Height)
            {
                cachedBitmap?.Dispose();
                // The bitmap is cleared to transparent so the row background drawn before it shows
                // through.
                cachedBitmap = new Bitmap(rect.Width, rect.Height);
                using (var cacheGraphics = Graphics.FromImage(cachedBitmap))
                {
                    cacheGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                    cacheGraphics.Clear(Color.Transparent);
                    using (var gridPen = new Pen(Color.FromArgb(50, 255, 255, 255), 1) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
                    {
                        float gridHeight = rect.Height - topMargin - bottomMargin;
                        if (gridHeight > 0)
                        {
                            // With numGridLines 4 this draws 6 lines, i from 0 to 5, spaced
                            // gridHeight/5 apart, from the bottom of the plot area at i 0 up to
                            // its top at i 5.
                            for (int i = 0; i <= numGridLines + 1; i++)
                            {
                                // Coordinates are local to the bitmap; the row offset is added
                                // only when it is blitted at rect.Left, rect.Top.
                                float y = topMargin + (gridHeight - i * gridHeight / (numGridLines + 1));
                                float y_local = y; // Local y in cacheGraphics coordinates
                                cacheGraphics.DrawLine(gridPen, 0, y_local, rect.Width, y_local);
                            }
                        }
                    }
                }
                // Rows of equal size reuse this bitmap, which is valid because the margins and
                // line count passed in are the same for every row.
                gridCache[key] = cachedBitmap;
            }

            // Blit the cached bitmap to the main graphics
            g.DrawImageUnscaled(cachedBitmap, rect.Left, rect.Top);
        }

        private static void GetChannelEffectiveScale(LoggerChannel chan, out float minValue, out float maxValue)
        {
            // Auto-scaled channels use their observed range; AutoMin left at float.MaxValue or
            // AutoMax left at float.MinValue, or NaN, counts as not yet observed and falls back to
            // the fixed limit.
            if (chan.UseAutoScale)
            {
                minValue = chan.AutoMin;
                if (minValue == float.MaxValue || float.IsNaN(minValue)) minValue = chan.MinValue;
                maxValue = chan.AutoMax;
                if (maxValue == float.MinValue || float.IsNaN(maxValue)) maxValue = chan.MaxValue;
            }
            else
            {
                minValue = chan.MinValue;
                maxValue = chan.MaxValue;
            }
            // A zero-width range is widened to 1 so callers can divide by it: min 5 and max 5 give
            // 5..6.
            if (Math.Abs(maxValue - minValue) < 1e-6f) maxValue = minValue + 1;
        }

        private void DrawChannelGroup(Graphics g, ChannelGroup group, System.Drawing.Rectangle rect, DateTime start, DateTime end)
        {
            // A group with no channels draws nothing at all, not even its background, grid or
            // name.
            if (group.Channels.Count == 0) return;

            float topMargin = 5;
            float bottomMargin = 5;
            float adjustedHeight = rect.Height - topMargin - bottomMargin;
            // The 5 px margins top and bottom leave the plot area; rows shorter than 10 px are
            // skipped.
            if (adjustedHeight <= 0) return; // Avoid division by zero or negative height

            using (var brush = new SolidBrush(Color.FromArgb(20, 255, 255, 255)))
            {
                g.FillRectangle(brush, rect);
                DrawGrid(g, rect, topMargin, bottomMargin, 4);

                using (var font = new Font("Arial", 8))
                using (var whiteBrush = new SolidBrush(Color.White))
                {
                    for (int channelIndex = 0; channelIndex < group.Channels.Count; channelIndex++)
                    {
                        var chan = group.Channels[channelIndex];
                        // Keeps only samples from the window start onward; at least two points are
                        // needed to draw a polyline.
                        var pts = chan.DataPoints.Where(p => p.time >= start).ToList();
                        if (pts.Count < 2) continue;

                        GetChannelEffectiveScale(chan, out float minValue, out float maxValue);
                        float range = maxValue - minValue;

                        PointF[] polygonPts = pts.Select(p =>
                        {
                            // x is the sample's fraction of the window times the row width, and y
                            // is inverted so larger values sit higher, for example with scale
                            // 0..100 and adjustedHeight 90, a value of 25 lands 67.5 px below the
                            // plot-area top.
                            float dataPointSeconds = (float)(p.time - start).TotalSeconds;
                            float totalSeconds = (float)(end - start).TotalSeconds;
                            float x = (dataPointSeconds / totalSeconds) * rect.Width;
                            float normalizedValue = (p.value - minValue) / range;
                            float y = rect.Top + topMargin + (adjustedHeight - normalizedValue * adjustedHeight);
                            return new PointF(rect.Left + x, y);
                        }).ToArray();

                        // No per-channel or extra grid lines drawn here!
                        bool isStale = chan.IsStale(DateTime.UtcNow);
                        // The trace color comes from the channel's stale check at the current
                        // wall-clock time, so a paused display can still change color.
                        using (Pen staleOrNormalPen = new Pen(isStale ? chan.StaleColor : chan.NormalColor, 2))
                        {
                            g.DrawLines(staleOrNormalPen, polygonPts);
                        }
					}

                    float lineHeight = font.GetHeight(g);
                    // The group name is drawn at the row top, and channel labels start one line
                    // below it; GetHoveredChannel assumes this layout.
                    g.DrawString(group.Name, font, whiteBrush, rect.Left + 5, rect.Top + 2);

                    float topMarginChannelName = 2 + lineHeight;
                    for (int i = 0; i < group.Channels.Count; i++)
                    {
                        var chan = group.Channels[i];
                        // Each channel gets one line: a short stroke in its color at x 5 to 15,
                        // then the name and unit starting at x 20.
                        float y = rect.Top + topMarginChannelName + i * lineHeight;
                        string label = $"{chan.ChannelName} ({chan.UnitName})";
                        SizeF labelSize = g.MeasureString(label, font);
                        RectangleF textBounds = new RectangleF(
                            rect.Left + 20,
                            y,
                            labelSize.Width,
                            labelSize.Height
                        );

                        // Highlight hovered channel
                        if (hoveredChannel?.group == group && hoveredChannel?.channel == chan)
                        {
                            using (var highlightBrush = new SolidBrush(Color.FromArgb(60, Color.Yellow)))
                            {
                                g.FillRectangle(highlightBrush, textBounds);
                            }
                        }

                        using (var dotPen = new Pen(chan.NormalColor, 2))
                        {
                            // The stroke uses NormalColor even when the trace itself is drawn in
                            // StaleColor.
                            float dotY = y + lineHeight / 2;
                            g.DrawLine(dotPen, rect.Left + 5, dotY, rect.Left + 15, dotY);
                            g.DrawString(label, font, whiteBrush, rect.Left + 20, y);
                        }
                    }
                    for (int i = 0; i < group.Channels.Count; i++)
                    {
                        var chan = group.Channels[i];
                        GetChannelEffectiveScale(chan, out float minValue, out float maxValue);
                        string minLabel = minValue.ToString("F1");
                        string maxLabel = maxValue.ToString("F1");
                        using (var labelBrush = new SolidBrush(chan.NormalColor))
                        {
                            // Scale labels are stacked in columns from the right edge: channel 0
                            // at Right-60, channel 1 at Right-115, each later one 55 px further
                            // left.
                            float textWidthMax = 60 + i * 55; // Each new is more left aligned to the axis
                            float maxTextX = rect.Right - textWidthMax;
                            SizeF minTextSize = g.MeasureString(minLabel, font);
                            g.DrawString(maxLabel, font, labelBrush, maxTextX, rect.Top + 2);
                            // The min label sits at the bottom of the plot area and the max label
                            // at the top, matching where those values fall on the trace.
                            g.DrawString(minLabel, font, labelBrush, maxTextX, rect.Bottom - bottomMargin - minTextSize.Height - 2);
                        }
                    }
                }
            }
        }

        private void DrawTimeAxis(Graphics g, DateTime start, DateTime end)
        {
            using (var font = new Font("Arial", 8))
            using (var brush = new SolidBrush(System.Drawing.Color.White))
            {
                // The axis counts seconds back from the right edge, where the window end is drawn.
                float totalSeconds = (float)(end - start).TotalSeconds;
                float pixelsPerSecond = Width / totalSeconds; // Calculate pixels per second
                // Tick spacing grows with the window: 5 s up to 30 s, 15 s up to 90 s, otherwise
                // 30 s.
                int interval = totalSeconds <= 30 ? 5 : totalSeconds <= 90 ? 15 : 30;
                // Example: a 30 s window gives ticks at 0, 5, ... 30 s, the 0 s tick at x = Width
                // and the 30 s tick at x = 0.
                for (int i = 0; i <= totalSeconds; i += interval)
                {
                    // Labels are centered on their tick, so the one at the right edge is half cut
                    // off.
                    float x = Width - (i * pixelsPerSecond); // Calculate x based on index
                    string label = $"+{i}s";
                    SizeF labelSize = g.MeasureString(label, font);
                    g.DrawString(label, font, brush, x - labelSize.Width / 2, Height - labelSize.Height - 2);
                    using (Pen tickPen = new Pen(System.Drawing.Color.White, 1))
                    {
                        g.DrawLine(tickPen, x, Height - labelSize.Height - 4, x, Height - labelSize.Height - 8);
                    }
                }
                if (mousePosition.HasValue)
                {
                    float xFraction = mousePosition.Value.X / Width;
                    float markerSecondsFromStart = xFraction * totalSeconds;
                    // Shows the absolute time under the cursor as the DateTime value holds it,
                    // which is the UTC time used throughout.
                    DateTime markerTime = start.AddSeconds(markerSecondsFromStart);
                    string markerLabel = markerTime.ToString("HH:mm:ss");
                    SizeF markerSize = g.MeasureString(markerLabel, font);
                    float markerX = mousePosition.Value.X;
                    // Raised 20 px above the tick labels so the cursor time does not cover them.
                    float markerY = Height - markerSize.Height - 2 - 20; // Offset above regular labels
                    using (SolidBrush markerBackground = new SolidBrush(Color.FromArgb(150, 50, 50, 50)))
                    {
                        g.FillRectangle(markerBackground, markerX - markerSize.Width / 2 - 2, markerY - 2, markerSize.Width + 4, markerSize.Height + 4);
                        g.DrawString(markerLabel, font, brush, markerX - markerSize.Width / 2, markerY);
                    }
                }
            }
        }

        private void DrawCrosshair(Graphics g, PointF position)
        {
            using (var pen = new Pen(Color.White, 1) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
            {
                g.DrawLine(pen, position.X, 0, position.X, Height);
                g.DrawLine(pen, 0, position.Y, Width, position.Y);

                // The crosshair lines are drawn even with no groups; the per-row values need at
                // least one row.
                if (channelGroups.Count == 0) return;

                int rowHeight = Height / channelGroups.Count;
                var latest = GetCurrentEndTime();    // Use frozen time if paused
                var start = latest.AddSeconds(-timeWindowSeconds);

                float totalSeconds = (float)(latest - start).TotalSeconds;
                // Time under the cursor, from the same mapping that AddMarker_Click uses.
                var crosshairTime = start.AddSeconds((position.X / Width) * totalSeconds);

                for (int rowIndex = 0; rowIndex < channelGroups.Count; rowIndex++)
                {
                    var group = channelGroups[rowIndex];
                    var rect = new System.Drawing.Rectangle(0, rowIndex * rowHeight, Width, rowHeight);
                    DrawCrosshairValues(g, group, rect, crosshairTime, position.X, start, latest);
                }
            }
        }

        /// <summary>
        /// Shared by the crosshair and by DrawMarker: it interpolates each channel's value at a
        /// given time and draws grouped value boxes next to xPos.
        /// </summary>
        private void DrawCrosshairValues(Graphics g, ChannelGroup group, System.Drawing.Rectangle rect, DateTime crosshairTime, float xPos, DateTime start, DateTime end)
        {
            if (group.Channels.Count == 0) return;

            using (var font = new Font("Arial", 8))
            using (var brush = new SolidBrush(System.Drawing.Color.White))
            using (var backgroundBrush = new SolidBrush(Color.FromArgb(150, 50, 50, 50))) // Semi-transparent gray
            {
                // Collects, for each channel that has a value at this time, the pixel height of
                // that value and the value itself.
                var channelData = new List<(LoggerChannel channel, float y, float value)>();
                foreach (var chan in group.Channels)
                {
                    // Unlike the trace, this keeps only samples within both ends of the window.
                    var pts = chan.DataPoints.Where(p => p.time >= start && p.time <= end).ToList();
                    if (pts.Count < 2) continue;

                    // The default tuple stands for no match, so a time before the first or after
                    // the last sample gives no value.
                    var prevPoint = pts.LastOrDefault(p => p.time <= crosshairTime);
                    var nextPoint = pts.FirstOrDefault(p => p.time >= crosshairTime);

                    // Equal times also guard the division below; when the time matches a sample
                    // exactly, prev and next are that same sample and the channel is skipped.
                    if (prevPoint.time != default && nextPoint.time != default && prevPoint.time != nextPoint.time)
                    {
                        // Linear interpolation: prev (t0, 10), next (t0+2 s, 20) and a crosshair
                        // at t0+0.5 s give t 0.25 and value 12.5.
                        float t = (float)((crosshairTime - prevPoint.time).TotalSeconds / (nextPoint.time - prevPoint.time).TotalSeconds);
                        float interpolatedValue = prevPoint.value + t * (nextPoint.value - prevPoint.value);

                        GetChannelEffectiveScale(chan, out float minValue, out float maxValue);
                        float range = maxValue - minValue;
                        float normalizedValue = (interpolatedValue - minValue) / range;
                        // Maps against the full row height, not the margin-reduced plot area used
                        // for the traces.
                        float y = rect.Bottom - normalizedValue * rect.Height;

                        channelData.Add((chan, y, interpolatedValue));
                    }
                }

                if (channelData.Count == 0) return;

                // Sorting by y lets clustering compare each value only with its neighbor.
                channelData.Sort((a, b) => a.y.CompareTo(b.y));
                var clusters = new List<List<(LoggerChannel channel, float y, float value)>>();
                var currentCluster = new List<(LoggerChannel channel, float y, float value)>();
                float clusterThreshold = 20; // Pixels

                float prevY = channelData[0].y;
                foreach (var item in channelData)
                {
                    // A new cluster starts when the gap to the previous y exceeds 20 px; y values
                    // 100, 112 and 140 give clusters [100, 112] and [140].
                    if (currentCluster.Count > 0 && Math.Abs(item.y - prevY) > clusterThreshold)
                    {
                        clusters.Add(currentCluster);
                        currentCluster = new List<(LoggerChannel channel, float y, float value)>();
                    }
                    currentCluster.Add(item);
                    prevY = item.y;
                }
                if (currentCluster.Count > 0) clusters.Add(currentCluster);

                foreach (var cluster in clusters)
                {
                    var labels = cluster.Select(i => $"{i.channel.ChannelName}: {i.value:F1} {i.channel.UnitName}").ToList();
                    var clusterY = cluster.Average(i => i.y);
                    // A cluster above the row's middle (smaller y) gets its box below it;
                    // otherwise the box goes above.
                    bool lowerHalf = clusterY < rect.Top + rect.Height / 2;

                    float maxWidth = labels.Max(label => g.MeasureString(label, font).Width);
                    // All labels share the height of the first one, measured in the same font.
                    var lineHeight = g.MeasureString(labels[0], font).Height;
                    float boxHeight = lineHeight * labels.Count;
                    float padding = 4;

                    // Initial box position
                    var boxRect = new RectangleF(
                        xPos + 5,
                        lowerHalf ? clusterY + 5 : clusterY - boxHeight - 5,
                        maxWidth + 2 * padding,
                        boxHeight + 2 * padding
                    );

                    // Keep box within rect bounds (optional - for better visibility)
                    // Adjust horizontally
                    if (boxRect.Right > rect.Right)
                        boxRect.X = rect.Right - boxRect.Width;
                    // The left clamp runs after the right clamp, so a box wider than the row ends
                    // up pinned to its left edge.
                    if (boxRect.X < rect.Left)
                        boxRect.X = rect.Left;

                    // Adjust vertically
                    if (boxRect.Top < rect.Top)
                        boxRect.Y = rect.Top;
                    // The bottom clamp runs last, so a box taller than the row ends up pinned to
                    // its bottom edge.
                    if (boxRect.Bottom > rect.Bottom)
                        boxRect.Y = rect.Bottom - boxRect.Height;

                    g.FillRectangle(backgroundBrush, boxRect);

                    for (int i = 0; i < labels.Count; i++)
                    {
                        g.DrawString(labels[i], font, brush, boxRect.X + padding, boxRect.Y + padding + i * lineHeight);
                    }
                }
            }
        }
        /// <summary>
        /// Only called from DrawHistograms after its empty-group check, so the row-height division
        /// below always has a non-zero count.
        /// </summary>
        private void DrawMarker(Graphics g, float xPos, DateTime markerTime, DateTime start, DateTime end)
        {
            using (var pen = new Pen(Color.Yellow, 1) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
            {
                g.DrawLine(pen, xPos, 0, xPos, Height);

                // Draw marked value labels, similar to crosshair values
                int rowHeight = Height / channelGroups.Count;
                // Each row gets the same value boxes as the crosshair, computed at the marker's
                // time.
                for (int rowIndex = 0; rowIndex < channelGroups.Count; rowIndex++)
                {
                    var group = channelGroups[rowIndex];
                    var rect = new System.Drawing.Rectangle(0, rowIndex * rowHeight, Width, rowHeight);
                    DrawCrosshairValues(g, group, rect, markerTime, xPos, start, end);
                }
            }
        }

        private void DrawMarkerDifferences(Graphics g, float x1, float x2, DateTime start, DateTime end)
        {
            // Times are recovered from the pixel positions; this round trip through float can
            // differ slightly from the stored marker times.
            float totalSeconds = (float)(end - start).TotalSeconds;
            DateTime time1 = start.AddSeconds((x1 / Width) * totalSeconds);
            DateTime time2 = start.AddSeconds((x2 / Width) * totalSeconds);
            // The difference is absolute, so it does not matter which marker was placed first.
            float deltaTime = (float)Math.Abs((time2 - time1).TotalSeconds);

            using (var font = new Font("Arial", 8))
            using (var brush = new SolidBrush(System.Drawing.Color.White))
            using (var backgroundBrush = new SolidBrush(Color.FromArgb(150, 50, 50, 50)))
            {
                // One difference box is drawn per row, covering that row's channels.
                int rowHeight = Height / channelGroups.Count;

                for (int rowIndex = 0; rowIndex < channelGroups.Count; rowIndex++)
                {
                    var group = channelGroups[rowIndex];
                    var rect = new System.Drawing.Rectangle(0, rowIndex * rowHeight, Width, rowHeight);
                    // Collect labels for this row's channels
                    var labels = new List<string> { $"ΔTime: {deltaTime:F2}s" };

                    // The time difference line is always included, even when no channel has values
                    // at both markers.
                    foreach (var chan in group.Channels)
                    {
                        var pts = chan.DataPoints.Where(p => p.time >= start && p.time <= end).ToList();
                        if (pts.Count < 2) continue;

                        // Interpolate values at time1
                        var prevPoint1 = pts.LastOrDefault(p => p.time <= time1);
                        var nextPoint1 = pts.FirstOrDefault(p => p.time >= time1);
                        // A channel is left out unless it can be interpolated at both marker
                        // times, using the same rules as DrawCrosshairValues.
                        if (prevPoint1.time == default || nextPoint1.time == default || prevPoint1.time == nextPoint1.time)
                            continue;

                        float t1 = (float)((time1 - prevPoint1.time).TotalSeconds / (nextPoint1.time - prevPoint1.time).TotalSeconds);
                        float value1 = prevPoint1.value + t1 * (nextPoint1.value - prevPoint1.value);

                        // Interpolate values at time2
                        var prevPoint2 = pts.LastOrDefault(p => p.time <= time2);
                        var nextPoint2 = pts.FirstOrDefault(p => p.time >= time2);
                        if (prevPoint2.time == default || nextPoint2.time == default || prevPoint2.time == nextPoint2.time)
                            continue;

                        float t2 = (float)((time2 - prevPoint2.time).TotalSeconds / (nextPoint2.time - prevPoint2.time).TotalSeconds);
                        float value2 = prevPoint2.value + t2 * (nextPoint2.value - prevPoint2.value);

                        // Absolute change between the two marker times: values 12.5 and 20.0 give
                        // 7.5.
                        float deltaValue = Math.Abs(value2 - value1);
                        labels.Add($"{chan.ChannelName}: ΔValue = {deltaValue:F1} {chan.UnitName}");
                    }

                    // Calculate label position
                    float centerX = (x1 + x2) / 2;
                    // The box is centered between the two markers near the row top, then clamped
                    // horizontally only.
                    float maxWidth = labels.Max(label => g.MeasureString(label, font).Width);
                    float lineHeight = g.MeasureString(labels[0], font).Height;
                    float boxHeight = lineHeight * labels.Count;
                    float padding = 4;

                    // Initial box position
                    var boxRect = new RectangleF(
                        centerX - (maxWidth + 2 * padding) / 2,
                        rect.Top + 5,
                        maxWidth + 2 * padding,
                        boxHeight + 2 * padding
                    );

                    // Keep box within rect bounds horizontally
                    if (boxRect.Right > rect.Right)
                        boxRect.X = rect.Right - boxRect.Width;
                    if (boxRect.X < rect.Left)
                        boxRect.X = rect.Left;

                    g.FillRectangle(backgroundBrush, boxRect);

                    for (int i = 0; i < labels.Count; i++)
                    {
                        g.DrawString(labels[i], font, brush, boxRect.X + padding, boxRect.Y + padding + i * lineHeight);
                    }
                }
            }
        }

        /// <summary>
        /// New: Automatically start real-time updates (pull from system sources)
        /// </summary>
        public void StartRealTimeLoggingFromSystem()
        {
            // Sampling starts here; loggerStopped is cleared so the offline overlay goes away on
            // the next repaint.
            realTimeLoggerTimer.Start();
            loggerStopped = false; // Mark logger as running
            // With the stopped time cleared, GetCurrentEndTime falls back to the pause time or to
            // now.
            stoppedEndTime = null; // Clear
        }

        private void RealTimeLoggerTimer_Tick(object sender, EventArgs e)
        {
            // One timestamp per tick is shared by all channels so their samples line up.
            var now = DateTime.UtcNow;
            // Only SimpleLoggerChannel instances are fed; each is read from its SourceLink, which
            // must be set.
            foreach (var ch in channelGroups.SelectMany(g => g.Channels).OfType<SimpleLoggerChannel>())
            {
                float value = ch.SourceLink.CurrentValue;
                ch.AddData(now, value);
            }
            // Data keeps being recorded while paused; only the repaint is skipped so the frozen
            // view stays still.
            if (!displayPaused)
                Invalidate(); // Refresh display if not paused
        }

        /// <summary>
        /// Stop a real time logging run
        /// </summary>
        public void StopRealTimeLogging()
        {
            // Freezes the view: the timer stops and the offline overlay is shown on the next
            // paint.
            realTimeLoggerTimer?.Stop();
            loggerStopped = true; // Mark logger as stopped
            // A user-chosen end time stays in force; otherwise the view stays at the moment of
            // stopping instead of sliding on with the clock.
            if (displayEndTime == null)
            {
                // If not already frozen at a user timestamp, freeze at NOW
                stoppedEndTime = DateTime.UtcNow;
            }
        }

        // Helper method for use in all drawing and navigation
        private DateTime GetCurrentEndTime()
        {
            // Precedence: a user-chosen end first, then the stopped time while stopped, then the
            // pause time while paused, and only otherwise the current UTC time.
            if (displayEndTime != null)
                return displayEndTime.Value;
            if (loggerStopped && stoppedEndTime.HasValue)
                return stoppedEndTime.Value;
            if (displayPaused)
                return pauseTime;
            return DateTime.UtcNow;
        }

        /// <summary>
		/// New: Add Ouput link from EVLAZA data structure
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="outputLinkNameOrId"></param>
		/// <param name="groupName"></param>
		public void AddObjectOutputToLogger(PDMobjBaseClass obj, string outputLinkNameOrId, string groupName = null)
        {
            // Objects without output links, and null objects, are ignored without any message.
            if (obj?.OutputLinks == null) return;

            // Find the specified output link
            var ol = obj.OutputLinks.FirstOrDefault(l => l.OutputLinkName == outputLinkNameOrId);
            // The argument is matched as a link name first; only when no name matches is it parsed
            // as a numeric link id.
            if (ol == null && int.TryParse(outputLinkNameOrId, out int id))
                ol = obj.OutputLinks.FirstOrDefault(l => l.OutputLinkID == id);

            if (ol == null) return; // Not found

            // Group selection or prompt (if not provided)
            if (string.IsNullOrWhiteSpace(groupName))
            {
                // Existing group names are listed sorted in the prompt; the object's type string
                // is the default answer.
                var groupNames = channelGroups.Select(g => g.Name).OrderBy(n => n).ToList();
                string prompt = $"Enter group name (or select from existing):\n{string.Join("\n", groupNames)}";

                string input = Interaction.InputBox(prompt, "Select Group for Logger Channel", obj.GetObjectTypeAsString());

                // InputBox returns an empty string on cancel, so cancel and empty input both abort
                // without adding anything.
                if (string.IsNullOrWhiteSpace(input)) return; // Canceled or empty
                groupName = input;
            }

            // Create group if it does not exist
            if (!channelGroups.Any(g => g.Name == groupName))
                AddGroup(groupName);

            // Pick a modern line color (cycling through palette)
            var color = modernPalette[colorIndex % modernPalette.Count];
            // colorIndex only grows here; the palette index wraps with the modulo above.
            colorIndex++;

            // Create and add channel
            var ch = new SimpleLoggerChannel(bufferCapacity)
            {
                ChannelName = $"{obj.Name}:{ol.OutputLinkName}",
                UnitName = "",
                MinValue = 0,
                MaxValue = 100,
                UseAutoScale = true,
                DisableStaleCheck = true,
                SourceObject = obj,
                SourceLink = ol,
                NormalColor = color
            };
            // The group is known to exist at this point, so this cannot throw for a missing group.
            AddChannelToGroup(groupName, ch);

            Invalidate();
        }

        public void RebuildBrokenLinksByID()
        {
            foreach (var group in channelGroups)
            {
                // Iterates backwards so RemoveAt does not shift entries that have not been visited
                // yet.
                for (int i = group.Channels.Count - 1; i >= 0; i--)
                {
                    // Each channel is looked up again by its stored object id, with -1 when it has
                    // no source object.
                    var chan = group.Channels[i];
                    // Attempt to find current object and link by ID
                    var obj = PDMApplicationCoordinator.Instance.Repository
                                      .GetById(chan.SourceObject?.ObjectID ?? -1);
                    if (obj == null)
                    {
                        group.Channels.RemoveAt(i);
                        continue;
                    }
                    // A null SourceLink gives a null id, which matches no link, so such channels
                    // are removed.
                    var link = obj.OutputLinks?.FirstOrDefault(l => l.OutputLinkID == chan.SourceLink?.OutputLinkID);
                    if (link == null)
                    {
                        group.Channels.RemoveAt(i);
                        continue;
                    }
                    // Reassign Source pointers and update display name
                    chan.SourceObject = obj;
                    chan.SourceLink = link;
                    // The display name is rebuilt in object:link form, replacing any custom or
                    // dotted name.
                    chan.ChannelName = $"{obj.Name}:{link.OutputLinkName}";
                }
            }
            Invalidate();
        }

        private void RemoveChannel_Click(object sender, EventArgs e)
        {
            // Depends on hoveredChannel still being the pair captured when the menu opened; mouse
            // moves in between could change it.
            if (hoveredChannel.HasValue)
            {
                var (group, channel) = hoveredChannel.Value;
                // The channel is removed from its group, but the group itself stays even if it
                // becomes empty.
                group.Channels.Remove(channel);
                hoveredChannel = null;
                Invalidate();
            }
        }

        /// <summary>
        /// Apply groups and set up real time data channels
        /// </summary>
        /// <param name="groupDatas"></param>
        public void ApplyGroupsToLogger(List<GroupData> groupDatas)
        {
            // Replaces the whole layout; colorIndex is not reset, so colors continue from where
            // earlier channels left off.
            channelGroups.Clear();
            foreach (var grp in groupDatas)
            {
                var newGroup = new ChannelGroup(grp.GroupName);
                foreach (var chanName in grp.Channels)
                {
                    // Assume chanName contains "ObjectName.OutputLinkName"
                    var splits = chanName.Split('.');
                    // Only names with exactly one dot are used: "Pump.Pressure" resolves, while
                    // "A.B.C" or a name without a dot is skipped.
                    if (splits.Length == 2)
                    {
                        string objName = splits[0], outputName = splits[1];
                        // Locate matching object and output link:
                        var obj = PDMApplicationCoordinator.Instance.Repository.FindByName(objName);
                        // The object is found by name and the link by exact name; unresolved
                        // entries are dropped without any message.
                        if (obj != null)
                        {
                            var ol = obj.OutputLinks?.FirstOrDefault(l => l.OutputLinkName == outputName);
                            if (ol != null)
                            {
                                var channel = new SimpleLoggerChannel(bufferCapacity)
                                {
                                    ChannelName = chanName,
                                    UnitName = "",
                                    SourceObject = obj,
                                    SourceLink = ol,
                                    NormalColor = modernPalette[colorIndex % modernPalette.Count],
                                    DisableStaleCheck = true,
                                    UseAutoScale = true,
                                    MinValue = 0,
                                    MaxValue = 100
                                };
                                // The palette index moves on only for channels that were actually
                                // created.
                                colorIndex++;
                                newGroup.Channels.Add(channel);
                            }
                        }
                    }
                }
                // Groups with no resolved channels are dropped, unlike ApplySnapshot, which keeps
                // them.
                if (newGroup.Channels.Count > 0)
                    channelGroups.Add(newGroup);
            }
            Invalidate();
        }

        // ------------- Layout persistence ---------------
        private static string GetLayoutFolder()
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // Layouts live in a fixed folder under the user's roaming application data.
            var folder = Path.Combine(appData, "MelneTor", "ApexPDM", "LoggerLayouts");
            // The folder is created on first use, so callers can write to it directly.
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            return folder;
        }

        // Public API: call when dash/logger is disposed or at app exit.
        public void SaveLayoutForUnit(string unitId)
        {
            // A null id maps to a fixed fallback name that LoadLayoutForUnit also uses for blank
            // ids.
            if (unitId == null) unitId = "NOTFETCHED";
            // The snapshot keeps only channels that have a source, so unbound channels are not
            // saved.
            var snapshot = CreateSnapshot(unitId);
            string json = JsonConvert.SerializeObject(snapshot, Newtonsoft.Json.Formatting.Indented);
            string fn = Path.Combine(GetLayoutFolder(), $"{unitId}.json");
            // An existing file for the same unit is overwritten, and IO errors go to the caller.
            File.WriteAllText(fn, json);
        }

        // Public API: call when loading the app.
        public void LoadLayoutForUnit(string unitId)
        {
            // Blank ids share the fallback file with null ids on save.
            if (string.IsNullOrWhiteSpace(unitId)) unitId = "NOTFETCHED";
            string fn = Path.Combine(GetLayoutFolder(), $"{unitId}.json");
            // With no saved layout the control is left empty rather than keeping what was shown
            // before.
            if (!File.Exists(fn))
            {
                // No layout found — clear channels
                channelGroups.Clear();
                Invalidate();
                return;
            }

            string json = File.ReadAllText(fn);
            LoggerLayoutDto layout;
            // Only deserialization failures are caught; read errors from the file system go to the
            // caller.
            try
            {
                layout = JsonConvert.DeserializeObject<LoggerLayoutDto>(json);
            }
            catch (Exception)
            {
                // Unreadable layout file: keep the current layout
                return;
            }

            // A file holding JSON null deserializes to null, which ApplySnapshot turns into an
            // empty layout.
            ApplySnapshot(layout);
        }

        // DTOs used ONLY by the logger (local private classes)
        class LoggerChannelDto
        {
            /// <summary>
            /// Ids of zero or below are treated as unset when restoring, and the name fields are
            /// used instead.
            /// </summary>
            public int SourceObjectId { get; set; }
            public int OutputLinkId { get; set; }
            public string SourceObjectName { get; set; }     // optional: fallback lookup
            public string OutputLinkName { get; set; }       // optional: fallback lookup
            public string ChannelName { get; set; }
            public string UnitName { get; set; }
            public float MinValue { get; set; }
            public float MaxValue { get; set; }
            /// <summary>
            /// Defaults to true, so layouts saved without this property restore with auto scaling
            /// on.
            /// </summary>
            public bool UseAutoScale { get; set; } = true;
            public bool DisableStaleCheck { get; set; }
			/// <summary>
			/// Restored with Color.FromArgb, which keeps the alpha channel.
			/// </summary>
			public int ColorArgb { get; set; }              // Color.ToArgb()
        }

        /// <summary>
        /// One saved group; its position in the list sets its row on restore.
        /// </summary>
        class LoggerGroupDto
        {
            public string Name { get; set; }
            public List<LoggerChannelDto> Channels { get; set; } = new();
        }

        /// <summary>
        /// Root of the saved JSON; UnitId is written for reference and is not read back on restore.
        /// </summary>
        class LoggerLayoutDto
        {
            public string UnitId { get; set; }
            public List<LoggerGroupDto> Groups { get; set; } = new();
        }

        // Build a snapshot from current in-memory channelGroups
        private LoggerLayoutDto CreateSnapshot(string unitId)
        {
            // Data samples, markers, zoom and pause state are not part of the snapshot; it holds
            // only the group and channel setup.
            var dto = new LoggerLayoutDto { UnitId = unitId };

            // Groups whose channels all lack a source are left out of the saved layout.
            foreach (var grp in channelGroups)
            {
                var gdto = new LoggerGroupDto { Name = grp.Name };
                foreach (var ch in grp.Channels)
                {
                    // skip channels without an associated source
                    if (ch.SourceObject == null || ch.SourceLink == null)
                        continue;

                    // Both id and name of the object and link are stored so that restore can fall
                    // back to names when ids change.
                    var cdto = new LoggerChannelDto
                    {
                        SourceObjectId = ch.SourceObject.ObjectID,
                        OutputLinkId = ch.SourceLink.OutputLinkID,
                        SourceObjectName = ch.SourceObject.Name,
                        OutputLinkName = ch.SourceLink.OutputLinkName,
                        ChannelName = ch.ChannelName,
                        UnitName = ch.UnitName,
                        MinValue = ch.MinValue,
                        MaxValue = ch.MaxValue,
                        DisableStaleCheck = ch.DisableStaleCheck,
                        UseAutoScale = ch.UseAutoScale,
                        ColorArgb = ch.NormalColor.ToArgb()
                    };

                    gdto.Channels.Add(cdto);
                }

                // Avoid adding empty groups
                if (gdto.Channels.Count > 0)
                    dto.Groups.Add(gdto);
            }

            return dto;
        }

        // Apply a snapshot: rehydrate channelGroups from saved DTO
        private void ApplySnapshot(LoggerLayoutDto layout)
        {
            // Clear existing groups and reset color index
            channelGroups.Clear();
            // Resetting colorIndex here only affects channels added later; restored channels use
            // their saved colors.
            colorIndex = 0;

            // A missing layout or group list leaves the control empty rather than keeping the
            // previous groups.
            if (layout?.Groups == null)
			{
				Invalidate();
				return;
			}    
		    foreach (var gdto in layout.Groups)
		    {
			    // Groups without a name cannot be identified and are skipped with all their
			    // channels.
			    if (string.IsNullOrWhiteSpace(gdto.Name)) continue;

			    var grp = new ChannelGroup(gdto.Name);
			    // The group is added before its channels are resolved, so it stays even if none of
			    // them can be rebound.
			    channelGroups.Add(grp);

			    if (gdto.Channels == null) continue;
			    foreach (var cDto in gdto.Channels)
			    {
				    // Try to find the object and link first by ID, fallback to name
				    PDMobjBaseClass obj = null;
				    // The id lookup comes first; the name lookup runs only when the id is unset or
				    // finds nothing.
				    if (cDto.SourceObjectId > 0)
				    {
					    obj = PDMApplicationCoordinator.Instance.Repository.GetById(cDto.SourceObjectId);
				    }
				    // Object names go through the repository's own FindByName, while link names
				    // below are compared without regard to case.
				    if (obj == null && !string.IsNullOrWhiteSpace(cDto.SourceObjectName))
				    {
					    obj = PDMApplicationCoordinator.Instance.Repository.FindByName(cDto.SourceObjectName);
				    }

				    if (obj == null)
				    {
					    // cannot rebind - skip
					    continue;
				    }

				    OutPutLink outLink = null;
				    // A link is matched by id within the object found above, so a name-based
				    // object match can still find a link by id.
				    if (cDto.OutputLinkId > 0 && obj.OutputLinks != null)
					    outLink = obj.OutputLinks.FirstOrDefault(l => l.OutputLinkID == cDto.OutputLinkId);
				    // The fallback compares link names with OrdinalIgnoreCase, so "Pressure" and
				    // "pressure" match.
				    if (outLink == null && !string.IsNullOrWhiteSpace(cDto.OutputLinkName))
					    outLink = obj.OutputLinks?.FirstOrDefault(l => string.Equals(l.OutputLinkName, cDto.OutputLinkName, StringComparison.OrdinalIgnoreCase));

				    if (outLink == null)
				    {
					    // cannot rebind output link -> skip
					    continue;
				    }

				    // Build channel
				    string chName = string.IsNullOrWhiteSpace(cDto.ChannelName) ? $"{obj.Name}:{outLink.OutputLinkName}" : cDto.ChannelName;
				    // A blank saved channel name becomes object:link; the unit defaults to an
				    // empty string.
				    var ch = new SimpleLoggerChannel(bufferCapacity)
				    {
					    ChannelName = chName,
					    UnitName = cDto.UnitName ?? String.Empty,
					    MinValue = cDto.MinValue,
					    MaxValue = cDto.MaxValue,
					    DisableStaleCheck = cDto.DisableStaleCheck,
					    UseAutoScale = cDto.UseAutoScale,
					    NormalColor = Color.FromArgb(cDto.ColorArgb),
					    SourceObject = obj,
					    SourceLink = outLink
				    };

				    grp.Channels.Add(ch);
			    }
		    }
		    Invalidate();
        }

        /// <summary>
        /// Only the designer components container is disposed here; cached grid bitmaps and the
        /// timers are not disposed in this method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: font-based scaling and a default size that the host form can override.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "cnVisualLogger";
            Size = new Size(1034, 315);
            ResumeLayout(false);
        }
	}
}
