/*
 * Lets the user edit a list of channel groups in place: create, delete and rename groups, move
 * output links between a shared pool and the selected group, and set each channel's colour and its
 * auto or manual min/max scale. The caller's list is kept by reference, so every change made here
 * is already in that list when the form closes. Selecting, adding or deleting a group and adding
 * or removing a channel all lead to UpdateChannelLists, which rebuilds both channel lists from
 * channelGroups and allChannels. LoadSelectedChannelScale and UpdateScaleControlsEnabledState then
 * bring the scale controls in line with the selected channel. The _isUpdatingUI flag is raised
 * while code fills controls, so the change handlers do not write those values back into a channel;
 * the pool lists links as object.link while channels are named object:link.
 */
using Microsoft.VisualBasic;
using EVLAZA.Core;
using EVLAZA.PDMObjects;
using System.Windows.Forms;

namespace EVLAZA.UI.Logger
{
    public class LoggerGroupsManagement : Form
    {
        /// <summary>
        /// Same order as lstGroups.Items; handlers use lstGroups.SelectedIndex directly as an index
        /// into this list, so both must always be added to and removed from together.
        /// </summary>
        private List<ChannelGroup> channelGroups;
        /// <summary>
        /// Every object.link name in the repository, built once by the constructor that takes
        /// groups and then sorted; objects or links added later are not listed until a new form is
        /// made.
        /// </summary>
        private List<string> allChannels;
        /// <summary>
        /// Raised while code fills controls; the CheckedChanged and ValueChanged handlers and
        /// LoadSelectedChannelScale return at once while it is set, so programmatic updates are not
        /// written back into a channel.
        /// </summary>
        private bool _isUpdatingUI = false;
        /// <summary>
        /// Form-wide counter used only when a group has already used every palette colour; it is
        /// shared by all groups and only grows.
        /// </summary>
        private int colorIndex = 0;

        /// <summary>
        /// Ten colours handed out in order to new channels; being static, the list is shared by
        /// every instance of the form.
        /// </summary>
        public static readonly List<Color> modernPalette = new List<Color>
        {
            Color.FromArgb(52, 152, 219),  // Blue
            Color.FromArgb(231, 76, 60),   // Red
            Color.FromArgb(46, 204, 113),  // Green
            Color.FromArgb(155, 89, 182),  // Purple
            Color.FromArgb(241, 196, 15),  // Yellow
            Color.FromArgb(26, 188, 156),  // Turquoise
            Color.FromArgb(230, 126, 34),  // Orange
            Color.FromArgb(149, 165, 166), // Gray
            Color.FromArgb(192, 57, 43),   // Dark Red
            Color.FromArgb(22, 160, 133)   // Sea Green
        };


        /// <summary>
        /// Adopts the caller's list by reference and fills lstGroups from it. With exactly one
        /// group that group is selected, which raises SelectedIndexChanged and so fills both
        /// channel lists; with none or several, nothing is selected and the pool shows every link.
        /// </summary>
        public LoggerGroupsManagement(List<ChannelGroup> groups)
        {
            InitializeComponent();
            using (Graphics g = lstChannelsInGroup.CreateGraphics())
            {
                // Row height is the form font height plus 4 pixels, never less than 15; for a font
                // height of 16.3 this gives ceil(20.3) = 21.
                int rowHeight = Math.Max(15, (int)Math.Ceiling(Font.GetHeight(g) + 4));
                lstGroups.ItemHeight = rowHeight;
                lstAvailChannels.ItemHeight = rowHeight;
                lstChannelsInGroup.ItemHeight = rowHeight;
            }
            // Groups are shown by their Name property rather than by ToString.
            lstGroups.DisplayMember = "Name";
            channelGroups = groups;
            allChannels = BuildOutputLinkList();

            foreach (var g in channelGroups)
            {
                lstGroups.Items.Add(g);
            }

            if (channelGroups.Count == 1)
                lstGroups.SelectedIndex = 0;

            if (lstGroups.SelectedIndex == -1)
                lstAvailChannels.Items.AddRange(allChannels.ToArray());
            UpdateScaleControlsEnabledState();
        }

        /// <summary>
        /// Sets up the controls and row heights only; channelGroups and allChannels stay
        /// unassigned.
        /// </summary>
        public LoggerGroupsManagement()
        {
            InitializeComponent();
            // set row heights for correct display ( do not remove this again. Without it, the channel  colors are not displayed correctly)
            using (Graphics g = lstChannelsInGroup.CreateGraphics())
            {
                int rowHeight = Math.Max(15, (int)Math.Ceiling(Font.GetHeight(g) + 4));
                lstGroups.ItemHeight = rowHeight;
                lstAvailChannels.ItemHeight = rowHeight;
                lstChannelsInGroup.ItemHeight = rowHeight;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // When the form is shown with ShowDialog, setting DialogResult closes it; the groups
            // were edited in place, so nothing needs copying back.
            DialogResult = DialogResult.OK;
        }

        private void LoggerGroupsManagement_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Walks every repository object and lists each output link as object.link, skipping
        /// objects whose OutputLinks is null, then sorts with the default string comparer.
        /// </summary>
        private List<string> BuildOutputLinkList()
        {
            var list = new List<string>();
            foreach (var obj in PDMApplicationCoordinator.Instance.Repository.GetAll())
            {
                if (obj.OutputLinks != null)
                {
                    foreach (OutPutLink link in obj.OutputLinks)
                    {
                        list.Add($"{obj.Name}.{link.OutputLinkName}");
                    }
                }
            }
            return list.OrderBy(x => x).ToList();
        }

        private void btnNewGroup_Click(object sender, EventArgs e)
        {
            // Names follow the current count, so with three groups the new one is Group4.
            var newGroup = new ChannelGroup($"Group{channelGroups.Count + 1}");
            channelGroups.Add(newGroup);
            lstGroups.Items.Add(newGroup);
            // Selecting the new last entry raises SelectedIndexChanged, which rebuilds the channel
            // lists for the empty group.
            lstGroups.SelectedIndex = channelGroups.Count - 1;
        }


        /// <summary>
        /// Removes the selected group from channelGroups and lstGroups at the same index so the two
        /// stay aligned, then keeps a selection near where it was.
        /// </summary>
        private void btnDeleteGroup_Click(object sender, EventArgs e)
        {
            if (lstGroups.SelectedIndex == -1)
            {
                statusLabel.Text = "Please select a group to delete.";
                return;
            }

            int index = lstGroups.SelectedIndex;
            var groupToDelete = channelGroups[index];

            channelGroups.RemoveAt(index);
            lstGroups.Items.RemoveAt(index);

            if (channelGroups.Count > 0)
                lstGroups.SelectedIndex = Math.Min(index, channelGroups.Count - 1);

            // Called directly because, when the last group is gone, no new selection is made and
            // the lists must fall back to the full pool.
            UpdateChannelLists();
            statusLabel.Text = $"Deleted group {groupToDelete.Name}.";
        }

        /// <summary>
        /// Rebuilds both channel lists from the model. With no group selected the pool holds every
        /// link and the scale controls are reset; otherwise the pool holds links used by no group
        /// plus those used by the selected group, and the right list holds the selected group's
        /// channel names.
        /// </summary>
        private void UpdateChannelLists()
        {
            _isUpdatingUI = true;

            if (lstGroups.SelectedIndex == -1)
            {
                lstAvailChannels.Items.Clear();
                lstChannelsInGroup.Items.Clear();
                lstAvailChannels.Items.AddRange(allChannels.ToArray());
                // Runs while the flag is raised, so resetting the checkbox and the two numbers
                // does not reach any channel.
                ClearScaleUI();
                UpdateScaleControlsEnabledState();
                _isUpdatingUI = false;
                return;
            }

            var selectedGroup = channelGroups[lstGroups.SelectedIndex];

            var assigned = selectedGroup.Channels.Select(c => c.ChannelName).ToList();
            // Channel names across all groups, used to hide links already taken by another group.
            var assignedObjects = channelGroups
                .SelectMany(g => g.Channels)
                .Select(c => c.ChannelName)
                .ToList();

            // Pool entries use '.' and channel names ':', so each entry is converted before
            // comparing: Pump.Flow is hidden when another group holds Pump:Flow, but kept when the
            // selected group holds it.
            var available = allChannels
                .Where(c => !assignedObjects.Contains(c.Replace('.', ':')) || assigned.Contains(c.Replace('.', ':')))
                .OrderBy(c => c)
                .ToArray();

            lstAvailChannels.Items.Clear();
            lstChannelsInGroup.Items.Clear();

            lstAvailChannels.Items.AddRange(available);
            lstChannelsInGroup.Items.AddRange(assigned.ToArray());
            // Forces the owner-drawn rows to repaint with the current channel colours.
            lstChannelsInGroup.Invalidate();
            LoadSelectedChannelScale();
            UpdateScaleControlsEnabledState();

            _isUpdatingUI = false;
        }

        /// <summary>
        /// Turns the selected pool entry into a new channel of the selected group, unless that
        /// object and link are already in it.
        /// </summary>
        private void btnAddChannelToGroup_Click(object sender, EventArgs e)
        {
            if (lstGroups.SelectedIndex == -1)
            {
                statusLabel.Text = "Please select a group first.";
                return;
            }

            string selected = lstAvailChannels.SelectedItem as string;
            if (string.IsNullOrWhiteSpace(selected))
            {
                statusLabel.Text = "Please select a channel to add.";
                return;
            }

            var group = channelGroups[lstGroups.SelectedIndex];
            var (obj, link) = ResolveChannel(selected);

            if (obj == null || link == null)
            {
                statusLabel.Text = $"Cannot resolve {selected}.";
                return;
            }

            // Duplicates are detected by the resolved object and link, not by name.
            if (!group.Channels.Any(c => c.SourceObject == obj && c.SourceLink == link))
            {
                // Dynamically choose color from palette not already used
                var usedColors = group.Channels.Select(c => c.NormalColor).ToList();
                // Takes the first palette colour not yet used in this group; FirstOrDefault yields
                // default once all ten are in use.
                var colour = modernPalette.FirstOrDefault(c => !usedColors.Contains(c));
                if (colour == default)
                {
                    // Fallback cycles through the palette with the form-wide counter: the first
                    // such channel gets index 0, Blue, the next Red, and so on.
                    colour = modernPalette[colorIndex % modernPalette.Count];
                    colorIndex++;
                }

                // The stored name uses ':' between object and link, the form matched by the
                // right-hand list and by the pool filter.
                var channel = new SimpleLoggerChannel(1000)
                {
                    ChannelName = $"{obj.Name}:{link.OutputLinkName}",
                    SourceObject = obj,
                    SourceLink = link,
                    NormalColor = colour,

                    // set initial scaling defaults
                    UseAutoScale = true,
                    MinValue = 0,
                    MaxValue = 100
                };

                group.Channels.Add(channel);
                UpdateChannelLists();
                statusLabel.Text = $"Added {selected} to {group.Name}.";
            }
            else
            {
                statusLabel.Text = $"{selected} is already in {group.Name}.";
            }
        }

        /// <summary>
        /// Splits object.link on '.', looks the object up by name and then the link by exact name.
        /// Anything but two parts, such as Tank.Level.Raw, returns (null, null); an unknown object
        /// or link gives null for that element.
        /// </summary>
        private (PDMobjBaseClass object_found, OutPutLink? link) ResolveChannel(string channel)
        {
            var parts = channel.Split('.');
            if (parts.Length != 2)
                return (null, null);

            var obj = PDMApplicationCoordinator.Instance.Repository.FindByName(parts[0]);
            var link = obj?.OutputLinks?.FirstOrDefault(l => l.OutputLinkName == parts[1]);

            return (obj, link);
        }

        private void btnRemoveChannelFromGroup_Click(object sender, EventArgs e)
        {
            if (lstGroups.SelectedIndex == -1)
            {
                statusLabel.Text = "Please select a group first.";
                return;
            }

            // Right-hand items are channel names in object:link form, so they match ChannelName
            // directly.
            if (lstChannelsInGroup.SelectedItem is not string selectedChannel || string.IsNullOrWhiteSpace(selectedChannel))
            {
                statusLabel.Text = "Please select a channel to remove.";
                return;
            }

            var group = channelGroups[lstGroups.SelectedIndex];
            var chan = group.Channels.FirstOrDefault(c => c.ChannelName == selectedChannel);

            if (chan != null)
            {
                // Once removed, the link shows in the pool again because UpdateChannelLists no
                // longer finds its name in any group.
                group.Channels.Remove(chan);
                UpdateChannelLists();
                statusLabel.Text = $"Removed {selectedChannel} from {group.Name}.";
            }
        }

        private void lstGroups_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (lstGroups.SelectedIndex == -1) return;

            var group = channelGroups[lstGroups.SelectedIndex];
            // InputBox returns an empty string on Cancel, which the check below treats as no
            // change.
            string newName = Interaction.InputBox("Rename group:", "Rename Group", group.Name);
            if (!string.IsNullOrWhiteSpace(newName))
            {
                group.Name = newName;
                // Re-assigning the same object makes the ListBox redraw the entry with its new
                // Name.
                lstGroups.Items[lstGroups.SelectedIndex] = group;
            }
        }

        private void lstGroups_SelectedIndexChanged(object? sender, EventArgs e)
        {
            UpdateChannelLists();
        }

        private void lstChannelsInGroup_SelectedIndexChanged(object? sender, EventArgs e)
        {
            LoadSelectedChannelScale();
            UpdateScaleControlsEnabledState();
        }

        /// <summary>
        /// Copies the selected channel's auto flag and min/max into the scale controls, or resets
        /// them when there is no valid group, no selected channel or no matching channel. The flag
        /// is raised first so that setting the checkbox and numbers here does not write back to the
        /// channel, and every exit after raising it lowers it again.
        /// </summary>
        private void LoadSelectedChannelScale()
        {
            if (_isUpdatingUI) return;
            _isUpdatingUI = true;

            if (lstGroups.SelectedIndex == -1 ||
                lstChannelsInGroup.SelectedIndex == -1 ||
                lstGroups.SelectedIndex >= channelGroups.Count)
            {
                ClearScaleUI();
                UpdateScaleControlsEnabledState();
                _isUpdatingUI = false;
                return;
            }

            var group = channelGroups[lstGroups.SelectedIndex];
            string? channelName = lstChannelsInGroup.SelectedItem as string;
            if (string.IsNullOrWhiteSpace(channelName))
            {
                ClearScaleUI();
                UpdateScaleControlsEnabledState();
                _isUpdatingUI = false;
                return;
            }

            var chan = group.Channels.FirstOrDefault(c => c.ChannelName == channelName);
            if (chan == null)
            {
                ClearScaleUI();
                UpdateScaleControlsEnabledState();
                _isUpdatingUI = false;
                return;
            }

            // Load current values
            chkAutoScale.Checked = chan.UseAutoScale;
            // NumericUpDown throws when given a value outside its Minimum and Maximum of -100000
            // and 100000, so channel limits must stay within that range.
            numMin.Value = (decimal)chan.MinValue;
            numMax.Value = (decimal)chan.MaxValue;

            // Manual limits are editable only while auto scale is off.
            numMin.Enabled = !chan.UseAutoScale;
            numMax.Enabled = !chan.UseAutoScale;

            _isUpdatingUI = false;
        }

        private void ClearScaleUI()
        {
            // Same defaults as a newly added channel: auto scale, 0 to 100.
            chkAutoScale.Checked = true;
            numMin.Value = 0;
            numMax.Value = 100;
        }

        /// <summary>
        /// Enables the checkbox only when a valid group and a channel are selected, and the two
        /// number fields only when, in addition, auto scale is off.
        /// </summary>
        private void UpdateScaleControlsEnabledState()
        {
            bool groupSelected = lstGroups.SelectedIndex >= 0 &&
                                 lstGroups.SelectedIndex < channelGroups.Count;
            bool channelSelected = lstChannelsInGroup.SelectedIndex >= 0;

            chkAutoScale.Enabled = groupSelected && channelSelected;
            numMin.Enabled = groupSelected && channelSelected && !chkAutoScale.Checked;
            numMax.Enabled = groupSelected && channelSelected && !chkAutoScale.Checked;
        }

        /// <summary>
        /// Stores the checkbox state in the selected channel and toggles the min/max fields to
        /// match; ignored while the flag is raised.
        /// </summary>
        private void chkAutoScale_CheckedChanged(object sender, EventArgs e)
        {
            if (_isUpdatingUI) return;

            if (lstGroups.SelectedIndex < 0 || lstGroups.SelectedIndex >= channelGroups.Count)
            {
                statusLabel.Text = "Select a group first.";
                return;
            }
            if (lstChannelsInGroup.SelectedIndex < 0)
            {
                statusLabel.Text = "Select a channel first.";
                return;
            }

            var group = channelGroups[lstGroups.SelectedIndex];
            string? channelName = lstChannelsInGroup.SelectedItem as string;
            if (string.IsNullOrWhiteSpace(channelName))
            {
                statusLabel.Text = "Invalid channel selection.";
                return;
            }

            var chan = group.Channels.FirstOrDefault(c => c.ChannelName == channelName);
            if (chan == null)
            {
                statusLabel.Text = "Could not find channel in group.";
                return;
            }

            chan.UseAutoScale = chkAutoScale.Checked;
            numMin.Enabled = !chan.UseAutoScale;
            numMax.Enabled = !chan.UseAutoScale;

            statusLabel.Text = chkAutoScale.Checked
                ? $"Channel '{channelName}' set to AUTO scale."
                : $"Channel '{channelName}' using MANUAL scale.";

            lstChannelsInGroup.Invalidate();
        }

        /// <summary>
        /// Writes the edited minimum, converted from decimal to float, into the selected channel;
        /// does nothing without a valid group and channel.
        /// </summary>
        private void numMin_ValueChanged(object sender, EventArgs e)
        {
            if (_isUpdatingUI) return;

            if (lstGroups.SelectedIndex < 0 || lstGroups.SelectedIndex >= channelGroups.Count) return;
            if (lstChannelsInGroup.SelectedIndex < 0) return;

            var group = channelGroups[lstGroups.SelectedIndex];
            string? channelName = lstChannelsInGroup.SelectedItem as string;
            if (string.IsNullOrWhiteSpace(channelName)) return;

            var chan = group.Channels.FirstOrDefault(c => c.ChannelName == channelName);
            if (chan == null) return;

            chan.MinValue = (float)numMin.Value;
            statusLabel.Text = $"Min set to {chan.MinValue:F2} for '{channelName}'.";
            lstChannelsInGroup.Invalidate();
        }

        /// <summary>
        /// Mirrors numMin_ValueChanged for the maximum, writing it into the selected channel as a
        /// float.
        /// </summary>
        private void numMax_ValueChanged(object sender, EventArgs e)
        {
            if (_isUpdatingUI) return;

            if (lstGroups.SelectedIndex < 0 || lstGroups.SelectedIndex >= channelGroups.Count) return;
            if (lstChannelsInGroup.SelectedIndex < 0) return;

            var group = channelGroups[lstGroups.SelectedIndex];
            string? channelName = lstChannelsInGroup.SelectedItem as string;
            if (string.IsNullOrWhiteSpace(channelName)) return;

            var chan = group.Channels.FirstOrDefault(c => c.ChannelName == channelName);
            if (chan == null) return;

            chan.MaxValue = (float)numMax.Value;
            statusLabel.Text = $"Max set to {chan.MaxValue:F2} for '{channelName}'.";
            lstChannelsInGroup.Invalidate();
        }

        /// <summary>
        /// Owner-draws one row of the right-hand list: a circle filled with the channel's colour,
        /// then its name. The colour is looked up by name in the selected group, with dim gray kept
        /// when no channel matches.
        /// </summary>
        private void lstChannelsInGroup_DrawItem(object? sender, DrawItemEventArgs e)
        {
            // Painted first so the selection highlight lies under the circle and text; for an
            // empty list the index is -1 and only the background is drawn.
            e.DrawBackground();
            if (e.Index < 0 || e.Index >= lstChannelsInGroup.Items.Count) return;

            // Get text and color
            string channelName = lstChannelsInGroup.Items[e.Index] as string ?? string.Empty;
            Color colorBox = Color.DimGray;

            // get channel color
            if (lstGroups.SelectedIndex >= 0 && lstGroups.SelectedIndex < channelGroups.Count)
            {
                var group = channelGroups[lstGroups.SelectedIndex];
                var chan = group.Channels.FirstOrDefault(c => c.ChannelName == channelName);
                if (chan != null)
                {
                    colorBox = chan.NormalColor;
                }
            }

            // Draw color square
            var g = e.Graphics;
            var rect = e.Bounds;
            int squareSize = 10;
            int padding = 4;
            // Text starts 4 + 10 + 4 = 18 pixels in, one padding on each side of the circle.
            int textOffsetX = padding * 2 + squareSize;

            // Centres the 10-pixel circle vertically: in a 21-pixel row its top is (21 - 10) / 2 =
            // 5 pixels below the row top, by integer division.
            Rectangle squareRect = new Rectangle(
                rect.Left + padding,
                rect.Top + (rect.Height - squareSize) / 2,
                squareSize,
                squareSize
            );
            using (SolidBrush brush = new SolidBrush(colorBox))
            using (Pen pen = new Pen(Color.Black))
            {
                g.FillEllipse(brush, squareRect);
                g.DrawEllipse(pen, squareRect);
            }

            // Draw text
            Rectangle textRect = new Rectangle(
                rect.Left + textOffsetX,
                rect.Top,
                rect.Width - textOffsetX,
                rect.Height
            );

            // Text colour follows the system highlight colours so a selected row stays readable.
            Color textColor = (e.State & DrawItemState.Selected) == DrawItemState.Selected
                ? SystemColors.HighlightText
                : SystemColors.ControlText;

            TextRenderer.DrawText(g, channelName, e.Font, textRect, textColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter);

            // Draw focus (optional dotted rectangle)
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Opens the colour dialog preset to the selected channel's colour and stores the choice
        /// only when the user confirms with OK.
        /// </summary>
        private void btnChannelColor_Click(object sender, EventArgs e)
        {
            if (lstGroups.SelectedIndex == -1)
            {
                statusLabel.Text = "Select a group first.";
                return;
            }

            if (lstChannelsInGroup.SelectedIndex == -1)
            {
                statusLabel.Text = "Select a channel to colour.";
                return;
            }

            var group = channelGroups[lstGroups.SelectedIndex];
            string? channelName = lstChannelsInGroup.SelectedItem as string;
            if (string.IsNullOrWhiteSpace(channelName))
            {
                statusLabel.Text = "Invalid channel selection.";
                return;
            }

            var chan = group.Channels.FirstOrDefault(c => c.ChannelName == channelName);
            if (chan == null)
            {
                statusLabel.Text = "Could not find channel in group.";
                return;
            }

            // Show colour dialog
            colorDialog.Color = chan.NormalColor;
            if (colorDialog.ShowDialog(this) == DialogResult.OK)
            {
                chan.NormalColor = colorDialog.Color;
                lstChannelsInGroup.Invalidate(); // Redraw to show new colour
                statusLabel.Text = $"Updated colour for {channelName}.";
            }
        }

        private System.ComponentModel.IContainer components = null;
        private ListBox lstGroups;
        private Label label1;
        private Button btnNewGroup;
        private Button btnDeleteGroup;
        private Label label2;
        private ListBox lstAvailChannels;
        private Label label3;
        private ListBox lstChannelsInGroup;
        private Button btnAddChannelToGroup;
        private Button btnRemoveChannelFromGroup;
        private Button btnClose;
        private Label statusLabel;
        private Button btnChannelColor;
        private ColorDialog colorDialog;
        private CheckBox chkAutoScale;
        private Label lblMin;
        private Label lblMax;
        private NumericUpDown numMin;
        private NumericUpDown numMax;

        /// <summary>
        /// Disposes the component container when disposing, then lets the base form release its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls and wires every handler. The right-hand list is
        /// OwnerDrawFixed, so lstChannelsInGroup_DrawItem paints each row at ItemHeight; the 15 set
        /// here is replaced by the constructors. Both number fields take two decimals between
        /// -100000 and 100000.
        /// </summary>
        private void InitializeComponent()
        {
            lstGroups = new ListBox();
            label1 = new Label();
            btnNewGroup = new Button();
            btnDeleteGroup = new Button();
            label2 = new Label();
            lstAvailChannels = new ListBox();
            label3 = new Label();
            lstChannelsInGroup = new ListBox();
            btnAddChannelToGroup = new Button();
            btnRemoveChannelFromGroup = new Button();
            btnClose = new Button();
            statusLabel = new Label();
            btnChannelColor = new Button();
            colorDialog = new ColorDialog();
            chkAutoScale = new CheckBox();
            lblMin = new Label();
            lblMax = new Label();
            numMin = new NumericUpDown();
            numMax = new NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)numMin).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numMax).BeginInit();
            SuspendLayout();
            // 
            // lstGroups
            // 
            lstGroups.FormattingEnabled = true;
            lstGroups.ItemHeight = 15;
            lstGroups.Location = new Point(12, 29);
            lstGroups.Name = "lstGroups";
            lstGroups.Size = new Size(175, 334);
            lstGroups.TabIndex = 0;
            lstGroups.SelectedIndexChanged += lstGroups_SelectedIndexChanged;
            lstGroups.MouseDoubleClick += lstGroups_MouseDoubleClick;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 9);
            label1.Name = "label1";
            label1.Size = new Size(95, 15);
            label1.TabIndex = 1;
            label1.Text = "Channel Groups:";
            // 
            // btnNewGroup
            // 
            btnNewGroup.Location = new Point(102, 369);
            btnNewGroup.Name = "btnNewGroup";
            btnNewGroup.Size = new Size(99, 46);
            btnNewGroup.TabIndex = 2;
            btnNewGroup.Text = "New Group";
            btnNewGroup.UseVisualStyleBackColor = true;
            btnNewGroup.Click += btnNewGroup_Click;
            // 
            // btnDeleteGroup
            // 
            btnDeleteGroup.Location = new Point(12, 369);
            btnDeleteGroup.Name = "btnDeleteGroup";
            btnDeleteGroup.Size = new Size(91, 46);
            btnDeleteGroup.TabIndex = 3;
            btnDeleteGroup.Text = "Delete Group";
            btnDeleteGroup.UseVisualStyleBackColor = true;
            btnDeleteGroup.Click += btnDeleteGroup_Click;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(193, 9);
            label2.Name = "label2";
            label2.Size = new Size(110, 15);
            label2.TabIndex = 4;
            label2.Text = "Available Channels:";
            // 
            // lstAvailChannels
            // 
            lstAvailChannels.FormattingEnabled = true;
            lstAvailChannels.ItemHeight = 15;
            lstAvailChannels.Location = new Point(193, 29);
            lstAvailChannels.Name = "lstAvailChannels";
            lstAvailChannels.Size = new Size(236, 334);
            lstAvailChannels.TabIndex = 5;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(503, 9);
            label3.Name = "label3";
            label3.Size = new Size(108, 15);
            label3.TabIndex = 6;
            label3.Text = "Channels in Group:";
            // 
            // lstChannelsInGroup
            // 
            lstChannelsInGroup.DrawMode = DrawMode.OwnerDrawFixed;
            lstChannelsInGroup.FormattingEnabled = true;
            lstChannelsInGroup.ItemHeight = 15;
            lstChannelsInGroup.Location = new Point(503, 29);
            lstChannelsInGroup.Name = "lstChannelsInGroup";
            lstChannelsInGroup.Size = new Size(226, 274);
            lstChannelsInGroup.TabIndex = 7;
            lstChannelsInGroup.DrawItem += lstChannelsInGroup_DrawItem;
            lstChannelsInGroup.SelectedIndexChanged += lstChannelsInGroup_SelectedIndexChanged;
            // 
            // btnAddChannelToGroup
            // 
            btnAddChannelToGroup.Location = new Point(435, 68);
            btnAddChannelToGroup.Name = "btnAddChannelToGroup";
            btnAddChannelToGroup.Size = new Size(62, 110);
            btnAddChannelToGroup.TabIndex = 8;
            btnAddChannelToGroup.Text = ">>>";
            btnAddChannelToGroup.UseVisualStyleBackColor = true;
            btnAddChannelToGroup.Click += btnAddChannelToGroup_Click;
            // 
            // btnRemoveChannelFromGroup
            // 
            btnRemoveChannelFromGroup.Location = new Point(435, 184);
            btnRemoveChannelFromGroup.Name = "btnRemoveChannelFromGroup";
            btnRemoveChannelFromGroup.Size = new Size(62, 110);
            btnRemoveChannelFromGroup.TabIndex = 9;
            btnRemoveChannelFromGroup.Text = "<<<";
            btnRemoveChannelFromGroup.UseVisualStyleBackColor = true;
            btnRemoveChannelFromGroup.Click += btnRemoveChannelFromGroup_Click;
            // 
            // btnClose
            // 
            btnClose.Location = new Point(651, 369);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(78, 46);
            btnClose.TabIndex = 10;
            btnClose.Text = "Finish";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += btnClose_Click;
            // 
            // statusLabel
            // 
            statusLabel.AutoSize = true;
            statusLabel.Location = new Point(201, 387);
            statusLabel.Name = "statusLabel";
            statusLabel.Size = new Size(0, 15);
            statusLabel.TabIndex = 11;
            // 
            // btnChannelColor
            // 
            btnChannelColor.Location = new Point(620, 309);
            btnChannelColor.Name = "btnChannelColor";
            btnChannelColor.Size = new Size(109, 37);
            btnChannelColor.TabIndex = 12;
            btnChannelColor.Text = "Colour...";
            btnChannelColor.UseVisualStyleBackColor = true;
            btnChannelColor.Click += btnChannelColor_Click;
            // 
            // chkAutoScale
            // 
            chkAutoScale.AutoSize = true;
            chkAutoScale.Location = new Point(503, 307);
            chkAutoScale.Name = "chkAutoScale";
            chkAutoScale.Size = new Size(81, 19);
            chkAutoScale.TabIndex = 13;
            chkAutoScale.Text = "Auto scale";
            chkAutoScale.UseVisualStyleBackColor = true;
            chkAutoScale.CheckedChanged += chkAutoScale_CheckedChanged;
            // 
            // lblMin
            // 
            lblMin.AutoSize = true;
            lblMin.Location = new Point(491, 329);
            lblMin.Name = "lblMin";
            lblMin.Size = new Size(34, 15);
            lblMin.TabIndex = 14;
            lblMin.Text = "Min :";
            // 
            // lblMax
            // 
            lblMax.AutoSize = true;
            lblMax.Location = new Point(491, 355);
            lblMax.Name = "lblMax";
            lblMax.Size = new Size(35, 15);
            lblMax.TabIndex = 15;
            lblMax.Text = "Max :";
            // 
            // numMin
            // 
            numMin.DecimalPlaces = 2;
            numMin.Location = new Point(529, 327);
            numMin.Maximum = new decimal(100000);
            numMin.Minimum = new decimal(-100000);
            numMin.Name = "numMin";
            numMin.Size = new Size(72, 23);
            numMin.TabIndex = 16;
            numMin.ValueChanged += numMin_ValueChanged;
            // 
            // numMax
            // 
            numMax.DecimalPlaces = 2;
            numMax.Location = new Point(529, 353);
            numMax.Maximum = new decimal(100000);
            numMax.Minimum = new decimal(-100000);
            numMax.Name = "numMax";
            numMax.Size = new Size(72, 23);
            numMax.TabIndex = 17;
            numMax.ValueChanged += numMax_ValueChanged;
            // 
            // LoggerGroupsManagement
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(737, 421);
            Controls.Add(numMax);
            Controls.Add(numMin);
            Controls.Add(lblMax);
            Controls.Add(lblMin);
            Controls.Add(chkAutoScale);
            Controls.Add(btnChannelColor);
            Controls.Add(statusLabel);
            Controls.Add(btnRemoveChannelFromGroup);
            Controls.Add(btnAddChannelToGroup);
            Controls.Add(label3);
            Controls.Add(lstChannelsInGroup);
            Controls.Add(label2);
            Controls.Add(lstAvailChannels);
            Controls.Add(btnDeleteGroup);
            Controls.Add(btnClose);
            Controls.Add(btnNewGroup);
            Controls.Add(label1);
            Controls.Add(lstGroups);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "LoggerGroupsManagement";
            Text = "Logger Group Management";
            Load += LoggerGroupsManagement_Load;
            ((System.ComponentModel.ISupportInitialize)numMin).EndInit();
            ((System.ComponentModel.ISupportInitialize)numMax).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

    }
}
