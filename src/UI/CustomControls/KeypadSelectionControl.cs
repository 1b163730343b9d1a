using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

// Add references to your PDM project to access objVariable
using EVLAZA.PDMObjects;
using EVLAZA.UI.Helpers;

namespace EVLAZA.UI.CustomControls
{
    /// <summary>
    /// Lets the user pick a CAN keypad button through KeyPadSelectorHelper and holds the linked
    /// variable, keypad and button it returns. SelectionChanged fires after every attempt, whether
    /// or not anything was chosen.
    /// </summary>
    public class KeypadSelectionControl : UserControl
    {
        #region Properties & Fields

        private GroupBox grpContainer;
        private Button btnChoose;
        private Label lblStatus;

        // Primary results exposed to the form
        public objVariable SelectedKeypadVariable { get; private set; }

        // Driven by the host: where the picker dialog spawns
        public PointF SpawnPoint { get; set; } = new PointF(0, 0);

        // 0 = Button State | 1 = Off State | 2 = On State | 3 = State 2 | 4 = State 3
        // Set by the host.
        // Defaults to -1 (no forced link; the user picks inside the dialog).
        public int ForcedOutputLinkID { get; set; } = -1;

        /// <summary>Keypad and button the selected variable is linked to.</summary>
        public objCANKeyPad SourceKeypad { get; private set; }
        public objCANKeyPadButton SourceButton { get; private set; }

        /// <summary>Group title shown above the control ("CAN Keypad Trigger" default).</summary>
        public string Title
        {
            get => grpContainer?.Text;
            // The setter needs grpContainer, which the constructor creates; the getter also works
            // when it is null.
            set => grpContainer.Text = value;
        }

        /// <summary>True when the host requires the chosen keypad button to be latching.</summary>
        public bool ForcedLatching { get; set; }

        public event EventHandler SelectionChanged;

        #endregion

        #region Constructor & UI Setup

        public KeypadSelectionControl()
        {
            InitializeComponent(); // Hooks up our layout logic
        }

        private void InitializeComponent()
        {
            grpContainer = new GroupBox();
            btnChoose = new Button();
            lblStatus = new Label();
            grpContainer.SuspendLayout();
            SuspendLayout();
            // 
            // grpContainer
            // 
            grpContainer.Controls.Add(btnChoose);
            grpContainer.Controls.Add(lblStatus);
            grpContainer.Dock = DockStyle.Fill;
            grpContainer.Location = new Point(0, 0);
            grpContainer.Name = "grpContainer";
            grpContainer.Size = new Size(261, 93);
            grpContainer.TabIndex = 0;
            grpContainer.TabStop = false;
            grpContainer.Text = "CAN Keypad Trigger";
            grpContainer.Enter += grpContainer_Enter;
            // 
            // btnChoose
            // 
            btnChoose.Location = new Point(6, 25);
            btnChoose.Name = "btnChoose";
            btnChoose.Size = new Size(92, 61);
            btnChoose.TabIndex = 0;
            btnChoose.Text = "Choose Keypad Button";
            btnChoose.Click += BtnChoose_Click;
            // 
            // lblStatus
            // 
            lblStatus.BorderStyle = BorderStyle.FixedSingle;
            lblStatus.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            lblStatus.Location = new Point(104, 25);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new Size(148, 61);
            lblStatus.TabIndex = 1;
            lblStatus.Text = "NOT SET";
            lblStatus.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // KeypadSelectionControl
            // 
            Controls.Add(grpContainer);
            Name = "KeypadSelectionControl";
            Size = new Size(261, 93);
            grpContainer.ResumeLayout(false);
            ResumeLayout(false);
        }

        private void BtnChoose_Click(object sender, EventArgs e)
        {
            // Trigger your existing picker dialog logic from KeyPadSelectorHelper
            var result = KeyPadSelectorHelper.PromptAndCreateLinkedVariable(SpawnPoint, null, 0, allowStateSelection: ForcedOutputLinkID == -1);

            if (result.Item1 != null)
            {
                SelectedKeypadVariable = result.Item1;
                SourceKeypad = result.Item2;
                SourceButton = result.Item3;

                if (ForcedLatching)
                {
                    // ForcedLatching changes the type on the chosen button object, not only this
                    // control's state.
                    SourceButton.ButtonType = objCANKeyPadButton.eCANButtonType.Latching;
                }

                if (ForcedOutputLinkID != -1)
                {
                    // A forced link overrides the state picked in the dialog. It is applied before
                    // the label is built, so the label shows the forced state.
                    SelectedKeypadVariable.ValueSource.OutputLinkID = ForcedOutputLinkID;
                }

                // Reflect details on the UI state labels
                string stateMode = SelectedKeypadVariable.ValueSource.OutputLinkID switch
                {
                    0 => "Button State",
                    1 => "When Button OFF (0)",
                    2 => "When Button ON (1)",
                    3 => "When in State 2",
                    4 => "When in State 3",
                    _ => $"Unknown State ({SelectedKeypadVariable.ValueSource.OutputLinkID})"
                };

                lblStatus.Text = $"{SourceButton.Name}\n{stateMode}";
                lblStatus.BackColor = Color.LightGreen;
            }
            else
            {
                // Only the variable is cleared here; SourceKeypad and SourceButton keep their
                // earlier values.
                lblStatus.Text = "NOT SET";
                SelectedKeypadVariable = null;
            }

            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Has no effect until a variable has been chosen.
        /// </summary>
        public void ApplyGroupName(string groupName)
        {
            if (SelectedKeypadVariable != null)
                SelectedKeypadVariable.GroupName = groupName;
        }

        private void grpContainer_Enter(object sender, EventArgs e)
        {

        }
    }
}
