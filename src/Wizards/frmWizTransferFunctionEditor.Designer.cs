namespace EVLAZA.Wizards
{
    partial class frmWizTransferFunctionEditor
    {
        private System.ComponentModel.IContainer components = null;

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
            components = new System.ComponentModel.Container();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            dataGridView = new System.Windows.Forms.DataGridView();
            btnFinish = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            txtInputUnit = new System.Windows.Forms.TextBox();
            txtOutputUnit = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(components);
            interpolateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            btnSelectfromDbase = new System.Windows.Forms.Button();
            btnThermistor = new System.Windows.Forms.Button();
            btnAutoScale = new System.Windows.Forms.Button();
            btnHelp = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dataGridView).BeginInit();
            contextMenuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // pictureBox1
            // 
            pictureBox1.Location = new System.Drawing.Point(12, 12);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(605, 426);
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            pictureBox1.MouseUp += pictureBox1_MouseUp;
            // 
            // dataGridView
            // 
            dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView.Location = new System.Drawing.Point(623, 12);
            dataGridView.Name = "dataGridView";
            dataGridView.Size = new System.Drawing.Size(322, 426);
            dataGridView.TabIndex = 1;
            dataGridView.CellContentClick += dataGridView_CellContentClick;
            dataGridView.KeyDown += dataGridView_KeyDown_1;
            // 
            // btnFinish
            // 
            btnFinish.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnFinish.Location = new System.Drawing.Point(747, 473);
            btnFinish.Name = "btnFinish";
            btnFinish.Size = new System.Drawing.Size(96, 40);
            btnFinish.TabIndex = 2;
            btnFinish.Text = "Finish";
            btnFinish.UseVisualStyleBackColor = true;
            btnFinish.Click += btnFinish_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnCancel.Location = new System.Drawing.Point(849, 473);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(96, 40);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(448, 457);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(63, 15);
            label1.TabIndex = 3;
            label1.Text = "Input Unit:";
            // 
            // txtInputUnit
            // 
            txtInputUnit.Location = new System.Drawing.Point(517, 454);
            txtInputUnit.MaxLength = 5;
            txtInputUnit.Name = "txtInputUnit";
            txtInputUnit.Size = new System.Drawing.Size(100, 23);
            txtInputUnit.TabIndex = 4;
            txtInputUnit.Text = "V";
            // 
            // txtOutputUnit
            // 
            txtOutputUnit.Location = new System.Drawing.Point(517, 483);
            txtOutputUnit.MaxLength = 5;
            txtOutputUnit.Name = "txtOutputUnit";
            txtOutputUnit.Size = new System.Drawing.Size(100, 23);
            txtOutputUnit.TabIndex = 6;
            txtOutputUnit.Text = "%";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(438, 486);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(73, 15);
            label2.TabIndex = 5;
            label2.Text = "Output Unit:";
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { interpolateToolStripMenuItem });
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new System.Drawing.Size(132, 26);
            // 
            // interpolateToolStripMenuItem
            // 
            interpolateToolStripMenuItem.Name = "interpolateToolStripMenuItem";
            interpolateToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            interpolateToolStripMenuItem.Text = "Interpolate";
            // 
            // btnSelectfromDbase
            // 
            btnSelectfromDbase.Location = new System.Drawing.Point(82, 444);
            btnSelectfromDbase.Name = "btnSelectfromDbase";
            btnSelectfromDbase.Size = new System.Drawing.Size(176, 40);
            btnSelectfromDbase.TabIndex = 7;
            btnSelectfromDbase.Text = "Select from Sensor Database";
            btnSelectfromDbase.UseVisualStyleBackColor = true;
            btnSelectfromDbase.Click += btnSelectfromDbase_Click;
            // 
            // btnThermistor
            // 
            btnThermistor.Location = new System.Drawing.Point(264, 444);
            btnThermistor.Name = "btnThermistor";
            btnThermistor.Size = new System.Drawing.Size(169, 40);
            btnThermistor.TabIndex = 8;
            btnThermistor.Text = "Generate Sensor Curve";
            btnThermistor.UseVisualStyleBackColor = true;
            btnThermistor.Click += btnThermistor_Click;
            // 
            // btnAutoScale
            // 
            btnAutoScale.Location = new System.Drawing.Point(12, 444);
            btnAutoScale.Name = "btnAutoScale";
            btnAutoScale.Size = new System.Drawing.Size(64, 40);
            btnAutoScale.TabIndex = 9;
            btnAutoScale.Text = "ReScale";
            btnAutoScale.UseVisualStyleBackColor = true;
            btnAutoScale.Click += btnAutoScale_Click;
            // 
            // btnHelp
            // 
            btnHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnHelp.Location = new System.Drawing.Point(645, 473);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new System.Drawing.Size(96, 40);
            btnHelp.TabIndex = 2;
            btnHelp.Text = "Help";
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += btnHelp_Click;
            // 
            // frmWizTransferFunctionEditor
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(953, 518);
            Controls.Add(btnAutoScale);
            Controls.Add(btnThermistor);
            Controls.Add(btnSelectfromDbase);
            Controls.Add(txtOutputUnit);
            Controls.Add(label2);
            Controls.Add(txtInputUnit);
            Controls.Add(label1);
            Controls.Add(btnCancel);
            Controls.Add(btnHelp);
            Controls.Add(btnFinish);
            Controls.Add(dataGridView);
            Controls.Add(pictureBox1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            MinimumSize = new System.Drawing.Size(953, 518);
            Name = "frmWizTransferFunctionEditor";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Edit Transfer Function";
            Load += frmWizTransferFunctionEditor_Load;
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ((System.ComponentModel.ISupportInitialize)dataGridView).EndInit();
            contextMenuStrip1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.Button btnFinish;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtInputUnit;
        private System.Windows.Forms.TextBox txtOutputUnit;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem interpolateToolStripMenuItem;
        private System.Windows.Forms.Button btnSelectfromDbase;
        private System.Windows.Forms.Button btnThermistor;
        private System.Windows.Forms.Button btnAutoScale;
        private System.Windows.Forms.Button btnHelp;
    }
}
