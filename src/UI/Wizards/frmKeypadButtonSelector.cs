/*
 * Modal dialog that lets the user pick one button on one CAN keypad from the project repository,
 * optionally with an output link ID. The constructor builds the controls, shows or hides the
 * output combo, then loads keypads. Choosing a keypad clears the button choice and repaints the
 * preview, which is drawn by VisualisorKeyPadThumbNail. Clicks on the preview are hit-tested
 * against a grid computed here to set SelectedButton. OK copies the output choice into
 * SelectedOutputLinkID and closes with DialogResult.OK, after which callers read SelectedKeypad,
 * SelectedButton and SelectedOutputLinkID.
 */
using EVLAZA.PDMObjects;
using EVLAZA.UI.VisualElements;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EVLAZA.UI.Wizards
{
    public class frmKeypadButtonSelector : Form
    {
        private ComboBox cmbKeypads;
        private PictureBox picPreview;
        private Button btnOK;
        private Button btnCancel;
        private Label lblInstruction;
        private Label lblStateInstruction;
        private ComboBox cmbOutputState;
        /// <summary>
        /// Fixed at construction; decides both whether the output combo is shown and whether OK
        /// reads it.
        /// </summary>
        private bool _allowStateSelection;

        public objCANKeyPad? SelectedKeypad { get; private set; }
        public objCANKeyPadButton? SelectedButton { get; private set; }
        /// <summary>
        /// Holds the output combo's index when state selection is allowed, otherwise 2; stays 0
        /// until OK succeeds.
        /// </summary>
        public int SelectedOutputLinkID { get; private set; }

        /// <summary>
        /// Pixel gap between grid cells and around the grid edge, used in the hit-test geometry.
        /// </summary>
        private const int BUTTON_MARGIN = 3;

        public frmKeypadButtonSelector(bool allowStateSelection = false)
        {
            _allowStateSelection = allowStateSelection;
            InitializeComponent();
            
            // Adjust visibility based on parameter
            lblStateInstruction.Visible = allowStateSelection;
            cmbOutputState.Visible = allowStateSelection;
            
            // Must run after InitializeComponent because it binds cmbKeypads and, when there are
            // no keypads, hooks the Load event.
            LoadKeypads();
        }

        /// <summary>
        /// Scales every 96-DPI design coordinate by DeviceDpi / 96, so at 144 DPI the 350-pixel
        /// combo becomes 525 pixels wide; the label sizes stay unscaled because AutoSize sizes
        /// them.
        /// </summary>
        private void InitializeComponent()
        {
            // --- Responsive Scaling ---
            float scale = this.DeviceDpi / 96f;
            // ----------------------------

            this.cmbKeypads = new ComboBox();
            this.picPreview = new PictureBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.lblInstruction = new Label();
            this.lblStateInstruction = new Label();
            this.cmbOutputState = new ComboBox();

            ((System.ComponentModel.ISupportInitialize)(this.picPreview)).BeginInit();
            this.SuspendLayout();

            // cmbKeypads
            this.cmbKeypads.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbKeypads.Location = new Point((int)(120 * scale), (int)(12 * scale));
            this.cmbKeypads.Name = "cmbKeypads";
            this.cmbKeypads.Size = new Size((int)(350 * scale), (int)(23 * scale));
            this.cmbKeypads.TabIndex = 1;
            this.cmbKeypads.SelectedIndexChanged += this.CmbKeypads_SelectedIndexChanged;

            // picPreview
            this.picPreview.BackColor = Color.FromArgb(40, 40, 40);  // Match project editor theme
            this.picPreview.BorderStyle = BorderStyle.FixedSingle;
            this.picPreview.Location = new Point((int)(12 * scale), (int)(50 * scale));
            this.picPreview.Name = "picPreview";
            this.picPreview.Size = new Size((int)(460 * scale), (int)(400 * scale));
            this.picPreview.TabIndex = 2;
            this.picPreview.TabStop = false;
            this.picPreview.Paint += this.PicPreview_Paint;
            this.picPreview.MouseClick += this.PicPreview_MouseClick;

            // btnOK
            this.btnOK.Enabled = false;
            this.btnOK.Location = new Point((int)(395 * scale), (int)(510 * scale));
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size((int)(75 * scale), (int)(30 * scale));
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.Click += this.BtnOK_Click;

            // btnCancel
            this.btnCancel.Location = new Point((int)(314 * scale), (int)(510 * scale));
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size((int)(75 * scale), (int)(30 * scale));
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

            // lblInstruction
            this.lblInstruction.AutoSize = true;
            this.lblInstruction.Location = new Point((int)(12 * scale), (int)(15 * scale));
            this.lblInstruction.Name = "lblInstruction";
            this.lblInstruction.Size = new Size(95, 15);
            this.lblInstruction.TabIndex = 0;
            this.lblInstruction.Text = "1. Select Keypad:";

            // lblStateInstruction
            this.lblStateInstruction.AutoSize = true;
            this.lblStateInstruction.Location = new Point((int)(12 * scale), (int)(465 * scale));
            this.lblStateInstruction.Name = "lblStateInstruction";
            this.lblStateInstruction.Size = new Size(94, 15);
            this.lblStateInstruction.TabIndex = 5;
            this.lblStateInstruction.Text = "2. Select Output:";
            this.lblStateInstruction.Visible = false; // Initially hidden

            // cmbOutputState
            this.cmbOutputState.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbOutputState.Items.AddRange(new object[] { "Button State (Value)", "Button in State 0 (OFF)", "Button in State 1 (ON)", "Button in State 2", "Button in State 3" });
            this.cmbOutputState.Location = new Point((int)(120 * scale), (int)(462 * scale));
            this.cmbOutputState.Name = "cmbOutputState";
            this.cmbOutputState.Size = new Size((int)(350 * scale), (int)(23 * scale));
            this.cmbOutputState.TabIndex = 6;
            this.cmbOutputState.Visible = false; // Initially hidden

            // Form Configuration (Keypad Button Selector)
            this.ClientSize = new Size((int)(484 * scale), (int)(561 * scale));
            this.Controls.Add(this.lblInstruction);
            this.Controls.Add(this.cmbKeypads);
            this.Controls.Add(this.picPreview);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblStateInstruction);
            this.Controls.Add(this.cmbOutputState);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmKeypadButtonSelector";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select Keypad Button";
            this.Load += new System.EventHandler(this.frmKeypadButtonSelector_Load);

            ((System.ComponentModel.ISupportInitialize)(this.picPreview)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        private void LoadKeypads()
        {
            var keypads = EVLAZA.Core.PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objCANKeyPad>().ToList();
            if (keypads.Count == 0)
            {
                MessageBox.Show("No Keypads found in the project.", "No Keypads", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.Cancel;
                // Closing is deferred to Load, once the dialog is being shown; this handler runs
                // after frmKeypadButtonSelector_Load, which was attached first.
                Load += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
                return;
            }

            cmbKeypads.DataSource = keypads;
            cmbKeypads.DisplayMember = nameof(objCANKeyPad.Name);

            // Picking the first keypad sets SelectedKeypad through
            // CmbKeypads_SelectedIndexChanged, so the preview has something to draw when it opens.
            if (cmbKeypads.Items.Count > 0)
            {
                cmbKeypads.SelectedIndex = 0;
            }
        }

        private void CmbKeypads_SelectedIndexChanged(object? sender, EventArgs e)
        {
            SelectedKeypad = cmbKeypads.SelectedItem as objCANKeyPad;
            // A button belongs to one keypad, so any earlier pick is dropped and OK stays disabled
            // until a click lands on a button.
            SelectedButton = null;
            btnOK.Enabled = false;
            picPreview.Invalidate();
        }

        private void PicPreview_Paint(object? sender, PaintEventArgs e)
        {
            if (SelectedKeypad == null) return;

            // Draws the chosen keypad into the whole client area and marks SelectedButton when one
            // is set.
            VisualisorKeyPadThumbNail.DrawKeyPadThumbnail(
                e.Graphics, 
                picPreview.ClientRectangle, 
                SelectedKeypad, 
                SelectedButton, 
                SelectedButton != null ? 1 : 0, 
                true // HighlightSelected
            );
        }

        private void PicPreview_MouseClick(object? sender, MouseEventArgs e)
        {
            if (SelectedKeypad == null) return;

            // Simple hit test replication
            var buttonArea = GetLayout(SelectedKeypad);
            // A rotated keypad is shown with its layout transposed; for example, a 2x3 Blink2300
            // appears as 3 rows of 2.
            int rows = SelectedKeypad.IsRotated ? buttonArea.cols : buttonArea.rows; // Swap dims if rotated
            int cols = SelectedKeypad.IsRotated ? buttonArea.rows : buttonArea.cols;
            
            // A BlinkKeys or unknown type with KeyPadButtonsCount 0 gives zero columns, and
            // returning here avoids dividing by zero below.
            if (rows == 0 || cols == 0) return;

            Rectangle pBounds = picPreview.ClientRectangle;
            int minButtonSize = 50;
            int maxButtonSize = Math.Max(minButtonSize, (pBounds.Width  - (cols + 1) * BUTTON_MARGIN) / cols);
            int maxButtonSizeH = Math.Max(minButtonSize, (pBounds.Height - (rows + 1) * BUTTON_MARGIN) / rows);
            // Cells are square, taking the smaller of the width- and height-limited sizes but
            // never less than 50, so with many columns the grid can be wider than the preview and
            // start left of it. For a 460x400 area and a 2x3 layout, width gives (460 - 12) / 3 =
            // 149 and height gives (400 - 9) / 2 = 195, so cells are 149.
            int buttonSize = Math.Min(maxButtonSize, maxButtonSizeH);
            
            int totalGridWidth  = cols * (buttonSize + BUTTON_MARGIN) + BUTTON_MARGIN;
            int totalGridHeight = rows * (buttonSize + BUTTON_MARGIN) + BUTTON_MARGIN;
            
            // Centres the grid; in the same example, width 3 * 152 + 3 = 459 and height 2 * 152 +
            // 3 = 307 give an origin of (0, 46).
            int gridOriginX = pBounds.X + (pBounds.Width  - totalGridWidth)  / 2;
            int gridOriginY = pBounds.Y + (pBounds.Height - totalGridHeight) / 2;

            // The map is built from the unswapped layout but has the swapped shape when rotated,
            // so indexing it with the swapped rows and cols stays in range.
            int[,] buttonMap = GetButtonIndexMatrix(buttonArea.rows, buttonArea.cols, SelectedKeypad.IsRotated);

            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    int buttonIndex = buttonMap[r, c];
                    
                    int x = gridOriginX + (c * (buttonSize + BUTTON_MARGIN)) + BUTTON_MARGIN;
                    int y = gridOriginY + (r * (buttonSize + BUTTON_MARGIN)) + BUTTON_MARGIN;
                    var rect = new Rectangle(x, y, buttonSize, buttonSize);

                    // Indices at or past Buttons.Count are skipped, so a cell with no matching
                    // button falls through to the deselect below.
                    if (rect.Contains(e.Location) && buttonIndex < SelectedKeypad.Buttons.Count)
                    {
                         SelectedButton = SelectedKeypad.Buttons[buttonIndex];
                         btnOK.Enabled = true;
                         picPreview.Invalidate();
                         return; // Found it
                    }
                }
            }
            
            // Missed every button: deselect
            SelectedButton = null;
            btnOK.Enabled = false;
            picPreview.Invalidate();
        }
        
        private void BtnOK_Click(object? sender, EventArgs e)
        {
            if (SelectedButton != null && SelectedKeypad != null)
            {
                if (_allowStateSelection)
                {
                    // The combo index, 0 to 4, is used directly as the ID; Load preselects 2.
                    SelectedOutputLinkID = cmbOutputState.SelectedIndex;
                }
                else
                {
                    // Without the output combo the ID is fixed at 2, the index of "Button in State
                    // 1 (ON)" in the combo.
                    SelectedOutputLinkID = 2;
                }
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                MessageBox.Show("Please select a button on the visual keypad.");
            }
        }

        /// <summary>
        /// Gives rows and columns per keypad type in unrotated orientation; BlinkKeys and unknown
        /// types are laid out as one row of KeyPadButtonsCount buttons.
        /// </summary>
        private static (int rows, int cols) GetLayout(objCANKeyPad keypad)
        {
            switch (keypad.KeyPadType)
            {
                case objCANKeyPad.eKeyPadType.Blink1600: return (1, 6);
                case objCANKeyPad.eKeyPadType.Blink2200: return (2, 2);
                case objCANKeyPad.eKeyPadType.Blink2300: return (2, 3);
                case objCANKeyPad.eKeyPadType.Blink2400: return (2, 4);
                case objCANKeyPad.eKeyPadType.Blink2500: return (2, 5);
                case objCANKeyPad.eKeyPadType.Blink2600: return (2, 6);
                case objCANKeyPad.eKeyPadType.Blink3500: return (3, 5);
                case objCANKeyPad.eKeyPadType.BlinkKeys: return (1, keypad.KeyPadButtonsCount); // Dynamic
                default:
                    // fallback for unknown types, try to guess from count
                    return (1, keypad.KeyPadButtonsCount); 
            }
        }
        
        /// <summary>
        /// Maps each displayed cell to a button index. Unrotated it is row-major, r * cols + c.
        /// Rotated, the map is cols x rows and button (r, c) goes to map[c, rows - 1 - r]; for a
        /// 2x3 layout, button 0 lands at map[0, 1] and button 3 at map[0, 0], so the first physical
        /// row becomes the rightmost column.
        /// </summary>
        private static int[,] GetButtonIndexMatrix(int rows, int cols, bool isRotated)
        {
            int[,] map;
            if (!isRotated)
            {
                map = new int[rows, cols];
                for (int r = 0; r < rows; r++)
                    for (int c = 0; c < cols; c++)
                        map[r, c] = r * cols + c;
            }
            else
            {
                map = new int[cols, rows];
                for (int r = 0; r < rows; r++)
                    for (int c = 0; c < cols; c++)
                    {
                        int gridCol = c;
                        int gridRow = rows - 1 - r;
                        map[gridCol, gridRow] = r * cols + c;
                    }
            }
            return map;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }



        /// <summary>
        /// Preselects index 2 on every load, whether or not the combo is visible; the Items.Count
        /// guard passes with the five items added in InitializeComponent.
        /// </summary>
        private void frmKeypadButtonSelector_Load(object sender, EventArgs e)
        {
            // Default to "Button in State 1 (ON)"
            if (cmbOutputState.Items.Count > 2)
            {
                cmbOutputState.SelectedIndex = 2;
            }
        }
    }
}
