/*
 * Pin editing dialog. On Load it copies the controller's pins into a local binding list and binds
 * a three-column grid to it. The Save button hands that list back through SetPins, then closes
 * with OK. Until then, grid edits touch only the copies.
 */
using EVLAZA.PDMObjects.Pins;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EVLAZA.Wizards
{
    public class frmExpertPinsEditor : Form
    {
        // 1. Eigene Liste für den BindingList, zum Verwerfen bei Cancel
        private BindingList<objRWPin> _editablePins;

        private IContainer components;
        private DataGridView dataGridViewPins;
        private Button btnSave;

        public frmExpertPinsEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds fresh objRWPin instances so grid edits never touch the controller's objects. Every
        /// property is carried over, as SetPins replaces the controller's pins with these.
        /// </summary>
        private void frmPinsEditor_Load(object sender, EventArgs e)
        {
            // 2. Holt die Pinns aus dem Controller
            var originalPins = PinsController.Instance.GetPins();

            // 3. Erstellt ein eigens neues objekt anhand Frisch angelegter pins welche die Daten aus der Liste mitbekommt
            _editablePins = new BindingList<objRWPin>(
                originalPins.Select(p => new objRWPin
                {
                    PinNumber = p.PinNumber,
                    MENaming = p.MENaming,
                    UserTitle = p.UserTitle,
                    UserDescription = p.UserDescription,
                    pinType = p.pinType,
                    ConnectorName = p.ConnectorName,
                    MaxCurrent = p.MaxCurrent,
                    isAvailOn16Channel = p.isAvailOn16Channel,
                    isBraked = p.isBraked
                }).ToList()
            );

            //Das eigene neue objekt wird mitbenutzt
            dataGridViewPins.AutoGenerateColumns = false;
            // With AutoGenerateColumns off, the grid shows only the columns added below, each
            // bound through DataPropertyName. Because the source is a BindingList, committed cell
            // edits go straight into the copied objects.
            dataGridViewPins.DataSource = _editablePins;

            // Spalte werden gemuss der objRWPin gelegt
            var colPinNumber = new DataGridViewTextBoxColumn
            {
                DataPropertyName = "PinNumber",
                HeaderText = "Pin Number",
                ReadOnly = true 
            };
            // Read-only, so each row keeps its pin number. Only title and description are
            // editable, and properties without a column pass through unchanged.
            dataGridViewPins.Columns.Add(colPinNumber);

            var colPinName = new DataGridViewTextBoxColumn
            {
                DataPropertyName = "UserTitle",
                HeaderText = "Pin Name"
            };
            dataGridViewPins.Columns.Add(colPinName);

            var colDescription = new DataGridViewTextBoxColumn
            {
                DataPropertyName = "UserDescription",
                HeaderText = "Description",
                Width = 300
            };
            // 300 of the grid's 564-pixel width.
            dataGridViewPins.Columns.Add(colDescription);
        }

        // 5. Beim schließen werden die eigenen einträge dem orginal file gegeben
        private void frmPinsEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            PinsController.Instance.SetPins(_editablePins);
        }

        private void btnSave_Click_1(object sender, EventArgs e)
        {
            // Writes back before closing. Setting DialogResult already closes a modally shown
            // form, and Close also covers a modeless one.
            PinsController.Instance.SetPins(_editablePins);

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // Guards against a container that was never created.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The button sits at y 320, 8 pixels below the grid's bottom edge (12 + 300). Load is
        /// wired here, so the columns are built on first show.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle alternatingStyle = new DataGridViewCellStyle();
            dataGridViewPins = new DataGridView();
            btnSave = new Button();
            ((ISupportInitialize)dataGridViewPins).BeginInit();
            SuspendLayout();
            // 
            // dataGridViewPins
            // 
            dataGridViewPins.AllowUserToAddRows = false;
            dataGridViewPins.AllowUserToDeleteRows = false;
            dataGridViewPins.AllowUserToResizeColumns = false;
            dataGridViewPins.AllowUserToResizeRows = false;
            alternatingStyle.BackColor = Color.FromArgb(224, 224, 224);
            dataGridViewPins.AlternatingRowsDefaultCellStyle = alternatingStyle;
            dataGridViewPins.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewPins.Location = new Point(12, 12);
            dataGridViewPins.MultiSelect = false;
            dataGridViewPins.Name = "dataGridViewPins";
            dataGridViewPins.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dataGridViewPins.RowHeadersVisible = false;
            dataGridViewPins.Size = new Size(564, 300);
            dataGridViewPins.TabIndex = 0;
            // 
            // btnSave
            // 
            btnSave.Location = new Point(12, 320);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(150, 30);
            btnSave.TabIndex = 1;
            btnSave.Text = "Save and Close";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += new EventHandler(btnSave_Click_1);
            // 
            // frmPinsEditor
            // 
            ClientSize = new Size(582, 358);
            Controls.Add(btnSave);
            Controls.Add(dataGridViewPins);
            FormBorderStyle = FormBorderStyle.Fixed3D;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmPinsEditor";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Pins Editor";
            Load += new EventHandler(frmPinsEditor_Load);
            ((ISupportInitialize)dataGridViewPins).EndInit();
            ResumeLayout(false);
        }
    }
}
