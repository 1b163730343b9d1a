/*
 * Shows a dialog for creating or editing one objSystemStats record (name, CAN termination and
 * baud, keep-alive time, fault-reset option, LED brightness, page names). In edit mode the
 * constructor works on a DeepClone, so Cancel leaves the caller's object untouched; Finish copies
 * the controls into the clone, rebuilds its page list from the grid, then ApplyChanges copies the
 * clone back onto the original. In create mode the freshly built object itself becomes the result.
 * Callers read FinalResult only after the dialog returns DialogResult.OK, because Finish is the
 * only place it is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EVLAZA.Core;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.UI.WizardsGeneral;

namespace EVLAZA.UI.Wizards
{
    public class frmWizSystemStats : Form
    {
        /// <summary>
        /// Set only in edit mode; it is the object Finish writes back into and then hands out as
        /// FinalResult.
        /// </summary>
        private readonly objSystemStats originalStats;   // non-null when editing existing object
        /// <summary>
        /// Every control reads from and writes to this copy, never to originalStats directly.
        /// </summary>
        private objSystemStats editableStats;            // working copy

        private ToolTip toolTip;

        private IContainer components;
        private GroupBox groupBoxSystem;
        private Label label1;
        public TextBox txtName;
        private Label labelMaxHoldOnTime;
        private NumericUpDown numMaxHoldOnTime;
        private Label labelStatusLEDBrightness;
        private NumericUpDown numStatusLEDBrightness;
        private GroupBox groupBoxCAN1;
        private CheckBox chkCAN1Term;
        private Label labelCAN1Baud;
        private ComboBox cmbCAN1Baud;
        private GroupBox groupBoxCAN2;
        private CheckBox chkCAN2Term;
        private Label labelCAN2Baud;
        private ComboBox cmbCAN2Baud;
        private GroupBox groupBoxPages;
        private DataGridView dgvPageNames;
        private DataGridViewTextBoxColumn colPageIndex;
        private DataGridViewTextBoxColumn colPageName;
        private Button btnFinish;
        private Button btnCancel;
        private Button btnHelp;
        private Label label2;
        private CheckBox chkCyclingIgnitionResetsFaults;

        /// <summary>
        /// Stays null after Cancel or closing the window. In edit mode it is the same reference the
        /// caller passed in, not a new object.
        /// </summary>
        public objSystemStats FinalResult { get; private set; }

        public frmWizSystemStats(objSystemStats existingStats = null)
        {
            InitializeComponent();

            if (existingStats != null)
            {
                originalStats = existingStats;
                editableStats = DeepClone(existingStats);
                btnFinish.Text = "Save";
            }
            else
            {
                originalStats = null;
                // A new object takes a version number from the coordinator and gets the default
                // name "System".
                editableStats = new objSystemStats(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
                editableStats.Name = "System";
                btnFinish.Text = "Create";
            }

            // Populate baud dropdowns from enum
            cmbCAN1Baud.DataSource = Enum.GetValues(typeof(CanBaudRate));
            // DataSource must be set before SelectedItem below, otherwise there are no items for
            // the stored baud value to match.
            cmbCAN2Baud.DataSource = Enum.GetValues(typeof(CanBaudRate));

            // Bind controls
            txtName.Text = editableStats.Name;

            chkCAN1Term.Checked = editableStats.CAN1ResistorEnabled;
            chkCAN2Term.Checked = editableStats.CAN2ResistorEnabled;

            cmbCAN1Baud.SelectedItem = editableStats.CAN1Baud;
            cmbCAN2Baud.SelectedItem = editableStats.CAN2Baud;

            // MaxHoldOnTime numeric range [0..600]
            numMaxHoldOnTime.Minimum = 0;
            numMaxHoldOnTime.Maximum = 600;
            // Minimum and Maximum are set first because NumericUpDown throws when Value falls
            // outside its range. Clamping keeps bad stored data from doing that: 900 becomes 600
            // and -5 becomes 0.
            numMaxHoldOnTime.Value = Math.Min(Math.Max(editableStats.MaxKeepAliveTime, 0), 600);

            // Cycling ignition resets channel faults checkbox
            chkCyclingIgnitionResetsFaults.Checked = editableStats.CyclingIgnitionResetsChannelFaults;

            // Status LED brightness numeric range [0..100]
            numStatusLEDBrightness.Minimum = 0;
            numStatusLEDBrightness.Maximum = 100;
            // Same clamp on 0..100: a stored 150 shows as 100, and saving then writes 100 back.
            numStatusLEDBrightness.Value = Math.Min(Math.Max(editableStats.StatusLEDBrightness, 0), 100);

            // Pages grid
            PopulatePageNamesGrid();

            // ToolTips
            toolTip = new ToolTip
            {
                AutoPopDelay = 5000,
                InitialDelay = 500,
                ReshowDelay = 500,
                ShowAlways = true
            };
            toolTip.SetToolTip(txtName, "Display name for the System object.");
            toolTip.SetToolTip(chkCAN1Term, PropertyHelper.GetDescription<objSystemStats>(nameof(objSystemStats.CAN1ResistorEnabled)));
            toolTip.SetToolTip(cmbCAN1Baud, PropertyHelper.GetDescription<objSystemStats>(nameof(objSystemStats.CAN1Baud)));
            toolTip.SetToolTip(chkCAN2Term, PropertyHelper.GetDescription<objSystemStats>(nameof(objSystemStats.CAN2ResistorEnabled)));
            toolTip.SetToolTip(cmbCAN2Baud, PropertyHelper.GetDescription<objSystemStats>(nameof(objSystemStats.CAN2Baud)));
            toolTip.SetToolTip(dgvPageNames, PropertyHelper.GetDescription<objSystemStats>(nameof(objSystemStats.Pages)));
            toolTip.SetToolTip(numMaxHoldOnTime, PropertyHelper.GetDescription<objSystemStats>("MaxHoldOnTime"));
            toolTip.SetToolTip(chkCyclingIgnitionResetsFaults, PropertyHelper.GetDescription<objSystemStats>(nameof(objSystemStats.CyclingIgnitionResetsChannelFaults)));
            toolTip.SetToolTip(numStatusLEDBrightness, PropertyHelper.GetDescription<objSystemStats>(nameof(objSystemStats.StatusLEDBrightness)));
        }

        /**
         * @brief Deep clone the objSystemStats object to allow editing without modifying the original until confirmed
         */
        private objSystemStats DeepClone(objSystemStats source)
        {
            // The clone takes its own new object version rather than the source's. ApplyChanges
            // does not copy the version, so the original keeps its own.
            var clone = new objSystemStats(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                Name = source.Name,
                CAN1ResistorEnabled = source.CAN1ResistorEnabled,
                CAN1Baud = source.CAN1Baud,
                CAN2ResistorEnabled = source.CAN2ResistorEnabled,
                CAN2Baud = source.CAN2Baud,
                MaxKeepAliveTime = source.MaxKeepAliveTime,
                CyclingIgnitionResetsChannelFaults = source.CyclingIgnitionResetsChannelFaults,
                StatusLEDBrightness = source.StatusLEDBrightness,
            };

            // Deep clone Pages
            clone.Pages = new System.Collections.Generic.List<PageInfo>();
            // A null source page list still gives the clone an empty, non-null list, which
            // ReadPageNamesFromGrid and ApplyChanges both build on.
            if (source.Pages != null)
            {
                foreach (var p in source.Pages)
                {
                    // New PageInfo instances are made so that grid edits and the ID assignment
                    // cannot reach the original's pages.
                    clone.Pages.Add(new PageInfo(p.ID, p.Name));
                }
            }

            // Deep clone triggers
            if (source.ResetFaultTrigger != null)
            {
                // Each trigger is copied field by field into a new TriggerSource. A null trigger
                // stays null on the clone.
                clone.ResetFaultTrigger = new TriggerSource
                {
                    SourceObjectID = source.ResetFaultTrigger.SourceObjectID,
                    OutputLinkID = source.ResetFaultTrigger.OutputLinkID
                };
            }

            if (source.KeepAliveTrigger != null)
            {
                clone.KeepAliveTrigger = new TriggerSource
                {
                    SourceObjectID = source.KeepAliveTrigger.SourceObjectID,
                    OutputLinkID = source.KeepAliveTrigger.OutputLinkID
                };
            }

            return clone;
        }

        /**
         * @brief Apply changes from the editable copy back to the original object (for editing existing)
         */
        private void ApplyChanges(objSystemStats source, objSystemStats target)
        {
            // Copies the same scalar fields DeepClone copies, so both methods must be updated
            // together when a field is added.
            target.Name = source.Name;
            target.CAN1ResistorEnabled = source.CAN1ResistorEnabled;
            target.CAN1Baud = source.CAN1Baud;
            target.CAN2ResistorEnabled = source.CAN2ResistorEnabled;
            target.CAN2Baud = source.CAN2Baud;
            target.MaxKeepAliveTime = source.MaxKeepAliveTime;
            target.CyclingIgnitionResetsChannelFaults = source.CyclingIgnitionResetsChannelFaults;
            target.StatusLEDBrightness = source.StatusLEDBrightness;

            // Update Pages
            target.Pages.Clear();
            if (source.Pages != null)
            {
                foreach (var p in source.Pages)
                {
                    // The target's list is cleared and refilled with fresh PageInfo objects, so it
                    // holds no reference to the clone's page objects.
                    target.Pages.Add(new PageInfo(p.ID, p.Name));
                }
            }

            // Update triggers
            if (source.ResetFaultTrigger != null)
            {
                // When the source trigger is null the target's trigger is left as it was. When it
                // is non-null, an existing target trigger is updated in place rather than
                // replaced.
                if (target.ResetFaultTrigger == null)
                {
                    target.ResetFaultTrigger = new TriggerSource();
                }
                target.ResetFaultTrigger.SourceObjectID = source.ResetFaultTrigger.SourceObjectID;
                target.ResetFaultTrigger.OutputLinkID = source.ResetFaultTrigger.OutputLinkID;
            }

            if (source.KeepAliveTrigger != null)
            {
                if (target.KeepAliveTrigger == null)
                {
                    target.KeepAliveTrigger = new TriggerSource();
                }
                target.KeepAliveTrigger.SourceObjectID = source.KeepAliveTrigger.SourceObjectID;
                target.KeepAliveTrigger.OutputLinkID = source.KeepAliveTrigger.OutputLinkID;
            }
        }

        /**
         * @brief Populate the pages grid with existing page data
         */
        private void PopulatePageNamesGrid()
        {
            // Rows are cleared first so that repeated calls do not duplicate pages.
            dgvPageNames.Rows.Clear();

            if (editableStats.Pages != null && editableStats.Pages.Count > 0)
            {
                foreach (var page in editableStats.Pages)
                {
                    int rowIndex = dgvPageNames.Rows.Add();

                    dgvPageNames.Rows[rowIndex].Cells[colPageIndex.Name].Value = page.ID;
                    dgvPageNames.Rows[rowIndex].Cells[colPageName.Name].Value = page.Name;
                    // The Tag holds the page ID; ReadPageNamesFromGrid uses it to tell loaded rows
                    // from rows the user added, which have no Tag.
                    dgvPageNames.Rows[rowIndex].Tag = page.ID; // store original page ID
                }
            }
        }

        /**
         * @brief Read pages from the grid into the editable stats
         */
        private void ReadPageNamesFromGrid()
        {
            var pages = new System.Collections.Generic.List<PageInfo>();
            var existing = new System.Collections.Generic.HashSet<int>();

            foreach (DataGridViewRow row in dgvPageNames.Rows)
            {
                // Skips the blank placeholder row the grid shows for adding entries; it is not a
                // page.
                if (row.IsNewRow)
                {
                    continue;
                }

                // An empty or null cell becomes an empty name, so the row is kept rather than
                // dropped.
                string name = row.Cells[colPageName.Name].Value?.ToString() ?? string.Empty;
                int id;

                if (row.Tag is int th)
                {
                    id = th;
                    existing.Add(id);
                }
                else
                {
                    // -1 marks a row that still needs an ID; the loop below replaces it.
                    id = -1;
                }

                pages.Add(new PageInfo(id, name));
            }

            // Assign IDs to new entries if needed
            int nextId = 0;
            if (existing.Count > 0)
            {
                // New IDs start above the highest kept ID. With kept IDs {0, 1, 4} and two new
                // rows, nextId starts at 5 and the new pages get 5 and 6. With no kept IDs,
                // numbering starts at 0.
                nextId = existing.Max() + 1;
            }

            foreach (var p in pages)
            {
                if (p.ID == -1)
                {
                    // Adding each assigned ID to the set keeps later new rows from reusing it.
                    while (existing.Contains(nextId))
                    {
                        nextId++;
                    }

                    p.ID = nextId;
                    existing.Add(nextId);
                }
            }

            // This replaces the list wholesale, so the pages' order follows the grid rows.
            editableStats.Pages = pages;
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Copy control values into the editable copy and apply changes
            editableStats.Name = txtName.Text.Trim();
            editableStats.CAN1ResistorEnabled = chkCAN1Term.Checked;
            editableStats.CAN2ResistorEnabled = chkCAN2Term.Checked;

            // The baud is only overwritten when the selection is a CanBaudRate, so a null
            // selection keeps the earlier value.
            if (cmbCAN1Baud.SelectedItem is CanBaudRate baud1)
                editableStats.CAN1Baud = baud1;
            if (cmbCAN2Baud.SelectedItem is CanBaudRate baud2)
                editableStats.CAN2Baud = baud2;

            // Casting the decimal to int drops any fraction, but both controls keep their default
            // of zero decimal places.
            editableStats.MaxKeepAliveTime = (int)numMaxHoldOnTime.Value;
            editableStats.CyclingIgnitionResetsChannelFaults = chkCyclingIgnitionResetsFaults.Checked;

            editableStats.StatusLEDBrightness = (int)numStatusLEDBrightness.Value;

            // Must run before ApplyChanges so that the original receives the edited page list.
            ReadPageNamesFromGrid();

            // Edit mode writes into the caller's object. Create mode hands out the working copy
            // itself.
            if (originalStats != null)
            {
                ApplyChanges(editableStats, originalStats);
                FinalResult = originalStats;
            }
            else
            {
                FinalResult = editableStats;
            }

            // Setting DialogResult before Close is what lets ShowDialog callers see OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Only the dialog result is set; editableStats is simply dropped, so no change reaches the
        /// caller.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void frmWizSystemStats_Load(object sender, EventArgs e)
        {
            // Positions Help, Finish and Cancel in a row using the current and design-time scaling
            // dimensions.
            WizardLayoutHelper.PlaceRightRow(this, CurrentAutoScaleDimensions, AutoScaleDimensions, 8, 5, 6, btnHelp, btnFinish, btnCancel);
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            CHMLauncher.OpenHelpByID(this, 50);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the components container only on an explicit dispose, then lets the base
            // form dispose its controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. The name box is disabled with a 17-character limit, and the pages
        /// group box is both hidden and disabled, so the grid can only hold the pages the
        /// constructor loaded.
        /// </summary>
        private void InitializeComponent()
        {
            groupBoxSystem = new GroupBox();
            numStatusLEDBrightness = new NumericUpDown();
            labelStatusLEDBrightness = new Label();
            chkCyclingIgnitionResetsFaults = new CheckBox();
            label2 = new Label();
            numMaxHoldOnTime = new NumericUpDown();
            labelMaxHoldOnTime = new Label();
            txtName = new TextBox();
            label1 = new Label();
            groupBoxCAN1 = new GroupBox();
            chkCAN1Term = new CheckBox();
            labelCAN1Baud = new Label();
            cmbCAN1Baud = new ComboBox();
            groupBoxCAN2 = new GroupBox();
            chkCAN2Term = new CheckBox();
            labelCAN2Baud = new Label();
            cmbCAN2Baud = new ComboBox();
            groupBoxPages = new GroupBox();
            dgvPageNames = new DataGridView();
            colPageIndex = new DataGridViewTextBoxColumn();
            colPageName = new DataGridViewTextBoxColumn();
            btnFinish = new Button();
            btnCancel = new Button();
            btnHelp = new Button();
            groupBoxSystem.SuspendLayout();
            ((ISupportInitialize)numStatusLEDBrightness).BeginInit();
            ((ISupportInitialize)numMaxHoldOnTime).BeginInit();
            groupBoxCAN1.SuspendLayout();
            groupBoxCAN2.SuspendLayout();
            groupBoxPages.SuspendLayout();
            ((ISupportInitialize)dgvPageNames).BeginInit();
            SuspendLayout();
            // 
            // groupBoxSystem
            // 
            groupBoxSystem.Controls.Add(numStatusLEDBrightness);
            groupBoxSystem.Controls.Add(labelStatusLEDBrightness);
            groupBoxSystem.Controls.Add(chkCyclingIgnitionResetsFaults);
            groupBoxSystem.Controls.Add(label2);
            groupBoxSystem.Controls.Add(numMaxHoldOnTime);
            groupBoxSystem.Controls.Add(labelMaxHoldOnTime);
            groupBoxSystem.Controls.Add(txtName);
            groupBoxSystem.Controls.Add(label1);
            groupBoxSystem.Location = new Point(8, 8);
            groupBoxSystem.Name = "groupBoxSystem";
            groupBoxSystem.Size = new Size(666, 170);
            groupBoxSystem.TabIndex = 0;
            groupBoxSystem.TabStop = false;
            groupBoxSystem.Text = "System";
            // 
            // numStatusLEDBrightness
            // 
            numStatusLEDBrightness.Location = new Point(156, 79);
            numStatusLEDBrightness.Name = "numStatusLEDBrightness";
            numStatusLEDBrightness.Size = new Size(80, 23);
            numStatusLEDBrightness.TabIndex = 7;
            // 
            // labelStatusLEDBrightness
            // 
            labelStatusLEDBrightness.AutoSize = true;
            labelStatusLEDBrightness.Location = new Point(12, 81);
            labelStatusLEDBrightness.Name = "labelStatusLEDBrightness";
            labelStatusLEDBrightness.Size = new Size(123, 15);
            labelStatusLEDBrightness.TabIndex = 6;
            labelStatusLEDBrightness.Text = "Status LED Brightness:";
            // 
            // chkCyclingIgnitionResetsFaults
            // 
            chkCyclingIgnitionResetsFaults.AutoSize = true;
            chkCyclingIgnitionResetsFaults.Location = new Point(12, 140);
            chkCyclingIgnitionResetsFaults.Name = "chkCyclingIgnitionResetsFaults";
            chkCyclingIgnitionResetsFaults.Size = new Size(220, 19);
            chkCyclingIgnitionResetsFaults.TabIndex = 11;
            chkCyclingIgnitionResetsFaults.Text = "Cycling ignition resets channel faults";
            chkCyclingIgnitionResetsFaults.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Segoe UI", 9F, FontStyle.Italic);
            label2.Location = new Point(246, 54);
            label2.Name = "label2";
            label2.Size = new Size(360, 15);
            label2.TabIndex = 4;
            label2.Text = "Maximum Keep-Alive Time (leave as 0 to make fully user controlled)";
            // 
            // numMaxHoldOnTime
            // 
            numMaxHoldOnTime.Location = new Point(156, 50);
            numMaxHoldOnTime.Maximum = new decimal(new int[] { 600, 0, 0, 0 });
            numMaxHoldOnTime.Name = "numMaxHoldOnTime";
            numMaxHoldOnTime.Size = new Size(80, 23);
            numMaxHoldOnTime.TabIndex = 3;
            // 
            // labelMaxHoldOnTime
            // 
            labelMaxHoldOnTime.AutoSize = true;
            labelMaxHoldOnTime.Location = new Point(12, 54);
            labelMaxHoldOnTime.Name = "labelMaxHoldOnTime";
            labelMaxHoldOnTime.Size = new Size(138, 15);
            labelMaxHoldOnTime.TabIndex = 2;
            labelMaxHoldOnTime.Text = "Max Keep-Alive Time (s):";
            // 
            // txtName
            // 
            txtName.Enabled = false;
            txtName.Location = new Point(60, 21);
            txtName.MaxLength = 17;
            txtName.Name = "txtName";
            txtName.Size = new Size(200, 23);
            txtName.TabIndex = 1;
            txtName.Text = "System";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 24);
            label1.Name = "label1";
            label1.Size = new Size(42, 15);
            label1.TabIndex = 0;
            label1.Text = "Name:";
            // 
            // groupBoxCAN1
            // 
            groupBoxCAN1.Controls.Add(chkCAN1Term);
            groupBoxCAN1.Controls.Add(labelCAN1Baud);
            groupBoxCAN1.Controls.Add(cmbCAN1Baud);
            groupBoxCAN1.Location = new Point(8, 184);
            groupBoxCAN1.Name = "groupBoxCAN1";
            groupBoxCAN1.Size = new Size(326, 80);
            groupBoxCAN1.TabIndex = 1;
            groupBoxCAN1.TabStop = false;
            groupBoxCAN1.Text = "CAN1";
            // 
            // chkCAN1Term
            // 
            chkCAN1Term.AutoSize = true;
            chkCAN1Term.CheckAlign = ContentAlignment.MiddleRight;
            chkCAN1Term.Location = new Point(12, 22);
            chkCAN1Term.Name = "chkCAN1Term";
            chkCAN1Term.Size = new Size(142, 19);
            chkCAN1Term.TabIndex = 0;
            chkCAN1Term.Text = "120Ω Termination On:";
            chkCAN1Term.UseVisualStyleBackColor = true;
            // 
            // labelCAN1Baud
            // 
            labelCAN1Baud.AutoSize = true;
            labelCAN1Baud.Location = new Point(12, 49);
            labelCAN1Baud.Name = "labelCAN1Baud";
            labelCAN1Baud.Size = new Size(37, 15);
            labelCAN1Baud.TabIndex = 1;
            labelCAN1Baud.Text = "Baud:";
            // 
            // cmbCAN1Baud
            // 
            cmbCAN1Baud.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbCAN1Baud.FormattingEnabled = true;
            cmbCAN1Baud.Location = new Point(60, 46);
            cmbCAN1Baud.Name = "cmbCAN1Baud";
            cmbCAN1Baud.Size = new Size(180, 23);
            cmbCAN1Baud.TabIndex = 2;
            // 
            // groupBoxCAN2
            // 
            groupBoxCAN2.Controls.Add(chkCAN2Term);
            groupBoxCAN2.Controls.Add(labelCAN2Baud);
            groupBoxCAN2.Controls.Add(cmbCAN2Baud);
            groupBoxCAN2.Location = new Point(348, 184);
            groupBoxCAN2.Name = "groupBoxCAN2";
            groupBoxCAN2.Size = new Size(326, 80);
            groupBoxCAN2.TabIndex = 2;
            groupBoxCAN2.TabStop = false;
            groupBoxCAN2.Text = "CAN2";
            // 
            // chkCAN2Term
            // 
            chkCAN2Term.AutoSize = true;
            chkCAN2Term.CheckAlign = ContentAlignment.MiddleRight;
            chkCAN2Term.Location = new Point(12, 22);
            chkCAN2Term.Name = "chkCAN2Term";
            chkCAN2Term.Size = new Size(142, 19);
            chkCAN2Term.TabIndex = 0;
            chkCAN2Term.Text = "120Ω Termination On:";
            chkCAN2Term.UseVisualStyleBackColor = true;
            // 
            // labelCAN2Baud
            // 
            labelCAN2Baud.AutoSize = true;
            labelCAN2Baud.Location = new Point(12, 49);
            labelCAN2Baud.Name = "labelCAN2Baud";
            labelCAN2Baud.Size = new Size(37, 15);
            labelCAN2Baud.TabIndex = 1;
            labelCAN2Baud.Text = "Baud:";
            // 
            // cmbCAN2Baud
            // 
            cmbCAN2Baud.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbCAN2Baud.FormattingEnabled = true;
            cmbCAN2Baud.Location = new Point(60, 46);
            cmbCAN2Baud.Name = "cmbCAN2Baud";
            cmbCAN2Baud.Size = new Size(180, 23);
            cmbCAN2Baud.TabIndex = 2;
            // 
            // groupBoxPages
            // 
            groupBoxPages.Controls.Add(dgvPageNames);
            groupBoxPages.Enabled = false;
            groupBoxPages.Location = new Point(4, 345);
            groupBoxPages.Name = "groupBoxPages";
            groupBoxPages.Size = new Size(666, 180);
            groupBoxPages.TabIndex = 3;
            groupBoxPages.TabStop = false;
            groupBoxPages.Text = "Visual Designer Pages";
            groupBoxPages.Visible = false;
            // 
            // dgvPageNames
            // 
            dgvPageNames.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvPageNames.Columns.AddRange(new DataGridViewColumn[] { colPageIndex, colPageName });
            dgvPageNames.Location = new Point(12, 22);
            dgvPageNames.Name = "dgvPageNames";
            dgvPageNames.RowHeadersVisible = false;
            dgvPageNames.Size = new Size(642, 150);
            dgvPageNames.TabIndex = 0;
            // 
            // colPageIndex
            // 
            colPageIndex.HeaderText = "Index";
            colPageIndex.Name = "colPageIndex";
            colPageIndex.ReadOnly = true;
            colPageIndex.Width = 60;
            // 
            // colPageName
            // 
            colPageName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            colPageName.HeaderText = "Page Name";
            colPageName.Name = "colPageName";
            // 
            // btnFinish
            // 
            btnFinish.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnFinish.Location = new Point(513, 270);
            btnFinish.Name = "btnFinish";
            btnFinish.Size = new Size(75, 33);
            btnFinish.TabIndex = 5;
            btnFinish.Text = "Finish";
            btnFinish.UseVisualStyleBackColor = true;
            btnFinish.Click += btnFinish_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Location = new Point(599, 270);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 33);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnHelp
            // 
            btnHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnHelp.Location = new Point(432, 270);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new Size(75, 33);
            btnHelp.TabIndex = 6;
            btnHelp.Text = "Help";
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += btnHelp_Click;
            // 
            // frmWizSystemStats
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(682, 308);
            Controls.Add(btnCancel);
            Controls.Add(btnHelp);
            Controls.Add(btnFinish);
            Controls.Add(groupBoxPages);
            Controls.Add(groupBoxCAN2);
            Controls.Add(groupBoxCAN1);
            Controls.Add(groupBoxSystem);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MinimumSize = new Size(682, 308);
            Name = "frmWizSystemStats";
            StartPosition = FormStartPosition.CenterParent;
            Text = "System Settings";
            Load += frmWizSystemStats_Load;
            groupBoxSystem.ResumeLayout(false);
            groupBoxSystem.PerformLayout();
            ((ISupportInitialize)numStatusLEDBrightness).EndInit();
            ((ISupportInitialize)numMaxHoldOnTime).EndInit();
            groupBoxCAN1.ResumeLayout(false);
            groupBoxCAN1.PerformLayout();
            groupBoxCAN2.ResumeLayout(false);
            groupBoxCAN2.PerformLayout();
            groupBoxPages.ResumeLayout(false);
            ((ISupportInitialize)dgvPageNames).EndInit();
            ResumeLayout(false);
        }
    }
}
