/*
 * Edits the device's CAN input messages in a modal window. It has three parts: a list of the
 * messages on the bus in view, an 8-by-8 bit grid where dragging across cells defines a variable,
 * and a property grid for the clicked variable. Message edits go to PDMCANMessages, a working list
 * loaded from the repository in the constructor, and PushUndo snapshots that list so Ctrl+Z and
 * Ctrl+Y can swap it back. A multiplexed message is a base entry (sub-frame 0) plus sub-frames
 * that share its CAN ID and bus, and its Frame-ID bit range is shaded and blocked from edits. Save
 * + Close matches the working list to the repository by ObjectID, then adds, edits or removes
 * objects and unlinks downstream variables whose source input is gone.
 */
using EVLAZA.Core;
using EVLAZA.Core.StateMachine;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.UI.NodeVisualSystem.Common;
using EVLAZA.UI.Themes;
using EVLAZA.UI.WizardsGeneral;
using EVLAZA.UI.DBCHandling;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace EVLAZA.Wizards
{
    /// <summary>
    /// Form-level state is shared by every handler below: currentCANmessage decides what the grid
    /// paints and edits, selectedVariable drives the property grid, Send button and Delete key, and
    /// suppressSelectionChanged lets code set checkbox values without the change handler recording
    /// an undo step.
    /// </summary>
    public class frmWizCANInput : Form
    {
        private bool isNewMessage = true;
        /// <summary>
        /// Set by PushUndo and by the edit, undo and redo paths to mark that the working list
        /// differs from what was loaded.
        /// </summary>
        private bool hasUnsavedChanges = false;

        // Undo manager for CAN input messages
        private UndoManager<List<objCANInputMessage>> undoManager = new UndoManager<List<objCANInputMessage>>();
        /// <summary>
        /// Holds the single Delete Variable item. The constructor attaches it to the message list,
        /// and a right-click on a variable cell in the grid shows it as well.
        /// </summary>
        private ContextMenuStrip contextMenu;

        /// <summary>
        /// Working copy of every CAN input message on both buses; the list box shows only the
        /// subset on the bus in view. Undo and redo replace this reference with a deep clone, so
        /// after either its objects are no longer the repository's instances.
        /// </summary>
        private List<objCANInputMessage> PDMCANMessages;
        /// <summary>
        /// The message the grid paints and edits. It is null when nothing is selected, and each
        /// grid handler then returns early or shows a prompt.
        /// </summary>
        private objCANInputMessage currentCANmessage;
        /// <summary>
        /// Set by a left or right click on a variable's cell. It is read by the property grid, the
        /// Send button, the Delete key and DeleteVariable, and cleared whenever the selected
        /// message changes.
        /// </summary>
        public objCANInputVariable selectedVariable;

        // Suppresses our own handlers (checkbox-change, property-grid change)
        // when we set values from code or from a message-switch, so those
        // operations aren't each pushed as separate undo steps.
        private bool suppressSelectionChanged = false;

        /// <summary>
        /// Fallback total heap size for the memory estimate in the DBC selection dialog, used when
        /// device info is missing or reports zero; it also keeps that percentage from dividing by
        /// zero.
        /// </summary>
        private const long DEFAULT_TOTAL_MALLOC_MEMORY = 131072L;

        // Grid dimensions (8 bytes x 8 bits)
        private const int Rows = 8;
        /// <summary>
        /// Rows times Cols gives 64 cells, one per bit of an 8-byte payload; GetBitNumber maps cell
        /// (col, row) to bit row*8 + (7 - col).
        /// </summary>
        private const int Cols = 8;
        
        // Variable color map
        private Color[] variableColors = new Color[] 
        {
            Color.FromArgb(255, 138, 53),   // Orange
            Color.FromArgb(255, 125, 255),  // Purple
            Color.FromArgb(255, 204, 0),    // Amber
            Color.FromArgb(192, 255, 0),    // Lime
            Color.FromArgb(0, 255, 255)     // Cyan
        };

        // Grid colors
        private Color backgroundColor = Color.FromArgb(20, 20, 30);
        private Color gridColor = Color.FromArgb(50, 80, 100);
        private Color textColor = Color.FromArgb(173, 216, 230);
        private Color selectionBorderColor = Color.Yellow;
        /// <summary>
        /// Half transparent (alpha 128) so the cells and bit numbers stay visible under the drag
        /// preview, which DrawCANMessage paints last.
        /// </summary>
        private Color dragHighlightColor = Color.FromArgb(128, 0, 191, 255);

        // Drag selection
        private Point? startCell = null;
        /// <summary>
        /// Stays null after a press until a MouseMove lands in a grid cell, so a press and release
        /// with no movement never creates a variable.
        /// </summary>
        private Point? endCell = null;
        /// <summary>
        /// True between a MouseDown on an editable grid cell and the next MouseUp, which resets it
        /// along with both cells.
        /// </summary>
        private bool isDragging = false;

        /// <summary>
        /// Raised by the Send button with the selected variable; what happens next depends on the
        /// subscribers.
        /// </summary>
        public event Action<objCANInputVariable> SendVariableToUIRequested;
        /// <summary>
        /// Builds the form, sizes list rows for the current DPI, and loads every CAN input message
        /// from the repository into the working list. It then fills the list for the bus in view
        /// and records the loaded state as the first undo snapshot.
        /// </summary>
        public frmWizCANInput(objCANInputVariable? passedCANVariable = null)
        {
            InitializeComponent();
            using (var g = lstboxMessages.CreateGraphics())
            {
                const int basePad = 8;
                const int minItemHeight = 24;
                // Scales the 96-DPI padding and minimum row height to the monitor: at 144 DPI pad
                // is round(8*1.5) = 12 and scaledMin is round(24*1.5) = 36. The floors of 4 and 18
                // only matter at very low DPI.
                int pad = Math.Max(4, (int)Math.Round(basePad * DeviceDpi / 96f));
                int scaledMin = Math.Max(18, (int)Math.Round(minItemHeight * DeviceDpi / 96f));
                // The row must fit the font's line height plus padding, so a tall font wins over
                // scaledMin: with a 28 px line at 144 DPI, minH = max(36, ceil(28 + 12)) = 40.
                int minH = Math.Max(scaledMin, (int)Math.Ceiling(Font.GetHeight(g) + pad));
                lstboxMessages.ItemHeight = minH;
            }
            // Owner-draw lets lstboxMessages_DrawItem paint themed, alternating and bold rows;
            // OwnerDrawFixed uses the ItemHeight set above for every row.
            lstboxMessages.DrawMode = DrawMode.OwnerDrawFixed;
            lstboxMessages.DrawItem += lstboxMessages_DrawItem;

            // Setup context menu for variables
            contextMenu = new ContextMenuStrip();
            var deleteMenuItem = new ToolStripMenuItem("Delete Variable");
            deleteMenuItem.Click += DeleteVariable;
            contextMenu.Items.Add(deleteMenuItem);
            // The menu is attached to the message list as well, but its handler always acts on
            // selectedVariable, not on the list row under the cursor.
            lstboxMessages.ContextMenuStrip = contextMenu;

            // Runs after the context menu exists, because ApplyModernTheme also themes
            // contextMenu.
            ApplyModernTheme();
            // Lets frmWizCANInput_KeyDown see Ctrl+Z, Ctrl+Y and Delete before the focused control
            // does.
            KeyPreview = true;

            // Populate listbox with CAN messages
            suppressSelectionChanged = true;
            // Materialised with ToList, so adding or removing wizard entries leaves the
            // repository's own collection untouched.
            PDMCANMessages = PDMApplicationCoordinator.Instance.Repository
                .GetObjectsOfType<objCANInputMessage>().ToList();


            // Selecting the first item during the fill raises SelectedIndexChanged, which sets
            // chkLittleEnd. With the flag up, chkLittleEnd_CheckedChanged returns before pushing
            // an undo step or marking changes.
            ShowCANMessagesListBox();

            // Gives the undo stack the state as loaded, before any edit is made.
            PushUndo();
            suppressSelectionChanged = false;

            Invalidate(true); // Forces flush of graphics buffers
            Update();     // Processes the invalidated region immediately
        }

        /// <summary>
        /// Applies the shared dark theme to the form and each control, styling Delete as
        /// destructive and Save + Close as primary. The property grid is themed now and again from
        /// HandleCreated, so the theme is reapplied once the control's window handle exists.
        /// </summary>
        private void ApplyModernTheme()
        {
            BackColor = VisualDesignerTheme.ShellBack;
            ForeColor = VisualDesignerTheme.Fore;

            VisualDesignerTheme.ApplyToToolStrip(menuStrip1);
            VisualDesignerTheme.ApplyToToolStrip(contextMenu);

            VisualDesignerTheme.ApplyToListBox(lstboxMessages);

            VisualDesignerTheme.ApplyToPropertyGrid(propertyGrid1);
            propertyGrid1.HandleCreated += (_, _) => VisualDesignerTheme.ApplyToPropertyGrid(propertyGrid1);

            VisualDesignerTheme.ApplyToSettingsGroup(grpMsgSettings);
            lblCANMessageID.ForeColor = VisualDesignerTheme.Fore;

            radViewCANBus1.BackColor = VisualDesignerTheme.ShellBack;
            radViewCANBus1.ForeColor = VisualDesignerTheme.Fore;
            radViewCANBUS2.BackColor = VisualDesignerTheme.ShellBack;
            radViewCANBUS2.ForeColor = VisualDesignerTheme.Fore;

            picCANMessageArea.BackColor = VisualDesignerTheme.ShellBack;
            picCANMessageArea.BorderStyle = BorderStyle.FixedSingle;

            VisualDesignerTheme.ApplyToButton(btnChangeCANID);
            VisualDesignerTheme.ApplyToButton(btnAddMessage);
            VisualDesignerTheme.ApplyToButton(btnCreateMPMessage);
            VisualDesignerTheme.ApplyToButton(btnAddFrame);
            VisualDesignerTheme.ApplyToButton(btnSendtoUI);
            VisualDesignerTheme.ApplyToButton(btnDeleteMessage, destructive: true);
            VisualDesignerTheme.ApplyToButton(btnFinish, primary: true);
            VisualDesignerTheme.ApplyToButton(btnCancel);
            VisualDesignerTheme.ApplyDisabledTextFix(this);
        }

        /// <summary>
        /// Enables or disables every control that edits the selected message. This includes the
        /// grid picture box, which gets no mouse input while disabled.
        /// </summary>
        private void SetMessageEditing(bool enabled)
        {
            grpMsgSettings.Enabled = enabled;
            lblCANMessageID.Enabled = enabled;
            chkLittleEnd.Enabled = enabled;
            chkExtended.Enabled = enabled;
            picCANMessageArea.Enabled = enabled;
        }

        /// <summary>
        /// Places Save + Close and Cancel in a right-aligned row using the scaling factors in
        /// effect at load. It then locks editing if no message is selected, or replays the
        /// selection handler so the settings, checkboxes and grid match the selected message.
        /// </summary>
        private void frmWizCANInput_Load(object sender, EventArgs e)
        {
            WizardLayoutHelper.PlaceRightRow(
                this, CurrentAutoScaleDimensions, AutoScaleDimensions,
                12, 7, 6, btnFinish, btnCancel);

            if (currentCANmessage == null)
                SetMessageEditing(false);
            else
                lstboxMessages_SelectedIndexChanged(lstboxMessages, EventArgs.Empty);
        }

        /// <summary>
        /// Prompts for a new hex ID for the selected message and rejects unparsable IDs or IDs
        /// another message already uses on the same bus. It then updates the ID, extended flag and
        /// name; for a multiplex base, the new ID, extended flag and a rebuilt name also go to
        /// every sub-frame sharing the old ID and bus.
        /// </summary>
        private void btnChangeCANID_Click(object sender, EventArgs e)
        {
            if (currentCANmessage == null) return;

            string prompt = "Enter new CAN ID (hex). Standard up to 7FF, extended up to 1FFFFFFF. '0x' prefix optional.";
            string title = "Change CAN ID";
            // Prefills the current ID in hex. InputBox returns an empty string on Cancel, which
            // the next line treats as no change.
            string input = Microsoft.VisualBasic.Interaction.InputBox(prompt, title, currentCANmessage.CANID.ToString("X").ToUpper(), -1, -1);
            if (string.IsNullOrWhiteSpace(input)) return;

            if (!CANIDParser.TryParse(input, out int newCANID))
            {
                MessageBox.Show("Please enter a valid hexadecimal CAN ID (0 to 1FFFFFFF).", "Invalid Input", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Re-entering the current ID is a no-op, so no undo step is recorded for it.
            if (newCANID == currentCANmessage.CANID) return;

            // Excludes the message itself and looks only at its own bus, so ID 0x100 may exist
            // once on CAN1 and once on CAN2.
            if (PDMCANMessages.Any(m => m != currentCANmessage && m.CANID == newCANID && m.CANBus == currentCANmessage.CANBus))
            {
                MessageBox.Show($"A message with ID 0x{newCANID:X3} already exists on {(currentCANmessage.CANBus == CANBus.CAN1 ? "CAN1" : "CAN2")}.",
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The snapshot is taken before any field changes, so it holds the old ID of the
            // message and of all its sub-frames.
            PushUndo();
            int oldCANID = currentCANmessage.CANID;
            // Computed before the ID changes, because the sub-frame search below matches on
            // oldCANID.
            bool wasBase = currentCANmessage.PartofMPMessage && currentCANmessage.MPSubFrameID == 0;
            // Looks up the repository object with the same ObjectID only to log whether it is the
            // same instance; after an undo or redo the wizard holds a deep clone, so sameRef is
            // then false.
            objCANInputMessage? oldRepoObj = PDMApplicationCoordinator.Instance
                .Repository.GetObjectsOfType<objCANInputMessage>()
                .FirstOrDefault(m => m.ObjectID == currentCANmessage.ObjectID);
            AppLogger.LogInformation(
                $"[CANInputMsg DBG] btnChangeCANID_Click: ObjectID={currentCANmessage.ObjectID} " +
                $"wizardHash={currentCANmessage.GetHashCode()} " +
                $"repoHash={oldRepoObj?.GetHashCode().ToString() ?? "null"} " +
                $"sameRef={ReferenceEquals(currentCANmessage, oldRepoObj)} " +
                $"old=0x{oldCANID:X3} new=0x{newCANID:X3}");
            currentCANmessage.CANID = newCANID;

            // IDs above 2047 (0x7FF) are outside the standard range named in the prompt, so the
            // message becomes extended: 0x7FF stays standard, 0x800 becomes extended.
            bool isExt = newCANID > 2047;
            currentCANmessage.IsExtended = isExt;

            if (wasBase)
            {
                foreach (var msg in PDMCANMessages.Where(m =>
                    m.PartofMPMessage && m.CANID == oldCANID && m.MPSubFrameID > 0
                    && m.CANBus == currentCANmessage.CANBus))
                {
                    msg.CANID = newCANID;
                    msg.IsExtended = isExt;
                    // Sub-frame names follow bus:0xID:Frame n, e.g. CB1:0x1A5:Frame 2 after the
                    // base moves to 0x1A5.
                    msg.Name = $"{(msg.CANBus == CANBus.CAN1 ? "CB1" : "CB2")}:0x{newCANID:X3}:Frame {msg.MPSubFrameID}";
                }
            }

            // chkExtended has AutoCheck off, so only code sets it; the flag keeps any change
            // handler from treating this as a user edit.
            suppressSelectionChanged = true;
            try { chkExtended.Checked = isExt; }
            finally { suppressSelectionChanged = false; }

            string busTag = currentCANmessage.CANBus == CANBus.CAN1 ? "CB1" : "CB2";
            // The base name becomes bus:0xID with at least three hex digits, e.g. CB2:0x07F for
            // 127; IDs above 0xFFF print with more digits.
            currentCANmessage.Name = $"{busTag}:0x{currentCANmessage.CANID:X3}";
            lblCANMessageID.Text = currentCANmessage.CANID.ToString("X3");

            // Reassigns the selected list entry so its owner-drawn row repaints with the new name.
            RefreshListBoxDisplay();
            hasUnsavedChanges = true;
        }

        /// <summary>
        /// Copies the byte-order checkbox to the selected message. For a multiplex base it also
        /// copies it to every sub-frame with the same ID and bus, so a family shares one byte
        /// order. It does nothing while suppressSelectionChanged is set or when no message is
        /// selected.
        /// </summary>
        private void chkLittleEnd_CheckedChanged(object sender, EventArgs e)
        {
            if (suppressSelectionChanged || currentCANmessage == null) return;

            // A base is a multiplex message with sub-frame 0; sub-frame changes are not propagated
            // to the family.
            bool isBase = currentCANmessage.PartofMPMessage && currentCANmessage.MPSubFrameID == 0;

            PushUndo();
            currentCANmessage.LittleEndian = chkLittleEnd.Checked;

            if (isBase)
            {
                foreach (var msg in PDMCANMessages.Where(m =>
                    m.PartofMPMessage && m.CANID == currentCANmessage.CANID && m.MPSubFrameID > 0
                    && m.CANBus == currentCANmessage.CANBus))
                {
                    msg.LittleEndian = currentCANmessage.LittleEndian;
                }
            }

            RefreshListBoxDisplay(); hasUnsavedChanges = true;
            
        }

        /// <summary>
        /// Adds a plain message on the bus in view. It proposes the lowest unused ID, validates the
        /// entered hex ID and rejects duplicates on that bus. The message is created with the
        /// current byte-order checkbox and then selected.
        /// </summary>
        private void btnAddMessage_Click(object sender, EventArgs e)
        {
            // Get next available CAN ID
            // 1) Decide which bus is “in view”
            var selectedBus = radViewCANBus1.Checked
                              ? CANBus.CAN1
                              : CANBus.CAN2;

            // 2) Find the lowest free ID on that bus
            int nextFreeID = 1;
            // Counts up from 1 until no message on the bus uses the value: with IDs 1, 2 and 4
            // present, the prompt offers 3. ID 0 is never proposed but can still be typed.
            while (PDMCANMessages.Any(m => m.CANBus == selectedBus
                                        && m.CANID == nextFreeID))
                nextFreeID++;

            // 3) Prefill that in the input box
            string input = Microsoft.VisualBasic.Interaction.InputBox("Enter new CAN ID (hex). Standard up to 7FF, extended up to 1FFFFFFF. '0x' prefix optional.","Add New CAN Message",nextFreeID.ToString("X"),-1, -1);

            if (string.IsNullOrWhiteSpace(input)) return;

            if (!CANIDParser.TryParse(input, out int newCanID))
            {
                MessageBox.Show("Invalid CAN ID. Please enter a valid hex value (0 to 1FFFFFFF).", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Check for duplicates on the same bus
            CANBus chosenBus = radViewCANBus1.Checked
                                 ? CANBus.CAN1
                                 : CANBus.CAN2;
            // Check for duplicates on selected bus
            if (PDMCANMessages.Any(m => m.CANID == newCanID && m.CANBus == chosenBus))
            {
                MessageBox.Show($"A message with ID 0x{newCanID:X3} already exists on {(chosenBus == CANBus.CAN1 ? "CAN1" : "CAN2")}.",
                                "Error",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return;
            }

            // The snapshot comes after all checks, so Cancel or invalid input leaves no undo step.
            PushUndo();

            bool isExt = newCanID > 2047;

            // Create new message
            var newMsg = new objCANInputMessage(
                PDMApplicationCoordinator.Instance.GetNewObjectVersion(),
                newCanID,
                $"{(chosenBus == CANBus.CAN1 ? "CB1" : "CB2")}:0x{newCanID:X3}")
            {
                CANBus = chosenBus,  // tell it which bus
                LittleEndian = chkLittleEnd.Checked,
                IsExtended = isExt  // extended when the ID is above 0x7FF
            };

            // 6) Push that into the UI checkbox
            suppressSelectionChanged = true;
            try { chkExtended.Checked = isExt; }
            finally { suppressSelectionChanged = false; }

            // Added only to the working list; the repository changes only in Save + Close.
            PDMCANMessages.Add(newMsg);
            

            // The rebuild keeps the previous selection if it is still shown, so the new message is
            // selected explicitly afterwards. That raises SelectedIndexChanged, which makes it
            // currentCANmessage.
            ShowCANMessagesListBox();
            lstboxMessages.SelectedItem = newMsg;   // wizard UI
            selectedVariable = null;
            propertyGrid1.SelectedObject = null;

        }

        /// <summary>
        /// Deletes the selected list entry after confirmation. A plain message or a multiplex
        /// sub-frame goes alone; a multiplex base goes together with every sub-frame sharing its ID
        /// and bus. Each path pushes its undo snapshot only after the user says Yes.
        /// </summary>
        private void btnDeleteMessage_Click_1(object sender, EventArgs e)
        {
            // Determine what single CAN message the user selected:
            objCANInputMessage sel = null;
            var selItem = lstboxMessages.SelectedItem;
            // Entries may be plain messages or IndentedListItem wrappers; both resolve to the
            // underlying message.
            if (selItem is IndentedListItem wrapper)
                sel = wrapper.Message;
            else if (selItem is objCANInputMessage plain)
                sel = plain;
            else
            {
                MessageBox.Show("Please select a message to delete.", "No Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Case A: not an MP message → simple delete
            if (!sel.PartofMPMessage)
            {
                var res = MessageBox.Show($"Delete message {sel}?", "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (res == DialogResult.Yes)
                {
                    PushUndo();
                    PDMCANMessages.Remove(sel);
                    ShowCANMessagesListBox();
                }
                return;
            }

            // Case B: MUX sub-frame (ID>0)
            if (sel.MPSubFrameID > 0)
            {
                var res = MessageBox.Show($"Delete frame {sel.MPSubFrameID} of CAN 0x{sel.CANID:X3}?", "Delete MP Frame", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (res == DialogResult.Yes)
                {
                    PushUndo();
                    PDMCANMessages.Remove(sel);
                    ShowCANMessagesListBox();
                }
                return;
            }

            // Case C: MUX base (ID==0) → delete entire set
            var family = PDMCANMessages.Where(m => m.PartofMPMessage && m.CANID == sel.CANID && m.CANBus == sel.CANBus).ToList();
            // Builds the family list for the prompt, e.g. [Base], Frame 1, Frame 2.
            string list = string.Join(", ", family.Select(m => m.MPSubFrameID == 0 ? "[Base]" : $"Frame {m.MPSubFrameID}"));

            var res2 = MessageBox.Show($"This will delete the Base (Frame 0) AND all its frames:\n{list}\n\nProceed?", "Delete Entire MP Message", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            if (res2 == DialogResult.Yes)
            {
                // Removal iterates the materialised family, because removing from PDMCANMessages
                // while enumerating it directly would throw.
                PushUndo();
                foreach (var m in family)
                    PDMCANMessages.Remove(m);
                ShowCANMessagesListBox();
            }
        }


        /// <summary>
        /// Paints one list row. Selected rows use the accent colour and the others alternate
        /// between two row colours by index parity. The text is the optional prefix, the message
        /// name and the message's own string form, cut with an ellipsis when too wide.
        /// </summary>
        private void lstboxMessages_DrawItem(object sender, DrawItemEventArgs e)
        {
            // DrawItem can arrive with index -1 when the list is empty, so out-of-range indexes
            // are ignored.
            if (e.Index < 0 || e.Index >= lstboxMessages.Items.Count) return;
            bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            var bg = selected ? VisualDesignerTheme.AccentSelected
                   : (e.Index % 2 == 0 ? VisualDesignerTheme.RowBack : VisualDesignerTheme.RowBackAlt);
            using (var bgBrush = new SolidBrush(bg))
                e.Graphics.FillRectangle(bgBrush, e.Bounds);

            var raw = lstboxMessages.Items[e.Index];
            objCANInputMessage? msg; string prefix;
            if (raw is IndentedListItem wrapper)
            {
                msg = wrapper.Message;
                prefix = wrapper.Prefix;
            }
            else if (raw is objCANInputMessage m)
            {
                msg = m;
                prefix = "";
            }
            else
            {
                msg = null;
                prefix = raw.ToString();
            }

            // render bold text for single CAN message or MUX base
            Font drawFont = this.Font;
            // Multiplex bases are drawn bold so they head their family. The bold font is created
            // per row and disposed at the end of this method only when it differs from the form's
            // font.
            if (msg != null && msg.PartofMPMessage && msg.MPSubFrameID == 0)
                drawFont = new Font(this.Font, FontStyle.Bold);

            // build full text (prefix+unchanged)
            string text = prefix + (msg != null
                ? $"{msg.Name}   {msg}"    // Name + ID tooltip
                : raw.ToString());

            // Same DPI padding rule as the constructor: 8 px at 96 DPI, 12 px at 144 DPI, never
            // below 4.
            int pad = Math.Max(4, (int)Math.Round(8 * DeviceDpi / 96f));
            var textBounds = new Rectangle(e.Bounds.X + pad, e.Bounds.Y, Math.Max(0, e.Bounds.Width - pad * 2), e.Bounds.Height);
            TextRenderer.DrawText(e.Graphics,
                          text,
                          drawFont,
                          textBounds,
                          selected ? VisualDesignerTheme.Fore : VisualDesignerTheme.MutedFore,
                          TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            // Draw focus rect if applicable
            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
                ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds, VisualDesignerTheme.Fore, bg);

            // clean up any new bold font
            if (drawFont != this.Font)
                drawFont.Dispose();
        }

        /// <summary>
        /// Makes the selected entry currentCANmessage and loads its ID, byte order and extended
        /// flag into the settings. Byte-order and extended toggles are enabled only for plain
        /// messages and multiplex bases, since sub-frames inherit both from their base. With no
        /// valid selection it clears the message, variable and property grid and locks editing.
        /// </summary>
        private void lstboxMessages_SelectedIndexChanged(object sender, EventArgs e)
        {
            // 1) Resolve the selected message (plain or wrapped)
            objCANInputMessage sel = null;

            // If it’s your base type, you can edit it
            if (lstboxMessages.SelectedItem is objCANInputMessage m) {
                sel = m;
                grpMsgSettings.Enabled = true;
            }
            // If it’s our indented wrapper, pull out the real message
            else if (lstboxMessages.SelectedItem is IndentedListItem w) {
                sel = w.Message;
                grpMsgSettings.Enabled = false;
            }

            // 2) If nothing valid is selected, bail out early
            if (sel == null)  {
                currentCANmessage = null;
                selectedVariable = null;
                propertyGrid1.SelectedObject = null;
                picCANMessageArea.Invalidate();
                SetMessageEditing(false);
                return;
            }

            // 3) We have a valid message, so remember it...
            currentCANmessage = sel;
            // currentCANmessage is set on the line above before the checkboxes change, so
            // chkLittleEnd_CheckedChanged writes back into the newly selected message, not the
            // previous one.
            lblCANMessageID.Text = sel.CANID.ToString("X3");
            chkLittleEnd.Checked = sel.LittleEndian;
            chkExtended.Checked = sel.IsExtended;


            bool nonMP = !sel.PartofMPMessage;
            bool isBaseFrame = sel.PartofMPMessage && sel.MPSubFrameID == 0;
            // True for a plain message or Frame 0 of a family, false for Frame 3 or any other
            // sub-frame.
            bool enableToggles = nonMP || isBaseFrame;

            chkLittleEnd.Enabled = enableToggles;
            chkExtended.Enabled = enableToggles;

            SetMessageEditing(true);

            // Any selected variable belonged to the previous message, so the selection and
            // property grid are cleared before the grid repaints.
            RefreshVariableDisplay(sel);
            picCANMessageArea.Invalidate();
        }


        // Refresh the selected ListBox entry after editing
        private void RefreshListBoxDisplay()
        {
            // Does nothing when nothing is selected or before the working list exists.
            if (PDMCANMessages == null || lstboxMessages.SelectedIndex < 0) return;
            // Simply re-assign the item to trigger redraw
            int idx = lstboxMessages.SelectedIndex;
            // Setting an item to itself makes the ListBox refresh that row, which re-runs DrawItem
            // with the edited message's name.
            lstboxMessages.Items[idx] = lstboxMessages.Items[idx];
        }




        // On right-click in ListBox, select item under cursor
        private void lstboxMessages_MouseDown(object sender, MouseEventArgs e)
        {
            // A right-click first moves the selection to the row under the cursor; clicks below
            // the last row give NoMatches and leave the selection alone.
            if (e.Button == MouseButtons.Right)
            {
                int idx = lstboxMessages.IndexFromPoint(e.Location);
                if (idx != ListBox.NoMatches)
                    lstboxMessages.SelectedIndex = idx;
            }
        }

        /// <summary>
        /// Runs after the grid has written the new value into the variable, so the snapshot pushed
        /// here already contains it. The repaint shows a changed start bit or length at once.
        /// </summary>
        private void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            PushUndo();
            picCANMessageArea.Invalidate();
        }

        /// <summary>
        /// Ctrl+Z undoes, Ctrl+Y redoes, and Delete removes the selected variable only when one is
        /// selected. SuppressKeyPress keeps the focused control from also acting on the key.
        /// </summary>
        private void frmWizCANInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.Z) { DoUndo(); e.SuppressKeyPress = true; }
            else if (e.Control && e.KeyCode == Keys.Y) { DoRedo(); e.SuppressKeyPress = true; }
            else if (e.KeyCode == Keys.Delete && selectedVariable != null)
            {
                DeleteVariable(sender, e);
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Rebuilds the list from the messages on the bus in view, sorted by Name, and restores the
        /// previous selection if it is still among them. Otherwise it selects the first message, or
        /// clears currentCANmessage when the bus has none.
        /// </summary>
        private void ShowCANMessagesListBox()
        {
            // 1) Decide which bus is “in view”
            CANBus selCANbus = radViewCANBus1.Checked ? CANBus.CAN1 : CANBus.CAN2;

            // Captured before Clear, because clearing the items drops the selection.
            var preSelected = lstboxMessages.SelectedItem;

            lstboxMessages.BeginUpdate();
            lstboxMessages.Items.Clear();

            // 2) Sort only by Name (ascending)
            var byName = PDMCANMessages.Where(m => m.CANBus == selCANbus).OrderBy(m => m.Name).ToList();

            foreach (var msg in byName)
                lstboxMessages.Items.Add(msg);
            lstboxMessages.EndUpdate();

            // Only plain message entries are restored. Selecting one raises SelectedIndexChanged,
            // which reloads the settings and clears the selected variable.
            if (preSelected is objCANInputMessage msg2 && byName.Contains(msg2))
            {
                lstboxMessages.SelectedItem = msg2;
            }
            //Select first message, if available
            else if (byName.Count > 0)
            {
                // Setting SelectedIndex raises SelectedIndexChanged as well; currentCANmessage is
                // also assigned directly on the next line.
                lstboxMessages.SelectedIndex = 0;
                currentCANmessage = byName[0];
            }
            else
            {
                currentCANmessage = null;
            }

            picCANMessageArea.Invalidate();
        }

        /// <summary>
        /// Drops the variable selection and property grid content; the new message's variables are
        /// drawn from currentCANmessage on the next Paint.
        /// </summary>
        private void RefreshVariableDisplay(objCANInputMessage msg)
        {
            selectedVariable = null;
            propertyGrid1.SelectedObject = null;
            picCANMessageArea.Invalidate();
        }

        /// <summary>
        /// Pushes a deep clone of the working list, so later edits to the live objects cannot alter
        /// the stored snapshot. Call it before a change to make that change undoable.
        /// </summary>
        private void PushUndo()
        {
            undoManager.PushState(PDMCANMessages.DeepCloneList());
            hasUnsavedChanges = true;
        }

        /// <summary>
        /// Does nothing when there is nothing to undo. The returned state is deep-cloned again
        /// before it becomes the working list, so edits cannot reach the stored copy. The list box
        /// is rebuilt because every message object is now a new instance.
        /// </summary>
        private void DoUndo()
        {
            if (undoManager.CanUndo)
            {
               PDMCANMessages = undoManager.Undo(PDMCANMessages).DeepCloneList();
                ShowCANMessagesListBox(); hasUnsavedChanges = true;
            }
        }

        /// <summary>
        /// Mirror of DoUndo for the redo side, with the same second deep clone and list rebuild.
        /// </summary>
        private void DoRedo()
        {
            if (undoManager.CanRedo)
            {
                PDMCANMessages = undoManager.Redo(PDMCANMessages).DeepCloneList();
                ShowCANMessagesListBox();
                hasUnsavedChanges = true;
            }
        }

        // Handle mouse down on the picture box (start drag)
        private void picCANMessageArea_MouseDown(object sender, MouseEventArgs e)
        {
            // Starts a drag on a left press over an editable cell. A press inside a multiplex
            // message's Frame-ID range shows a notice and starts nothing, and presses on the
            // header row or column are ignored.
            if (currentCANmessage == null) return;
            if (e.Button == MouseButtons.Left)
            {
                // Determine which cell was clicked for selecting variables
                var cell = GetCellFromMousePosition(e.Location);
                if (!cell.HasValue) return;

                // Protect the Frame-ID region from edits
                int bitIndex = GetBitNumber(cell.Value);
                // The Frame-ID range is inclusive: start 0 with length 8 protects bits 0 to 7.
                if (currentCANmessage?.PartofMPMessage == true)
                {
                    int start = currentCANmessage.MPFrameIDBitStart;
                    int end = start + currentCANmessage.MPFrameIDBitLength - 1;
                    if (bitIndex >= start && bitIndex <= end)
                    {
                        MessageBox.Show("This bit range is reserved for the multiplex Frame ID and cannot be edited.", "Protected Range", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }

                // Begin drag selection
                int totalW = picCANMessageArea.Width;
                int totalH = picCANMessageArea.Height;
                // Each cell is a ninth of the box, and the first column and row are labels, hence
                // the minus 1. With width 505, cellW is 56 and x = 120 gives 120/56 - 1 = 1; any x
                // below 56 gives -1 and is rejected.
                int cellW = totalW / 9;
                int cellH = totalH / 9;
                int cellX = e.X / cellW - 1;
                int cellY = e.Y / cellH - 1;
                if (cellY >= 0 && cellY < Rows && cellX >= 0 && cellX < Cols)
                {
                    startCell = new Point(cellX, cellY);
                    isDragging = true;
                    picCANMessageArea.Invalidate();
                }
            }
        }

        // Convert a mouse position to a grid cell (col 0-7, row 0-7)
        private Point? GetCellFromMousePosition(Point mousePos)
        {
            // Returns null for points in the header row or column, or beyond the eighth cell. With
            // width 505, nine cells cover 504 px, so the last pixel column falls outside every
            // cell.
            int totalW = picCANMessageArea.Width;
            int totalH = picCANMessageArea.Height;
            int cellW = totalW / 9;
            int cellH = totalH / 9;
            int cellX = mousePos.X / cellW - 1;
            int cellY = mousePos.Y / cellH - 1;
            if (cellY < 0 || cellY >= Rows || cellX < 0 || cellX >= Cols) return null;
            return new Point(cellX, cellY);
        }

        // Handle mouse movement while dragging (update endCell)
        private void picCANMessageArea_MouseMove(object sender, MouseEventArgs e)
        {
            // Only cells inside the grid update endCell, so dragging off the grid keeps the last
            // cell reached.
            if (isDragging)
            {
                int totalW = picCANMessageArea.Width;
                int totalH = picCANMessageArea.Height;
                int cellW = totalW / 9;
                int cellH = totalH / 9;
                int cellX = e.X / cellW - 1;
                int cellY = e.Y / cellH - 1;
                if (cellY >= 0 && cellY < Rows && cellX >= 0 && cellX < Cols)
                {
                    endCell = new Point(cellX, cellY);
                    picCANMessageArea.Invalidate(); // redraw to update drag highlight
                }
            }
        }

        private void picCANMessageArea_MouseUp(object sender, MouseEventArgs e)
        {
            // Turns a finished drag into a variable covering every bit between the two cells in
            // bit order, not a rectangle. Dragging from bit 12 to bit 3 gives StartBit 3 and
            // BitLength 10, crossing the row boundary. It is refused if it touches the Frame-ID
            // range or an existing variable.
            if (e.Button == MouseButtons.Left && isDragging && startCell.HasValue && endCell.HasValue)
            {
                int aBit = GetBitNumber(startCell.Value);
                int bBit = GetBitNumber(endCell.Value);
                int minBit = Math.Min(aBit, bBit);
                int maxBit = Math.Max(aBit, bBit);
                int length = maxBit - minBit + 1;

                // Check overlap
                bool hitsFrameId = currentCANmessage.PartofMPMessage &&
                    Math.Max(minBit, currentCANmessage.MPFrameIDBitStart) <=
                    Math.Min(maxBit, currentCANmessage.MPFrameIDBitStart + currentCANmessage.MPFrameIDBitLength - 1);
                // The test above is the inclusive overlap rule: two ranges meet when the larger
                // start is not past the smaller end. A drag over 5..9 against Frame-ID 0..7 gives
                // max 5 <= min 7, so it is refused.
                if (hitsFrameId)
                {
                    MessageBox.Show(this, "This bit range is reserved for the multiplex Frame ID and cannot be edited.", "Protected Range", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (!OverlapsWithExisting(minBit, maxBit))
                {
                    // Generate default name
                    string defaultName = $"NewVar{new Random().Next(1000, 9999)}";

                    // Prompt user for name
                    string name = Microsoft.VisualBasic.Interaction.InputBox("Enter variable name:","New Variable Name",defaultName,-1, -1);
                    // Check duplicate CAN variable name
                    if (currentCANmessage.Variables.Any(v => v.Name == name))
                    {
                        // Cancel in the InputBox returns an empty string, which fails the
                        // whitespace check below, so no variable is added.
                        MessageBox.Show("A CAN variable with that name already exists. Please choose a different name.");
                    }
                    else if (!string.IsNullOrWhiteSpace(name))
                    {
                        // The new variable takes a fresh repository object ID; DeleteVariable and
                        // Save + Close compare this ID with downstream SourceObjectID values.
                        // Offset 0 and Multiplier 1 leave raw values unscaled.
                        var newVar = new objCANInputVariable(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
                        {
                            ObjectID = PDMApplicationCoordinator.Instance.Repository.GetNextUserObjectID(),
                            StartBit = minBit,
                            BitLength = length,
                            Offset = 0.0,
                            Multiplier = 1.0,
                            Name = name.Trim()
                        };
                        currentCANmessage.Variables.Add(newVar);
                    }
                }
                else
                {
                    MessageBox.Show(
                        this, // Prevent window from disappearing behind
                        "The selected bit range overlaps with an existing CAN variable.",
                        "Overlap Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );
                }
            }
            // Finish dragging regardless to clear highlight
            startCell = null;
            // Cleared on every release, valid or not, so no stale highlight survives into the next
            // paint.
            endCell = null;
            isDragging = false;
            picCANMessageArea.Invalidate();
        }

        /// <summary>
        /// A left click selects the variable covering the clicked bit, shows it in the property
        /// grid and enables Send. A right click selects it and opens the Delete menu, and clicks in
        /// the Frame-ID range are ignored. MouseClick follows MouseUp for the same press, so after
        /// a drag the variable under the release point becomes selected.
        /// </summary>
        private void picCANMessageArea_MouseClick(object sender, MouseEventArgs e)
        {
            if (currentCANmessage == null) return;
            // Single click to select variable or open context on right-click
            var cell = GetCellFromMousePosition(e.Location);
            if (!cell.HasValue) return;

            // Protect the Frame-ID region from right-click edit/delete
            int bitIndex = GetBitNumber(cell.Value);
            if (currentCANmessage?.PartofMPMessage == true)
            {
                int start = currentCANmessage.MPFrameIDBitStart;
                int end = start + currentCANmessage.MPFrameIDBitLength - 1;
                if (bitIndex >= start && bitIndex <= end)
                    return;
            }

            int totalW = picCANMessageArea.Width;
            int totalH = picCANMessageArea.Height;
            int cellW = totalW / 9;
            int cellH = totalH / 9;
            int cellX = e.X / cellW - 1;
            int cellY = e.Y / cellH - 1;
            if (cellY >= 0 && cellY < Rows && cellX >= 0 && cellX < Cols)
            {
                int bit = GetBitNumber(new Point(cellX, cellY));
                if (e.Button == MouseButtons.Left)
                {
                    // Select the variable under this cell
                    selectedVariable = currentCANmessage.Variables.Find(v => v.StartBit <= bit && bit < v.StartBit + v.BitLength);
                    if (selectedVariable != null)
                    {
                        propertyGrid1.SelectedObject = selectedVariable;
                        btnSendtoUI.Enabled = true;
                    }
                    else
                    {
                        propertyGrid1.SelectedObject = null;
                        btnSendtoUI.Enabled = false;
                    }
                }
                else if (e.Button == MouseButtons.Right)
                {
                    // Right-click: select variable and show context menu
                    selectedVariable = currentCANmessage.Variables.Find(v => v.StartBit <= bit && bit < v.StartBit + v.BitLength);
                    if (selectedVariable != null)
                    {
                        contextMenu.Show(this, e.Location);
                    }
                }
            }
        }

        /// <summary>
        /// Removes selectedVariable from the selected message. Right away, in the repository, every
        /// objVariable whose ValueSource pointed at that variable's ObjectID is reset to an empty
        /// source named NOSOURCE. Serves both the context-menu item and the Delete key.
        /// </summary>
        private void DeleteVariable(object sender, EventArgs e)
        {
            if (currentCANmessage != null && selectedVariable != null)
            {
                PushUndo();

                int removedId = selectedVariable.ObjectID;
                currentCANmessage.Variables.Remove(selectedVariable);
                selectedVariable = null;

                // Unlink downstream variables that referenced this input (same invariant as the top-level delete dialog)
                foreach (var v in PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objVariable>())
                {
                    // A null ValueSource falls back to -1 instead of throwing.
                    if ((v.ValueSource?.SourceObjectID ?? -1) == removedId)
                    {
                        v.ValueSource = new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 };
                        v.Name = "NOSOURCE";
                    }
                }

                propertyGrid1.SelectedObject = null;
                btnSendtoUI.Enabled = false;
                picCANMessageArea.Invalidate();
                hasUnsavedChanges = true;
            }
        }

        /// <summary>
        /// The row is the byte, and columns run from bit 7 at the left to bit 0 at the right: cell
        /// (0,0) is bit 7, (7,0) is bit 0, (0,1) is bit 15.
        /// </summary>
        private int GetBitNumber(Point cell) => cell.Y * 8 + (7 - cell.X);

        /// <summary>
        /// True if the inclusive range newStart..newEnd shares a bit with any variable of the
        /// selected message. 4..9 against a variable at 8..15 gives max(4,8) = 8 &lt;= min(9,15) =
        /// 9, an overlap; a message with no variables gives false.
        /// </summary>
        private bool OverlapsWithExisting(int newStart, int newEnd)
        {
            foreach (var v in currentCANmessage.Variables)
            {
                int vs = v.StartBit;
                int ve = v.StartBit + v.BitLength - 1;
                if (Math.Max(newStart, vs) <= Math.Min(newEnd, ve))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Paints the grid for one message in layers, each over the one before. The order is:
        /// header cell, byte and bit labels, grid lines, bit numbers, Frame-ID shading, variable
        /// cells, variable names, then the drag preview. Cells are a ninth of the box each way,
        /// with row 0 and column 0 holding labels.
        /// </summary>
        private void DrawCANMessage(Graphics g, objCANInputMessage CANmsg)
        {
            g.Clear(backgroundColor);
            // Draw header (message name/ID)
            DrawHeader(g, CANmsg);

            // Grid area offsets
            int totalW = picCANMessageArea.Width;
            int totalH = picCANMessageArea.Height;
            int cellW = totalW / 9;
            int cellH = totalH / 9;

            using (var textBrush = new SolidBrush(textColor))
            {
                for (int r = 0; r < Rows; r++)
                {
                    // Byte labels sit in column 0 beside each row, 5 px lower than the row top.
                    DrawHighlightBox(g, $"Byte {r}", 0, ((r + 1) * cellH) + 5, cellW, cellH, false);
                }

                for (int c = 0; c < Cols; c++)
                {
                    // Column c is labelled bit 7 - c, matching GetBitNumber.
                    DrawHighlightBox(g, $"bit {7 - c}", (c + 1) * cellW + 5, 0, cellW, cellH, true);
                }
            }



            // Draw grid
            using (var gridPen = new Pen(gridColor, 2))
            {
                // Nine lines each way close the 8x8 grid from cell offset 1 to 9.
                for (int i = 0; i <= Rows; i++)
                    g.DrawLine(gridPen, 1 * cellW, (i + 1) * cellH, (Cols + 1) * cellW, (i + 1) * cellH);
                for (int j = 0; j <= Cols; j++)
                    g.DrawLine(gridPen, (j + 1) * cellW, 1 * cellH, (j + 1) * cellW, (Rows + 1) * cellH);
            }

            // Draw small bit numbers
            using (var textBrush = new SolidBrush(textColor))
            {
                for (int r = 0; r < Rows; r++)
                {
                    for (int c = 0; c < Cols; c++)
                    {
                        // Same mapping as GetBitNumber: row 2, column 0 prints 23.
                        int bitNum = r * 8 + (7 - c);
                        g.DrawString(bitNum.ToString(), Font, textBrush, (c + 1) * cellW + 5, (r + 1) * cellH + 5);
                    }
                }
            }

            if (CANmsg.PartofMPMessage)
            {
                // shading over the Frame-ID bits
                int startBit = CANmsg.MPFrameIDBitStart;
                int endBit = startBit + CANmsg.MPFrameIDBitLength - 1;
                using (var idBg = new SolidBrush(Color.FromArgb(100, Color.DarkGray)))
                {
                    for (int bit = startBit; bit <= endBit; bit++)
                    {
                        int r = bit / 8;
                        // Bit to pixel: column 7 - bit%8 plus the header column. Bit 10 lands in
                        // row 1 at x = (7 - 2 + 1) * cellW = 6 * cellW.
                        int x = (7 - (bit % 8) + 1) * cellW;
                        int y = (r + 1) * cellH;
                        g.FillRectangle(idBg, x, y, cellW, cellH);
                    }
                }

                // find “main” Frame-ID row (where the most bits land)
                int firstRow = startBit / 8;
                // The label goes on the byte row holding most of the range, and ties keep the
                // earlier row because the comparison is strict. Start 6 with length 12 covers
                // 6..17: row 0 holds 2 bits, row 1 holds 8 and row 2 holds 2, so row 1 wins.
                int lastRow = endBit / 8;
                int bestRow = firstRow;
                int bestCount = -1;
                for (int rr = firstRow; rr <= lastRow; rr++)
                {
                    int partStart = Math.Max(startBit, rr * 8);
                    int partEnd = Math.Min(endBit, rr * 8 + 7);
                    int count = partEnd - partStart + 1;
                    if (count > bestCount)
                    {
                        bestCount = count;
                        bestRow = rr;
                    }
                }

                // draw “FRAME ID” label over that slice
                int labelStart = Math.Max(startBit, bestRow * 8);
                int labelEnd = Math.Min(endBit, bestRow * 8 + 7);
                // Converts the slice's highest and lowest bits to columns, the higher bit further
                // left: row 1 with bits 8..15 gives columns 0 to 7, the full row.
                int labelStartCol = 7 - (labelEnd - bestRow * 8);
                int labelEndCol = 7 - (labelStart - bestRow * 8);
                int labelX = (labelStartCol + 1) * cellW;
                int labelY = (bestRow + 1) * cellH + 5;
                int labelW = (labelEndCol - labelStartCol + 1) * cellW;
                int labelH = cellH;
                var labelRect = new Rectangle(labelX, labelY, labelW, labelH);
                using var sf = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                };
                using var tb = new SolidBrush(textColor);
                g.DrawString("FRAME ID", Font, tb, labelRect, sf);
            }

            // Draw variables
            for (int i = 0; i < CANmsg.Variables.Count; i++)
            {
                objCANInputVariable v = CANmsg.Variables[i];
                int startBit = v.StartBit;
                int endBit = v.StartBit + v.BitLength - 1;
                // Colours cycle by list position, so the sixth variable reuses the first colour.
                // Removing a variable shifts the colours of the variables after it.
                Color col = variableColors[i % variableColors.Length];
                // The selected variable's bar and glow use alpha 192 and it also gets a 128-alpha
                // wash over its cells; every other variable gets a transparent wash.
                Color fillColor = (v == selectedVariable) ? Color.FromArgb(192, col.R, col.G, col.B) : col;

                for (int bit = startBit; bit <= endBit; bit++)
                {
                    int row = bit / 8;
                    int x = (7 - (bit % 8) + 1) * cellW;
                    int y = (row + 1) * cellH;
                    Color cellColor = (v == selectedVariable) ? Color.FromArgb(128, col) : Color.Transparent;
                    g.FillRectangle(new SolidBrush(cellColor), x, y, cellW, cellH);

                    PointF startp = new PointF(x, y);
                    PointF endp = new PointF(x + cellW, y);
                    NodeEffects.ApplyAngledGlow(g, startp, endp, fillColor, 0, 50, 90f, cellH);

                    // An 8 px bar along each cell's bottom edge marks the variable, and the bit
                    // number is drawn again on top of the fills.
                    int barHeight = 8;
                    g.FillRectangle(new SolidBrush(fillColor), x, y + cellH - barHeight, cellW, barHeight);
                    g.DrawString(bit.ToString(), Font, new SolidBrush(textColor), x + 5, y + 5);

                    // Draw arrow indicators
                    if (bit == startBit)
                    {
                        // The start bit gets a small triangle in its bottom-right corner and the
                        // end bit one in its bottom-left corner; a one-bit variable gets both in
                        // the same cell.
                        Point[] arrow = {
                        new Point(x + cellW, y + cellH/2),
                        new Point(x + cellW, y + cellH),
                        new Point(x + cellW - 20, y + cellH)
                    };
                        g.FillPolygon(new SolidBrush(fillColor), arrow);

                        g.DrawPolygon(new Pen(Color.Transparent), arrow);
                    }
                    if (bit == endBit)
                    {
                        Point[] arrow = {
                        new Point(x, y + cellH/2),
                        new Point(x, y + cellH),
                        new Point(x + 20, y + cellH)
                    };
                        g.FillPolygon(new SolidBrush(fillColor), arrow);
                        g.DrawPolygon(new Pen(Color.Transparent), arrow);
                    }
                }
            }


            // Draw variable names once on their longest row slice
            foreach (objCANInputVariable v in CANmsg.Variables)
            {
                int startBit = v.StartBit;
                int endBit = v.StartBit + v.BitLength - 1;
                // IndexOf gives the same list position as the loop above, keeping colour choice
                // consistent between the two passes.
                Color col = variableColors[CANmsg.Variables.IndexOf(v) % variableColors.Length];
                if (v == selectedVariable) col = Color.FromArgb(192, col.R, col.G, col.B);

                // pick the longest horizontal span
                int firstRow = startBit / 8;
                int lastRow = endBit / 8;
                // Same longest-row-slice rule as the Frame-ID label, so a variable spanning bytes
                // is named once, on its widest part.
                int bestRow = firstRow;
                int bestCount = -1;
                for (int r = firstRow; r <= lastRow; r++)
                {
                    int partStart = Math.Max(startBit, r * 8);
                    int partEnd = Math.Min(endBit, r * 8 + 7);
                    int count = partEnd - partStart + 1;
                    if (count > bestCount) { bestCount = count; bestRow = r; }
                }

                // compute that slice’s rectangle
                int partStart_ = Math.Max(startBit, bestRow * 8);
                int partEnd_ = Math.Min(endBit, bestRow * 8 + 7);
                int startCol = 7 - (partEnd_ - bestRow * 8);
                int endCol = 7 - (partStart_ - bestRow * 8);
                int labelX = (startCol + 1) * cellW;
                int labelY = (bestRow + 1) * cellH;
                int labelW = (endCol - startCol + 1) * cellW;
                int labelH = cellH;

                // draw centered
                var rectLabel = new Rectangle(labelX, labelY + 5, labelW, labelH);
                var sf = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                };
                g.DrawString(v.Name, Font, new SolidBrush(textColor), rectLabel, sf);
            }

            // Draw drag selection highlight
            if (isDragging && startCell.HasValue && endCell.HasValue)
            {
                // Uses the same linear bit range as MouseUp, so the preview shows exactly the bits
                // a release would claim.
                int startBit = GetBitNumber(startCell.Value);
                int endBit = GetBitNumber(endCell.Value);
                int minBit = Math.Min(startBit, endBit);
                int maxBit = Math.Max(startBit, endBit);

                for (int bit = minBit; bit <= maxBit; bit++)
                {
                    int row = bit / 8;
                    int col = 7 - (bit % 8);
                    g.FillRectangle(new SolidBrush(dragHighlightColor), (col + 1) * cellW, ((row + 1) * cellH), cellW, cellH);
                }
            }
        }
        /// <summary>
        /// Writes the bus name and the ID (at least four hex digits, e.g. 0x00A5) as two centred
        /// lines in the top-left cell. The header font is disposed after drawing.
        /// </summary>
        private void DrawHeader(Graphics g, objCANInputMessage msg)
        {
            string bus = (msg.CANBus == CANBus.CAN1) ? "CAN1" : "CAN2";
            string idTxt = $"0x{msg.CANID:X4}";

            int cellW = picCANMessageArea.Width / 9;
            int cellH = picCANMessageArea.Height / 9;

            // Header cell is col=0, row=0
            var rect = new RectangleF(0, 0, cellW, cellH);

            // draw a matching transparent fill
            using (var hdrFill = new SolidBrush(Color.FromArgb(80, backgroundColor)))
                g.FillRectangle(hdrFill, rect);

            using (Font headerFont = CustomFontLoader.GetCustomFont(12, FontStyle.Bold))
            using (var textBrush = new SolidBrush(textColor))
            {
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                float lineH = g.MeasureString(bus, headerFont).Height;
                float blockH = lineH * 2;
                // Vertically centres the two-line block: with a 64 px cell and 20 px lines, startY
                // = (64 - 40) / 2 = 12.
                float startY = rect.Top + (rect.Height - blockH) / 2f;
                float centerX = rect.Left + rect.Width / 2f;

                var fmt = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Near,
                    FormatFlags = StringFormatFlags.NoWrap
                };
                g.DrawString(bus, headerFont, textBrush, new PointF(centerX, startY), fmt);
                g.DrawString(idTxt, headerFont, textBrush, new PointF(centerX, startY + lineH), fmt);
            }
        }

        /// <summary>
        /// Draws a header label with a gradient from transparent to half-brightness amber plus a 7
        /// px yellow bar. For column headers (gradVertical) the gradient runs downward with the bar
        /// along the bottom; for row headers it runs rightward with the bar at the right edge.
        /// </summary>
        private void DrawHighlightBox(Graphics g, string text, float posX, float posY, float width, float height, bool gradVertical)
        {
            // Half of (255, 204, 0) is (127, 102, 0) after truncation.
            Color endColor = DarkenColor(Color.FromArgb(255, 204, 0), 0.5f);
            float barThickness = 7f;

            RectangleF gradientRect = new RectangleF();
            RectangleF barRect = new RectangleF();
            if (gradVertical)
            {
                gradientRect = new RectangleF(posX + 3f, posY, width - 15f, height);
                using (LinearGradientBrush brush = new LinearGradientBrush(gradientRect, Color.Transparent, endColor, LinearGradientMode.Vertical))
                    g.FillRectangle(brush, gradientRect);

                barRect.X = gradientRect.X;
                barRect.Width = gradientRect.Width;
                barRect.Y = gradientRect.Y + gradientRect.Height - barThickness;
                barRect.Height = barThickness;
            }
            else
            {
                gradientRect = new RectangleF(posX, posY + 3f, width, height - 15f);
                using (LinearGradientBrush brush = new LinearGradientBrush(gradientRect, Color.Transparent, endColor, LinearGradientMode.Horizontal))
                    g.FillRectangle(brush, gradientRect);

                barRect.Y = gradientRect.Top;
                barRect.Width = barThickness;
                barRect.X = gradientRect.X + gradientRect.Width - barThickness;
                barRect.Height = gradientRect.Height;
            }
            g.FillRectangle(new SolidBrush(Color.Yellow), barRect);
            if (gradVertical)
                g.DrawString(text, Font, new SolidBrush(textColor), posX + 10f, posY + height / 2f);
            else
                g.DrawString(text, Font, new SolidBrush(textColor), posX + 10f, posY + (height / 2f) - 14f);
        }

        /// <summary>
        /// Scales each colour channel by factor clamped to 0..1 and keeps alpha: 0 gives black, 1
        /// leaves the colour unchanged.
        /// </summary>
        private Color DarkenColor(Color color, float factor)
        {
            factor = Math.Max(0f, Math.Min(1f, factor));
            return Color.FromArgb(
                color.A,
                (int)(color.R * factor),
                (int)(color.G * factor),
                (int)(color.B * factor));
        }

        // Estimated malloc bytes each item costs.
        private static readonly int CAN_INPUT_MSG_BYTES = OfflineMemoryEstimator.MallocBytesPerType[PDMObjectType.CANInputMessage];
        /// <summary>
        /// The DBC selection dialog multiplies these by the ticked message and signal counts. Both
        /// are read once at type initialisation, so a type missing from MallocBytesPerType throws
        /// there.
        /// </summary>
        private static readonly int CAN_INPUT_VAR_BYTES = OfflineMemoryEstimator.MallocBytesPerType[PDMObjectType.CANInputVariable];

        /// <summary>
        /// Shows one of three views: a prompt to add a message when the working list is empty on
        /// both buses, the grid when a message is selected, or a prompt to select one.
        /// </summary>
        private void picCANMessageArea_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(backgroundColor);
            
            if (PDMCANMessages == null || PDMCANMessages.Count == 0)
            {
                Rectangle area = picCANMessageArea.ClientRectangle;
                using (var sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                using (var b = new SolidBrush(textColor))
                    e.Graphics.DrawString("Please add Message", Font, b, area, sf);
                return;
            }
            if (currentCANmessage != null)
                DrawCANMessage(e.Graphics, currentCANmessage);
            else
            {
                Rectangle area = picCANMessageArea.ClientRectangle;
                using (var sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                using (var b = new SolidBrush(textColor))
                    e.Graphics.DrawString("Select a message to begin editing", Font, b, area, sf);
            }
        }

        /// <summary>
        /// Writes the working list back in one pass. Messages with an ObjectID the repository lacks
        /// are added, and existing ones are edited only if name, byte order, extended flag, bus or
        /// variables differ. Repository messages missing from the list are removed. Example:
        /// repository {10, 11} and list {11, 12} adds 12, compares 11 and removes 10.
        /// </summary>
        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Every repository message keyed by ObjectID; ToDictionary throws if two share an
            // ObjectID.
            var effectively_deleted_message_IDs =
                PDMApplicationCoordinator.Instance.Repository
                    .GetObjectsOfType<objCANInputMessage>()
                    .ToDictionary(m => m.ObjectID);
            var edited_on_UI_message_IDs =
                new HashSet<int>(PDMCANMessages.Select(m => m.ObjectID));

            foreach (var m in PDMCANMessages)
            {
                if (!effectively_deleted_message_IDs.TryGetValue(m.ObjectID, out var repoMsg))
                {
                    // Doesn't exist, go ahead and add it
                    PDMApplicationCoordinator.Instance.AddObjectToSystem(m);
                    continue;
                }
                // The CAN ID is not among the compared fields, but each ID change in this form
                // also rebuilds Name, which is compared.
                if (m.Name != repoMsg.Name
                    || m.LittleEndian != repoMsg.LittleEndian
                    || m.IsExtended != repoMsg.IsExtended
                    || m.CANBus != repoMsg.CANBus
                    || !AreVariablesEqual(m.Variables, repoMsg.Variables))
                {
                    var before = repoMsg.Variables.Select(v => v.ObjectID).ToHashSet();
                    var after = m.Variables.Select(v => v.ObjectID).ToHashSet();
                    // IDs present before but not after: before {5, 6, 7} and after {5, 7} gives
                    // {6}, and downstream variables sourced from 6 are reset.
                    var removedVarIds = before.Except(after).ToHashSet();
                    // Exists; needs editing
                    if (removedVarIds.Count > 0)
                    {
                        foreach (var v in PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objVariable>())
                        {
                            if (removedVarIds.Contains(v.ValueSource?.SourceObjectID ?? -1))
                            {
                                v.ValueSource = new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 };
                                v.Name = "NOSOURCE";
                            }
                        }
                    }
                    PDMApplicationCoordinator.Instance.EditObjectToSystem(m);
                    // Offline, EditObjectToSystem keeps the repository's own object, and after an
                    // undo m is a copy of it, so the copy takes its place as the PDM's echo does online.
                    if (PDMApplicationCoordinator.Instance.CurrentState == WorkingOfflineState.Instance)
                        PDMApplicationCoordinator.Instance.Repository.UpdateObject(m);
                }
            }

            // Second pass: each repository message absent from the working list is removed. Its
            // variable IDs are collected before RemoveObjectFromSystem, so the unlinking below has
            // the full set.
            foreach (var repoMsg in effectively_deleted_message_IDs.Values)
            {
                if (!edited_on_UI_message_IDs.Contains(repoMsg.ObjectID))
                {
                    var deletedVarIds = repoMsg.Variables.Select(v => v.ObjectID).ToHashSet();
                    PDMApplicationCoordinator.Instance.RemoveObjectFromSystem(repoMsg);
                    foreach (var v in PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objVariable>())
                    {
                        if (deletedVarIds.Contains(v.ValueSource?.SourceObjectID ?? -1))
                        {
                            v.ValueSource = new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 };
                            v.Name = "NOSOURCE";
                        }
                    }
                }
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Compares two variable lists pairwise by position. They are equal only with the same
        /// count, start bit, length, unit and format, offset and multiplier within 0.0001, and
        /// neither side marked Changed. Two null lists are equal, one null list is not, and
        /// reordering otherwise equal variables counts as a difference.
        /// </summary>
        private bool AreVariablesEqual(List<objCANInputVariable> variables1, List<objCANInputVariable> variables2)
        {
            if (variables1 == null && variables2 == null) return true;
            if (variables1 == null || variables2 == null) return false;
            if (variables1.Count != variables2.Count) return false;

            for (int i = 0; i < variables1.Count; i++)
            {
                var v1 = variables1[i];
                var v2 = variables2[i];

                if (v1.StartBit != v2.StartBit ||
                    v1.BitLength != v2.BitLength ||
                    Math.Abs(v1.Offset - v2.Offset) > 0.0001 ||
                    Math.Abs(v1.Multiplier - v2.Multiplier) > 0.0001 ||
                    !string.Equals(v1.DisplayUnit, v2.DisplayUnit, StringComparison.Ordinal) ||
                    v1.DataFormat != v2.DataFormat ||
                    v1.Changed || v2.Changed)
                {
                    return false;
                }
            }

            return true;
        }

        private void picCANMessageArea_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Hands the selected variable to any SendVariableToUIRequested subscribers, or asks for a
        /// selection when there is none; with no subscribers nothing is raised.
        /// </summary>
        private void btnSendtoUI_Click(object sender, EventArgs e)
        {
            if (selectedVariable != null)
            {
                SendVariableToUIRequested?.Invoke(selectedVariable);
            }
            else
            {
                MessageBox.Show("Please select a variable first.");
            }
        }

        private void propertyGrid1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Imports a DBC file onto one bus. The user picks the file and bus, then ticks messages,
        /// signals and an optional ID offset. Each built message merges into the working list by
        /// CAN ID, with a replace-or-skip prompt on clashes. It ends with one undo snapshot and a
        /// summary, and exceptions are shown in a message box.
        /// </summary>
        private void importDBCFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var path = frmDbcLibraryPicker.PickFile(this, "Import DBC File");
            if (path == null) return;

            var result = MessageBox.Show("Load messages onto CAN Bus 1?\n\nClick 'Yes' for CAN1 or 'No' for CAN2.",
                                         "Select CAN Bus",
                                         MessageBoxButtons.YesNoCancel,
                                         MessageBoxIcon.Question);
            if (result == DialogResult.Cancel)
                return;
            // Yes means CAN1, No means CAN2; only Cancel aborts.
            CANBus selectedBus = (result == DialogResult.Yes) ? CANBus.CAN1 : CANBus.CAN2;

            try
            {
                List<DBCImporter.DBCMessageInfo> dbcMessages = DBCImporter.GetDBCMessageInfos(path);
                var selection = ShowDbcMessageSelectionDialog(dbcMessages, out int canIdOffset);
                if (selection == null || selection.Count == 0)
                    return;

                var undecodableSignals = new List<string>();
                // undecodableSignals collects the signals the importer reports it could not build;
                // they are listed after the summary.
                var importedMessages = DBCImporter.LoadDBCAndBuildCANInputs(path, selection, canIdOffset, null, undecodableSignals);

                // Get existing CAN IDs to check for conflicts on selected bus
                var merged = new Dictionary<int, objCANInputMessage>();
                // Known IDs on the target bus, repository first and then the working list; only
                // the first message seen per ID is kept for the conflict prompt.
                foreach (var existing in PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objCANInputMessage>())
                    if (existing.CANBus == selectedBus && !merged.ContainsKey(existing.CANID))
                        merged[existing.CANID] = existing;
                foreach (var pending in PDMCANMessages)
                    if (pending.CANBus == selectedBus && !merged.ContainsKey(pending.CANID))
                        merged[pending.CANID] = pending;

                int added = 0;
                int replaced = 0;
                int skipped = 0;

                foreach (var msg in importedMessages)
                {
                    msg.CANBus = selectedBus;
                    // Each imported message gets a fresh object ID and a name like CB1:0x1A5,
                    // replacing the name the importer gave it.
                    msg.ObjectID = PDMApplicationCoordinator.Instance.Repository.GetNextUserObjectID();
                    msg.Name = $"{(selectedBus == CANBus.CAN1 ? "CB1" : "CB2")}:0x{msg.CANID:X3}";

                    if (merged.TryGetValue(msg.CANID, out objCANInputMessage existingMsg))
                    {
                        // Conflict detected
                        var result2 = MessageBox.Show(
                            $"Conflict detected:\nCAN ID 0x{msg.CANID:X3} already exists on {selectedBus}.\n\n" +
                            $"Existing: {existingMsg.Name}\nNew (from DBC): {msg.Name}\n\nReplace existing message?",
                            "CAN ID Conflict",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning
                        );

                        // Replacing removes every working-list message on that bus with this CAN
                        // ID, which for a multiplex ID is the whole family, and then adds the
                        // imported one.
                        if (result2 == DialogResult.Yes)
                        {
                            // Remove old message
                            PDMCANMessages.RemoveAll(m => m.CANID == msg.CANID && m.CANBus == selectedBus);
                            lstboxMessages.Items.Remove(existingMsg);

                            // Add new one
                            PDMCANMessages.Add(msg);
                            lstboxMessages.Items.Add(msg);
                            // Recorded in merged so a later message in the same import with this
                            // ID also raises the prompt.
                            merged[msg.CANID] = msg;
                            replaced++;
                        }
                        else
                        {
                            skipped++;
                        }
                    }
                    else
                    {
                        // No conflict — just add
                        PDMCANMessages.Add(msg);
                        lstboxMessages.Items.Add(msg);
                        merged[msg.CANID] = msg;
                        added++;
                    }
                }

                // Pushed once after all merges; ShowCANMessagesListBox then rebuilds the list,
                // replacing the items added one by one above.
                PushUndo();
                // Refresh form
                ShowCANMessagesListBox();
                MessageBox.Show(
                    $"DBC import complete:\n" +
                    $"✅ {added} added\n" +
                    $"🔁 {replaced} replaced\n" +
                    $"⏭️ {skipped} skipped due to conflicts.",
                    "Import Summary",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information
                );

                // Lists at most 20 signal names followed by a count of the rest: 27 signals show
                // 20 names and "... and 7 more".
                if (undecodableSignals.Count > 0)
                {
                    MessageBox.Show(
                        "These signals were not imported because the PDM cannot decode them:\n\n" +
                        string.Join("\n", undecodableSignals.Take(20)) +
                        (undecodableSignals.Count > 20 ? $"\n... and {undecodableSignals.Count - 20} more" : ""),
                        "DBC Import",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to import DBC file:\n" + ex.Message, "Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Writes the whole working list, both buses, to the chosen file; exporter errors are shown
        /// in a message box, not rethrown.
        /// </summary>
        private void exportDBCFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var sfd = new SaveFileDialog())
            {
                sfd.Filter = "DBC Files (*.dbc)|*.dbc";
                sfd.Title = "Export DBC File";

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // Write the file via the exporter
                    try
                    {
                        DBCExporter.ExportMessagesToDBC(PDMCANMessages, sfd.FileName);
                        MessageBox.Show("DBC file exported successfully.", "Export Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error exporting DBC file:\n" + ex.Message, "Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        // Prefill a test message for multiplexing in the CAN input message editor
        private void PrefillTestMultiplexedMessage()
        {
            // Don’t add twice if something’s already there
            if (PDMCANMessages.Any(m => m.CANID == 0x100))
                return;

            // Create a MP base message (ID 0x100 has to match your CAN frame)
            var baseMsg = new objCANInputMessage(
                PDMApplicationCoordinator.Instance.GetNewObjectVersion(),
                0x100,
                "Test MP Base");
            // Builds a sample multiplex family on ID 0x100: a base whose Frame ID sits in bits 0
            // to 7, and frames 1 and 2 that copy that range and carry one variable each. It
            // returns early if any message on either bus already uses 0x100, and touches only the
            // working list.
            baseMsg.PartofMPMessage = true;
            baseMsg.MPSubFrameID = 0;
            baseMsg.MPFrameIDBitStart = 0;
            baseMsg.MPFrameIDBitLength = 8;   // Frame-ID lives in the low byte
            // No normal variables on the base, just FrameID
            PDMCANMessages.Add(baseMsg);

            // Frame 1: RPM (bits 8–23)
            var f1 = new objCANInputMessage(
                PDMApplicationCoordinator.Instance.GetNewObjectVersion(),
                0x100,
                "Test MP Frame 1");
            f1.PartofMPMessage = true;
            f1.MPSubFrameID = 1;
            f1.MPFrameIDBitStart = baseMsg.MPFrameIDBitStart;
            f1.MPFrameIDBitLength = baseMsg.MPFrameIDBitLength;
            f1.Variables.Add(new objCANInputVariable(
                PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                Name = "RPM",
                StartBit = 8,
                BitLength = 16
            });
            PDMCANMessages.Add(f1);

            // Frame 2: Throttle (bits 16–23)
            var f2 = new objCANInputMessage(
                PDMApplicationCoordinator.Instance.GetNewObjectVersion(),
                0x100,
                "Test MP Frame 2");
            f2.PartofMPMessage = true;
            f2.MPSubFrameID = 2;
            f2.MPFrameIDBitStart = baseMsg.MPFrameIDBitStart;
            f2.MPFrameIDBitLength = baseMsg.MPFrameIDBitLength;
            f2.Variables.Add(new objCANInputVariable(
                PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                Name = "Throttle",
                StartBit = 16,
                BitLength = 8
            });
            PDMCANMessages.Add(f2);

            // Refresh your UI against PDMCANMessages
            ShowCANMessagesListBox();
        }

        /// <summary>
        /// Adds a sub-frame to the selected multiplex base. It proposes the lowest unused frame
        /// number and rejects zero, negatives, non-numbers and duplicates. The frame copies the
        /// base's ID, bus, Frame-ID range, extended flag and byte order.
        /// </summary>
        private void btnAddFrame_Click(object sender, EventArgs e)
        {
            // Must be a multiplex BASE (ID=0) to add frames
            objCANInputMessage baseMsg = null;
            var sel = lstboxMessages.SelectedItem;
            if (sel is IndentedListItem wrapper)
                baseMsg = wrapper.Message;
            else if (sel is objCANInputMessage plain)
                baseMsg = plain;

            // But we want this to be the base container of our MUX sub components
            if (baseMsg == null ||
                !baseMsg.PartofMPMessage ||
                baseMsg.MPSubFrameID != 0)
            {
                MessageBox.Show(
                    "Please select the Base (Frame ID = 0) of a multiplexed message before adding a frame.",
                    "Invalid Selection",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // Gather taken IDs for THIS message on THIS bus
            var usedIds = PDMCANMessages
                .Where(m => m.CANBus == baseMsg.CANBus
                         && m.CANID == baseMsg.CANID
                         && m.PartofMPMessage
                         && m.MPSubFrameID > 0)
                .Select(m => m.MPSubFrameID)
                .ToHashSet();

            // propose the lowest free id >= 1
            int defaultId = Enumerable.Range(1, 255).FirstOrDefault(i => !usedIds.Contains(i));

            // defaultId is the lowest of 1..255 not in use: with frames {1, 2, 4} it is 3. If all
            // 255 are taken, FirstOrDefault yields 0, which the check below rejects unless another
            // number is typed.
            string inp = Microsoft.VisualBasic.Interaction.InputBox(
                "Enter new Frame ID (integer > 0):",
                "Add Multiplex Frame",
                defaultId.ToString(),
                -1, -1);

            // Cancel returns an empty string, which fails TryParse and shows this warning.
            if (!int.TryParse(inp, out int newFrameID) || newFrameID <= 0)
            {
                MessageBox.Show("Frame ID must be a positive integer.", "Invalid Frame ID", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (usedIds.Contains(newFrameID))
            {
                MessageBox.Show($"Frame ID {newFrameID} is already in use for {baseMsg.CANBus}:0x{baseMsg.CANID:X3}.", "Duplicate Frame ID", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // create the new sub-frame message
            PushUndo();
            // The name follows bus:0xID:Frame n, the same pattern btnChangeCANID_Click uses when
            // renaming sub-frames, e.g. CB1:0x100:Frame 3.
            var frame = new objCANInputMessage(
                PDMApplicationCoordinator.Instance.GetNewObjectVersion(),
                baseMsg.CANID,
                $"{(baseMsg.CANBus == CANBus.CAN1 ? "CB1" : "CB2")}:0x{baseMsg.CANID:X3}:Frame {newFrameID}"
            )
            {
                PartofMPMessage = true,
                MPSubFrameID = newFrameID,
                CANBus = baseMsg.CANBus,               // CB1 / CB2
                MPFrameIDBitStart = baseMsg.MPFrameIDBitStart,
                MPFrameIDBitLength = baseMsg.MPFrameIDBitLength,
                IsExtended = baseMsg.IsExtended,           // inherit bus type
                LittleEndian = baseMsg.LittleEndian        // inherit byte order
            };
            PDMCANMessages.Add(frame);

            // Searches the current entries for the new frame; ShowCANMessagesListBox then rebuilds
            // the list and keeps the previous selection when it is still on the bus.
            for (int i = 0; i < lstboxMessages.Items.Count; i++)
            {
                var it = lstboxMessages.Items[i];
                if (it is IndentedListItem w && w.Message == frame)
                {
                    lstboxMessages.SelectedIndex = i;
                    break;
                }
                else if (it is objCANInputMessage plainMsg && plainMsg == frame)
                {
                    lstboxMessages.SelectedIndex = i;
                    break;
                }
            }

            // Re‐populate the ListBox
            ShowCANMessagesListBox();
            // Redraw so the grid picks up currentCANmessage changes
            picCANMessageArea.Invalidate();
        }

        /// <summary>
        /// Creates a multiplex base (Frame 0) on the bus in view after asking for the ID, the
        /// Frame-ID start bit and its length. An existing base with that ID offers to add a
        /// sub-frame to it instead, and a plain message with that ID blocks creation.
        /// </summary>
        private void btnCreateMPMessage_Click(object sender, EventArgs e)
        {
            string input = Microsoft.VisualBasic.Interaction.InputBox(
                               "Enter new Base CAN ID (hex). Standard up to 7FF, extended up to 1FFFFFFF. '0x' prefix optional.",
                               "New Multiplex Base Message",
                               "100",
                               -1, -1);

            // Try to parse the ID
            if (string.IsNullOrWhiteSpace(input) || !CANIDParser.TryParse(input, out int newCanID))
            {
                MessageBox.Show("Invalid CAN ID entered (must be 0 to 1FFFFFFF).", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Identify selected bus
            CANBus chosenBus = radViewCANBus1.Checked
                                ? CANBus.CAN1
                                : CANBus.CAN2;

            // Detect an existing MUX base with this CAN ID on this bus
            var existingBase = PDMCANMessages.FirstOrDefault(m =>
                m.CANID == newCanID &&
                m.CANBus == chosenBus &&
                m.PartofMPMessage &&
                m.MPSubFrameID == 0);    // only base message

            if (existingBase != null)
            {
                var resp = MessageBox.Show($"A multiplexed base message with ID 0x{newCanID:X3} already exists on {(chosenBus == CANBus.CAN1 ? "CAN1" : "CAN2")}.\n\nWould you like to add a new sub-frame to it?", "Base Already Exists", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (resp == DialogResult.Yes)
                {
                    // Select it in the ListBox
                    for (int i = 0; i < lstboxMessages.Items.Count; i++)
                    {
                        var it = lstboxMessages.Items[i];
                        if (it is IndentedListItem w && ReferenceEquals(w.Message, existingBase) ||
                            it is objCANInputMessage m && ReferenceEquals(m, existingBase))
                        {
                            // btnAddFrame_Click reads SelectedItem, so the existing base is
                            // selected first.
                            lstboxMessages.SelectedIndex = i;
                            break;
                        }
                    }
                    // Now re-use your Add-Frame logic:
                    btnAddFrame_Click(sender, e);
                }

                return;  // either way, don't create a second base
            }
            // No base exists: but if there's a non-MUX message with same ID on same bus, warn
            if (PDMCANMessages.Any(m =>
                    m.CANID == newCanID &&
                    m.CANBus == chosenBus &&
                    !m.PartofMPMessage))
            {
                MessageBox.Show($"A non-multiplexed message with ID 0x{newCanID:X3} already exists on {(chosenBus == CANBus.CAN1 ? "CAN1" : "CAN2")}.\n" + $"Delete it first if you want to create a multiplexed message with this ID.",
                                "Error",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return;
            }

            // Prompt for Frame-ID start/length
            if (!int.TryParse(Microsoft.VisualBasic.Interaction.InputBox("Enter the Frame-ID bit start (0–63):",
                                                                    "Multiplex Frame ID Start",
                                                                    "0", -1, -1), out int fidStart)
                || fidStart < 0 || fidStart > 63)
            {
                MessageBox.Show("Frame-ID start must be an integer between 0 and 63.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning); return;
            }
            // Start and length together must fit 64 bits: start 56 with length 8 is accepted (ends
            // at bit 63), while start 60 with length 8 is rejected.
            if (!int.TryParse(Microsoft.VisualBasic.Interaction.InputBox("Enter the Frame-ID bit length (1–64):",
                                                                    "Multiplex Frame ID Length",
                                                                    "8", -1, -1), out int fidLength)
                || fidLength < 1 || fidLength > 64 || (fidStart + fidLength > 64))
            {
                MessageBox.Show("Invalid bit length. Ensure 1 ≤ length ≤ 64 and start+length ≤ 64.",
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Create that identifier message
            bool isExt = newCanID > 2047;
            // The base name carries a Frame 0 suffix, e.g. CB1:0x100 Frame 0, and the extended
            // flag follows the same 2047 threshold as the other create paths.
            var msg = new objCANInputMessage(PDMApplicationCoordinator.Instance.GetNewObjectVersion(), newCanID, $"{(chosenBus == CANBus.CAN1 ? "CB1" : "CB2")}:0x{newCanID:X3} Frame 0")
            {
                PartofMPMessage = true,
                MPSubFrameID = 0,
                MPFrameIDBitStart = fidStart,
                MPFrameIDBitLength = fidLength,
                CANBus = chosenBus,
                IsExtended = isExt
            };
            suppressSelectionChanged = true;
            try { chkExtended.Checked = isExt; }
            finally { suppressSelectionChanged = false; }


            PDMCANMessages.Add(msg);
            PushUndo();
            ShowCANMessagesListBox();
            lstboxMessages.SelectedItem = msg;   // Select the newly created base
        }



        /// <summary>
        /// Only this radio button is wired, but its CheckedChanged fires both when it is checked
        /// and when choosing CAN2 clears it, so one handler covers both switches.
        /// </summary>
        private void radViewCANBus1_CheckedChanged_1(object sender, EventArgs e)
        {
            // Show only the listbox items for that bus
            ShowCANMessagesListBox();

            // Force a redraw of the grid so it picks up the new “active” bus
            picCANMessageArea.Invalidate();
        }

        /// <summary>
        /// Pops up a checklist of every CAN message in the chosen DBC, with each message's
        /// signals nested underneath. Returns a map of {message ID -> selected signal names}
        /// for everything the user ticked, or null if they cancelled. The returned IDs are gross DBC values
        /// (i.e., actual as-read); apply offsets by running the result through
        /// DBCImporter.LoadDBCAndBuildCANInputs()
        /// </summary>
        private Dictionary<uint, HashSet<string>> ShowDbcMessageSelectionDialog(
        List<DBCImporter.DBCMessageInfo> messages,
        out int canIdOffset)
        {
            canIdOffset = 0;

            if (messages == null || messages.Count == 0)
            {
                MessageBox.Show("No CAN messages were found in this DBC file.",
                                "Nothing to import", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }

            // Sorted by ID and then name so the tree lists messages in ID order.
            var sorted = messages.OrderBy(m => m.ID).ThenBy(m => m.Name).ToList();

            using var dlg = new Form
            {
                Text = "Select CAN Input Messages and Signals to Import",
                StartPosition = FormStartPosition.CenterParent,
                MinimizeBox = false,
                MaximizeBox = false,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                Width = 720,
                Height = 620
            };

            var lblHint = new Label
            {
                AutoSize = false,
                Text = "Tick the CAN messages and signals you want to import from this DBC:",
                Left = 12,
                Top = 12,
                Width = dlg.ClientSize.Width - 24,
                Height = 22,
            };
            // The tree starts below the hint and offset row, and the bottom button row sits 60 px
            // above the client bottom.
            const int treeTop = 72;
            const int bottomRow = 60;

            // Holley offset: optional checkbox + serial number that shifts every CAN ID imported below
            var chkHolley = new CheckBox
            {
                AutoSize = false,
                Text = "Holley EFI ECU — apply device serial number to CAN IDs",
                Left = 12,
                Top = 40,
                Width = 360,
                Height = 24
            };
            var lblSerial = new Label
            {
                AutoSize = false,
                Text = "Serial #:",
                TextAlign = ContentAlignment.MiddleLeft,
                Left = chkHolley.Right + 8,
                Top = 40,
                Width = 56,
                Height = 24
            };
            var txtSerial = new TextBox
            {
                Left = lblSerial.Right + 4,
                Top = 41,
                Width = 120,
                Enabled = false
            };
            var btnPreview = new Button
            {
                Text = "Preview IDs",
                Left = txtSerial.Right + 8,
                Top = 39,
                Width = 90,
                Height = 26,
                Enabled = false
            };

            var tv = new TreeView
            {
                CheckBoxes = true,
                Left = 12,
                Top = treeTop,
                Width = dlg.ClientSize.Width - 24,
                Height = dlg.ClientSize.Height - (treeTop + 100),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                ShowLines = true,
                ShowPlusMinus = true,
                ShowRootLines = true
            };

            // Every message and signal starts ticked, so pressing Import without changes takes the
            // whole file.
            foreach (var dbcMsg in sorted)
            {
                var msgNode = new TreeNode(dbcMsg.ToString())
                {
                    Tag = dbcMsg,
                    Checked = true
                };

                foreach (var sig in dbcMsg.Signals)
                {
                    var sigNode = new TreeNode(sig.ToString())
                    {
                        Tag = sig,
                        Checked = true
                    };
                    msgNode.Nodes.Add(sigNode);
                }

                tv.Nodes.Add(msgNode);
            }

            // Preview only rewrites node labels; the offset actually applied is read again when
            // Import is pressed.
            btnPreview.Click += (s, e) => RefreshTreeCanIds();
            // The serial box and Preview are usable only while the offset checkbox is ticked;
            // unticking redraws the labels with the raw IDs.
            chkHolley.CheckedChanged += (s, e) =>
            {
                txtSerial.Enabled = chkHolley.Checked;
                btnPreview.Enabled = chkHolley.Checked;
                if (chkHolley.Checked) txtSerial.Focus();
                else RefreshTreeCanIds();
            };

            var lblEstimate = new Label
            {
                AutoSize = false,
                Left = 12,
                Top = dlg.ClientSize.Height - bottomRow - 30,
                Width = dlg.ClientSize.Width - 24,
                Height = 22,
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                ForeColor = SystemColors.GrayText
            };

            var btnAll = new Button { Text = "Select All", Left = 12, Top = dlg.ClientSize.Height - bottomRow, Width = 100, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            var btnNone = new Button { Text = "Select None", Left = btnAll.Right + 8, Top = btnAll.Top, Width = 110, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            var btnOk = new Button { Text = "Import", Width = 110, Height = 28, Left = dlg.ClientSize.Width - (110 * 2) - 20, Top = btnAll.Top, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            var btnCancel = new Button { Text = "Cancel", Width = 110, Height = 28, Left = dlg.ClientSize.Width - 110 - 12, Top = btnAll.Top, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, DialogResult = DialogResult.Cancel };

            dlg.Controls.Add(lblHint);
            dlg.Controls.Add(chkHolley);
            dlg.Controls.Add(lblSerial);
            dlg.Controls.Add(txtSerial);
            dlg.Controls.Add(btnPreview);
            dlg.Controls.Add(tv);
            dlg.Controls.Add(lblEstimate);
            dlg.Controls.Add(btnAll);
            dlg.Controls.Add(btnNone);
            dlg.Controls.Add(btnOk);
            dlg.Controls.Add(btnCancel);
            dlg.AcceptButton = btnOk;
            dlg.CancelButton = btnCancel;

            tv.ExpandAll();

            var coordinator = PDMApplicationCoordinator.Instance;
            var deviceInfo = coordinator.Repository.DeviceInfo;
            // Offline, current use is estimated from every repository object; online it comes from
            // the device's reported percentage, e.g. 40% of 200000 bytes gives 80000.
            bool isOffline = coordinator.CurrentState is WorkingOfflineState;
            long totalMalloc = deviceInfo?.TotalMallocMemory ?? 0;
            if (totalMalloc == 0)
                totalMalloc = DEFAULT_TOTAL_MALLOC_MEMORY;

            long currentMallocUsed;
            if (isOffline)
            {
                currentMallocUsed = OfflineMemoryEstimator.EstimateMallocBytes(coordinator.Repository.GetAll());
            }
            else
            {
                double percMallocUsed = deviceInfo?.PercUsedMallocMemory ?? 0;
                currentMallocUsed = totalMalloc > 0
                    ? (long)Math.Round(totalMalloc * (percMallocUsed / 100.0))
                    : 0L;
            }
            // Shared by the handlers below: suppressRecursion stops AfterCheck re-entering while
            // code sets Checked, and holleyOffset carries the validated offset out of the Import
            // click.
            bool suppressRecursion = false;
            double lastAvailablePerc = 100.0;
            bool lastBelowHardLimit = false;
            int holleyOffset = 0;

            // Counts a message only when at least one of its signals is ticked, then adds the
            // per-type byte costs to current use. With 131072 total and 125000 projected, (6072 /
            // 131072) * 100 is about 4.6%: red (below 10) and blocking Import (below 5). Negative
            // results show as 0.
            void RecountAndUpdate()
            {
                int checkedMessages = 0;
                int checkedSignals = 0;
                foreach (TreeNode msgNode in tv.Nodes)
                {
                    int checkedHere = 0;
                    foreach (TreeNode sigNode in msgNode.Nodes)
                        if (sigNode.Checked) checkedHere++;

                    if (checkedHere > 0)
                    {
                        checkedMessages++;
                        checkedSignals += checkedHere;
                    }
                }

                long addedBytes =
                    (long)checkedMessages * CAN_INPUT_MSG_BYTES +
                    (long)checkedSignals * CAN_INPUT_VAR_BYTES;

                long projectedMalloc = currentMallocUsed + addedBytes;
                double availablePerc = ((totalMalloc - projectedMalloc) / (double)totalMalloc) * 100.0;
                if (availablePerc < 0) availablePerc = 0;

                lastAvailablePerc = availablePerc;
                lastBelowHardLimit = availablePerc < 5;

                lblEstimate.Text = $"Adding these objects will leave {availablePerc:F1}% of memory available.";
                lblEstimate.ForeColor = availablePerc < 10 ? Color.Red : SystemColors.GrayText;
            }
            // Relabels message nodes with the offset ORed, not added, into the ID: serial 5 turns
            // 0x400 into 0x405. The serial is masked with 0x7FF, and an empty or invalid serial
            // previews with no offset.
            void RefreshTreeCanIds()
            {
                int offset = 0;
                if (chkHolley.Checked && int.TryParse(txtSerial.Text.Trim(), out int serialNumber) && serialNumber >= 0)
                    offset = serialNumber & 0x7FF;

                foreach (TreeNode msgNode in tv.Nodes)
                {
                    if (msgNode.Tag is not DBCImporter.DBCMessageInfo dbcMsg) continue;
                    uint adj = dbcMsg.ID | (uint)offset;
                    msgNode.Text = $"0x{adj:X3} ({adj}) - {dbcMsg.Name}  [{dbcMsg.SignalCount} signals]";
                }
            }

            // Ticking a message ticks or clears all its signals, and ticking a signal checks its
            // message if any sibling is ticked. Setting Checked inside the handler raises
            // AfterCheck again, which suppressRecursion turns into an early return.
            tv.AfterCheck += (s, e) =>
            {
                if (suppressRecursion) return;
                suppressRecursion = true;
                try
                {
                    if (e.Node.Tag is DBCImporter.DBCMessageInfo)
                    {
                        // Parent toggled -> cascade to all child signals
                        foreach (TreeNode child in e.Node.Nodes)
                            child.Checked = e.Node.Checked;
                    }
                    else if (e.Node.Tag is DBCImporter.DBCSignalInfo && e.Node.Parent != null)
                    {
                        // Child toggled -> parent shows checked if ANY sibling is checked
                        bool anyChecked = false;
                        foreach (TreeNode sibling in e.Node.Parent.Nodes)
                            if (sibling.Checked) { anyChecked = true; break; }
                        e.Node.Parent.Checked = anyChecked;
                    }

                    RecountAndUpdate();
                }
                finally
                {
                    suppressRecursion = false;
                }
            };

            // Our click-to-toggle (internal method)
            tv.NodeMouseDoubleClick += (s, e) => { e.Node.Checked = !e.Node.Checked; };

            // Sets every node with the flag up so no per-node recount runs; one recount follows.
            btnAll.Click += (s, e) =>
            {
                suppressRecursion = true;
                foreach (TreeNode msgNode in tv.Nodes)
                {
                    msgNode.Checked = true;
                    foreach (TreeNode sigNode in msgNode.Nodes)
                        sigNode.Checked = true;
                }
                suppressRecursion = false;
                RecountAndUpdate();
            };

            btnNone.Click += (s, e) =>
            {
                suppressRecursion = true;
                foreach (TreeNode msgNode in tv.Nodes)
                {
                    msgNode.Checked = false;
                    foreach (TreeNode sigNode in msgNode.Nodes)
                        sigNode.Checked = false;
                }
                suppressRecursion = false;
                RecountAndUpdate();
            };


            // Refuses to close while the last estimate left under 5% free, or when the offset box
            // is ticked but the serial is not a non-negative whole number. The masked serial
            // becomes the offset returned through canIdOffset.
            btnOk.Click += (s, e) =>
            {
                if (lastBelowHardLimit)
                {
                    MessageBox.Show("Adding these objects would leave less than 5% of memory available.\r\n\r\nPlease remove some messages or signals before importing.",
                                    "Not enough memory remaining",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                    return;
                }

                if (chkHolley.Checked)
                {
                    if (!int.TryParse(txtSerial.Text.Trim(), out int serialNumber) || serialNumber < 0)
                    {
                        MessageBox.Show("Please enter a valid Holley ECU serial number (a positive whole number, in decimal) as printed on the back of the ECU.",
                                        "Invalid serial number",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                        return;
                    }
                    holleyOffset = serialNumber & 0x7FF;
                }
                else
                {
                    holleyOffset = 0;
                }

                dlg.DialogResult = DialogResult.OK;
                dlg.Close();
            };

            // Fills the estimate label before the dialog is shown.
            RecountAndUpdate(); // Initial going-in update

            if (dlg.ShowDialog(this) != DialogResult.OK)
                return null;

            canIdOffset = holleyOffset;

            // Collect what ends up checked
            var result = new Dictionary<uint, HashSet<string>>();
            // Only messages with at least one ticked signal are returned, keyed by raw DBC ID, so
            // a message with no signals never appears. Nothing ticked returns null, which the
            // caller treats like cancel.
            foreach (TreeNode msgNode in tv.Nodes)
            {
                if (msgNode.Tag is not DBCImporter.DBCMessageInfo dbcMsg) continue;

                var checkedNames = new HashSet<string>();
                foreach (TreeNode sigNode in msgNode.Nodes)
                {
                    if (sigNode.Checked && sigNode.Tag is DBCImporter.DBCSignalInfo sig)
                        checkedNames.Add(sig.Name);
                }

                if (checkedNames.Count > 0)
                    result[dbcMsg.ID] = checkedNames;
            }

            return result.Count > 0 ? result : null;
        }

        // List entry that shows a message with a text prefix (e.g. indentation)
        private class IndentedListItem
        {
            public objCANInputMessage Message { get; }
            public string Prefix { get; }

            public IndentedListItem(objCANInputMessage msg, string prefix)
            {
                Message = msg;
                Prefix = prefix;
            }

            /// <summary>
            /// Concatenating a null Message gives just the prefix, so the row never throws on a
            /// missing message.
            /// </summary>
            public override string ToString() => Prefix + Message?.ToString();
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. CAN1 starts checked, chkExtended starts disabled with AutoCheck off so
        /// only code sets it, and Send to Visual Designer stays disabled until a variable is
        /// clicked. The grid's paint and mouse events are wired to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            grpMsgSettings = new GroupBox();
            lblCANMessageID = new Label();
            btnChangeCANID = new Button();
            chkExtended = new CheckBox();
            chkLittleEnd = new CheckBox();
            label1 = new Label();
            btnFinish = new Button();
            lstboxMessages = new ListBox();
            btnAddMessage = new Button();
            picCANMessageArea = new PictureBox();
            propertyGrid1 = new PropertyGrid();
            menuStrip1 = new MenuStrip();
            importDBCFileToolStripMenuItem = new ToolStripMenuItem();
            exportDBCFileToolStripMenuItem = new ToolStripMenuItem();
            btnDeleteMessage = new Button();
            btnSendtoUI = new Button();
            btnCancel = new Button();
            btnAddFrame = new Button();
            btnCreateMPMessage = new Button();
            radViewCANBUS2 = new RadioButton();
            radViewCANBus1 = new RadioButton();
            grpMsgSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picCANMessageArea).BeginInit();
            menuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // grpMsgSettings
            // 
            grpMsgSettings.Controls.Add(lblCANMessageID);
            grpMsgSettings.Controls.Add(btnChangeCANID);
            grpMsgSettings.Controls.Add(chkExtended);
            grpMsgSettings.Controls.Add(chkLittleEnd);
            grpMsgSettings.Controls.Add(label1);
            grpMsgSettings.ForeColor = Color.Black;
            grpMsgSettings.Location = new Point(735, 31);
            grpMsgSettings.Name = "grpMsgSettings";
            grpMsgSettings.Size = new Size(258, 74);
            grpMsgSettings.TabIndex = 0;
            grpMsgSettings.TabStop = false;
            grpMsgSettings.Text = "Message Settings";
            // 
            // lblCANMessageID
            // 
            lblCANMessageID.AutoSize = true;
            lblCANMessageID.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            lblCANMessageID.Location = new Point(78, 19);
            lblCANMessageID.Name = "lblCANMessageID";
            lblCANMessageID.Size = new Size(28, 15);
            lblCANMessageID.TabIndex = 5;
            lblCANMessageID.Text = "000";
            // 
            // btnChangeCANID
            // 
            btnChangeCANID.Location = new Point(177, 15);
            btnChangeCANID.Name = "btnChangeCANID";
            btnChangeCANID.Size = new Size(75, 23);
            btnChangeCANID.TabIndex = 6;
            btnChangeCANID.Text = "Change";
            btnChangeCANID.UseVisualStyleBackColor = true;
            btnChangeCANID.Click += btnChangeCANID_Click;
            // 
            // chkExtended
            // 
            chkExtended.AutoSize = true;
            chkExtended.AutoCheck = false;
            chkExtended.Enabled = false;
            chkExtended.Location = new Point(163, 44);
            chkExtended.Name = "chkExtended";
            chkExtended.Size = new Size(89, 19);
            chkExtended.TabIndex = 3;
            chkExtended.Text = "Extended ID";
            chkExtended.UseVisualStyleBackColor = true;
            // 
            // chkLittleEnd
            // 
            chkLittleEnd.AutoSize = true;
            chkLittleEnd.Location = new Point(15, 44);
            chkLittleEnd.Name = "chkLittleEnd";
            chkLittleEnd.Size = new Size(91, 19);
            chkLittleEnd.TabIndex = 2;
            chkLittleEnd.Text = "Little Endian";
            chkLittleEnd.UseVisualStyleBackColor = true;
            chkLittleEnd.CheckedChanged += chkLittleEnd_CheckedChanged;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(15, 19);
            label1.Name = "label1";
            label1.Size = new Size(64, 15);
            label1.TabIndex = 0;
            label1.Text = "CAN ID: 0x";
            // 
            // btnFinish
            // 
            btnFinish.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnFinish.Location = new Point(734, 469);
            btnFinish.Name = "btnFinish";
            btnFinish.Size = new Size(131, 36);
            btnFinish.TabIndex = 1;
            btnFinish.Text = "Save + Close";
            btnFinish.UseVisualStyleBackColor = true;
            btnFinish.Click += btnFinish_Click;
            // 
            // lstboxMessages
            // 
            lstboxMessages.FormattingEnabled = true;
            lstboxMessages.ItemHeight = 15;
            lstboxMessages.Location = new Point(735, 138);
            lstboxMessages.Name = "lstboxMessages";
            lstboxMessages.Size = new Size(258, 229);
            lstboxMessages.TabIndex = 2;
            lstboxMessages.SelectedIndexChanged += lstboxMessages_SelectedIndexChanged;
            lstboxMessages.MouseDown += lstboxMessages_MouseDown;
            // 
            // btnAddMessage
            // 
            btnAddMessage.Location = new Point(735, 376);
            btnAddMessage.Name = "btnAddMessage";
            btnAddMessage.Size = new Size(78, 46);
            btnAddMessage.TabIndex = 3;
            btnAddMessage.Text = "Add Message";
            btnAddMessage.UseVisualStyleBackColor = true;
            btnAddMessage.Click += btnAddMessage_Click;
            // 
            // picCANMessageArea
            // 
            picCANMessageArea.BackColor = Color.Silver;
            picCANMessageArea.BorderStyle = BorderStyle.Fixed3D;
            picCANMessageArea.Location = new Point(12, 31);
            picCANMessageArea.Name = "picCANMessageArea";
            picCANMessageArea.Size = new Size(505, 474);
            picCANMessageArea.TabIndex = 5;
            picCANMessageArea.TabStop = false;
            picCANMessageArea.Click += picCANMessageArea_Click;
            picCANMessageArea.Paint += picCANMessageArea_Paint;
            picCANMessageArea.MouseClick += picCANMessageArea_MouseClick;
            picCANMessageArea.MouseDown += picCANMessageArea_MouseDown;
            picCANMessageArea.MouseMove += picCANMessageArea_MouseMove;
            picCANMessageArea.MouseUp += picCANMessageArea_MouseUp;
            // 
            // propertyGrid1
            // 
            propertyGrid1.Location = new Point(523, 31);
            propertyGrid1.Name = "propertyGrid1";
            propertyGrid1.Size = new Size(205, 432);
            propertyGrid1.TabIndex = 6;
            propertyGrid1.PropertyValueChanged += propertyGrid1_PropertyValueChanged;
            propertyGrid1.Click += propertyGrid1_Click;
            // 
            // menuStrip1
            // 
            menuStrip1.Items.AddRange(new ToolStripItem[] { importDBCFileToolStripMenuItem, exportDBCFileToolStripMenuItem });
            menuStrip1.Location = new Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size(1002, 24);
            menuStrip1.TabIndex = 7;
            menuStrip1.Text = "menuStrip1";
            // 
            // importDBCFileToolStripMenuItem
            // 
            importDBCFileToolStripMenuItem.Name = "importDBCFileToolStripMenuItem";
            importDBCFileToolStripMenuItem.Size = new Size(102, 20);
            importDBCFileToolStripMenuItem.Text = "&Import DBC File";
            importDBCFileToolStripMenuItem.Click += importDBCFileToolStripMenuItem_Click;
            // 
            // exportDBCFileToolStripMenuItem
            // 
            exportDBCFileToolStripMenuItem.Name = "exportDBCFileToolStripMenuItem";
            exportDBCFileToolStripMenuItem.Size = new Size(100, 20);
            exportDBCFileToolStripMenuItem.Text = "&Export DBC File";
            exportDBCFileToolStripMenuItem.Click += exportDBCFileToolStripMenuItem_Click;
            // 
            // btnDeleteMessage
            // 
            btnDeleteMessage.Location = new Point(735, 428);
            btnDeleteMessage.Name = "btnDeleteMessage";
            btnDeleteMessage.Size = new Size(257, 35);
            btnDeleteMessage.TabIndex = 8;
            btnDeleteMessage.Text = "Delete Message / Frame";
            btnDeleteMessage.UseVisualStyleBackColor = true;
            btnDeleteMessage.Click += btnDeleteMessage_Click_1;
            // 
            // btnSendtoUI
            // 
            btnSendtoUI.Enabled = false;
            btnSendtoUI.Location = new Point(523, 469);
            btnSendtoUI.Name = "btnSendtoUI";
            btnSendtoUI.Size = new Size(205, 36);
            btnSendtoUI.TabIndex = 9;
            btnSendtoUI.Text = ">> Send to Visual Designer";
            btnSendtoUI.TextAlign = ContentAlignment.MiddleLeft;
            btnSendtoUI.UseVisualStyleBackColor = true;
            btnSendtoUI.Click += btnSendtoUI_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Location = new Point(871, 469);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(119, 36);
            btnCancel.TabIndex = 1;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnAddFrame
            // 
            btnAddFrame.Location = new Point(927, 376);
            btnAddFrame.Name = "btnAddFrame";
            btnAddFrame.Size = new Size(65, 46);
            btnAddFrame.TabIndex = 11;
            btnAddFrame.Text = "Add Frame";
            btnAddFrame.UseVisualStyleBackColor = true;
            btnAddFrame.Click += btnAddFrame_Click;
            // 
            // btnCreateMPMessage
            // 
            btnCreateMPMessage.Location = new Point(819, 376);
            btnCreateMPMessage.Name = "btnCreateMPMessage";
            btnCreateMPMessage.Size = new Size(102, 46);
            btnCreateMPMessage.TabIndex = 13;
            btnCreateMPMessage.Text = "Add Multiplex Message";
            btnCreateMPMessage.UseVisualStyleBackColor = true;
            btnCreateMPMessage.Click += btnCreateMPMessage_Click;
            // 
            // radViewCANBUS2
            // 
            radViewCANBUS2.AutoSize = true;
            radViewCANBUS2.Location = new Point(819, 111);
            radViewCANBUS2.Name = "radViewCANBUS2";
            radViewCANBUS2.Size = new Size(78, 19);
            radViewCANBUS2.TabIndex = 4;
            radViewCANBUS2.Text = "CANBus 2";
            radViewCANBUS2.UseVisualStyleBackColor = true;
            // 
            // radViewCANBus1
            // 
            radViewCANBus1.AutoSize = true;
            radViewCANBus1.Checked = true;
            radViewCANBus1.Location = new Point(735, 111);
            radViewCANBus1.Name = "radViewCANBus1";
            radViewCANBus1.Size = new Size(78, 19);
            radViewCANBus1.TabIndex = 4;
            radViewCANBus1.TabStop = true;
            radViewCANBus1.Text = "CANBus 1";
            radViewCANBus1.UseVisualStyleBackColor = true;
            radViewCANBus1.CheckedChanged += radViewCANBus1_CheckedChanged_1;
            // 
            // frmWizCANInput
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(1002, 512);
            Controls.Add(btnCreateMPMessage);
            Controls.Add(btnAddFrame);
            Controls.Add(radViewCANBus1);
            Controls.Add(radViewCANBUS2);
            Controls.Add(btnSendtoUI);
            Controls.Add(btnDeleteMessage);
            Controls.Add(propertyGrid1);
            Controls.Add(picCANMessageArea);
            Controls.Add(btnAddMessage);
            Controls.Add(lstboxMessages);
            Controls.Add(btnCancel);
            Controls.Add(btnFinish);
            Controls.Add(grpMsgSettings);
            Controls.Add(menuStrip1);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MainMenuStrip = menuStrip1;
            MinimumSize = new Size(1002, 512);
            Name = "frmWizCANInput";
            StartPosition = FormStartPosition.CenterParent;
            Text = "CAN Inputs Manager";
            Load += frmWizCANInput_Load;
            KeyDown += frmWizCANInput_KeyDown;
            grpMsgSettings.ResumeLayout(false);
            grpMsgSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)picCANMessageArea).EndInit();
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        private GroupBox grpMsgSettings;
        private Label label1;
        private Button btnFinish;
        private ListBox lstboxMessages;
        private Button btnAddMessage;
        private CheckBox chkExtended;
        private CheckBox chkLittleEnd;
        private RadioButton radioCAN2;
        private RadioButton radioCAN1;
        private PictureBox picCANMessageArea;
        private PropertyGrid propertyGrid1;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem importDBCFileToolStripMenuItem;
        private Button btnDeleteMessage;
        private Button btnSendtoUI;
        private Label lblCANMessageID;
        private Button btnChangeCANID;
        private Button btnCancel;
        private ToolStripMenuItem exportDBCFileToolStripMenuItem;
        private Button btnAddFrame;
        private Button btnCreateMPMessage;
        private RadioButton radioButton1;
        /// <summary>
        /// Both bus radios are added to the form itself, so checking one clears the other.
        /// </summary>
        private RadioButton radViewCANBUS2;
        private RadioButton radViewCANBus1;
    }
}
