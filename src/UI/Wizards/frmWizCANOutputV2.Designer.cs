namespace EVLAZA.UI.Wizards
{
    partial class frmWizCANOutputV2
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmWizCANOutputV2));
            btnDeleteMessage = new System.Windows.Forms.Button();
            picCANMessageArea = new System.Windows.Forms.PictureBox();
            btnAddMessage = new System.Windows.Forms.Button();
            lstboxMessages = new System.Windows.Forms.ListBox();
            btnFinish = new System.Windows.Forms.Button();
            grpMessageSettings = new System.Windows.Forms.GroupBox();
            txtMessageName = new System.Windows.Forms.TextBox();
            lblMessageName = new System.Windows.Forms.Label();
            lblBroadcastTrigger = new System.Windows.Forms.Label();
            btnChangeBroadcastTrigger = new System.Windows.Forms.Button();
            numSendFreq = new System.Windows.Forms.NumericUpDown();
            lblSendFreq = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            cmbSendMode = new System.Windows.Forms.ComboBox();
            btnChangeCANID = new System.Windows.Forms.Button();
            lblCANMessageID = new System.Windows.Forms.Label();
            radioCAN2 = new System.Windows.Forms.RadioButton();
            chkExtended = new System.Windows.Forms.CheckBox();
            radioCAN1 = new System.Windows.Forms.RadioButton();
            label1 = new System.Windows.Forms.Label();
            grpVariableSettings = new System.Windows.Forms.GroupBox();
            btnDeleteVariable = new System.Windows.Forms.Button();
            btnRenameVariable = new System.Windows.Forms.Button();
            lblHexDefault = new System.Windows.Forms.Label();
            label9 = new System.Windows.Forms.Label();
            btnSetDataSourceForVariable = new System.Windows.Forms.Button();
            label8 = new System.Windows.Forms.Label();
            lblVariableDataSource = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            label7 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            txtDefaultValue = new System.Windows.Forms.TextBox();
            txtMultiplier = new System.Windows.Forms.TextBox();
            txtOffset = new System.Windows.Forms.TextBox();
            cmbSigned = new System.Windows.Forms.ComboBox();
            cmbEndian = new System.Windows.Forms.ComboBox();
            chkEnabled = new System.Windows.Forms.CheckBox();
            propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            menuStrip1 = new System.Windows.Forms.MenuStrip();
            importDBCFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            exportDBCFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            addPDMReportingStreamToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            btnCreateFixedSteam = new System.Windows.Forms.Button();
            label10 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)picCANMessageArea).BeginInit();
            grpMessageSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numSendFreq).BeginInit();
            grpVariableSettings.SuspendLayout();
            menuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // btnDeleteMessage
            // 
            btnDeleteMessage.Location = new System.Drawing.Point(994, 430);
            btnDeleteMessage.Name = "btnDeleteMessage";
            btnDeleteMessage.Size = new System.Drawing.Size(131, 35);
            btnDeleteMessage.TabIndex = 16;
            btnDeleteMessage.Text = "Delete Message";
            btnDeleteMessage.UseVisualStyleBackColor = true;
            btnDeleteMessage.Click += btnDeleteMessage_Click;
            // 
            // picCANMessageArea
            // 
            picCANMessageArea.BackColor = System.Drawing.Color.Silver;
            picCANMessageArea.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            picCANMessageArea.Location = new System.Drawing.Point(12, 33);
            picCANMessageArea.Name = "picCANMessageArea";
            picCANMessageArea.Size = new System.Drawing.Size(505, 474);
            picCANMessageArea.TabIndex = 14;
            picCANMessageArea.TabStop = false;
            picCANMessageArea.Click += picCANMessageArea_Click;
            picCANMessageArea.Paint += picCANMessageArea_Paint;
            picCANMessageArea.MouseClick += picCANMessageArea_MouseClick;
            picCANMessageArea.MouseDown += picCANMessageArea_MouseDown;
            picCANMessageArea.MouseMove += picCANMessageArea_MouseMove;
            picCANMessageArea.MouseUp += picCANMessageArea_MouseUp;
            // 
            // btnAddMessage
            // 
            btnAddMessage.Location = new System.Drawing.Point(868, 430);
            btnAddMessage.Name = "btnAddMessage";
            btnAddMessage.Size = new System.Drawing.Size(119, 35);
            btnAddMessage.TabIndex = 13;
            btnAddMessage.Text = "Add Message";
            btnAddMessage.UseVisualStyleBackColor = true;
            btnAddMessage.Click += btnAddMessage_Click;
            // 
            // lstboxMessages
            // 
            lstboxMessages.FormattingEnabled = true;
            lstboxMessages.ItemHeight = 15;
            lstboxMessages.Location = new System.Drawing.Point(867, 297);
            lstboxMessages.Name = "lstboxMessages";
            lstboxMessages.Size = new System.Drawing.Size(258, 127);
            lstboxMessages.TabIndex = 12;
            lstboxMessages.SelectedIndexChanged += lstboxMessages_SelectedIndexChanged;
            // 
            // btnFinish
            // 
            btnFinish.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnFinish.Location = new System.Drawing.Point(868, 471);
            btnFinish.Name = "btnFinish";
            btnFinish.Size = new System.Drawing.Size(257, 36);
            btnFinish.TabIndex = 11;
            btnFinish.Text = "Finish";
            btnFinish.UseVisualStyleBackColor = true;
            btnFinish.Click += btnFinish_Click;
            // 
            // grpMessageSettings
            // 
            grpMessageSettings.Controls.Add(txtMessageName);
            grpMessageSettings.Controls.Add(lblMessageName);
            grpMessageSettings.Controls.Add(lblBroadcastTrigger);
            grpMessageSettings.Controls.Add(btnChangeBroadcastTrigger);
            grpMessageSettings.Controls.Add(numSendFreq);
            grpMessageSettings.Controls.Add(lblSendFreq);
            grpMessageSettings.Controls.Add(label2);
            grpMessageSettings.Controls.Add(cmbSendMode);
            grpMessageSettings.Controls.Add(btnChangeCANID);
            grpMessageSettings.Controls.Add(lblCANMessageID);
            grpMessageSettings.Controls.Add(radioCAN2);
            grpMessageSettings.Controls.Add(chkExtended);
            grpMessageSettings.Controls.Add(radioCAN1);
            grpMessageSettings.Controls.Add(label1);
            grpMessageSettings.ForeColor = System.Drawing.Color.Black;
            grpMessageSettings.Location = new System.Drawing.Point(868, 33);
            grpMessageSettings.Name = "grpMessageSettings";
            grpMessageSettings.Size = new System.Drawing.Size(258, 258);
            grpMessageSettings.TabIndex = 10;
            grpMessageSettings.TabStop = false;
            grpMessageSettings.Text = "Message Settings";
            grpMessageSettings.Visible = false;
            // 
            // txtMessageName
            // 
            txtMessageName.Location = new System.Drawing.Point(61, 42);
            txtMessageName.MaxLength = 17;
            txtMessageName.Name = "txtMessageName";
            txtMessageName.Size = new System.Drawing.Size(172, 23);
            txtMessageName.TabIndex = 14;
            txtMessageName.TextChanged += txtMessageName_TextChanged;
            // 
            // lblMessageName
            // 
            lblMessageName.AutoSize = true;
            lblMessageName.Location = new System.Drawing.Point(15, 46);
            lblMessageName.Name = "lblMessageName";
            lblMessageName.Size = new System.Drawing.Size(42, 15);
            lblMessageName.TabIndex = 13;
            lblMessageName.Text = "Name:";
            // 
            // lblBroadcastTrigger
            // 
            lblBroadcastTrigger.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            lblBroadcastTrigger.Location = new System.Drawing.Point(8, 188);
            lblBroadcastTrigger.Name = "lblBroadcastTrigger";
            lblBroadcastTrigger.Size = new System.Drawing.Size(244, 21);
            lblBroadcastTrigger.TabIndex = 12;
            lblBroadcastTrigger.Text = "No Trigger Set";
            lblBroadcastTrigger.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnChangeBroadcastTrigger
            // 
            btnChangeBroadcastTrigger.Location = new System.Drawing.Point(8, 213);
            btnChangeBroadcastTrigger.Name = "btnChangeBroadcastTrigger";
            btnChangeBroadcastTrigger.Size = new System.Drawing.Size(244, 29);
            btnChangeBroadcastTrigger.TabIndex = 11;
            btnChangeBroadcastTrigger.Text = "Set Broadcast Trigger";
            btnChangeBroadcastTrigger.UseVisualStyleBackColor = true;
            btnChangeBroadcastTrigger.Click += btnChangeBroadcastTrigger_Click;
            // 
            // numSendFreq
            // 
            numSendFreq.Location = new System.Drawing.Point(86, 153);
            numSendFreq.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            numSendFreq.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            numSendFreq.Name = "numSendFreq";
            numSendFreq.Size = new System.Drawing.Size(49, 23);
            numSendFreq.TabIndex = 10;
            numSendFreq.Value = new decimal(new int[] { 1, 0, 0, 0 });
            numSendFreq.ValueChanged += numSendFreq_ValueChanged;
            // 
            // lblSendFreq
            // 
            lblSendFreq.AutoSize = true;
            lblSendFreq.Location = new System.Drawing.Point(15, 155);
            lblSendFreq.Name = "lblSendFreq";
            lblSendFreq.Size = new System.Drawing.Size(65, 15);
            lblSendFreq.TabIndex = 9;
            lblSendFreq.Text = "Send Freq.:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(8, 127);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(70, 15);
            label2.TabIndex = 8;
            label2.Text = "Send Mode:";
            // 
            // cmbSendMode
            // 
            cmbSendMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbSendMode.FormattingEnabled = true;
            cmbSendMode.Location = new System.Drawing.Point(84, 124);
            cmbSendMode.Name = "cmbSendMode";
            cmbSendMode.Size = new System.Drawing.Size(149, 23);
            cmbSendMode.TabIndex = 7;
            cmbSendMode.SelectedIndexChanged += cmbSendMode_SelectedIndexChanged;
            // 
            // btnChangeCANID
            // 
            btnChangeCANID.Location = new System.Drawing.Point(126, 69);
            btnChangeCANID.Name = "btnChangeCANID";
            btnChangeCANID.Size = new System.Drawing.Size(75, 23);
            btnChangeCANID.TabIndex = 6;
            btnChangeCANID.Text = "Change";
            btnChangeCANID.UseVisualStyleBackColor = true;
            btnChangeCANID.Click += btnChangeCANID_Click;
            // 
            // lblCANMessageID
            // 
            lblCANMessageID.AutoSize = true;
            lblCANMessageID.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            lblCANMessageID.Location = new System.Drawing.Point(78, 73);
            lblCANMessageID.Name = "lblCANMessageID";
            lblCANMessageID.Size = new System.Drawing.Size(28, 15);
            lblCANMessageID.TabIndex = 5;
            lblCANMessageID.Text = "000";
            // 
            // radioCAN2
            // 
            radioCAN2.AutoSize = true;
            radioCAN2.Location = new System.Drawing.Point(106, 18);
            radioCAN2.Name = "radioCAN2";
            radioCAN2.Size = new System.Drawing.Size(78, 19);
            radioCAN2.TabIndex = 4;
            radioCAN2.TabStop = true;
            radioCAN2.Text = "CANBus 2";
            radioCAN2.UseVisualStyleBackColor = true;
            radioCAN2.CheckedChanged += radioCAN2_CheckedChanged;
            // 
            // chkExtended
            // 
            chkExtended.AutoSize = true;
            chkExtended.AutoCheck = false;
            chkExtended.Enabled = false;
            chkExtended.Location = new System.Drawing.Point(18, 99);
            chkExtended.Name = "chkExtended";
            chkExtended.Size = new System.Drawing.Size(88, 19);
            chkExtended.TabIndex = 3;
            chkExtended.Text = "Extended ID";
            chkExtended.UseVisualStyleBackColor = true;
            // 
            // radioCAN1
            // 
            radioCAN1.AutoSize = true;
            radioCAN1.Checked = true;
            radioCAN1.Location = new System.Drawing.Point(15, 18);
            radioCAN1.Name = "radioCAN1";
            radioCAN1.Size = new System.Drawing.Size(78, 19);
            radioCAN1.TabIndex = 4;
            radioCAN1.TabStop = true;
            radioCAN1.Text = "CANBus 1";
            radioCAN1.UseVisualStyleBackColor = true;
            radioCAN1.CheckedChanged += radioCAN1_CheckedChanged;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(15, 73);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(63, 15);
            label1.TabIndex = 0;
            label1.Text = "MSG ID: 0x";
            // 
            // grpVariableSettings
            // 
            grpVariableSettings.Controls.Add(btnDeleteVariable);
            grpVariableSettings.Controls.Add(btnRenameVariable);
            grpVariableSettings.Controls.Add(lblHexDefault);
            grpVariableSettings.Controls.Add(label9);
            grpVariableSettings.Controls.Add(btnSetDataSourceForVariable);
            grpVariableSettings.Controls.Add(label8);
            grpVariableSettings.Controls.Add(lblVariableDataSource);
            grpVariableSettings.Controls.Add(label6);
            grpVariableSettings.Controls.Add(label7);
            grpVariableSettings.Controls.Add(label5);
            grpVariableSettings.Controls.Add(label4);
            grpVariableSettings.Controls.Add(label3);
            grpVariableSettings.Controls.Add(txtDefaultValue);
            grpVariableSettings.Controls.Add(txtMultiplier);
            grpVariableSettings.Controls.Add(txtOffset);
            grpVariableSettings.Controls.Add(cmbSigned);
            grpVariableSettings.Controls.Add(cmbEndian);
            grpVariableSettings.Controls.Add(chkEnabled);
            grpVariableSettings.Enabled = false;
            grpVariableSettings.Location = new System.Drawing.Point(523, 33);
            grpVariableSettings.Name = "grpVariableSettings";
            grpVariableSettings.Size = new System.Drawing.Size(339, 377);
            grpVariableSettings.TabIndex = 18;
            grpVariableSettings.TabStop = false;
            grpVariableSettings.Text = "CAN Variable Settings";
            // 
            // btnDeleteVariable
            // 
            btnDeleteVariable.Location = new System.Drawing.Point(257, 18);
            btnDeleteVariable.Name = "btnDeleteVariable";
            btnDeleteVariable.Size = new System.Drawing.Size(70, 24);
            btnDeleteVariable.TabIndex = 24;
            btnDeleteVariable.Text = "Delete";
            btnDeleteVariable.UseVisualStyleBackColor = true;
            btnDeleteVariable.Click += DeleteVariable;
            // 
            // btnRenameVariable
            // 
            btnRenameVariable.Location = new System.Drawing.Point(181, 18);
            btnRenameVariable.Name = "btnRenameVariable";
            btnRenameVariable.Size = new System.Drawing.Size(70, 24);
            btnRenameVariable.TabIndex = 23;
            btnRenameVariable.Text = "Rename";
            btnRenameVariable.UseVisualStyleBackColor = true;
            btnRenameVariable.Click += btnRenameVariable_Click;
            // 
            // lblHexDefault
            // 
            lblHexDefault.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            lblHexDefault.Location = new System.Drawing.Point(197, 164);
            lblHexDefault.Name = "lblHexDefault";
            lblHexDefault.Size = new System.Drawing.Size(136, 15);
            lblHexDefault.TabIndex = 22;
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            label9.Location = new System.Drawing.Point(145, 164);
            label9.Name = "label9";
            label9.Size = new System.Drawing.Size(46, 15);
            label9.TabIndex = 21;
            label9.Text = "As Hex:";
            // 
            // btnSetDataSourceForVariable
            // 
            btnSetDataSourceForVariable.Location = new System.Drawing.Point(275, 198);
            btnSetDataSourceForVariable.Name = "btnSetDataSourceForVariable";
            btnSetDataSourceForVariable.Size = new System.Drawing.Size(52, 24);
            btnSetDataSourceForVariable.TabIndex = 20;
            btnSetDataSourceForVariable.Text = "SET";
            btnSetDataSourceForVariable.UseVisualStyleBackColor = true;
            btnSetDataSourceForVariable.Click += btnSetDataSourceForVariable_Click;
            // 
            // label8
            // 
            label8.BackColor = System.Drawing.SystemColors.ControlLight;
            label8.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            label8.Location = new System.Drawing.Point(6, 236);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(327, 126);
            label8.TabIndex = 19;
            label8.Text = resources.GetString("label8.Text");
            // 
            // lblVariableDataSource
            // 
            lblVariableDataSource.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            lblVariableDataSource.Location = new System.Drawing.Point(6, 199);
            lblVariableDataSource.Name = "lblVariableDataSource";
            lblVariableDataSource.Size = new System.Drawing.Size(263, 23);
            lblVariableDataSource.TabIndex = 19;
            lblVariableDataSource.Text = "No Data Source Set";
            lblVariableDataSource.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(149, 125);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(61, 15);
            label6.TabIndex = 19;
            label6.Text = "Multiplier:";
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(10, 164);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(68, 15);
            label7.TabIndex = 19;
            label7.Text = "Fixed Value:";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(36, 125);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(42, 15);
            label5.TabIndex = 19;
            label5.Text = "Offset:";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(29, 85);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(46, 15);
            label4.TabIndex = 19;
            label4.Text = "Signed:";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(16, 56);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(69, 15);
            label3.TabIndex = 19;
            label3.Text = "Endianness:";
            // 
            // txtDefaultValue
            // 
            txtDefaultValue.Location = new System.Drawing.Point(85, 161);
            txtDefaultValue.Name = "txtDefaultValue";
            txtDefaultValue.Size = new System.Drawing.Size(54, 23);
            txtDefaultValue.TabIndex = 18;
            txtDefaultValue.TextChanged += txtDefaultValue_TextChanged;
            // 
            // txtMultiplier
            // 
            txtMultiplier.Location = new System.Drawing.Point(216, 122);
            txtMultiplier.Name = "txtMultiplier";
            txtMultiplier.Size = new System.Drawing.Size(61, 23);
            txtMultiplier.TabIndex = 17;
            // 
            // txtOffset
            // 
            txtOffset.Location = new System.Drawing.Point(81, 122);
            txtOffset.Name = "txtOffset";
            txtOffset.Size = new System.Drawing.Size(58, 23);
            txtOffset.TabIndex = 16;
            // 
            // cmbSigned
            // 
            cmbSigned.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbSigned.FormattingEnabled = true;
            cmbSigned.Location = new System.Drawing.Point(81, 81);
            cmbSigned.Name = "cmbSigned";
            cmbSigned.Size = new System.Drawing.Size(121, 23);
            cmbSigned.TabIndex = 2;
            cmbSigned.SelectedIndexChanged += cmbSigned_SelectedIndexChanged_1;
            cmbSigned.SelectedValueChanged += cmbSigned_SelectedValueChanged;
            // 
            // cmbEndian
            // 
            cmbEndian.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbEndian.FormattingEnabled = true;
            cmbEndian.Location = new System.Drawing.Point(97, 52);
            cmbEndian.Name = "cmbEndian";
            cmbEndian.Size = new System.Drawing.Size(105, 23);
            cmbEndian.TabIndex = 1;
            // 
            // chkEnabled
            // 
            chkEnabled.AutoSize = true;
            chkEnabled.Location = new System.Drawing.Point(16, 22);
            chkEnabled.Name = "chkEnabled";
            chkEnabled.Size = new System.Drawing.Size(161, 19);
            chkEnabled.TabIndex = 0;
            chkEnabled.Text = "Variable Transmit Enabled";
            chkEnabled.UseVisualStyleBackColor = true;
            // 
            // propertyGrid1
            // 
            propertyGrid1.HelpVisible = false;
            propertyGrid1.Location = new System.Drawing.Point(168, 412);
            propertyGrid1.Name = "propertyGrid1";
            propertyGrid1.Size = new System.Drawing.Size(332, 90);
            propertyGrid1.TabIndex = 21;
            propertyGrid1.Visible = false;
            // 
            // menuStrip1
            // 
            menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { importDBCFileToolStripMenuItem, exportDBCFileToolStripMenuItem, addPDMReportingStreamToolStripMenuItem });
            menuStrip1.Location = new System.Drawing.Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new System.Drawing.Size(1134, 24);
            menuStrip1.TabIndex = 22;
            menuStrip1.Text = "menuStrip1";
            // 
            // importDBCFileToolStripMenuItem
            // 
            importDBCFileToolStripMenuItem.Name = "importDBCFileToolStripMenuItem";
            importDBCFileToolStripMenuItem.Size = new System.Drawing.Size(107, 20);
            importDBCFileToolStripMenuItem.Text = "&Import DBC File";
            importDBCFileToolStripMenuItem.Click += importDBCFileToolStripMenuItem_Click;
            // 
            // exportDBCFileToolStripMenuItem
            // 
            exportDBCFileToolStripMenuItem.Name = "exportDBCFileToolStripMenuItem";
            exportDBCFileToolStripMenuItem.Size = new System.Drawing.Size(105, 20);
            exportDBCFileToolStripMenuItem.Text = "&Export DBC File";
            exportDBCFileToolStripMenuItem.Click += exportDBCFileToolStripMenuItem_Click;
            // 
            // addPDMReportingStreamToolStripMenuItem
            // 
            addPDMReportingStreamToolStripMenuItem.Name = "addPDMReportingStreamToolStripMenuItem";
            addPDMReportingStreamToolStripMenuItem.Size = new System.Drawing.Size(161, 20);
            addPDMReportingStreamToolStripMenuItem.Text = "Add PDM Reporting Stream";
            addPDMReportingStreamToolStripMenuItem.Click += addPDMReportingStreamToolStripMenuItem_Click;
            // 
            // btnCreateFixedSteam
            // 
            btnCreateFixedSteam.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnCreateFixedSteam.Location = new System.Drawing.Point(620, 479);
            btnCreateFixedSteam.Name = "btnCreateFixedSteam";
            btnCreateFixedSteam.Size = new System.Drawing.Size(151, 23);
            btnCreateFixedSteam.TabIndex = 23;
            btnCreateFixedSteam.Text = "Create Fixed Stream";
            btnCreateFixedSteam.UseVisualStyleBackColor = true;
            btnCreateFixedSteam.Click += btnCreateFixedSteam_Click;
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Location = new System.Drawing.Point(552, 430);
            label10.Name = "label10";
            label10.Size = new System.Drawing.Size(286, 45);
            label10.TabIndex = 24;
            label10.Text = "Use this button to generate a fixed standard output\r\nstream of Power Output and System Statuses for use \r\nin other systems like loggers, ECUs and displays.";
            // 
            // frmWizCANOutputV2
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(1134, 514);
            Controls.Add(label10);
            Controls.Add(btnCreateFixedSteam);
            Controls.Add(grpVariableSettings);
            Controls.Add(btnDeleteMessage);
            Controls.Add(picCANMessageArea);
            Controls.Add(btnAddMessage);
            Controls.Add(lstboxMessages);
            Controls.Add(btnFinish);
            Controls.Add(grpMessageSettings);
            Controls.Add(menuStrip1);
            Controls.Add(propertyGrid1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            MinimumSize = new System.Drawing.Size(1134, 514);
            MainMenuStrip = menuStrip1;
            Name = "frmWizCANOutputV2";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "CAN Output Messages Wizard";
            Load += frmWizCANOutputV2_Load;
            ((System.ComponentModel.ISupportInitialize)picCANMessageArea).EndInit();
            grpMessageSettings.ResumeLayout(false);
            grpMessageSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numSendFreq).EndInit();
            grpVariableSettings.ResumeLayout(false);
            grpVariableSettings.PerformLayout();
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnDeleteMessage;
        private System.Windows.Forms.PictureBox picCANMessageArea;
        private System.Windows.Forms.Button btnAddMessage;
        private System.Windows.Forms.ListBox lstboxMessages;
        private System.Windows.Forms.Button btnFinish;
        private System.Windows.Forms.GroupBox grpMessageSettings;
        private System.Windows.Forms.TextBox txtMessageName;
        private System.Windows.Forms.Label lblMessageName;
        private System.Windows.Forms.Button btnChangeCANID;
        private System.Windows.Forms.Label lblCANMessageID;
        private System.Windows.Forms.RadioButton radioCAN2;
        private System.Windows.Forms.CheckBox chkExtended;
        private System.Windows.Forms.RadioButton radioCAN1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numSendFreq;
        private System.Windows.Forms.Label lblSendFreq;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmbSendMode;
        private System.Windows.Forms.Label lblBroadcastTrigger;
        private System.Windows.Forms.Button btnChangeBroadcastTrigger;
        private System.Windows.Forms.GroupBox grpVariableSettings;
        private System.Windows.Forms.Button btnDeleteVariable;
        private System.Windows.Forms.Button btnRenameVariable;
        private System.Windows.Forms.CheckBox chkEnabled;
        private System.Windows.Forms.ComboBox cmbEndian;
        private System.Windows.Forms.ComboBox cmbSigned;
        private System.Windows.Forms.TextBox txtDefaultValue;
        private System.Windows.Forms.TextBox txtMultiplier;
        private System.Windows.Forms.TextBox txtOffset;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnSetDataSourceForVariable;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label lblVariableDataSource;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.Label lblHexDefault;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem importDBCFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportDBCFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addPDMReportingStreamToolStripMenuItem;
        private System.Windows.Forms.Button btnCreateFixedSteam;
        private System.Windows.Forms.Label label10;
    }
}
