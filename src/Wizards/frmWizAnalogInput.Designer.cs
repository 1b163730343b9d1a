namespace EVLAZA.Wizards
{
    partial class frmWizAnalogInput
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            picHeaderView = new PictureBox();
            btnSelectPin = new Button();
            lblSelectedPinInfo = new Label();
            btnFinish = new Button();
            groupBox1 = new GroupBox();
            lblEditHint = new Label();
            picTfrFunction = new PictureBox();
            numFilterLevel = new NumericUpDown();
            label4 = new Label();
            cmbPullupMode = new ComboBox();
            label3 = new Label();
            label2 = new Label();
            txtUnit = new TextBox();
            label1 = new Label();
            txtName = new TextBox();
            btnCancel = new Button();
            btnHelp = new Button();
            ((System.ComponentModel.ISupportInitialize)picHeaderView).BeginInit();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picTfrFunction).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numFilterLevel).BeginInit();
            SuspendLayout();
            // 
            // picHeaderView
            // 
            picHeaderView.Location = new Point(11, 12);
            picHeaderView.Name = "picHeaderView";
            picHeaderView.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            picHeaderView.Size = new Size(666, 181);
            picHeaderView.TabIndex = 0;
            picHeaderView.TabStop = false;
            picHeaderView.Click += picHeaderView_Click;
            // 
            // btnSelectPin
            // 
            btnSelectPin.ForeColor = Color.Black;
            btnSelectPin.Location = new Point(6, 17);
            btnSelectPin.Name = "btnSelectPin";
            btnSelectPin.Size = new Size(75, 23);
            btnSelectPin.TabIndex = 1;
            btnSelectPin.Text = "Select Pin";
            btnSelectPin.UseVisualStyleBackColor = true;
            btnSelectPin.Click += btnSelectPin_Click;
            // 
            // lblSelectedPinInfo
            // 
            lblSelectedPinInfo.AutoSize = true;
            lblSelectedPinInfo.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            lblSelectedPinInfo.Location = new Point(87, 21);
            lblSelectedPinInfo.Name = "lblSelectedPinInfo";
            lblSelectedPinInfo.Size = new Size(78, 15);
            lblSelectedPinInfo.TabIndex = 2;
            lblSelectedPinInfo.Text = "PIN NOT SET";
            // 
            // btnFinish
            // 
            btnFinish.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnFinish.Location = new Point(521, 376);
            btnFinish.Name = "btnFinish";
            btnFinish.Size = new Size(75, 33);
            btnFinish.TabIndex = 3;
            btnFinish.Text = "Finish";
            btnFinish.UseVisualStyleBackColor = true;
            btnFinish.Click += btnFinish_Click;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(lblEditHint);
            groupBox1.Controls.Add(picTfrFunction);
            groupBox1.Controls.Add(numFilterLevel);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(cmbPullupMode);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(lblSelectedPinInfo);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(btnSelectPin);
            groupBox1.Controls.Add(txtUnit);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(txtName);
            groupBox1.ForeColor = Color.Black;
            groupBox1.Location = new Point(11, 199);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(666, 171);
            groupBox1.TabIndex = 4;
            groupBox1.TabStop = false;
            groupBox1.Text = "Analog Settings";
            // 
            // lblEditHint
            // 
            lblEditHint.AutoSize = true;
            lblEditHint.BackColor = Color.Black;
            lblEditHint.Font = new Font("Segoe UI", 9F, FontStyle.Bold | FontStyle.Italic);
            lblEditHint.ForeColor = Color.White;
            lblEditHint.Location = new Point(547, 19);
            lblEditHint.Name = "lblEditHint";
            lblEditHint.Size = new Size(119, 15);
            lblEditHint.TabIndex = 7;
            lblEditHint.Text = "Double Click to Edit";
            lblEditHint.Visible = false;
            // 
            // picTfrFunction
            // 
            picTfrFunction.BorderStyle = BorderStyle.FixedSingle;
            picTfrFunction.Location = new Point(245, 17);
            picTfrFunction.Name = "picTfrFunction";
            picTfrFunction.Size = new Size(421, 151);
            picTfrFunction.TabIndex = 6;
            picTfrFunction.TabStop = false;
            picTfrFunction.Click += picTfrFunction_Click;
            picTfrFunction.DoubleClick += picTfrFunction_DoubleClick;
            picTfrFunction.MouseEnter += picTfrFunction_MouseEnter;
            picTfrFunction.MouseLeave += picTfrFunction_MouseLeave;
            // 
            // numFilterLevel
            // 
            numFilterLevel.Location = new Point(62, 136);
            numFilterLevel.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            numFilterLevel.Name = "numFilterLevel";
            numFilterLevel.Size = new Size(40, 23);
            numFilterLevel.TabIndex = 3;
            numFilterLevel.ValueChanged += numFilterLevel_ValueChanged;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(20, 138);
            label4.Name = "label4";
            label4.Size = new Size(36, 15);
            label4.TabIndex = 1;
            label4.Text = "Filter:";
            // 
            // cmbPullupMode
            // 
            cmbPullupMode.FormattingEnabled = true;
            cmbPullupMode.Items.AddRange(new object[] { "No Pullup", "Pullup (5V 1K)", "Pulldown (GND 1K)" });
            cmbPullupMode.Location = new Point(61, 104);
            cmbPullupMode.Name = "cmbPullupMode";
            cmbPullupMode.Size = new Size(106, 23);
            cmbPullupMode.TabIndex = 2;
            cmbPullupMode.Text = "No Pullup";
            cmbPullupMode.SelectedIndexChanged += cmbPullupMode_SelectedIndexChanged;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(13, 107);
            label3.Name = "label3";
            label3.Size = new Size(44, 15);
            label3.TabIndex = 1;
            label3.Text = "Pullup:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(23, 79);
            label2.Name = "label2";
            label2.Size = new Size(32, 15);
            label2.TabIndex = 1;
            label2.Text = "Unit:";
            // 
            // txtUnit
            // 
            txtUnit.Location = new Point(61, 75);
            txtUnit.MaxLength = 4;
            txtUnit.Name = "txtUnit";
            txtUnit.Size = new Size(41, 23);
            txtUnit.TabIndex = 0;
            txtUnit.Text = "V";
            txtUnit.TextChanged += textBox1_TextChanged;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(13, 49);
            label1.Name = "label1";
            label1.Size = new Size(42, 15);
            label1.TabIndex = 1;
            label1.Text = "Name:";
            // 
            // txtName
            // 
            txtName.Location = new Point(61, 46);
            txtName.MaxLength = 17;
            txtName.Name = "txtName";
            txtName.Size = new Size(172, 23);
            txtName.TabIndex = 0;
            txtName.Text = "AnalogIn#";
            txtName.TextChanged += txtName_TextChanged;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Location = new Point(602, 376);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 33);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnHelp
            // 
            btnHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnHelp.Location = new Point(440, 376);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new Size(75, 33);
            btnHelp.TabIndex = 3;
            btnHelp.Text = "Help";
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += btnHelp_Click;
            // 
            // frmWizAnalogInput
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Font = new Font("Segoe UI", 9F);
            ClientSize = new Size(688, 430);
            Controls.Add(btnCancel);
            Controls.Add(groupBox1);
            Controls.Add(btnHelp);
            Controls.Add(btnFinish);
            Controls.Add(picHeaderView);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "frmWizAnalogInput";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Analogue Input Wizard";
            Load += frmWizAnalogInput_Load;
            ((System.ComponentModel.ISupportInitialize)picHeaderView).EndInit();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)picTfrFunction).EndInit();
            ((System.ComponentModel.ISupportInitialize)numFilterLevel).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private PictureBox picHeaderView;
        private Button btnSelectPin;
        private Label lblSelectedPinInfo;
        private Button btnFinish;
        private GroupBox groupBox1;
        private Label label1;
        public TextBox txtName;
        private Label label2;
        public TextBox txtUnit;
        private ComboBox cmbPullupMode;
        private Label label3;
        private NumericUpDown numFilterLevel;
        private Label label4;
        private Button btnCancel;
        private PictureBox picTfrFunction;
        private Label lblEditHint;
        private Button btnHelp;
    }
}
