/*
 * Lets the user change a CAN keypad's ID and/or baud rate through the PDM, and can also write the
 * new values back into the design objects. On load, the form reads the system stats object and the
 * keypad object from the repository. It sets the bus radio and current ID from the keypad, and
 * fills both speed combos from the selected bus's baud. Perform Change parses the hex IDs and maps
 * combo positions to CanBaudRate. It then runs UpdateCanConfiguration on a worker thread and
 * marshals the result back with Invoke. There it optionally edits the design objects, reports the
 * outcome and closes. The updateInProgress flag, shared by the continuation and the FormClosing
 * handler, blocks closing while the worker runs.
 */
using EVLAZA.Core;
using EVLAZA.PDMObjects;
using EVLAZA.UI.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace EVLAZA.UI.WizardsGeneral
{
    public class frmKeyPadBaseSetup : Form
    {
        /// <summary>
        /// Stays null if the repository has no objSystemStats; UpdateCurrentBaudDisplay then does
        /// nothing, and ApplyChangesToDesign skips the baud write.
        /// </summary>
        private objSystemStats systemObj = null;
        /// <summary>
        /// Null when there are no keypads or the user cancels the picker; the apply-ID checkbox
        /// then stays disabled and no ID is written to the design.
        /// </summary>
        private objCANKeyPad selectedKeypad = null;
        /// <summary>
        /// Set on the UI thread just before the task starts and cleared inside the Invoke callback,
        /// so the FormClosing handler only reads a UI-thread value.
        /// </summary>
        private bool updateInProgress = false;

        private IContainer components = null;
        private Label label1;
        private Label label2;
        private Label lblCurrentPDMBusSpeed;
        private Label label4;
        private ComboBox cmbCurrentSpeed;
        private Label label5;
        private ComboBox cmbTargetSpeed;
        private Label lblNewSpeedHint;
        private RadioButton radCAN1;
        private RadioButton radCAN2;
        private Label label7;
        private Button button1;
        private Label lblNewIDHint;
        private TextBox txtKeypadNewID;
        private Label label3;
        private TextBox txtKPCurrentID;
        private CheckBox chkChangeID;
        private CheckBox chkChangeBaud;
        private CheckBox chkApplyBaudToSystem;
        private CheckBox chkApplyIdToDesign;
        private Button btnCancel;

        public frmKeyPadBaseSetup()
        {
            InitializeComponent();
            // Both ID boxes are restricted to hex keystrokes because StartUpdate parses them with
            // NumberStyles.HexNumber into a byte.
            txtKeypadNewID.KeyPress += TextBoxInputValidator.HexadecimalOnly_KeyPress;
            txtKPCurrentID.KeyPress += TextBoxInputValidator.HexadecimalOnly_KeyPress;
            // The form stays open until the background update reports its outcome.
            FormClosing += (s, e) => { if (updateInProgress) e.Cancel = true; };
        }

        /// <summary>
        /// Order matters here: the combos must be filled before UpdateCurrentBaudDisplay runs,
        /// because it selects items by their position in blinkBaudRates.
        /// </summary>
        private void frmKeyPadBaseSetup_Load(object sender, EventArgs e)
        {
            // Position button at left on button row
            WizardLayoutHelper.PlaceLeftRow(this,
                CurrentAutoScaleDimensions, AutoScaleDimensions,
                55, 9, 6,
                button1);

            WizardLayoutHelper.PlaceRightRow(this,
                CurrentAutoScaleDimensions, AutoScaleDimensions,
                44, 9, 6,
                btnCancel);

            // Populate speed combos (ordered by blink count: 125=1, 250=2, 500=3, 1000=4)
            cmbCurrentSpeed.Items.Clear();
            cmbTargetSpeed.Items.Clear();
            // Both combos get the same items in blinkBaudRates order, so a combo index equals an
            // array index; for example, index 2 is "500 Kbps", which GetBaudRateFromIndex turns
            // into Baud500k.
            foreach (int rate in blinkBaudRates)
            {
                var text = $"{rate} Kbps";
                cmbCurrentSpeed.Items.Add(text);
                cmbTargetSpeed.Items.Add(text);
            }
            // Gives the current-speed combo a selection even if Load returns early below for a
            // missing system object.
            cmbCurrentSpeed.SelectedIndex = 0;

            // Load system object for current baud
            systemObj = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objSystemStats>().FirstOrDefault();
            // On this early return no keypad is loaded, and the form keeps its designer defaults:
            // CAN1 and current ID "15".
            if (systemObj == null)
            {
                MessageBox.Show("System object not found.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Load keypad — if multiple, prompt user to select
            var keypads = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objCANKeyPad>().ToList();
            // One keypad is taken directly, several open the picker, and none leaves
            // selectedKeypad null.
            selectedKeypad = keypads.Count == 1 ? keypads[0] : (keypads.Count > 1 ? PromptSelectKeypad(keypads) : null);
            if (selectedKeypad != null)
            {
                // radCAN1 starts checked in the designer, so setting it true again raises no
                // CheckedChanged; that is why UpdateCurrentBaudDisplay is still called explicitly
                // at the end of Load.
                if (selectedKeypad.CANBus == CANBus.CAN2)
                    radCAN2.Checked = true;
                else
                    radCAN1.Checked = true;

                // Formats as uppercase hex without a prefix (CANID 21 becomes "15"), matching the
                // "0x" label and the hex parse in StartUpdate.
                txtKPCurrentID.Text = selectedKeypad.CANID.ToString("X");
            }

            UpdateCurrentBaudDisplay();
        }

        /// <summary>
        /// Items are added in list order, so the combo index maps straight back into keypads; this
        /// returns null on Cancel or if the dialog is closed.
        /// </summary>
        private objCANKeyPad? PromptSelectKeypad(List<objCANKeyPad> keypads)
        {
            using (var dlg = new Form())
            {
                dlg.Text = "Select Keypad";
                dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.MaximizeBox = false;
                dlg.MinimizeBox = false;
                dlg.ClientSize = new System.Drawing.Size(300, 120);

                var lbl = new Label { Text = "Multiple keypads found. Select one:", Location = new System.Drawing.Point(12, 12), AutoSize = true };
                var cmb = new ComboBox { Location = new System.Drawing.Point(12, 35), Width = 270, DropDownStyle = ComboBoxStyle.DropDownList };
                var btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(120, 70), Width = 75 };
                var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(205, 70), Width = 75 };

                foreach (var kp in keypads)
                    cmb.Items.Add($"{kp.Name} (0x{kp.CANID:X} on {kp.CANBus})");
                cmb.SelectedIndex = 0;

                dlg.Controls.AddRange(new Control[] { lbl, cmb, btnOk, btnCancel });
                dlg.AcceptButton = btnOk;
                dlg.CancelButton = btnCancel;

                return dlg.ShowDialog(this) == DialogResult.OK ? keypads[cmb.SelectedIndex] : null;
            }
        }

        /// <summary>
        /// Reads the baud of whichever bus radio is checked and mirrors it into both combos and the
        /// PDM speed label.
        /// </summary>
        private void UpdateCurrentBaudDisplay()
        {
            if (systemObj == null) return;
            var currentBaudEnum = radCAN1.Checked ? systemObj.CAN1Baud : systemObj.CAN2Baud;

            // Any enum value outside the four standard rates maps to 0, which sends it down the
            // non-standard branch.
            int baudKbps = currentBaudEnum switch
            {
                CanBaudRate.Baud125k => 125,
                CanBaudRate.Baud250k => 250,
                CanBaudRate.Baud500k => 500,
                CanBaudRate.Baud1000k => 1000,
                _ => 0
            };

            // Example: Baud500k gives 500, which is found at index 2, so both combos select "500
            // Kbps".
            int comboIndex = Array.IndexOf(blinkBaudRates, baudKbps);
            if (comboIndex >= 0)
            {
                // Standard baud — highlight it
                cmbTargetSpeed.SelectedIndex = comboIndex;
                cmbCurrentSpeed.SelectedIndex = comboIndex;
            }
            else
            {
                // Non-standard (e.g. 200K, 300K) — clear combo and show as text
                cmbTargetSpeed.SelectedIndex = -1;
                cmbTargetSpeed.Text = baudKbps > 0 ? $"{baudKbps} Kbps" : currentBaudEnum.ToString();

                // With the index at -1, a later StartUpdate sends Baud250k as the current baud,
                // because GetBaudRateFromIndex falls back for out-of-range indexes.
                cmbCurrentSpeed.SelectedIndex = -1;
                cmbCurrentSpeed.Text = baudKbps > 0 ? $"{baudKbps} Kbps" : currentBaudEnum.ToString();
            }

            // Non-standard rates show their enum name here instead of a Kbps figure.
            lblCurrentPDMBusSpeed.Text = BaudEnumToText(currentBaudEnum);
        }

        private string BaudEnumToText(CanBaudRate baud) => baud switch
        {
            CanBaudRate.Baud125k => "125 Kbps",
            CanBaudRate.Baud250k => "250 Kbps",
            CanBaudRate.Baud500k => "500 Kbps",
            CanBaudRate.Baud1000k => "1000 Kbps",
            _ => baud.ToString()
        };

        private void StartUpdate()
        {
            // Bus 0 is CAN1 and bus 1 is CAN2; ApplyChangesToDesign uses the same mapping to pick
            // CAN1Baud or CAN2Baud.
            byte busId = (radCAN1.Checked) ? (byte)0 : (byte)1;

            // ✅ Parse Current ID (hex)
            if (!byte.TryParse(txtKPCurrentID.Text, System.Globalization.NumberStyles.HexNumber, null, out byte currentId))
                return;

            // Capture new ID only if selected
            byte newId = 0;
            // newId stays 0 when the ID is not being changed. A parse failure on either ID returns
            // silently; for example, "1FF" overflows a byte.
            if (chkChangeID.Checked)
            {
                if (!byte.TryParse(txtKeypadNewID.Text, System.Globalization.NumberStyles.HexNumber, null, out newId))
                    return;
            }

            // newBaud is passed even when doChangeBaud is false; with the target combo cleared, it
            // comes out as Baud250k.
            var currentBaud = GetBaudRateFromIndex(cmbCurrentSpeed.SelectedIndex);
            var newBaud = GetBaudRateFromIndex(cmbTargetSpeed.SelectedIndex);

            bool doChangeId = chkChangeID.Checked;
            bool doChangeBaud = chkChangeBaud.Checked;

            // Capture design-apply flags on UI thread before task
            bool applyId = chkApplyIdToDesign.Enabled && chkApplyIdToDesign.Checked;
            // A box counts only if it is enabled as well as checked, because both apply boxes
            // start checked but disabled. Both values are read here because controls must not be
            // touched from the worker thread.
            bool applyBaud = chkApplyBaudToSystem.Enabled && chkApplyBaudToSystem.Checked;

            // Run multiple steps in background; keep UI responsive
            Cursor = Cursors.WaitCursor;
            // Set before Task.Run so any close attempt from this point is cancelled.
            updateInProgress = true;
            _ = Task.Run(() =>
            {
                bool result = false;
                result = PDMApplicationCoordinator.Instance.UpdateCanConfiguration(
                            busId, currentId, newId,
                            currentBaud, newBaud,
                            doChangeId, doChangeBaud);

                return result;
            }).ContinueWith(t =>
            {
                // ContinueWith runs on a thread-pool thread, so Invoke moves the control, cursor
                // and MessageBox work onto the UI thread.
                this.Invoke(() =>
                {
                    Cursor = Cursors.Default;
                    // Cleared before either Close call; otherwise the FormClosing handler would
                    // cancel the close.
                    updateInProgress = false;
                    if (t.Result)
                    {
                        // The design objects are changed only after UpdateCanConfiguration reports
                        // success.
                        if (applyId || applyBaud)
                            ApplyChangesToDesign(applyId, applyBaud, newId, newBaud, busId);

                        MessageBox.Show("The changes have been applied successfully. The PDM will now reset.",
                                        "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        Close();
                        return;
                    }

                    MessageBox.Show("The operation has failed. Please try again.",
                        "Failure", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    Close();
                    return;
                });
            });
        }

        /// <summary>
        /// Any out-of-range index, including -1 from a cleared combo, returns Baud250k, as does any
        /// unmatched Kbps value.
        /// </summary>
        private CanBaudRate GetBaudRateFromIndex(int index)
        {
            if (index < 0 || index >= blinkBaudRates.Length)
                return CanBaudRate.Baud250k;

            int kbps = blinkBaudRates[index];
            return kbps switch
            {
                125 => CanBaudRate.Baud125k,
                250 => CanBaudRate.Baud250k,
                500 => CanBaudRate.Baud500k,
                1000 => CanBaudRate.Baud1000k,
                _ => CanBaudRate.Baud250k
            };
        }

        // Pin normal codes on the PDM, which are indicated on faceplate
        // as numbers from 1 thru 4. The numbers count the number of times
        // the PDM will blink out the rate.
        // So using these values, it makes it eaiser for a user to select
        // 1 thru 4 blinks from faceplate, in order to apply the change.
        readonly int[] blinkBaudRates = { 125, 250, 500, 1000 }; // Ordered for blink count mapping

        /// <summary>
        /// Starts the update; StartUpdate itself returns early, with no message, on ID text that
        /// fails to parse.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            StartUpdate();
        }

        private void radCAN1_CheckedChanged(object sender, EventArgs e)
        {
            // Switching buses raises CheckedChanged on both radios, and checking Checked here
            // means the display refreshes only once.
            if (radCAN1.Checked)
                UpdateCurrentBaudDisplay();
        }

        private void radCAN2_CheckedChanged(object sender, EventArgs e)
        {
            if (radCAN2.Checked)
                UpdateCurrentBaudDisplay();
        }

        private void chkChangeID_CheckedChanged(object sender, EventArgs e)
        {
            lblNewIDHint.Enabled = chkChangeID.Checked;
            txtKeypadNewID.Enabled = chkChangeID.Checked;
            // The apply-ID option needs a keypad object to write into, so it is enabled only if a
            // keypad was loaded.
            chkApplyIdToDesign.Enabled = selectedKeypad != null && chkChangeID.Checked;

            if (!chkChangeID.Checked)
            {
                txtKeypadNewID.Text = string.Empty;
            }
            else
            {
                // Prefills the new ID with the current one, so the user edits from the existing
                // value.
                txtKeypadNewID.Text = txtKPCurrentID.Text;
            }
        }

        private void chkChangeBaud_CheckedChanged(object sender, EventArgs e)
        {
            lblNewSpeedHint.Enabled = chkChangeBaud.Checked;
            cmbTargetSpeed.Enabled = chkChangeBaud.Checked;
            // This checkbox does not depend on systemObj; ApplyChangesToDesign performs the null
            // check instead.
            chkApplyBaudToSystem.Enabled = chkChangeBaud.Checked;

            if (!chkChangeBaud.Checked)
            {
                // Clearing the selection means a later StartUpdate maps the target to Baud250k.
                cmbTargetSpeed.SelectedIndex = -1;
            }
            else
            {
               // Set same as original value
                cmbTargetSpeed.SelectedIndex = cmbCurrentSpeed.SelectedIndex;
            }
        }

        // Writes the new ID and/or baud into the design objects and pushes them to the system.
        // applyId/applyBaud flags are pre-captured to avoid crossing thread boundary.
        private void ApplyChangesToDesign(bool updateId, bool updateBaud, byte newId, CanBaudRate newBaud, byte busId)
        {
            // Collects every edited object so that a single EditObjectsToSystem call pushes them
            // all together.
            var changedItems = new List<PDMobjBaseClass>();

            if (updateId && selectedKeypad != null)
            {
                // newId is the byte parsed from the hex text; for example, "2A" gives 42.
                selectedKeypad.CANID = newId;
                changedItems.Add(selectedKeypad);
            }

            if (updateBaud && systemObj != null)
            {
                // Update the correct bus baud field based on which bus was targeted
                if (busId == 0)
                    systemObj.CAN1Baud = newBaud;
                else
                    systemObj.CAN2Baud = newBaud;

                changedItems.Add(systemObj);
            }

            // Skips the push when neither edit applied, such as an ID change with no keypad
            // loaded.
            if (changedItems.Count > 0)
                PDMApplicationCoordinator.Instance.EditObjectsToSystem(changedItems);
        }

        /// <summary>
        /// This close is cancelled by the FormClosing handler while an update is still running.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Disposes the designer's component container along with the form.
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
        /// Designer layout. The current ID defaults to "15". The target combo, new-ID box and both
        /// apply boxes start disabled, with the apply boxes already checked, so the checkbox
        /// handlers decide when they count.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmKeyPadBaseSetup));
            label1 = new Label();
            label2 = new Label();
            lblCurrentPDMBusSpeed = new Label();
            label4 = new Label();
            cmbCurrentSpeed = new ComboBox();
            label5 = new Label();
            cmbTargetSpeed = new ComboBox();
            lblNewSpeedHint = new Label();
            radCAN1 = new RadioButton();
            radCAN2 = new RadioButton();
            label7 = new Label();
            button1 = new Button();
            lblNewIDHint = new Label();
            txtKeypadNewID = new TextBox();
            label3 = new Label();
            txtKPCurrentID = new TextBox();
            chkChangeID = new CheckBox();
            chkChangeBaud = new CheckBox();
            chkApplyBaudToSystem = new CheckBox();
            chkApplyIdToDesign = new CheckBox();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 9);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(464, 135);
            label1.TabIndex = 0;
            label1.Text = resources.GetString("label1.Text");
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            label2.Location = new System.Drawing.Point(97, 205);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(141, 15);
            label2.TabIndex = 1;
            label2.Text = "PDM Normal CAN Speed:";
            // 
            // lblCurrentPDMBusSpeed
            // 
            lblCurrentPDMBusSpeed.AutoSize = true;
            lblCurrentPDMBusSpeed.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            lblCurrentPDMBusSpeed.Location = new System.Drawing.Point(245, 205);
            lblCurrentPDMBusSpeed.Name = "lblCurrentPDMBusSpeed";
            lblCurrentPDMBusSpeed.Size = new System.Drawing.Size(68, 15);
            lblCurrentPDMBusSpeed.TabIndex = 1;
            lblCurrentPDMBusSpeed.Text = "250KBps ZZ";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(83, 299);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(127, 15);
            label4.TabIndex = 2;
            label4.Text = "KeyPad Current Speed:";
            // 
            // cmbCurrentSpeed
            // 
            cmbCurrentSpeed.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbCurrentSpeed.FormattingEnabled = true;
            cmbCurrentSpeed.Location = new System.Drawing.Point(216, 296);
            cmbCurrentSpeed.Name = "cmbCurrentSpeed";
            cmbCurrentSpeed.Size = new System.Drawing.Size(121, 23);
            cmbCurrentSpeed.TabIndex = 3;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            label5.Location = new System.Drawing.Point(140, 276);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(229, 15);
            label5.TabIndex = 4;
            label5.Text = "Factory Speed of a new Keypad is 125Kbps";
            // 
            // cmbTargetSpeed
            // 
            cmbTargetSpeed.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbTargetSpeed.Enabled = false;
            cmbTargetSpeed.FormattingEnabled = true;
            cmbTargetSpeed.Location = new System.Drawing.Point(216, 325);
            cmbTargetSpeed.Name = "cmbTargetSpeed";
            cmbTargetSpeed.Size = new System.Drawing.Size(121, 23);
            cmbTargetSpeed.TabIndex = 6;
            // 
            // lblNewSpeedHint
            // 
            lblNewSpeedHint.AutoSize = true;
            lblNewSpeedHint.Enabled = false;
            lblNewSpeedHint.Location = new System.Drawing.Point(99, 328);
            lblNewSpeedHint.Name = "lblNewSpeedHint";
            lblNewSpeedHint.Size = new System.Drawing.Size(111, 15);
            lblNewSpeedHint.TabIndex = 5;
            lblNewSpeedHint.Text = "KeyPad New Speed:";
            // 
            // radCAN1
            // 
            radCAN1.AutoSize = true;
            radCAN1.Checked = true;
            radCAN1.Location = new System.Drawing.Point(216, 180);
            radCAN1.Name = "radCAN1";
            radCAN1.Size = new System.Drawing.Size(78, 19);
            radCAN1.TabIndex = 7;
            radCAN1.TabStop = true;
            radCAN1.Text = "CANBus 1";
            radCAN1.UseVisualStyleBackColor = true;
            radCAN1.CheckedChanged += radCAN1_CheckedChanged;
            // 
            // radCAN2
            // 
            radCAN2.AutoSize = true;
            radCAN2.Location = new System.Drawing.Point(309, 180);
            radCAN2.Name = "radCAN2";
            radCAN2.Size = new System.Drawing.Size(78, 19);
            radCAN2.TabIndex = 7;
            radCAN2.Text = "CANBus 2";
            radCAN2.UseVisualStyleBackColor = true;
            radCAN2.CheckedChanged += radCAN2_CheckedChanged;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(55, 182);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(155, 15);
            label7.TabIndex = 8;
            label7.Text = "Keypad is connected to bus:";
            // 
            // button1
            // 
            button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            button1.Location = new System.Drawing.Point(55, 405);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(185, 36);
            button1.TabIndex = 9;
            button1.Text = "Perform Change";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;
            // 
            // lblNewIDHint
            // 
            lblNewIDHint.AutoSize = true;
            lblNewIDHint.Enabled = false;
            lblNewIDHint.Location = new System.Drawing.Point(127, 255);
            lblNewIDHint.Name = "lblNewIDHint";
            lblNewIDHint.Size = new System.Drawing.Size(111, 15);
            lblNewIDHint.TabIndex = 2;
            lblNewIDHint.Text = "KeyPad New ID):  0x";
            lblNewIDHint.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtKeypadNewID
            // 
            txtKeypadNewID.Enabled = false;
            txtKeypadNewID.Location = new System.Drawing.Point(237, 252);
            txtKeypadNewID.Name = "txtKeypadNewID";
            txtKeypadNewID.Size = new System.Drawing.Size(100, 23);
            txtKeypadNewID.TabIndex = 10;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(61, 229);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(177, 15);
            label3.TabIndex = 2;
            label3.Text = "KeyPad Current ID (def 0x15):  0x";
            label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtKPCurrentID
            // 
            txtKPCurrentID.Location = new System.Drawing.Point(237, 226);
            txtKPCurrentID.Name = "txtKPCurrentID";
            txtKPCurrentID.Size = new System.Drawing.Size(100, 23);
            txtKPCurrentID.TabIndex = 10;
            txtKPCurrentID.Text = "15";
            // 
            // chkChangeID
            // 
            chkChangeID.AutoSize = true;
            chkChangeID.Location = new System.Drawing.Point(343, 254);
            chkChangeID.Name = "chkChangeID";
            chkChangeID.Size = new System.Drawing.Size(86, 19);
            chkChangeID.TabIndex = 11;
            chkChangeID.Text = "Change ID?";
            chkChangeID.UseVisualStyleBackColor = true;
            chkChangeID.CheckedChanged += chkChangeID_CheckedChanged;
            // 
            // chkChangeBaud
            // 
            chkChangeBaud.AutoSize = true;
            chkChangeBaud.Location = new System.Drawing.Point(343, 327);
            chkChangeBaud.Name = "chkChangeBaud";
            chkChangeBaud.Size = new System.Drawing.Size(102, 19);
            chkChangeBaud.TabIndex = 11;
            chkChangeBaud.Text = "Change Baud?";
            chkChangeBaud.UseVisualStyleBackColor = true;
            chkChangeBaud.CheckedChanged += chkChangeBaud_CheckedChanged;
            // 
            // chkApplyBaudToSystem
            // 
            chkApplyBaudToSystem.AutoSize = true;
            chkApplyBaudToSystem.Checked = true;
            chkApplyBaudToSystem.CheckState = CheckState.Checked;
            chkApplyBaudToSystem.Enabled = false;
            chkApplyBaudToSystem.Location = new System.Drawing.Point(55, 358);
            chkApplyBaudToSystem.Name = "chkApplyBaudToSystem";
            chkApplyBaudToSystem.Size = new System.Drawing.Size(174, 19);
            chkApplyBaudToSystem.TabIndex = 12;
            chkApplyBaudToSystem.Text = "Apply new baud to system";
            chkApplyBaudToSystem.UseVisualStyleBackColor = true;
            // 
            // chkApplyIdToDesign
            // 
            chkApplyIdToDesign.AutoSize = true;
            chkApplyIdToDesign.Checked = true;
            chkApplyIdToDesign.CheckState = CheckState.Checked;
            chkApplyIdToDesign.Enabled = false;
            chkApplyIdToDesign.Location = new System.Drawing.Point(55, 378);
            chkApplyIdToDesign.Name = "chkApplyIdToDesign";
            chkApplyIdToDesign.Size = new System.Drawing.Size(199, 19);
            chkApplyIdToDesign.TabIndex = 13;
            chkApplyIdToDesign.Text = "Apply new ID to keypad object";
            chkApplyIdToDesign.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Location = new System.Drawing.Point(246, 405);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(183, 36);
            btnCancel.TabIndex = 9;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // frmKeyPadBaseSetup
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(473, 450);
            Controls.Add(chkApplyIdToDesign);
            Controls.Add(chkApplyBaudToSystem);
            Controls.Add(chkChangeBaud);
            Controls.Add(chkChangeID);
            Controls.Add(txtKPCurrentID);
            Controls.Add(txtKeypadNewID);
            Controls.Add(btnCancel);
            Controls.Add(button1);
            Controls.Add(label7);
            Controls.Add(radCAN2);
            Controls.Add(radCAN1);
            Controls.Add(cmbTargetSpeed);
            Controls.Add(lblNewSpeedHint);
            Controls.Add(label5);
            Controls.Add(cmbCurrentSpeed);
            Controls.Add(label3);
            Controls.Add(lblNewIDHint);
            Controls.Add(label4);
            Controls.Add(lblCurrentPDMBusSpeed);
            Controls.Add(label2);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MinimumSize = new System.Drawing.Size(473, 450);
            Name = "frmKeyPadBaseSetup";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Update Keypad Baudrate/ID";
            Load += frmKeyPadBaseSetup_Load;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
