/*
 * Lets the user edit CAN output messages as a working list loaded from the application repository,
 * and writes that list back only when Finish is pressed. The current message is drawn as an 8-by-8
 * grid of its 64 bits. Dragging across cells creates a variable, clicking selects one, and the
 * selected variable is bound to the settings controls. Finish adds, edits or removes repository
 * messages by ObjectID, and resets the value source of any objVariable that pointed at a CAN
 * variable that no longer exists. DBC import replaces the working list, DBC export writes it out,
 * and a generator appends a fixed eight-message status stream.
 */
using EVLAZA.PDMObjects;
using EVLAZA.UI.NodeVisualSystem.Common;
using EVLAZA.UI.Helpers;
using EVLAZA.UI.Themes;
using EVLAZA.Core;
using EVLAZA.UI.WizardsGeneral;
using EVLAZA.HelperClasses;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using EVLAZA.UI.DBCHandling;
using System.IO;
using System.Globalization;


namespace EVLAZA.UI.Wizards
{
    public partial class frmWizCANOutputV2: Form
    {
        /// <summary>
        /// Context menu shown by a right click on a variable cell; its only item runs the same
        /// DeleteVariable handler as the Delete button.
        /// </summary>
        private ContextMenuStrip contextMenu;  // Declare the context menu at the class level.
        /// <summary>
        /// True while BindToObject loads a variable into the editors, so the combo-box handlers
        /// neither write those programmatic selections back nor mark the variable changed.
        /// </summary>
        private bool initializing;
        /// <summary>
        /// True while SetMessageNameEditor fills the name box, so txtMessageName_TextChanged does
        /// not treat the fill as a user rename and set the message's Changed flag.
        /// </summary>
        private bool updatingMessageName;


        #region 操作List
        /// <summary>
        /// Working copy of the messages being edited. Every method that adds, removes or replaces
        /// messages keeps the list box items in step with it, and btnFinish_Click reconciles it
        /// with the repository by ObjectID.
        /// </summary>
        private List<objCANOutputMessage> PDMCANOutputMessages;

        // The currently selected message being edited.
        private objCANOutputMessage? currentCANOutputMessage;

        #endregion

        #region Grid Parameters

        /// <summary>
        /// Shape of the bit map: eight rows, one per data byte, by eight columns, one per bit,
        /// giving the 64 bits that AddVariableToCurrentMessage accepts. Drawing and hit testing
        /// split the picture box into Cols + 1 by Rows + 1 cells, with the extra column and row
        /// holding the headers.
        /// </summary>
        private const int Rows = 8;
        private const int Cols = 8;
        /// <summary>
        /// Drag endpoints in grid coordinates, with X as column 0–7 and Y as row 0–7 and the header
        /// cells excluded; both are null whenever no drag is in progress.
        /// </summary>
        private Point? startCell = null;
        private Point? endCell = null;
        private bool isDragging = false;

        /// <summary>
        /// Source object ID given to every variable the fixed stream generator creates; each
        /// variable's OutputLinkID is its position 0–63 across the whole stream.
        /// </summary>
        private const int FixedStatusReportingObjectId = 3;
        /// <summary>
        /// Fixed stream layout: eight messages of eight 8-bit signals fill each 64-bit message
        /// exactly. That gives 64 signals, split into 24 currents, 24 statuses and the remaining 16
        /// voltages.
        /// </summary>
        private const int FixedStreamSignalWidthBits = 8;
        private const int FixedStreamSignalsPerMessage = 8;
        private const int FixedStreamMessageCount = 8;
        private const int FixedStreamCurrentCount = 24;
        private const int FixedStreamStatusCount = 24;
        /// <summary>
        /// Scale factors for the current and voltage signals of the fixed stream; status signals
        /// keep a multiplier of 1.
        /// </summary>
        private const float FixedStreamCurrentMultiplier = 0.5f;
        private const float FixedStreamVoltageMultiplier = 0.02f;

        /// <summary>
        /// Variable currently shown in the editors and highlighted on the grid; SetSelectedVariable
        /// keeps this field, the property grid, the bindings and the drawing consistent with each
        /// other.
        /// </summary>
        public objCANOutputVariable? selectedVariable;

        public event Action<objCANInputVariable>? SendVariableToUIRequested;

        /// <summary>
        /// Changes of selection that should refresh the editors go through here. It rebinds the
        /// settings controls to the new variable, or clears and disables them for null, then
        /// repaints the grid so the highlight moves.
        /// </summary>
        private void SetSelectedVariable(objCANOutputVariable? variable)
        {
            selectedVariable = variable;
            propertyGrid1.SelectedObject = variable;
            BindToObject(variable);
            picCANMessageArea.Invalidate();
        }

        /// <summary>
        /// Called after a message becomes current; with no current message or an empty variable
        /// list the editors are cleared.
        /// </summary>
        private void SelectFirstVariableForCurrentMessage()
        {
            if (currentCANOutputMessage == null)
            {
                SetSelectedVariable(null);
                return;
            }

            if (currentCANOutputMessage.Variables != null &&
                currentCANOutputMessage.Variables.Count > 0)
            {
                // Picks the variable with the lowest StartBit rather than the first in list order,
                // so the selection starts at the lowest-numbered bit whatever order the variables
                // were added in.
                var firstVar = currentCANOutputMessage.Variables
                    .OrderBy(v => v.StartBit)
                    .FirstOrDefault();

                SetSelectedVariable(firstVar);
            }
            else
            {
                SetSelectedVariable(null);
            }
        }

        #endregion
        /// <summary>
        /// Starts true so that list box selection events raised while the constructor fills the
        /// list are ignored; RebuildMessageListDisplay sets it again around its own Clear and
        /// refill.
        /// </summary>
        bool suppressSelectionChanged = true;

        #region theme
        /// <summary>
        /// Palette cycled by a variable's index in its message's list, so the sixth variable reuses
        /// the first colour; the grid blocks and the name labels use the same index.
        /// </summary>
        private Color[] variableColors = new Color[]
{
    Color.FromArgb(255, 138, 53),
    Color.FromArgb(255, 125, 255),
    Color.FromArgb(255, 204, 0),
    Color.FromArgb(192, 255, 0),
    Color.FromArgb(0, 255, 255)
};



        // Dark blue/teal background.
        private Color backgroundColor = Color.FromArgb(20, 20, 30);
        // Grid lines color.
        private Color gridColor = Color.FromArgb(50, 80, 100);
        // Light blue text.
        private Color textColor = Color.FromArgb(173, 216, 230);
        // Yellow border for selected variable.
        private Color selectionBorderColor = Color.Yellow;
        // Soft cyan for drag highlight (semi-transparent).
        private Color dragHighlightColor = Color.FromArgb(128, 0, 191, 255);

        #endregion

        /// <summary>
        /// Builds the working list from the repository, fills the list box and selects the first
        /// message if there is one.
        /// </summary>
        public frmWizCANOutputV2()
        {
            InitializeComponent();
            // Configure the ListBox for custom drawing with multi-line items.
            using (Graphics g = lstboxMessages.CreateGraphics())
            {
                // Scales the margin and the minimum row height with DPI: at 96 DPI they are 8 and
                // 24 pixels, at 144 DPI 12 and 36. A font 15 pixels tall plus the 8-pixel margin
                // gives 23, so the 24-pixel minimum is used.
                int unselectedMargin = Math.Max(4, (int)Math.Round(8 * DeviceDpi / 96f));
                int minimumRowHeight = Math.Max(18, (int)Math.Round(24 * DeviceDpi / 96f));
                lstboxMessages.ItemHeight = Math.Max(
                    minimumRowHeight,
                    (int)Math.Ceiling(Font.GetHeight(g) + unselectedMargin));
            }
            // Owner drawing lets lstboxMessages_DrawItem show each message's name next to its
            // text, with alternating row colours.
            lstboxMessages.DrawMode = DrawMode.OwnerDrawFixed;
            lstboxMessages.DrawItem += lstboxMessages_DrawItem;

            contextMenu = new ContextMenuStrip();
            var deleteItem = new ToolStripMenuItem("Delete Variable");
            deleteItem.Click += DeleteVariable;
            contextMenu.Items.Add(deleteItem);

            

            // The working list is filled from the repository once; from here on, edits stay in
            // this list until Finish.
            PDMCANOutputMessages = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objCANOutputMessage>()
                .ToList();
            // Set each loaded message's Changed flag to false
            foreach (var CANmsg in PDMCANOutputMessages)
            {
                // Changed is cleared on every loaded message and variable, so at Finish the flag
                // means an edit made in this session. btnFinish_Click and AreVariablesEqual both
                // treat a set flag as a reason to send the message back.
                CANmsg.Changed = false;
                lstboxMessages.Items.Add(CANmsg);
                for (int i = 0; i < CANmsg.Variables.Count; i++)
                {
                    CANmsg.Variables[i].Changed = false;
                }
            }

            // The combo box lists the enum's values in Enum.GetValues order.
            // lstboxMessages_SelectedIndexChanged selects an item by casting SendMode to int,
            // which relies on those values matching their positions in the list.
            cmbSendMode.DataSource = Enum.GetValues(typeof(objCANOutputMessage.SendModeType));

            // Keystroke filters: offset and multiplier accept floats, and the fixed value accepts
            // integers only.
            this.txtMultiplier.KeyPress += TextBoxInputValidator.FloatOnly_KeyPress;
            this.txtOffset.KeyPress += TextBoxInputValidator.FloatOnly_KeyPress;
            this.txtDefaultValue.KeyPress += TextBoxInputValidator.IntegerOnly_KeyPress;


            //Do this last
            suppressSelectionChanged = false;
            // Because suppressSelectionChanged is already false, setting SelectedIndex runs
            // lstboxMessages_SelectedIndexChanged, which loads the message into the controls and
            // selects its first variable.
            if (lstboxMessages.Items.Count > 0)
            {
                currentCANOutputMessage = (objCANOutputMessage)lstboxMessages.Items[0];
                grpMessageSettings.Visible = true;
                lstboxMessages.SelectedIndex = 0;
                SetupSendTypeDisplays();
            }
            else
              SetSelectedVariable(null);

            picCANMessageArea.Invalidate();
            Invalidate(true);
            Update();
            // The theme is applied last so it overrides the colours set by the designer and by the
            // code above.
            ApplyModernTheme();
        }

        private void ApplyModernTheme()
        {
            BackColor = VisualDesignerTheme.ShellBack;
            ForeColor = VisualDesignerTheme.Fore;

            VisualDesignerTheme.ApplyToToolStrip(menuStrip1);
            VisualDesignerTheme.ApplyToToolStrip(contextMenu);
            VisualDesignerTheme.ApplyToListBox(lstboxMessages);
            VisualDesignerTheme.ApplyToPropertyGrid(propertyGrid1);
            // Besides being themed now, the property grid is themed again each time its window
            // handle is created.
            propertyGrid1.HandleCreated += (_, _) => VisualDesignerTheme.ApplyToPropertyGrid(propertyGrid1);
            VisualDesignerTheme.ApplyToSettingsGroup(grpVariableSettings);
            VisualDesignerTheme.ApplyToSettingsGroup(grpMessageSettings);
            VisualDesignerTheme.ApplyToComboBox(cmbEndian);
            VisualDesignerTheme.ApplyToComboBox(cmbSigned);
            VisualDesignerTheme.ApplyToComboBox(cmbSendMode);
            VisualDesignerTheme.ApplyToTextBox(txtOffset);
            VisualDesignerTheme.ApplyToTextBox(txtMultiplier);
            VisualDesignerTheme.ApplyToTextBox(txtDefaultValue);
            VisualDesignerTheme.ApplyToTextBox(txtMessageName);

            numSendFreq.BackColor = VisualDesignerTheme.RowBack;
            numSendFreq.ForeColor = VisualDesignerTheme.Fore;
            numSendFreq.BorderStyle = BorderStyle.FixedSingle;

            lblVariableDataSource.BackColor = VisualDesignerTheme.RowBack;
            lblVariableDataSource.ForeColor = VisualDesignerTheme.Fore;
            lblVariableDataSource.BorderStyle = BorderStyle.FixedSingle;

            lblBroadcastTrigger.BackColor = VisualDesignerTheme.RowBack;
            lblBroadcastTrigger.ForeColor = VisualDesignerTheme.Fore;
            lblBroadcastTrigger.BorderStyle = BorderStyle.FixedSingle;

            lblCANMessageID.ForeColor = VisualDesignerTheme.Fore;
            lblHexDefault.ForeColor = VisualDesignerTheme.MutedFore;
            label8.BackColor = VisualDesignerTheme.PanelHeaderBack;
            label8.ForeColor = VisualDesignerTheme.MutedFore;
            label10.ForeColor = VisualDesignerTheme.MutedFore;

            picCANMessageArea.BackColor = VisualDesignerTheme.ShellBack;
            picCANMessageArea.BorderStyle = BorderStyle.FixedSingle;

            VisualDesignerTheme.ApplyToButton(btnSetDataSourceForVariable);
            VisualDesignerTheme.ApplyToButton(btnRenameVariable);
            VisualDesignerTheme.ApplyToButton(btnDeleteVariable, destructive: true);
            VisualDesignerTheme.ApplyToButton(btnChangeBroadcastTrigger);
            VisualDesignerTheme.ApplyToButton(btnChangeCANID);
            VisualDesignerTheme.ApplyToButton(btnAddMessage);
            VisualDesignerTheme.ApplyToButton(btnDeleteMessage, destructive: true);
            VisualDesignerTheme.ApplyToButton(btnCreateFixedSteam);
            VisualDesignerTheme.ApplyToButton(btnFinish, primary: true);
            VisualDesignerTheme.ApplyDisabledTextFix(this);
        }

        /// <summary>
        /// Paints one row. The selected row takes the accent colour and other rows alternate
        /// between two colours by even and odd index. The text is inset by the same DPI-scaled
        /// margin the constructor used for ItemHeight.
        /// </summary>
        private void lstboxMessages_DrawItem(object? sender, DrawItemEventArgs e)
        {
            // The index can be -1 when the list is empty, so out-of-range requests paint nothing.
            if (e.Index < 0 || e.Index >= lstboxMessages.Items.Count)
            {
                return;
            }

            bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            Color back = selected ? VisualDesignerTheme.AccentSelected :
                e.Index % 2 == 0 ? VisualDesignerTheme.RowBack : VisualDesignerTheme.RowBackAlt;
            using (SolidBrush brush = new(back))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }

            object item = lstboxMessages.Items[e.Index];
            // A message row shows its Name followed by the message's own ToString text; any other
            // item falls back to ToString, or an empty string for null.
            string text = item is objCANOutputMessage message ? $"{message.Name}   {message}" : item?.ToString() ?? string.Empty;
            int unselectedMargin = Math.Max(4, (int)Math.Round(8 * DeviceDpi / 96f));
            Rectangle textBounds = new(
                e.Bounds.X + unselectedMargin,
                e.Bounds.Y,
                Math.Max(0, e.Bounds.Width - unselectedMargin * 2),
                e.Bounds.Height);
            TextRenderer.DrawText(
                e.Graphics,
                text,
                Font,
                textBounds,
                selected ? VisualDesignerTheme.Fore : VisualDesignerTheme.MutedFore,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            // The focus rectangle is drawn only when the row has keyboard focus.
            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
            {
                ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds, VisualDesignerTheme.Fore, back);
            }
        }

        private void propertyGrid1_Click(object sender, EventArgs e)
        {
        }

        private void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Optionally respond to changes in the grid and to refresh UI
            picCANMessageArea.Invalidate();
        }



        /// <summary>
        /// Shows only the controls that matter for the current send mode. Periodic shows the
        /// frequency only, EventDrivenPeriodic shows both frequency and trigger, and
        /// EventDrivenOneShot shows the trigger only. Any other mode leaves visibility as it was.
        /// Called after a message is selected and after the send mode combo changes.
        /// </summary>
        private void SetupSendTypeDisplays()
        {
            if (currentCANOutputMessage == null)
            {
                return;
            }
            switch (currentCANOutputMessage.SendMode)
            {
                case (EVLAZA.PDMObjects.objCANOutputMessage.SendModeType.Periodic):
                    lblBroadcastTrigger.Visible = false;
                    btnChangeBroadcastTrigger.Visible = false;
                    lblSendFreq.Visible = true;
                    numSendFreq.Visible = true;
                    break;
                case (EVLAZA.PDMObjects.objCANOutputMessage.SendModeType.EventDrivenPeriodic):
                    lblBroadcastTrigger.Visible = true;
                    btnChangeBroadcastTrigger.Visible = true;
                    lblSendFreq.Visible = true;
                    numSendFreq.Visible = true;
                    break;
                case (EVLAZA.PDMObjects.objCANOutputMessage.SendModeType.EventDrivenOneShot):
                    lblBroadcastTrigger.Visible = true;
                    btnChangeBroadcastTrigger.Visible = true;
                    lblSendFreq.Visible = false;
                    numSendFreq.Visible = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Redraw selected message in ListBox.
        /// </summary>
        private void RefreshListBoxDisplay()
        {
            // Invalidating only the selected row makes that owner-drawn row repaint with a new
            // name or ID; nothing happens when no row is selected.
            if (PDMCANOutputMessages == null || lstboxMessages.SelectedIndex < 0) return;
            int selindex = lstboxMessages.SelectedIndex;
            lstboxMessages.Invalidate(lstboxMessages.GetItemRectangle(selindex));
        }

        #region Message Management

        /// <summary>
        /// Add a new CAN message.
        /// </summary>
        private void btnAddMessage_Click(object sender, EventArgs e)
        {
            // Suggests the lowest unused ID from 1 upward, checked across messages on both buses:
            // with IDs 1, 2 and 4 present the prompt shows 3.
            int nextFreeID = 1;
            while (PDMCANOutputMessages.Any(m => m.MessageID == nextFreeID)) nextFreeID++; // finds the next open ID

            string input = Microsoft.VisualBasic.Interaction.InputBox(
                "Enter new CAN ID (hex). Standard up to 7FF, extended up to 1FFFFFFF. '0x' prefix optional.",
                "Add New CAN Message", nextFreeID.ToString("X"));

            // An empty answer or Cancel leaves everything unchanged.
            if (string.IsNullOrWhiteSpace(input)) return;

            if (CANIDParser.TryParse(input, out int newCanID))
            {
                // Duplicate IDs are refused across all messages, whatever bus they are on.
                if (PDMCANOutputMessages.Any(m => m.MessageID == newCanID))
                {
                    MessageBox.Show("CAN ID is already in use. Please enter a different ID.");
                    return;
                }

              
                // The new message goes on whichever bus radio button is currently checked.
                var theCANBus = radioCAN1.Checked ? CANBus.CAN1 : CANBus.CAN2;
                var newmsg = new objCANOutputMessage(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
                newmsg.MessageID = newCanID;
                newmsg.CANBus = theCANBus;
                // IDs above 2047 (0x7FF, the largest 11-bit identifier) are stored as extended, so
                // 0x800 becomes extended and 0x7FF stays standard.
                if (newCanID > 2047)
                {
                    newmsg.IDFormat = objCANOutputMessage.IDFormatType.Extended;
                    chkExtended.Checked = true;
                }
                else
                {
                    newmsg.IDFormat = objCANOutputMessage.IDFormatType.Standard;
                    chkExtended.Checked = false;
                }
                PDMCANOutputMessages.Add(newmsg);
                lstboxMessages.Items.Add(newmsg);
                RefreshListBoxDisplay();
                // Selecting the new item runs lstboxMessages_SelectedIndexChanged, which loads it
                // into the message settings; the lines after it make it current and repaint its
                // empty grid.
                lstboxMessages.SelectedItem = newmsg;
                selectedVariable = null;
                propertyGrid1.SelectedObject = null;
                currentCANOutputMessage = newmsg;
                picCANMessageArea.Invalidate();
            }
            else
            {
                MessageBox.Show("Invalid CAN ID. Please enter a valid hex value (0 to 1FFFFFFF).");
            }
        }

        /// <summary>
        /// Delete the selected CAN message.
        /// </summary>
        private void btnDeleteMessage_Click(object sender, EventArgs e)
        {


            // The message is removed from the working list only; its repository copy is removed by
            // btnFinish_Click, which no longer finds its ObjectID locally.
            objCANOutputMessage selectedMessage = lstboxMessages.SelectedItem as objCANOutputMessage;
            if (selectedMessage != null)
            {
                var result = MessageBox.Show($"Are you sure you want to delete message {selectedMessage}?",
                                   "Delete Message",
                                   MessageBoxButtons.YesNo,
                                   MessageBoxIcon.Warning);

                if (result == DialogResult.Yes)
                {
                    // First remove it from your display list
                    PDMCANOutputMessages.Remove(selectedMessage);

                    // The index is read before the row is removed, because it is needed afterwards
                    // to choose the next selection.
                    int oldIndex = lstboxMessages.SelectedIndex;
                    lstboxMessages.Items.RemoveAt(oldIndex);
                    currentCANOutputMessage = null;
                    selectedVariable = null;
                    propertyGrid1.SelectedObject = null;
                    picCANMessageArea.Invalidate();

                    // After removal, pick a new index to select (if available).
                    // Try to keep the same index or move up to the last item:
                    if (lstboxMessages.Items.Count > 0)
                    {
                        // Keeps the same position, or moves to the new last row: deleting the last
                        // of five rows (index 4) selects index 3.
                        int newIndex = Math.Min(oldIndex, lstboxMessages.Items.Count - 1);
                        lstboxMessages.SelectedIndex = newIndex;
                    }

                }
            }
            else
            {
                MessageBox.Show("Please select a message to delete.", "No Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        #endregion

        #region Mesage Properties

        /// <summary>
        /// Update UI for the newly selected message.
        /// </summary>
        private void lstboxMessages_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skip selection change logic during load.
            if (suppressSelectionChanged)
                return;
            // Order matters here. The message becomes current before its values are copied into
            // the controls, so the radio, frequency and send mode handlers raised by those
            // assignments write the same values back into this message, not into the previous one.
            // The editors are cleared first so that no binding to a variable of the previous
            // message survives.
            if (lstboxMessages.SelectedItem is objCANOutputMessage CANmsg)
            {
                SetSelectedVariable(null);
                currentCANOutputMessage = CANmsg;
                SetMessageNameEditor(CANmsg);
                lblCANMessageID.Text = CANmsg.MessageID.ToString("X3");
                chkExtended.Checked = (CANmsg.IDFormat == objCANOutputMessage.IDFormatType.Extended);
                radioCAN1.Checked = CANmsg.CANBus == CANBus.CAN1;
                radioCAN2.Checked = CANmsg.CANBus == CANBus.CAN2;
                // SendFrequencyHz must lie within the control's 1–50 range, because NumericUpDown
                // throws on a value outside Minimum and Maximum.
                numSendFreq.Value = CANmsg.SendFrequencyHz;
                cmbSendMode.SelectedIndex = (int)CANmsg.SendMode;
                // Shows the trigger's object and output link names, or NOT SET when the message
                // has none.
                lblBroadcastTrigger.Text = GetTriggerSourceRepresentation(CANmsg.BroadCastTriggerSource);
                SetupSendTypeDisplays();
                picCANMessageArea.Invalidate();
                grpMessageSettings.Visible = true;
                SelectFirstVariableForCurrentMessage();

            }
            else
            {
                // With no message selected, the settings group is hidden and the editors are
                // cleared.
                currentCANOutputMessage = null;
                SetMessageNameEditor(null);
                grpMessageSettings.Visible = false;
                SetSelectedVariable(null);
            }
        }

        /// <summary>
        /// Disables the name box when there is no message; the guard flag keeps this programmatic
        /// text change from being recorded as a rename.
        /// </summary>
        private void SetMessageNameEditor(objCANOutputMessage? message)
        {
            updatingMessageName = true;
            txtMessageName.Enabled = message != null;
            txtMessageName.Text = message?.Name ?? string.Empty;
            updatingMessageName = false;
        }

        /// <summary>
        /// Each keystroke renames the current message, marks it changed and repaints its list row;
        /// the box's 17-character MaxLength bounds the name.
        /// </summary>
        private void txtMessageName_TextChanged(object sender, EventArgs e)
        {
            if (updatingMessageName || currentCANOutputMessage == null)
            {
                return;
            }

            currentCANOutputMessage.Name = txtMessageName.Text;
            currentCANOutputMessage.Changed = true;
            RefreshListBoxDisplay();
        }
        #endregion

        #region Drawing Function

        /// <summary>
        /// Draws the whole bit map in layers: headers, grid lines, bit numbers, a coloured block
        /// per variable, the variable names, the drag preview and finally the empty prompt. Each
        /// later layer covers the earlier ones.
        /// </summary>
        private void DrawCANMessage(Graphics g, objCANOutputMessage CANmsg)
        {
            g.Clear(backgroundColor);

            // Calculate dimensions.
            int cellWidth = picCANMessageArea.Width / (Cols + 1);
            // Integer division leaves any remainder unused at the right and bottom; a 505 by 474
            // pixel box gives 56 by 52 pixel cells.
            int cellHeight = picCANMessageArea.Height / (Rows + 1);

            // Draw column headers.
            using (Brush textBrush = new SolidBrush(textColor))
            {
                // The first loop draws the byte labels down the left column, and the second draws
                // the bit labels across the top. The bit labels are numbered 7 down to 0 so the
                // most significant bit is on the left.
                for (int byteIdx = 0; byteIdx < Rows; byteIdx++)
                {
                    DrawHighlightBox(g, $"Byte {byteIdx}", 0, (byteIdx + 1) * cellHeight + 5, cellWidth, cellHeight, false);
                }
                for (int bitIdx = 0; bitIdx < Cols; bitIdx++)
                {
                    DrawHighlightBox(g, $"bit {7 - bitIdx}", (bitIdx + 1) * cellWidth + 5, 0, cellWidth, cellHeight, true);
                }
            }

            // Draw grid lines.
            using (Pen gridPen = new Pen(gridColor, 2))
            {
                for (int r = 0; r <= Rows; r++)
                {
                    g.DrawLine(gridPen, cellWidth, (r + 1) * cellHeight, (Cols + 1) * cellWidth, (r + 1) * cellHeight);
                }
                for (int c = 0; c <= Cols; c++)
                {
                    g.DrawLine(gridPen, (c + 1) * cellWidth, cellHeight, (c + 1) * cellWidth, (Rows + 1) * cellHeight);
                }
            }

            // Fill cells with default bit numbers.
            using (Brush textBrush = new SolidBrush(textColor))
            {
                for (int r = 0; r < Rows; r++)
                {
                    for (int c = 0; c < Cols; c++)
                    {
                        // Row r, column c holds bit r*8 + (7 - c): the top-left cell is bit 7 and
                        // the top-right is bit 0, matching GetBitNumber.
                        int bitNumber = r * 8 + (7 - c);
                        g.DrawString(bitNumber.ToString(), Font, textBrush, (c + 1) * cellWidth + 5, (r + 1) * cellHeight + 5);
                    }
                }
            }

            // Draw a highlighted block for each variable.
            for (int i = 0; i < CANmsg.Variables.Count; i++)
            {
                var variable = CANmsg.Variables[i];
                int varStart = variable.StartBit;
                // A variable covers StartBit through StartBit + BitLength - 1 in this plain
                // numbering. A 4-bit variable starting at 6 covers bits 6, 7, 8 and 9, so it wraps
                // from the left end of the byte 0 row to the right end of the byte 1 row.
                int varEnd = variable.StartBit + variable.BitLength - 1;
                Color varColor = variableColors[i % variableColors.Length];
                Color highlightColor = varColor;
                // The selected variable gets a partly transparent accent and a half-transparent
                // fill behind each of its cells; other variables get a transparent fill.
                if (variable == selectedVariable)
                {
                    // Soften the color if selected.
                    highlightColor = Color.FromArgb(192, highlightColor.R, highlightColor.G, highlightColor.B);
                }
                for (int bit = varStart; bit <= varEnd; bit++)
                {
                    // Inverse of the cell numbering: bit 13 is row 1, column 7 - 5 = 2.
                    int row = bit / 8;
                    int col = 7 - (bit % 8);
                    int x = (col + 1) * cellWidth;
                    int y = (row + 1) * cellHeight;

                    // Highlight the region behind the bit cell.
                    Color highlightBehind = variable == selectedVariable
                        ? Color.FromArgb(128, varColor)
                        : Color.Transparent;

                    g.FillRectangle(new SolidBrush(highlightBehind), x, y, cellWidth, cellHeight);

                    PointF gradientStartPoint = new PointF(x, y);
                    PointF gradientEndPoint = new PointF(x + cellWidth, y);

                    NodeEffects.ApplyAngledGlow(
                        g,
                        gradientStartPoint,
                        gradientEndPoint,
                        highlightColor,
                        0,
                        50,
                        90,
                        cellHeight
                    );
                    // Every cell of a variable gets an 8-pixel bar along its bottom edge in the
                    // variable's colour.
                    int underlineHeight = 8;

                    g.FillRectangle(new SolidBrush(highlightColor), x, y + cellHeight - underlineHeight, cellWidth, underlineHeight);



                    // Draw bit index label.
                    g.DrawString(bit.ToString(), Font, new SolidBrush(textColor), x + 5, y + 5);

                    // Draw arrow markers if this cell is the start or end of the block.
                    if (bit == varStart)
                    {
                        // The start bit is the rightmost cell of its run within a row, so its
                        // triangle sits at the cell's right edge, while the end bit's triangle
                        // sits at the left edge.
                        Point[] arrow = new Point[]
                        {
                            new Point(x + cellWidth, y + cellHeight / 2),
                            new Point(x + cellWidth, y + cellHeight),
                            new Point(x + cellWidth - 20, y + cellHeight)
                        };
                        g.FillPolygon(new SolidBrush(highlightColor), arrow);
                        g.DrawPolygon(new Pen(Color.Transparent, 0), arrow);
                    }
                    if (bit == varEnd)
                    {
                        Point[] arrow = new Point[]
                        {
                            new Point(x, y + cellHeight / 2),
                            new Point(x, y + cellHeight),
                            new Point(x + 20, y + cellHeight)
                        };
                        g.FillPolygon(new SolidBrush(highlightColor), arrow);
                        g.DrawPolygon(new Pen(Color.Transparent, 0), arrow);
                    }
                }
            }

            // Draw the variable name label over its starting cell.
           
            foreach (var variable in CANmsg.Variables)
            {
                // Names are drawn in a second pass after all blocks, so no later block paints over
                // an earlier variable's name.
                int varStart = variable.StartBit;
                int varEnd = variable.StartBit + variable.BitLength - 1;
                Color varColor = variableColors[CANmsg.Variables.IndexOf(variable) % variableColors.Length];
                if (variable == selectedVariable)
                {
                    // Soften the color if selected.
                    varColor = Color.FromArgb(192, varColor.R, varColor.G, varColor.B);
                }
                // Calculate row range & pick a row to anchor
                int startRow = varStart / 8;
                int endRow = varEnd / 8;

                // The name goes on the row that holds most of the variable's bits, and a tie keeps
                // the earlier row because only a strictly larger count replaces it. For bits 4–13,
                // row 0 holds 4 bits and row 1 holds 6, so row 1 is used.
                int bestRow = startRow;
                int bestCount = 0;

                // find the row with the most bits in that row
                for (int row = startRow; row <= endRow; row++)
                {
                    int rowFirstBit = row * 8;
                    int rowLastBit = rowFirstBit + 7;
                    int overlapStart = Math.Max(varStart, rowFirstBit);
                    int overlapEnd = Math.Min(varEnd, rowLastBit);
                    int overlapCount = overlapEnd - overlapStart + 1;
                    if (overlapCount > bestCount)
                    {
                        bestCount = overlapCount;
                        bestRow = row;
                    }
                }

                // compute geometry in that row
                int rowFirstBitBest = bestRow * 8;
                int rowLastBitBest = rowFirstBitBest + 7;
                int clippedStart = Math.Max(varStart, rowFirstBitBest);
                int clippedEnd = Math.Min(varEnd, rowLastBitBest);

                // Converts the clipped bits to columns: for bits 8–13 in row 1 the columns are 7
                // and 2, so the label spans six cells starting at column 2.
                int rowStartCol = 7 - (clippedStart - rowFirstBitBest);
                int rowEndCol = 7 - (clippedEnd - rowFirstBitBest);

                int leftCol = Math.Min(rowStartCol, rowEndCol);
                int spanCols = Math.Abs(rowEndCol - rowStartCol) + 1;

                int labelX = (leftCol + 1) * cellWidth;
                int labelY = (bestRow + 1) * cellHeight;
                int labelW = spanCols * cellWidth;
                int labelH = cellHeight;

                // Draw label centered horizontally (and vertically) in that row
                Rectangle nameRect = new Rectangle(labelX, labelY + 5, labelW, labelH);
                var sf = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                };
                g.DrawString(variable.Name, Font, new SolidBrush(textColor), nameRect, sf);
            }

            // If dragging is in progress, highlight the drag region.
            if (isDragging && startCell != null && endCell != null)
            {
                // The preview fills every bit between the two endpoints in bit order, wrapping
                // across rows, rather than the rectangle between the two cells.
                int start = GetBitNumber(startCell.Value);
                int end = GetBitNumber(endCell.Value);
                int minBit = Math.Min(start, end);
                int maxBit = Math.Max(start, end);
                for (int bit = minBit; bit <= maxBit; bit++)
                {
                    int row = bit / 8;
                    int col = 7 - (bit % 8);
                    g.FillRectangle(new SolidBrush(dragHighlightColor), (col + 1) * cellWidth, (row + 1) * cellHeight, cellWidth, cellHeight);
                }
            }

            // Drawn last so that it sits over the grid whenever the message has no variables.
            if (CANmsg.Variables.Count == 0)
            {
                DrawEmptyVariablePrompt(g, cellWidth, cellHeight);
            }
        }

        /// <summary>
        /// Centres a boxed prompt over the 8-by-8 data area, excluding the header row and column.
        /// </summary>
        private void DrawEmptyVariablePrompt(Graphics graphics, int cellWidth, int cellHeight)
        {
            int maximumWidth = 8 * cellWidth;
            // Width is the larger of 220 pixels and 280 scaled by DPI, capped 24 pixels short of
            // the data area. With 56-pixel cells at 96 DPI that is min(448 - 24, 280) = 280.
            int promptWidth = Math.Min(
                maximumWidth - 24,
                Math.Max(220, (int)Math.Round(280 * DeviceDpi / 96f)));
            int promptHeight = Math.Max(44, (int)Math.Round(48 * DeviceDpi / 96f));
            Rectangle dataArea = new(
                cellWidth,
                cellHeight,
                maximumWidth,
                8 * cellHeight);
            Rectangle promptBounds = new(
                dataArea.Left + (dataArea.Width - promptWidth) / 2,
                dataArea.Top + (dataArea.Height - promptHeight) / 2,
                promptWidth,
                promptHeight);
            using SolidBrush background = new(VisualDesignerTheme.PanelBack);
            using Pen border = new(VisualDesignerTheme.PanelBorder);

            graphics.FillRectangle(background, promptBounds);
            graphics.DrawRectangle(border, promptBounds);

            TextRenderer.DrawText(
                graphics,
                "No variables. Drag across bits to add one.",
                Font,
                promptBounds,
                VisualDesignerTheme.Fore,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter |
                TextFormatFlags.WordBreak);
        }

        // Draw a highlighted header cell with a shaded block and text.
        private void DrawHighlightBox(Graphics g, string text, float posX, float posY, float width, float height, bool gradVertical)
        {
            // Create a semi-darkened yellow (as HSL might lighten).
            Color boxAccentColor = DarkenColor(Color.FromArgb(255, 204, 0), 0.5f);
            // A header with gradVertical true (the bit labels along the top) fades downward and
            // gets a yellow bar along its bottom. The byte labels down the side fade left to right
            // and get the bar along their right edge. The gradient colour is the yellow halved,
            // (127, 102, 0).
            float barThickness = 7.0f;
            RectangleF tempBounds;
            RectangleF accentBounds = default;
            if (gradVertical == true)
            {
                tempBounds = new RectangleF(posX + 3, posY, width - 15, height);
                using (LinearGradientBrush gradientBrush = new LinearGradientBrush(tempBounds, Color.Transparent, boxAccentColor, LinearGradientMode.Vertical))
                {
                    g.FillRectangle(gradientBrush, tempBounds);
                }
                accentBounds.X = tempBounds.X;
                accentBounds.Width = tempBounds.Width;
                accentBounds.Y = tempBounds.Y + tempBounds.Height - barThickness;
                accentBounds.Height = barThickness;
            }
            else
            {
                tempBounds = new RectangleF(posX, posY + 3, width, height - 15);
                using (LinearGradientBrush gradientBrush = new LinearGradientBrush(tempBounds, Color.Transparent, boxAccentColor, LinearGradientMode.Horizontal))
                {
                    g.FillRectangle(gradientBrush, tempBounds);
                }
                accentBounds.Y = tempBounds.Top;
                accentBounds.Width = barThickness;
                accentBounds.X = tempBounds.X + tempBounds.Width - barThickness;
                accentBounds.Height = tempBounds.Height;

            }

            g.FillRectangle(new SolidBrush(Color.Yellow), accentBounds);




            // Top headers place the text at mid-height; side headers lift it 14 pixels above the
            // middle.
            if (gradVertical == true)
            {
                g.DrawString(text, Font, new SolidBrush(textColor), posX + 10, posY + height / 2);
            }
            else
            {
                g.DrawString(text, Font, new SolidBrush(textColor), posX + 10, posY + height / 2 - 14);
            }

            
        }

        /// <summary>
        /// Scales the red, green and blue channels by factor, clamped to 0–1, and keeps alpha; the
        /// cast truncates, so 255 × 0.5 gives 127.
        /// </summary>
        private Color DarkenColor(Color color, float factor)
        {
            factor = Math.Max(0f, Math.Min(1f, factor));
            return Color.FromArgb(color.A,
                (int)(color.R * factor),
                (int)(color.G * factor),
                (int)(color.B * factor));
        }

        #endregion
        #region Mouse Interactions

        /// <summary>
        /// Converts a cell (X,Y) into a bit number (0–63).
        /// </summary>
        private int GetBitNumber(Point cell)
        {
            // Row = Y index, with each row holding 8 bits.
            // Col = X index in reversed order so MSB is on the left.
            return (cell.Y * 8) + (7 - cell.X);
        }

        /// <summary>
        /// Checks if a new range overlaps an existing variable’s bits.
        /// </summary>
        private bool OverlapsWithExisting(int newStart, int newEnd)
        {
            // Two inclusive ranges overlap when the larger start is not past the smaller end. A
            // new range of 5–9 against an existing 8–12 gives max 8 ≤ min 9, an overlap, while 5–7
            // gives 8 > 7, no overlap. Requires a current message, which callers check first.
            foreach (var variable in currentCANOutputMessage.Variables)
            {
                int varStart = variable.StartBit;
                int varEnd = variable.StartBit + variable.BitLength - 1;
                if (Math.Max(newStart, varStart) <= Math.Min(newEnd, varEnd))
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Paints one of three states: a prompt to add a message when the working list is empty, a
        /// prompt to select one when none is current, or the bit map of the current message.
        /// </summary>
        private void picCANMessageArea_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(backgroundColor);

            if (PDMCANOutputMessages == null || PDMCANOutputMessages.Count == 0)
            {
                Rectangle rect = picCANMessageArea.ClientRectangle;
                using (StringFormat sf = new StringFormat())
                {
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;
                    using (SolidBrush brush = new SolidBrush(textColor))
                        e.Graphics.DrawString("Please add Message", Font, brush, rect, sf);
                }
                return;
            }

            if (currentCANOutputMessage != null)
                DrawCANMessage(e.Graphics, currentCANOutputMessage);
            else
            {
                Rectangle rect = picCANMessageArea.ClientRectangle;
                using (StringFormat sf = new StringFormat())
                {
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;
                    using (SolidBrush brush = new SolidBrush(textColor))
                        e.Graphics.DrawString("Select a message to begin editing", Font, brush, rect, sf);
                }
            }
        }

        private void picCANMessageArea_MouseDown(object sender, MouseEventArgs e)
        {
            HandleCanMessageAreaMouseDown(e);
        }

        /// <summary>
        /// Starts a drag only for the left button, with a message current and inside the data
        /// cells; a press on a header leaves the drag state untouched. With 56-pixel cells, X = 120
        /// maps to column 120 / 56 - 1 = 1.
        /// </summary>
        internal void HandleCanMessageAreaMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && currentCANOutputMessage != null)
            {
               
                int cellWidth = picCANMessageArea.Width / (Cols + 1);
                int cellHeight = picCANMessageArea.Height / (Rows + 1);
                int x = e.X / cellWidth - 1;
                int y = e.Y / cellHeight - 1;
                if (x >= 0 && x < Cols && y >= 0 && y < Rows)
                {
                    startCell = new Point(x, y);
                    endCell = startCell;
                    isDragging = true;
                    picCANMessageArea.Invalidate();
                }
            }
        }


        /// <summary>
        /// Moving outside the data cells keeps the last valid end cell, so the preview never leaves
        /// the grid; only isDragging is checked, not which button is held.
        /// </summary>
        private void picCANMessageArea_MouseMove(object sender, MouseEventArgs e)
        {
            
            if (isDragging)
            {
                int cellWidth = picCANMessageArea.Width / (Cols + 1);
                int cellHeight = picCANMessageArea.Height / (Rows + 1);
                int x = e.X / cellWidth - 1;
                int y = e.Y / cellHeight - 1;
                if (x >= 0 && x < Cols && y >= 0 && y < Rows)
                {
                    endCell = new Point(x, y);
                    picCANMessageArea.Invalidate();
                }
            }
        }


        private void picCANMessageArea_MouseUp(object sender, MouseEventArgs e)
        {
            HandleCanMessageAreaMouseUp(e);
        }

        /// <summary>
        /// Ends a drag. A release on the press cell over an existing variable selects that
        /// variable. Otherwise a range with no overlap prompts for a name and adds a variable, so a
        /// plain click on an empty cell offers to create a 1-bit variable. The drag state is always
        /// reset, even after a right-button release. WinForms raises MouseClick after MouseUp, so
        /// HandleCanMessageAreaMouseClick then selects whatever variable lies under the release
        /// point.
        /// </summary>
        internal void HandleCanMessageAreaMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && currentCANOutputMessage != null && isDragging && startCell != null && endCell != null)//finish variable here
            {
                int startBit = GetBitNumber(startCell.Value);
                int endBit = GetBitNumber(endCell.Value);
                int minBit = Math.Min(startBit, endBit);
                int maxBit = Math.Max(startBit, endBit);
                int selectedLength = maxBit - minBit + 1;
                objCANOutputVariable singleBitVariable = minBit == maxBit ? FindVariableAtBit(minBit) : null;

                if (singleBitVariable != null)
                {
                    SetSelectedVariable(singleBitVariable);
                }
                else if (!OverlapsWithExisting(minBit, maxBit))
                {
                    // The default name is NewVar followed by a number from 1000 to 9998, since
                    // Random.Next excludes its upper bound; duplicates are only caught when
                    // AddVariableToCurrentMessage validates the name.
                    int randomNumber = new Random().Next(1000, 9999);
                    string defaultName = $"NewVar{ randomNumber}";
                    string name = Microsoft.VisualBasic.Interaction.InputBox(
                        "Enter variable name:",
                        "New Variable Name",
                        defaultName);

                    // A blank name or Cancel creates nothing and shows no message; only a rejected
                    // name or range produces the warning.
                    if (!string.IsNullOrWhiteSpace(name) &&
                        AddVariableToCurrentMessage(minBit, selectedLength, name, out string variableError) == null)
                    {
                        MessageBox.Show(
                            this,
                            variableError,
                            "Unable to Add Variable",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    MessageBox.Show(
                        this,
                        "The selected bit range overlaps with an existing CAN variable.",
                        "Overlap Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            startCell = null;
            endCell = null;
            isDragging = false;
            picCANMessageArea.Invalidate();
        }

        /// <summary>
        /// Returns the first variable whose range contains the bit, or null when the bit is free or
        /// no message is current.
        /// </summary>
        private objCANOutputVariable? FindVariableAtBit(int bit)
        {
            return currentCANOutputMessage?.Variables?.Find(
                variable => variable.StartBit <= bit && bit < variable.StartBit + variable.BitLength);
        }

        /// <summary>
        /// Shared by the Delete button and the context menu item; asks for confirmation before
        /// DeleteSelectedVariable runs.
        /// </summary>
        private void DeleteVariable(object? sender, EventArgs e)
        {
            if (selectedVariable == null)
            {
                return;
            }

            DialogResult result = MessageBox.Show(
                this,
                "Delete variable '" + selectedVariable.Name + "'?",
                "Delete CAN Variable",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning);

            if (result == DialogResult.Yes)
            {
                DeleteSelectedVariable();
            }
        }

        /// <summary>
        /// Renames a CAN variable.
        /// </summary>
        private void btnRenameVariable_Click(object? sender, EventArgs e)
        {
            if (selectedVariable == null)
            {
                return;
            }

            string newName = Microsoft.VisualBasic.Interaction.InputBox(
                "Enter variable name:",
                "Rename CAN Variable",
                selectedVariable.Name);

            if (string.IsNullOrWhiteSpace(newName))
            {
                return;
            }

            // Validation failures, such as a duplicate or overlong name, are reported here; the
            // rename itself happens in RenameSelectedVariable.
            if (!RenameSelectedVariable(newName, out string error))
            {
                MessageBox.Show(
                    this,
                    error,
                    "Unable to Rename Variable",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Checks, in order, that a message is current, that the range lies inside bits 0–63, that
        /// it overlaps no variable and that the name is valid. It returns null with a message in
        /// error at the first failure, so start 60 with length 8 ends at bit 67 and is rejected. A
        /// new variable starts with offset 0 and multiplier 1, is added to the message, marks the
        /// message changed and becomes the selection.
        /// </summary>
        internal objCANOutputVariable? AddVariableToCurrentMessage(
            int startBit,
            int bitLength,
            string name,
            out string error)
        {
            error = string.Empty;

            if (currentCANOutputMessage == null)
            {
                error = "Select a CAN message first.";
                return null;
            }

            int endBit = startBit + bitLength - 1;
            if (startBit < 0 || bitLength < 1 || endBit >= 64)
            {
                error = "The selected bit range is outside the 64-bit CAN message.";
                return null;
            }

            if (OverlapsWithExisting(startBit, endBit))
            {
                error = "The selected bit range overlaps an existing CAN variable.";
                return null;
            }

            if (!TryValidateVariableName(name, null, out string validatedName, out error))
            {
                return null;
            }

            // Each new variable takes a fresh ObjectID from the repository; Finish and
            // DeleteSelectedVariable use ObjectIDs to find the objVariables that refer to it.
            var newVar = new objCANOutputVariable(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                ObjectID = PDMApplicationCoordinator.Instance.Repository.GetNextUserObjectID(),
                StartBit = startBit,
                BitLength = bitLength,
                Offset = 0,
                Multiplier = 1,
                Name = validatedName
            };

            currentCANOutputMessage.Variables.Add(newVar);
            currentCANOutputMessage.Changed = true;
            SetSelectedVariable(newVar);

            return newVar;
        }

        /// <summary>
        /// Applies the same name checks used for new variables, but skips the renamed variable in
        /// the duplicate test, so keeping the name or changing only its case is allowed. Sets
        /// Changed on both the variable and the message, which is how Finish notices a rename,
        /// since AreVariablesEqual does not compare names.
        /// </summary>
        internal bool RenameSelectedVariable(string name, out string error)
        {
            error = string.Empty;

            if (currentCANOutputMessage == null || selectedVariable == null)
            {
                error = "Select a CAN variable first.";
                return false;
            }

            if (!TryValidateVariableName(name, selectedVariable, out string validatedName, out error))
            {
                return false;
            }

            selectedVariable.Name = validatedName;
            selectedVariable.Changed = true;
            currentCANOutputMessage.Changed = true;
            // The group caption and the grid are refreshed at once because both show the
            // variable's name.
            grpVariableSettings.Text = "Variable: " + validatedName;
            propertyGrid1.Refresh();
            picCANMessageArea.Refresh();
            return true;
        }

        /// <summary>
        /// Trims the name and accepts 1 to 17 characters that no other variable in the current
        /// message already uses, compared without regard to case, so "Speed" clashes with "speed".
        /// Requires a current message; cleanName holds the trimmed text even when validation fails.
        /// </summary>
        private bool TryValidateVariableName(
            string name,
            objCANOutputVariable? variableBeingRenamed,
            out string cleanName,
            out string error)
        {
            cleanName = name.Trim();
            error = string.Empty;

            if (cleanName.Length == 0)
            {
                error = "Variable name cannot be empty.";
                return false;
            }

            if (cleanName.Length > 17)
            {
                error = $"Variable name must be {17} characters or fewer.";
                return false;
            }

            string validatedName = cleanName;
            bool duplicate = currentCANOutputMessage.Variables.Any(
                variable => !ReferenceEquals(variable, variableBeingRenamed) &&
                            string.Equals(variable.Name, validatedName, StringComparison.OrdinalIgnoreCase));
            if (duplicate)
            {
                error = "A variable with that name already exists in this message.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes the selected variable, marks the message changed and selects the variable now at
        /// the same position, the new last one, or nothing if the list is empty; removing index 2
        /// of three selects index 1. If the removed variable had an ObjectID above zero, every
        /// repository objVariable sourced from it is reset to source 0, link 0 and renamed NOSOURCE
        /// immediately, before Finish is pressed.
        /// </summary>
        internal bool DeleteSelectedVariable()
        {
            if (currentCANOutputMessage == null || selectedVariable == null)
            {
                return false;
            }

            var variables = currentCANOutputMessage.Variables;
            int selectedIndex = variables.IndexOf(selectedVariable);

            if (selectedIndex < 0)
            {
                return false;
            }

            objCANOutputVariable deletedVariable = variables[selectedIndex];
            variables.RemoveAt(selectedIndex);

            currentCANOutputMessage.Changed = true;

            objCANOutputVariable? nextSelection = variables.Count == 0
                ? null
                : variables[Math.Min(selectedIndex, variables.Count - 1)];

            SetSelectedVariable(nextSelection);

            if (deletedVariable.ObjectID > 0)
            {
                var repository = PDMApplicationCoordinator.Instance.Repository;

                foreach (var dataVariable in repository.GetObjectsOfType<objVariable>())
                {
                    var source = dataVariable.ValueSource;
                    var sourceID = source?.SourceObjectID ?? -1;

                    if (source != null && sourceID == deletedVariable.ObjectID)
                    {
                        dataVariable.ValueSource = new TriggerSource() { SourceObjectID = 0, OutputLinkID = 0 };
                        dataVariable.Name = "NOSOURCE";
                    }
                }
            }

            picCANMessageArea.Refresh();
            return true;
        }
        #endregion


        private void picCANMessageArea_MouseClick(object sender, MouseEventArgs e)
        {
            HandleCanMessageAreaMouseClick(e);
        }

        /// <summary>
        /// Selects the variable under the click, or clears the selection when the cell is empty; a
        /// click on a header cell changes nothing. A right click on a variable also opens the
        /// context menu at the pointer.
        /// </summary>
        internal void HandleCanMessageAreaMouseClick(MouseEventArgs e)
        {
            if (currentCANOutputMessage?.Variables == null)
            {
                SetSelectedVariable(null);
                return;
            }

            int cellWidth = picCANMessageArea.Width / (Cols + 1);
            int cellHeight = picCANMessageArea.Height / (Rows + 1);
            // Guards the divisions below when the picture box is less than nine pixels wide or
            // high.
            if (cellWidth <= 0 || cellHeight <= 0)
            {
                return;
            }

            int x = e.X / cellWidth - 1;
            int y = e.Y / cellHeight - 1;
            if (y < 0 || y >= Rows || x < 0 || x >= Cols)
            {
                return;
            }

            int clickedBit = GetBitNumber(new Point(x, y));
            objCANOutputVariable clickedVariable = FindVariableAtBit(clickedBit);

            if (e.Button == MouseButtons.Left)
            {
                SetSelectedVariable(clickedVariable);
                return;
            }

            if (e.Button == MouseButtons.Right)
            {
                SetSelectedVariable(clickedVariable);
                if (clickedVariable != null)
                {
                    contextMenu.Show(picCANMessageArea, e.Location);
                }
            }
        }




        // When the user clicks FINISH, update the CAN output messages in the repository
        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Get a map of all current versions of messages in the repository.
            var parsersMessages = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objCANOutputMessage>().ToDictionary(m => m.ObjectID);
            // Messages are matched by ObjectID, not by CAN ID. A local message with no repository
            // counterpart is added, and one whose fields, variables or Changed flag differ is
            // edited. A repository message missing from the working list is removed. Unchanged
            // messages are not sent back, and the dialog then closes with OK.
            var localMessageIDs = new HashSet<int>(PDMCANOutputMessages.Select(m => m.ObjectID));

            // Process local (edited) messages.
            foreach (var localMsg in PDMCANOutputMessages)
            {
                if (!parsersMessages.TryGetValue(localMsg.ObjectID, out var msgFromParser))
                {
                    // This message is new—add it.
                    PDMApplicationCoordinator.Instance.AddObjectToSystem(localMsg);
                }
                else
                {
                    // Compare the properties to decide if an update is required.
                    if (localMsg.Name != msgFromParser.Name ||
                        localMsg.MessageID != msgFromParser.MessageID ||
                        localMsg.Changed ||
                        localMsg.IDFormat != msgFromParser.IDFormat ||
                        localMsg.SendFrequencyHz != msgFromParser.SendFrequencyHz ||
                        localMsg.SendMode != msgFromParser.SendMode ||
                        localMsg.BroadCastTriggerSource != msgFromParser.BroadCastTriggerSource ||
                        localMsg.CANBus != msgFromParser.CANBus ||
                        !AreVariablesEqual(localMsg.Variables, msgFromParser.Variables))
                    {
                        //in the case of losing a variable, remove it from any variable lists.
                        var oldIDs = new HashSet<int>(msgFromParser.Variables.Select(v => v.ObjectID));
                        // IDs present in the stored message but not in the edited one belong to
                        // variables removed in this session. Every objVariable sourced from one of
                        // them is reset to source 0, link 0 and renamed NOSOURCE before the
                        // message is edited.
                        var newIDs = new HashSet<int>(localMsg.Variables.Select(v => v.ObjectID));
                        HashSet<int> removedIDs = oldIDs.Except(newIDs).ToHashSet();
                        if (removedIDs.Count > 0)
                        {
                            foreach (var dataVariable in PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objVariable>())
                            {
                                if (removedIDs.Contains(dataVariable.ValueSource?.SourceObjectID ?? -1))
                                {
                                    dataVariable.ValueSource = new TriggerSource() { SourceObjectID = 0, OutputLinkID = 0 };
                                    dataVariable.Name = "NOSOURCE";
                                }
                            }
                        }

                        //Update the msg
                        PDMApplicationCoordinator.Instance.EditObjectToSystem(localMsg);
                    }
                }
            }

            // Delete deleted messages
            foreach (var oldMsg in parsersMessages.Values)
            {
                if (!localMessageIDs.Contains(oldMsg.ObjectID))
                {
                    // The variable IDs are collected before the message is removed, so
                    // objVariables sourced from any of its variables can still be found and reset
                    // afterwards.
                    var oldmessageIDs = new HashSet<int>(oldMsg.Variables.Select(v => v.ObjectID));
                    PDMApplicationCoordinator.Instance.RemoveObjectFromSystem(oldMsg);

                    foreach (var dataVariable in PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objVariable>())
                    {
                        if (oldmessageIDs.Contains(dataVariable.ValueSource?.SourceObjectID ?? -1))
                        {
                            dataVariable.ValueSource = new TriggerSource() { SourceObjectID = 0, OutputLinkID = 0 };
                            dataVariable.Name = "NOSOURCE";
                        }
                    }
                }
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Compares two lists of CAN variables to determine if they are different.
        /// </summary>
        private bool AreVariablesEqual(List<objCANOutputVariable> variables1, List<objCANOutputVariable> variables2)
        {
            // Compares the lists position by position, so the same variables in a different order
            // count as different. Offsets and multipliers match within 0.0001, and a Changed flag
            // on either side forces a difference. Two null lists are equal; one null list is not.
            if (variables1 == null && variables2 == null) return true;
            if (variables1 == null || variables2 == null) return false;
            if (variables1.Count != variables2.Count) return false;

            for (int i = 0; i < variables1.Count; i++)
            {
                objCANOutputVariable var1 = variables1[i];
                objCANOutputVariable var2 = variables2[i];

                if (var1.StartBit != var2.StartBit ||
                    var1.BitLength != var2.BitLength ||
                    Math.Abs(var1.Offset - var2.Offset) > 0.0001 ||
                    Math.Abs(var1.Multiplier - var2.Multiplier) > 0.0001 ||
                    var1.Enabled != var2.Enabled||
                    var1.IsSigned != var2.IsSigned ||
                    var1.DefaultValue != var2.DefaultValue ||
                    var1.TriggerSource != var2.TriggerSource ||
                    var1.LittleEndian != var2.LittleEndian||
                    var1.Changed ||
                    var2.Changed)
                {
                    return false; // Variables are different
                }
            }

            return true; // Variables are the same
        }

        



        #region The stuff on the bottom
        /// <summary>
        /// Acts on the button's text. "Set Broadcast Trigger" opens the object selector and stores
        /// the chosen trigger source on the current message; any other text clears the source back
        /// to null.
        /// </summary>
        private void btnChangeBroadcastTrigger_Click(object sender, EventArgs e)
        {
            if (currentCANOutputMessage == null) return;
            if (btnChangeBroadcastTrigger.Text == "Set Broadcast Trigger")
            {
                using (frmPDMObjectsSelector newForm = new frmPDMObjectsSelector(null, null, false, false))
                {
                    if (newForm.ShowDialog() == DialogResult.OK)
                    {
                        lblBroadcastTrigger.Text = newForm.SelectedTriggerSourceObjectName + " (" + newForm.SelectedTriggerOutputLinkName + ")";
                        btnChangeBroadcastTrigger.Text = "Clear";
                        currentCANOutputMessage.BroadCastTriggerSource = newForm.SelectedTriggerSource;
                    }
                    else
                    {
                        AppLogger.LogInformation("❌ Selection cancelled.");
                    }
                }
            }
            else
            {
                lblBroadcastTrigger.Text = "Trigger Not Set";
                currentCANOutputMessage.BroadCastTriggerSource = null;
                btnChangeBroadcastTrigger.Text = "Set Broadcast Trigger";

            }
        }

        /// <summary>
        /// Builds display text for a trigger source: NOT SET for null, an unknown-source text when
        /// the repository has no object with that ID, the object name with Unknown Output when no
        /// output link matches, and otherwise the object name followed by the link name in
        /// brackets.
        /// </summary>
        private string GetTriggerSourceRepresentation(TriggerSource triggerSource)
            {
            if (triggerSource == null) return "NOT SET";

            // Retrieve the source object using SourceObjectID
            var sourceVariable = PDMApplicationCoordinator.Instance.Repository.GetById(triggerSource.SourceObjectID);

            if (sourceVariable == null)
            {
                AppLogger.LogInformation($"⚠️ Error: Could not find object with ID {triggerSource.SourceObjectID}");
                return $"Unknown Source (ID {triggerSource.SourceObjectID})";
            }

            // Retrieve the OutputLink using OutputLinkID
            var outputLink = sourceVariable.OutputLinks?.FirstOrDefault(ol => ol.OutputLinkID == triggerSource.OutputLinkID);

            if (outputLink == null)
            {
                AppLogger.LogInformation($"⚠️ Warning: No matching output link found for ID {triggerSource.OutputLinkID} in {sourceVariable.Name}");
                return $"{sourceVariable.Name} (Unknown Output)";
            }

            return $"{sourceVariable.Name} ({outputLink.OutputLinkName})";
        }




        /// <summary>
        /// Both radio handlers do the same thing, because unchecking one button and checking the
        /// other each raise CheckedChanged; whichever one fires, the bus comes from the button that
        /// is checked.
        /// </summary>
        private void radioCAN1_CheckedChanged(object sender, EventArgs e)
        {
            if (currentCANOutputMessage == null) return;
            if (radioCAN1.Checked)
                currentCANOutputMessage.CANBus = CANBus.CAN1;
            else if (radioCAN2.Checked)
                currentCANOutputMessage.CANBus = CANBus.CAN2;
        }

        private void radioCAN2_CheckedChanged(object sender, EventArgs e)
        {
            if (currentCANOutputMessage == null) return;
            if (radioCAN1.Checked)
                currentCANOutputMessage.CANBus = CANBus.CAN1;
            else if (radioCAN2.Checked)
                currentCANOutputMessage.CANBus = CANBus.CAN2;
        }

        private void cmbSendMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (currentCANOutputMessage == null) return;
            // The pattern test skips a null selection, but control visibility is still refreshed.
            if (cmbSendMode.SelectedItem is objCANOutputMessage.SendModeType mode)
            {
                currentCANOutputMessage.SendMode = mode;
            }
            SetupSendTypeDisplays();
        }

        private void numSendFreq_ValueChanged(object sender, EventArgs e)
        {
            if (currentCANOutputMessage == null) return;
            // The decimal value is cast to int; the control's 1–50 range with no decimal places
            // keeps it a whole number in that range.
            currentCANOutputMessage.SendFrequencyHz = (int)numSendFreq.Value;
        }

        #endregion

        /// <summary>
        /// Runs once the form has loaded and passes both the current and the designed scale
        /// dimensions, with the Finish button, to WizardLayoutHelper.
        /// </summary>
        private void frmWizCANOutputV2_Load(object sender, EventArgs e)
        {
            WizardLayoutHelper.PlaceRightRow(
                this,
                CurrentAutoScaleDimensions,
                AutoScaleDimensions,
                9,
                7,
                6,
                btnFinish);

        }

        /// <summary>
        /// Relies on a message being current, since the button sits in the message settings group,
        /// which is only visible while one is. The duplicate test skips the current message, so
        /// re-entering its own ID succeeds. The ID format is recomputed with the same 0x7FF
        /// threshold used when adding.
        /// </summary>
        private void btnChangeCANID_Click(object sender, EventArgs e)
        {
            string input = Microsoft.VisualBasic.Interaction.InputBox("Enter new CAN ID (hex). Standard up to 7FF, extended up to 1FFFFFFF. '0x' prefix optional.",
                                                                       "Change CAN ID", currentCANOutputMessage.MessageID.ToString("X").ToUpper());
            if (string.IsNullOrWhiteSpace(input)) return;

            if (CANIDParser.TryParse(input, out int newCanID))
            {
                if (PDMCANOutputMessages.Any(m => m != currentCANOutputMessage && m.MessageID == newCanID))
                {
                    MessageBox.Show("CAN ID is already in use. Please enter a different ID.");
                    return;
                }
                currentCANOutputMessage.MessageID = newCanID;
                currentCANOutputMessage.Changed = true;
                var fmt = newCanID > 2047 ? objCANOutputMessage.IDFormatType.Extended : objCANOutputMessage.IDFormatType.Standard;
                currentCANOutputMessage.IDFormat = fmt;
                chkExtended.Checked = (fmt == objCANOutputMessage.IDFormatType.Extended);

                RefreshListBoxDisplay();
            }
            else
            {
                MessageBox.Show("Please enter a valid hexadecimal CAN ID (0 to 1FFFFFFF).",
                                "Invalid Input", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }





        #region These are from the old editor form, they were moved here...
        /// <summary>
        /// Binds the UI controls with the provided variable.
        /// </summary>
        public void BindToObject(objCANOutputVariable variable)
        {
            // Loads a variable into the editors with initializing set, so the combo handlers
            // ignore the selections made here. Old bindings are removed first. A null variable
            // then clears and disables every editor, while a real one is bound two-way with
            // OnPropertyChanged, so edits reach the variable as they are typed.
            initializing = true;
          
            ClearVariableBindings();

            if (variable == null)
            {
                propertyGrid1.SelectedObject = null;
                grpVariableSettings.Enabled = true;
                grpVariableSettings.Text = "Variable Settings: No Variable Selected";
                SetVariableEditorsEnabled(false);
                chkEnabled.Checked = false;
                cmbEndian.SelectedIndex = -1;
                cmbSigned.SelectedIndex = -1;
                txtOffset.Clear();
                txtMultiplier.Clear();
                txtDefaultValue.Clear();
                lblHexDefault.Text = string.Empty;
                lblVariableDataSource.Text = "Select a variable in the message map";
                btnSetDataSourceForVariable.Text = "SET";
                lblHexDefault.Visible = true;
                txtDefaultValue.Visible = true;
                label7.Visible = true;
                label9.Visible = true;
                initializing = false;
                return;
            }


            grpVariableSettings.Enabled = true;
            grpVariableSettings.Text = "Variable: " + variable.Name;
            SetVariableEditorsEnabled(true);
            // Bind standard properties.
            chkEnabled.DataBindings.Add("Checked", variable, "Enabled", true, DataSourceUpdateMode.OnPropertyChanged);
            txtMultiplier.DataBindings.Add("Text", variable, "Multiplier", true, DataSourceUpdateMode.OnPropertyChanged);
            txtOffset.DataBindings.Add("Text", variable, "Offset", true, DataSourceUpdateMode.OnPropertyChanged);
            txtDefaultValue.DataBindings.Add("Text", variable, "DefaultValue", true, DataSourceUpdateMode.OnPropertyChanged);

            // A source ID of 0 counts as no source, which is the state
            // btnSetDataSourceForVariable_Click leaves when clearing. With a source, the fixed
            // value editors are hidden; without one, the label shows the fixed value.
            if (variable.TriggerSource != null && variable.TriggerSource.SourceObjectID != 0)
            {
                lblVariableDataSource.Text = GetTriggerSourceRepresentation(variable.TriggerSource);
                btnSetDataSourceForVariable.Text = "CLR";
                txtDefaultValue.Enabled = false;
                lblHexDefault.Visible = false;
                txtDefaultValue.Visible = false;
                label7.Visible = false;
                label9.Visible = false;
            }
            else
            {
                // The fixed value is read from the text box after its binding has been added, so
                // it shows what the binding placed there.
                lblVariableDataSource.Text = "No Source, Fixed Val: " + txtDefaultValue.Text;
                btnSetDataSourceForVariable.Text = "SET";
                txtDefaultValue.Enabled = true;
                lblHexDefault.Visible = true;
                txtDefaultValue.Visible = true;
                label7.Visible = true;
                label9.Visible = true;
            }

            // Bind Endianness combo box.
            cmbEndian.Items.Clear();
            // Index 0 means little endian, matching cmbEndian_SelectedIndexChanged.
            cmbEndian.Items.AddRange(new string[] { "Little Endian", "Big Endian" });
            cmbEndian.SelectedIndex = variable.LittleEndian == true ? 0 : 1;

            // Bind Sign combo box.
            cmbSigned.Items.Clear();
            cmbSigned.Items.AddRange(new string[] { "Signed", "Unsigned" });
            // A 1-bit variable is always unsigned: the combo is locked on Unsigned, and IsSigned
            // is written directly without setting Changed.
            if (variable.BitLength == 1)
            {
                cmbSigned.SelectedIndex = 1; // Force "Unsigned" for 1-bit width.
                cmbSigned.Enabled = false;
                variable.IsSigned = false;
            }
            else
            {
                cmbSigned.Enabled = true;
                cmbSigned.SelectedIndex = (variable.IsSigned == false) ? 1 : 0;
            }

            // Use SelectedIndexChanged events for live updates.
            cmbEndian.SelectedIndexChanged -= cmbEndian_SelectedIndexChanged;
            // Each handler is removed before it is added again, which leaves exactly one
            // subscription of each however many times a variable is bound.
            cmbSigned.SelectedIndexChanged -= cmbSigned_SelectedIndexChanged;
            cmbEndian.SelectedIndexChanged += cmbEndian_SelectedIndexChanged;
            cmbSigned.SelectedIndexChanged += cmbSigned_SelectedIndexChanged;

            initializing = false;
        }
        /// <summary>
        /// Covers every control in the variable settings group, not only the four that are bound.
        /// </summary>
        private void ClearVariableBindings()
        {
            foreach (Control control in grpVariableSettings.Controls)
            {
                // Mono keeps a cleared binding writing to its old variable unless it is told not to.
                foreach (Binding binding in control.DataBindings) binding.DataSourceUpdateMode = DataSourceUpdateMode.Never;
                control.DataBindings.Clear();
            }
        }

        private void SetVariableEditorsEnabled(bool enabled)
        {
            chkEnabled.Enabled = enabled;
            cmbEndian.Enabled = enabled;
            cmbSigned.Enabled = enabled;
            txtOffset.Enabled = enabled;
            txtMultiplier.Enabled = enabled;
            txtDefaultValue.Enabled = enabled;
            btnSetDataSourceForVariable.Enabled = enabled;
            btnRenameVariable.Enabled = enabled;
            btnDeleteVariable.Enabled = enabled;
        }

        // Endianness setter uses SelectedIndex: assume 0 = LittleEndian, 1 = BigEndian.
        private void cmbEndian_SelectedIndexChanged(object? sender, EventArgs e)
        {
            // Writes the endianness only for a user change on the selected variable, and marks the
            // variable changed.
            if (selectedVariable != null && !initializing)
            {
                selectedVariable.LittleEndian = (cmbEndian.SelectedIndex == 0);
                selectedVariable.Changed = true;
            }
        }

        // CAN Sign setter uses SelectedIndex: assume 0 = Signed, 1 = Unsigned.
        private void cmbSigned_SelectedIndexChanged(object? sender, EventArgs e)
        {
            if (selectedVariable != null && !initializing)
            {
                selectedVariable.IsSigned = (cmbSigned.SelectedIndex == 0);
                selectedVariable.Changed = true;
            }
        }
        #endregion

        /// <summary>
        /// Acts on the button's text. SET opens the object selector, stores the chosen trigger
        /// source and hides the fixed value editors. CLR zeroes the existing source's IDs instead
        /// of replacing it, which BindToObject treats as no source, and shows the editors again.
        /// </summary>
        private void btnSetDataSourceForVariable_Click(object sender, EventArgs e)
        {
            if (selectedVariable == null) return;

            if (btnSetDataSourceForVariable.Text == "SET")
            {
                using (frmPDMObjectsSelector newForm = new frmPDMObjectsSelector(null, null, false, false))
                {
                    if (newForm.ShowDialog() == DialogResult.OK)
                    {
                        lblVariableDataSource.Text = newForm.SelectedTriggerSourceObjectName + " ("+ newForm.SelectedTriggerOutputLinkName+")";
                        btnSetDataSourceForVariable.Text = "CLR";
                        selectedVariable.TriggerSource = newForm.SelectedTriggerSource;
                        txtDefaultValue.Enabled = false;
                        lblHexDefault.Visible = false;
                        txtDefaultValue.Visible = false;
                        label7.Visible = false;
                        label9.Visible = false;
                    }
                }
            }
            else
            {
                txtDefaultValue.Enabled = true;
                lblVariableDataSource.Text = "No Source, Fixed Val: " + txtDefaultValue.Text;
                selectedVariable.TriggerSource.SourceObjectID = 0;
                selectedVariable.TriggerSource.OutputLinkID = 0;
                btnSetDataSourceForVariable.Text = "SET";
                lblHexDefault.Visible = true;
                txtDefaultValue.Visible = true;
                label7.Visible = true;
                label9.Visible = true;
            }
        }

        private void picCANMessageArea_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Rechecks the fixed value on every edit, including the text the binding places in the box
        /// when a variable is bound.
        /// </summary>
        private void txtDefaultValue_TextChanged(object sender, EventArgs e)
        {
            SizeCheckCode();
        }

        /// <summary>
        /// Shows the fixed value in hex, or a range or parse message in the danger colour, taking
        /// signedness from the combo box. An 8-bit signed variable allows -128 to 127, and -1 shows
        /// as FF because the value is masked to 8 bits; an unsigned 8-bit variable allows 0 to 255.
        /// </summary>
        private void SizeCheckCode()
        {
            if (selectedVariable == null) return;
            int bitWidth = selectedVariable.BitLength;

            if (bitWidth <= 0)
            {
                lblHexDefault.Text = "Invalid";
                return;
            }
            var signed = (cmbSigned.SelectedIndex == 0);

            long min, max;
            if (signed)
            {
                min = -(1L << (bitWidth - 1));
                max = (1L << (bitWidth - 1)) - 1;
            }
            else
            {
                min = 0;
                max = (1L << bitWidth) - 1;
            }
            if (long.TryParse(txtDefaultValue.Text,out long value))
            {
                if (value < min || value > max)
                {
                    lblHexDefault.Text = $"Out of Range ({min}, {max})";
                    lblHexDefault.ForeColor = VisualDesignerTheme.Danger;
                    return;
                }
                else
                {
                    // X2 pads to at least two digits, so 5 shows as 05 and 300 as 12C.
                    lblHexDefault.Text = (signed) ? (value & ((1L << bitWidth) - 1)).ToString("X2") : value.ToString("X2");
                    lblHexDefault.ForeColor = VisualDesignerTheme.MutedFore;
                    return;
                }
            }
        else
        {
            lblHexDefault.Text = $"Invalid ({min}, {max})";
            lblHexDefault.ForeColor = VisualDesignerTheme.Danger;
            return;
        }

    }

        /// <summary>
        /// Designer-wired sign handler. It ignores changes while binding or while the combo is
        /// locked for a 1-bit variable, and rechecks the fixed value against the new range.
        /// </summary>
        private void cmbSigned_SelectedIndexChanged_1(object? sender, EventArgs e)
        {
            if (initializing || !cmbSigned.Enabled || selectedVariable == null)
            {
                return;
            }

            selectedVariable.IsSigned = (cmbSigned.SelectedIndex == 0);
            selectedVariable.Changed = true;
            SizeCheckCode();
        }

        /// <summary>
        /// Replaces the whole working list with the DBC messages the user selects. Because Finish
        /// removes repository messages whose ObjectID is not in the working list, finishing after
        /// an import removes every stored message whose ObjectID no imported message carries.
        /// </summary>
        private void importDBCFileToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            // 1) Open; prompts to save any Designer changes and seeds the file if
            //    the library is empty.
            string? dbcPath = frmDbcLibraryPicker.PickFile(this, "Import DBC File");

            // 2) User canceled.
            if (dbcPath == null) return;

            // 2) Get readable messages (only very basic info about all of the IDs and Names)
            List<DBCImporter.DBCMessageInfo> messages;
            try
            {
                messages = DBCImporter.GetDBCMessageInfos(dbcPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to read DBC." + ex.Message,
                    "DBC Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (messages == null || messages.Count == 0)
            {
                MessageBox.Show("No messages were found in that DBC file.",
                    "DBC Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // 3) Show selection UI with the loaded file name
            var selectedIds = ShowDBCMessageSelectionDialog(messages, Path.GetFileName(dbcPath));
            // Cancel, or closing the dialog with nothing checked, stops the import before the
            // working list is touched.
            if (selectedIds == null || selectedIds.Count == 0) return;

            // 4) Build PDM messages for just the selected IDs (and collect skipped signal reporting)
            var skipped = new List<string>();

            List<objCANOutputMessage> built;
            try
            {
                built = DBCImporter.LoadDBCAndBuildCANOutputs(
                    dbcFilePath: dbcPath,
                    messageIdsToImport: selectedIds,           // your HashSet<uint> of checked IDs
                    objectVersion: null,                     // keep null to use DBC’s naming
                    warnings: skipped                  // collect "Child signal" muxed-only reasons
                );
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to import selected messages." + ex.Message,
                    "DBC Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // 5) REPLACE current list with the (sorted) import result; rebind UI
            PDMCANOutputMessages.Clear();
            lstboxMessages.Items.Clear();
            foreach (var msg in built.OrderBy(m => m.MessageID))
            {
                PDMCANOutputMessages.Add(msg);
                lstboxMessages.Items.Add(msg);
            }

            // 7) Optional: tell the user which signals were skipped and why
            if (skipped.Count > 0)
            {
                // At most 20 skipped signals are listed; with 25 skipped, the box ends with a line
                // saying 5 more.
                MessageBox.Show(
                    "These signals were not imported because the PDM cannot decode them:\n\n" +
                    string.Join("\n", skipped.Take(20)) + (skipped.Count > 20 ? $"\n... and {skipped.Count - 20} more" : ""),
                    "DBC Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }



        /// <summary>
        /// Shows a dialog with a checklist of DBC messages. User must check at least one item to set OK.
        /// </summary>
        private HashSet<uint> ShowDBCMessageSelectionDialog(List<DBCImporter.DBCMessageInfo> messages, string dbcFileName)
        {
            // Builds a temporary dialog listing every message in ascending ID order, all checked
            // by default. Returns the checked IDs, or null when the dialog is cancelled or nothing
            // is checked.
            using (var frm = new Form()
            {
                Text = "Import from " + dbcFileName,
                StartPosition = FormStartPosition.CenterParent,
                FormBorderStyle = FormBorderStyle.SizableToolWindow,
                MinimizeBox = false,
                MaximizeBox = false,
                Width = 620,
                Height = 520
            })
            {
                var clb = new CheckedListBox
                {
                    Dock = DockStyle.Fill,
                    CheckOnClick = true,
                    IntegralHeight = false
                };

                // populate the list (ascending by ID)
                foreach (var m in messages.OrderBy(x => x.ID))
                    clb.Items.Add(m, true);

                var btnSelectAll = new Button { Text = "Select All", Width = 110, Height = 32 };
                var btnSelectNone = new Button { Text = "Select None", Width = 110, Height = 32 };
                var btnOk = new Button { Text = "Import Selected", Width = 140, Height = 32, DialogResult = DialogResult.OK };
                var btnCancel = new Button { Text = "Cancel", Width = 110, Height = 32, DialogResult = DialogResult.Cancel };

                btnSelectAll.Click += (s, e) => { for (int i = 0; i < clb.Items.Count; i++) clb.SetItemChecked(i, true); };
                btnSelectNone.Click += (s, e) => { for (int i = 0; i < clb.Items.Count; i++) clb.SetItemChecked(i, false); };

                // Resize-proof button bar (Anchor-based so it won't collide)
                frm.AcceptButton = btnOk;
                frm.CancelButton = btnCancel;

                // Button positions computed here from the panel's width are provisional; the
                // Resize handler recomputes the right-hand pair once docking gives the panel its
                // real width.
                var bottom = new Panel { Dock = DockStyle.Bottom, Height = 48, Padding = new Padding(8) };

                // position helpers
                btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                btnOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                btnSelectNone.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                btnSelectAll.Anchor = AnchorStyles.Top | AnchorStyles.Left;

                btnSelectAll.Location = new Point(8, 8);
                btnSelectNone.Location = new Point(8 + btnSelectAll.Width + 8, 8);

                // right align the other two initially
                btnCancel.Location = new Point(bottom.Width - btnCancel.Width - 8, 8);
                btnOk.Location = new Point(btnCancel.Left - btnOk.Width - 8, 8);

                // keep them right-aligned on resize
                bottom.Resize += (s, e) =>
                {
                    btnCancel.Location = new Point(bottom.Width - btnCancel.Width - 8, 8);
                    btnOk.Location = new Point(btnCancel.Left - btnOk.Width - 8, 8);
                };

                bottom.Controls.Add(btnSelectAll);
                bottom.Controls.Add(btnSelectNone);
                bottom.Controls.Add(btnOk);
                bottom.Controls.Add(btnCancel);


                var instruct = new Label
                {
                    Dock = DockStyle.Top,
                    Height = 34,
                    TextAlign = ContentAlignment.MiddleLeft,
                    Padding = new Padding(8, 8, 8, 0),
                    Text = "Select the DBC messages you want to import:"
                };

                // The Fill list is added first so it is docked last and takes only the space left
                // between the bottom panel and the top label.
                frm.Controls.Add(clb);
                frm.Controls.Add(bottom);
                frm.Controls.Add(instruct);

                if (frm.ShowDialog(this) != DialogResult.OK) return null;

                // Must have at least one checked
                var selected = new HashSet<uint>();
                foreach (var obj in clb.CheckedItems)
                {
                    if (obj is DBCImporter.DBCMessageInfo info)
                        selected.Add(info.ID);
                }

                if (selected.Count == 0)
                {
                    MessageBox.Show("Nothing selected.", "DBC Import",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return null; // stay as cancel-only behavior
                }

                return selected;
            }
        }
        /// <summary>
        /// Writes the working list, including edits not yet applied with Finish, to the chosen
        /// file.
        /// </summary>
        private void exportDBCFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var saveFileDialog = new SaveFileDialog
            {
                Filter = "DBC Files (*.dbc)|*.dbc",
                FileName = "ExportedOutput.dbc"
            };

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                DBCExporter.ExportOutputMessagesToDBC(PDMCANOutputMessages, saveFileDialog.FileName);

            }
        }

        private void txtOffset_TextChanged(object sender, EventArgs e)
        {

        }

        private void cmbSigned_SelectedValueChanged(object sender, EventArgs e)
        {
            SizeCheckCode();
        }

        /// <summary>
        /// Asks for a start ID and bus, and refuses a range past 0x1FFFFFFF or IDs already used on
        /// that bus. It then appends eight generated messages to the working list, re-sorts the
        /// list box and selects the first new message. With start 0x300 the messages are 0x300 to
        /// 0x307.
        /// </summary>
        private void CreateFixedStream()
        {
            if (!TryGetFixedStreamSettingsFromUser(out int startCanId, out CANBus selectedBus))
            {
                return;
            }

            int lastCanId = startCanId + FixedStreamMessageCount - 1;

            // 0x1FFFFFFF is the largest 29-bit extended identifier; a start of 0x1FFFFFFA would
            // end at 0x20000001 and is refused.
            if (lastCanId > 0x1FFFFFFF)
            {
                MessageBox.Show(
                    "The selected start address would exceed the maximum valid CAN identifier range.",
                    "Invalid Address Range",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // Collisions are checked only on the selected bus, so the same IDs on the other bus do
            // not block the stream.
            var collisions = FindFixedStreamCollisions(startCanId, selectedBus);

            if (collisions.Count > 0)
            {
                string info = string.Join(
                    Environment.NewLine,
                    collisions.Select(x => $"0x{x.MessageID:X} already exists on {x.CANBus}"));

                MessageBox.Show(
                    $"Cannot create fixed stream because the following CAN IDs already exist on the selected bus:{Environment.NewLine}{Environment.NewLine}{info}",
                    "CAN ID Collision",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            var newMessages = BuildFixedStatusReportingStream(startCanId, selectedBus);

            foreach (var msg in newMessages)
            {
                PDMCANOutputMessages.Add(msg);
            }

            // The refill runs with selection events suppressed; setting SelectedItem afterwards
            // loads the first new message through lstboxMessages_SelectedIndexChanged.
            RebuildMessageListDisplay();

            currentCANOutputMessage = newMessages[0];
            lstboxMessages.SelectedItem = currentCANOutputMessage;
            grpMessageSettings.Visible = true;
            picCANMessageArea.Invalidate();

            MessageBox.Show(
                $"Created fixed status stream successfully.{Environment.NewLine}" +
                $"Bus: {selectedBus}{Environment.NewLine}" +
                $"IDs: 0x{startCanId:X} to 0x{lastCanId:X}",
                "Fixed Stream Created",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }
        /// <summary>
        /// The menu item and the button both run CreateFixedStream.
        /// </summary>
        private void addPDMReportingStreamToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateFixedStream();
        }

        /// <summary>
        /// Shows a small modal dialog and returns false on Cancel or unparsable input; the start
        /// defaults to 300 hex. A 0x prefix is stripped, so "0x300" and "300" both give 768.
        /// HexNumber allows no sign, and text too large for an int fails to parse.
        /// </summary>
        private bool TryGetFixedStreamSettingsFromUser(out int startCanId, out CANBus selectedBus)
        {
            startCanId = 0;
            selectedBus = CANBus.CAN1;

            using (Form dlg = new Form())
            {
                dlg.Text = "Create Fixed Status Stream";
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                dlg.MinimizeBox = false;
                dlg.MaximizeBox = false;
                dlg.ClientSize = new Size(340, 180);

                Label lblStart = new Label
                {
                    Left = 15,
                    Top = 20,
                    Width = 140,
                    Text = "Start Address (hex):"
                };

                TextBox txtStart = new TextBox
                {
                    Left = 160,
                    Top = 17,
                    Width = 140,
                    Text = "300"
                };

                Label lblBus = new Label
                {
                    Left = 15,
                    Top = 60,
                    Width = 140,
                    Text = "CAN Bus:"
                };

                RadioButton rbCan1 = new RadioButton
                {
                    Left = 160,
                    Top = 58,
                    Width = 75,
                    Text = "BUS1",
                    Checked = true
                };

                RadioButton rbCan2 = new RadioButton
                {
                    Left = 235,
                    Top = 58,
                    Width = 75,
                    Text = "BUS2"
                };

                Label info = new Label
                {
                    Left = 15,
                    Top = 95,
                    Width = 290,
                    Height = 30,
                    Text = "This will create 8 CAN messages containing the default status stream."
                };

                Button btnOk = new Button
                {
                    Text = "OK",
                    Left = 144,
                    Width = 75,
                    Top = 135,
                    DialogResult = DialogResult.OK
                };

                Button btnCancel = new Button
                {
                    Text = "Cancel",
                    Left = 225,
                    Width = 75,
                    Top = 135,
                    DialogResult = DialogResult.Cancel
                };

                dlg.Controls.Add(lblStart);
                dlg.Controls.Add(txtStart);
                dlg.Controls.Add(lblBus);
                dlg.Controls.Add(rbCan1);
                dlg.Controls.Add(rbCan2);
                dlg.Controls.Add(info);
                dlg.Controls.Add(btnOk);
                dlg.Controls.Add(btnCancel);

                dlg.AcceptButton = btnOk;
                dlg.CancelButton = btnCancel;

                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return false;
                }

                string hex = txtStart.Text.Trim();

                if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                {
                    hex = hex.Substring(2);
                }

                if (!int.TryParse(
                    hex,
                    NumberStyles.HexNumber,
                    null,
                    out startCanId))
                {
                    MessageBox.Show(
                        "Please enter a valid hexadecimal CAN start address.",
                        "Invalid Address",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);

                    return false;
                }

                selectedBus = rbCan2.Checked ? CANBus.CAN2 : CANBus.CAN1;

                return true;
            }
        }

        /// <summary>
        /// Returns existing messages on the given bus whose IDs fall within the eight IDs from
        /// startCanId, sorted by ID for the error listing.
        /// </summary>
        private List<objCANOutputMessage> FindFixedStreamCollisions(int startCanId, CANBus bus)
        {
            var wantedIds = Enumerable.Range(startCanId, FixedStreamMessageCount).ToHashSet();

            return PDMCANOutputMessages
                .Where(m => m.CANBus == bus && wantedIds.Contains(m.MessageID))
                .OrderBy(m => m.MessageID)
                .ToList();
        }

        /// <summary>
        /// Creates eight messages at consecutive IDs. Each is periodic at 10 Hz and holds eight
        /// unsigned little-endian 8-bit signals at bits 0, 8 and so on up to 56. Signal k of the
        /// stream, where k = message index × 8 + signal index, takes the k-th name and output link
        /// k of the fixed source object. For example, message 3, signal 5 is k = 29, a status
        /// signal named POStatus6 at bit 40.
        /// </summary>
        private List<objCANOutputMessage> BuildFixedStatusReportingStream(int startCanId, CANBus bus)
        {
            var messages = new List<objCANOutputMessage>();

            var signalNames = BuildFixedStatusSignalNames();

            for (int msgIndex = 0; msgIndex < FixedStreamMessageCount; msgIndex++)
            {
                int canId = startCanId + msgIndex;

                var msg = new objCANOutputMessage(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
                {
                    ObjectID = PDMApplicationCoordinator.Instance.Repository.GetNextUserObjectID(),
                    MessageID = canId,
                    CANBus = bus,
                    IDFormat = canId > 0x7FF
                        ? objCANOutputMessage.IDFormatType.Extended
                        : objCANOutputMessage.IDFormatType.Standard,
                    SendMode = objCANOutputMessage.SendModeType.Periodic,
                    SendFrequencyHz = 10
                };

                // Names combine a bus prefix with the ID in at least three hex digits, for example
                // CB1:0x300 Fixed Status.
                string busPrefix = (bus == CANBus.CAN1) ? "CB1" : "CB2";
                msg.Name = $"{busPrefix}:0x{canId:X3} Fixed Status";

                for (int sigIndex = 0; sigIndex < FixedStreamSignalsPerMessage; sigIndex++)
                {
                    int globalSignalIndex = (msgIndex * FixedStreamSignalsPerMessage) + sigIndex;
                    int startBit = sigIndex * FixedStreamSignalWidthBits;

                    // Indices 0–23 use the current multiplier, 24–47 keep 1 and 48–63 use the
                    // voltage multiplier; message 6, signal 0 is index 48, named AnalogInVoltage1
                    // and scaled by 0.02.
                    var variable = new objCANOutputVariable(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
                    {
                        ObjectID = PDMApplicationCoordinator.Instance.Repository.GetNextUserObjectID(),
                        Name = signalNames[globalSignalIndex],
                        StartBit = startBit,
                        BitLength = FixedStreamSignalWidthBits,
                        Offset = 0,
                        Multiplier = globalSignalIndex < FixedStreamCurrentCount
                            ? FixedStreamCurrentMultiplier
                            : globalSignalIndex >= FixedStreamCurrentCount + FixedStreamStatusCount
                                ? FixedStreamVoltageMultiplier
                                : 1,
                        DefaultValue = 0,
                        Enabled = true,
                        IsSigned = false,
                        LittleEndian = true,
                        TriggerSource = new TriggerSource()
                        {
                            SourceObjectID = FixedStatusReportingObjectId,
                            OutputLinkID = globalSignalIndex
                        }
                    };

                    msg.Variables.Add(variable);
                }

                messages.Add(msg);
            }

            return messages;
        }
        /// <summary>
        /// Returns 64 names in stream order, POCurrent1–24, POStatus1–24 and then
        /// AnalogInVoltage1–16, one for every signal the generator creates.
        /// </summary>
        private List<string> BuildFixedStatusSignalNames()
        {
            var names = new List<string>(FixedStreamCurrentCount + FixedStreamStatusCount + 16);

            for (int i = 1; i <= FixedStreamCurrentCount; i++)
            {
                names.Add($"POCurrent{i}");
            }

            for (int i = 1; i <= FixedStreamStatusCount; i++)
            {
                names.Add($"POStatus{i}");
            }
            for (int i = 1; i <= 16; i++)
            {
                names.Add($"AnalogInVoltage{i}");
            }

            return names;
        }

        /// <summary>
        /// Refills the list box from the working list, sorted by bus and then CAN ID. The selection
        /// handler is suppressed so the Clear and refill change neither the current message nor the
        /// editors.
        /// </summary>
        private void RebuildMessageListDisplay()
        {
            suppressSelectionChanged = true;

            lstboxMessages.Items.Clear();

            foreach (var msg in PDMCANOutputMessages
                .OrderBy(m => m.CANBus)
                .ThenBy(m => m.MessageID))
            {
                lstboxMessages.Items.Add(msg);
            }

            suppressSelectionChanged = false;
        }


        private void button1_Click(object sender, EventArgs e)
        {

        }

        private void btnCreateFixedSteam_Click(object sender, EventArgs e)
        {
            CreateFixedStream();
        }

        
    }
}
