/*
 * Lists every available sensor in the repository and lets the user check which ones to export.
 * Sensors are sorted by category, then name, and all start checked. OK passes each checked sensor
 * through the repository's CloneSensor and exposes the results in SelectedSensors. If nothing is
 * checked, a message is shown and the dialog stays open. Each row wraps its sensor in
 * SensorListItem so the list displays category, name and part number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
namespace EVLAZA.UI.WizardsGeneral.SensorRepositoryUI
{
    public class frmSensorExportPicker : Form
    {
        private System.ComponentModel.IContainer components;
        private CheckedListBox clbSensors;
        private Button btnSelectAll;
        private Button btnSelectNone;
        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// Starts as an empty list, so reading it after Cancel gives an empty list rather than
        /// null.
        /// </summary>
        public List<EVLAZA.PDMObjects.SensorDefinition> SelectedSensors { get; private set; } = new();

        public frmSensorExportPicker()
        {
            InitializeComponent();
            LoadSensors();
        }

        private void LoadSensors()
        {
            clbSensors.Items.Clear();

            foreach (var sensor in EVLAZA.PDMObjects.SensorRepository.AvailableSensors
                .OrderBy(s => s.Category)
                .ThenBy(s => s.Name))
            {
                // The true argument checks every item, so by default everything is exported.
                clbSensors.Items.Add(new SensorListItem(sensor), true);
            }
        }

        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < clbSensors.Items.Count; i++)
                clbSensors.SetItemChecked(i, true);
        }

        private void btnSelectNone_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < clbSensors.Items.Count; i++)
                clbSensors.SetItemChecked(i, false);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Results keep the sorted list order. The list is assigned before the count check, so
            // an OK with nothing checked leaves SelectedSensors empty while the dialog stays open.
            SelectedSensors = clbSensors.CheckedItems
                .OfType<SensorListItem>()
                .Select(x => EVLAZA.PDMObjects.SensorRepository.CloneSensor(x.Sensor))
                .ToList();

            if (SelectedSensors.Count == 0)
            {
                MessageBox.Show(
                    "Please select at least one sensor.",
                    "Export Sensors",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            clbSensors = new CheckedListBox();
            btnSelectAll = new Button();
            btnSelectNone = new Button();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // clbSensors
            // 
            clbSensors.CheckOnClick = true;
            clbSensors.FormattingEnabled = true;
            clbSensors.Location = new Point(12, 12);
            clbSensors.Name = "clbSensors";
            clbSensors.Size = new Size(760, 346);
            clbSensors.TabIndex = 0;
            // 
            // btnSelectAll
            // 
            btnSelectAll.Location = new Point(12, 370);
            btnSelectAll.Name = "btnSelectAll";
            btnSelectAll.Size = new Size(95, 28);
            btnSelectAll.TabIndex = 1;
            btnSelectAll.Text = "Select All";
            btnSelectAll.UseVisualStyleBackColor = true;
            btnSelectAll.Click += btnSelectAll_Click;
            // 
            // btnSelectNone
            // 
            btnSelectNone.Location = new Point(113, 370);
            btnSelectNone.Name = "btnSelectNone";
            btnSelectNone.Size = new Size(95, 28);
            btnSelectNone.TabIndex = 2;
            btnSelectNone.Text = "Select None";
            btnSelectNone.UseVisualStyleBackColor = true;
            btnSelectNone.Click += btnSelectNone_Click;
            // 
            // btnOK
            // 
            btnOK.Location = new Point(616, 370);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(75, 28);
            btnOK.TabIndex = 3;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.Location = new Point(697, 370);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 28);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // frmSensorExportPicker
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(784, 412);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(btnSelectNone);
            Controls.Add(btnSelectAll);
            Controls.Add(clbSensors);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "frmSensorExportPicker";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Select Sensors To Export";
            ResumeLayout(false);
        }

        /// <summary>
        /// CheckedListBox shows each item through ToString, so this wrapper supplies the row text
        /// and carries the definition back out on OK.
        /// </summary>
        private class SensorListItem
        {
            public EVLAZA.PDMObjects.SensorDefinition Sensor { get; }

            public SensorListItem(EVLAZA.PDMObjects.SensorDefinition sensor)
            {
                Sensor = sensor;
            }

            public override string ToString()
            {
                return $"{Sensor.Category}  |  {Sensor.Name}  |  {Sensor.PartNumber}";
            }
        }
    }
}
