using EVLAZA.PDMObjects;
using System;
using System.Globalization;
using System.Windows.Forms;

namespace EVLAZA.WindowPages.Prototyping
{
    /// <summary>
    /// Compact dialog for adjusting level switch comparison mode and threshold.
    ///
    /// Layout: two labelled rows (Comparison, Value) with a combo box and text box
    /// aligned to each other, OK/Cancel at the bottom. Once the form loads, the inputs
    /// are moved to the right of the widest label at the current DPI.
    /// </summary>
    internal sealed class FrmQuickLevelSwitch : Form
    {
        private readonly ComboBox cmbMode = new ComboBox();
        private readonly TextBox txtValue = new TextBox();
        private readonly Button btnOK = new Button();
        private readonly Button btnCancel = new Button();
        private Label lblMode;
        private Label lblValue;

        public EVLAZA.PDMObjects.objLevelSwitch.ComparisonMode SelectedMode { get; private set; }
        public float SelectedThreshold { get; private set; }

        public FrmQuickLevelSwitch(
            EVLAZA.PDMObjects.objLevelSwitch.ComparisonMode initialMode,
            float initialThreshold)
        {
            Text = "Level Switch";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(320, 150);

            // Create labels (text measured on form load at current DPI)
            lblMode = new Label { Text = "Comparison:", AutoSize = true, Location = new System.Drawing.Point(12, 15) };
            cmbMode.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbMode.Location = new System.Drawing.Point(110, 12);
            cmbMode.Size = new System.Drawing.Size(190, 24);
            cmbMode.Items.Add(new ModeItem { Text = "Greater Than (>)", Mode = EVLAZA.PDMObjects.objLevelSwitch.ComparisonMode.Above });
            cmbMode.Items.Add(new ModeItem { Text = "Less Than (<)", Mode = EVLAZA.PDMObjects.objLevelSwitch.ComparisonMode.Below });
            cmbMode.Items.Add(new ModeItem { Text = "Equal To (==)", Mode = EVLAZA.PDMObjects.objLevelSwitch.ComparisonMode.Equal });
            cmbMode.Items.Add(new ModeItem { Text = "Greater or Equal (>=)", Mode = EVLAZA.PDMObjects.objLevelSwitch.ComparisonMode.GreaterOrEqual });
            cmbMode.Items.Add(new ModeItem { Text = "Less or Equal (<=)", Mode = EVLAZA.PDMObjects.objLevelSwitch.ComparisonMode.LessOrEqual });
            for (int i = 0; i < cmbMode.Items.Count; i++)
            {
                if (((ModeItem)cmbMode.Items[i]).Mode == initialMode)
                {
                    cmbMode.SelectedIndex = i;
                    break;
                }
            }
            // If the initial mode is not one of the five listed, the first entry (Above) is
            // selected so SelectedItem is never null when OK is pressed.
            if (cmbMode.SelectedIndex < 0) cmbMode.SelectedIndex = 0;

            lblValue = new Label { Text = "Value:", AutoSize = true, Location = new System.Drawing.Point(12, 53) };
            txtValue.Location = new System.Drawing.Point(110, 50);
            txtValue.Size = new System.Drawing.Size(190, 24);
            // The invariant culture writes the value with a dot and at most three decimals, so
            // 42.5 shows as "42.5" and 1.23456 as "1.235", independent of the user's regional
            // settings.
            txtValue.Text = initialThreshold.ToString("0.###", CultureInfo.InvariantCulture);

            // OK Button

            btnOK.Text = "OK";
            btnOK.Location = new System.Drawing.Point(144, 100);
            btnOK.Size = new System.Drawing.Size(75, 28);
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Click += (s, e) =>
            {
                if (!TryRead(out string err))
                {
                    MessageBox.Show(this, err, "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Resetting DialogResult to None cancels the close that the button's
                    // DialogResult would otherwise trigger, so the user can correct the value.
                    DialogResult = DialogResult.None;
                }
            };

            // Cancel Button

            btnCancel.Text = "Cancel";
            btnCancel.Location = new System.Drawing.Point(225, 100);
            btnCancel.Size = new System.Drawing.Size(75, 28);
            btnCancel.DialogResult = DialogResult.Cancel;

            AcceptButton = btnOK;
            CancelButton = btnCancel;

            // Add controls to form
            Controls.AddRange(new Control[] { lblMode, cmbMode, lblValue, txtValue, btnOK, btnCancel });

            // Align the two inputs with each other once the labels are sized at
            // the current DPI/font.
            Load += (s, e) => AlignInputsToLabels();
        }

        /// <summary>
        /// Left-align both input controls just right of the widest label so the two
        /// rows read as one table, sized to fill the remaining client width.
        /// </summary>
        private void AlignInputsToLabels()
        {
            // The 8-pixel gap is scaled with the form DPI, for example 8 at 96 DPI and 12 at 144
            // DPI.
            int gap = (int)(8 * (DeviceDpi / 96.0));
            int inputLeft = Math.Max(lblMode.Right, lblValue.Right) + gap;
            cmbMode.Left = inputLeft;
            txtValue.Left = inputLeft;
            // The 12-pixel right margin mirrors the labels' left margin; if the labels are too
            // wide to leave space, the inputs keep their designed width.
            int inputWidth = ClientSize.Width - inputLeft - 12;
            if (inputWidth > 0)
            {
                cmbMode.Width = inputWidth;
                txtValue.Width = inputWidth;
            }
        }

        private bool TryRead(out string error)
        {
            error = null;
            // The fallback to Above matches the combo's default entry.
            if (cmbMode.SelectedItem is ModeItem m) SelectedMode = m.Mode;
            else SelectedMode = EVLAZA.PDMObjects.objLevelSwitch.ComparisonMode.Above;

            // The invariant culture is tried first so text from the line above always parses; the
            // current culture is the fallback for input such as "42,5" on comma-decimal systems.
            // Note that under invariant rules "42,5" may already parse with the comma as a group
            // separator.
            if (!float.TryParse(txtValue.Text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var threshold) &&
                !float.TryParse(txtValue.Text.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out threshold))
            {
                error = "Please enter a valid numeric value (e.g., 300 or 42.5).";
                return false;
            }
            SelectedThreshold = threshold;
            return true;
        }

        /// <summary>
        /// ToString supplies the combo's display text, while Mode carries the value read back in
        /// TryRead.
        /// </summary>
        private struct ModeItem
        {
            public string Text;
            public EVLAZA.PDMObjects.objLevelSwitch.ComparisonMode Mode;
            public override string ToString() => Text;
        }
    }
}
