namespace EVLAZA.UI.Wizards;

partial class frmWizCANKeyPad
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
        btnCancel = new Button();
        btnFinish = new Button();
        label1 = new Label();
        groupBox1 = new GroupBox();
        cmbBLColour = new ComboBox();
        txtCanID = new TextBox();
        label6 = new Label();
        chkStoreState = new CheckBox();
        btnSetDimmerSource = new Button();
        nudDimmedPercentage = new NumericUpDown();
        label5 = new Label();
        nudBackLightBrightness = new NumericUpDown();
        label4 = new Label();
        nudButtonBrightness = new NumericUpDown();
        label3 = new Label();
        label2 = new Label();
        radioCan1 = new RadioButton();
        radioCan2 = new RadioButton();
        chkRotate = new CheckBox();
        cmbPartNumber = new ComboBox();
        picKeypad = new PictureBox();
        propertyGrid = new PropertyGrid();
        menuStrip1 = new MenuStrip();
        fileToolStripMenuItem = new ToolStripMenuItem();
        importKeypadToolStripMenuItem = new ToolStripMenuItem();
        exportKeypadToolStripMenuItem = new ToolStripMenuItem();
        toolStripMenuItem1 = new ToolStripSeparator();
        closeToolStripMenuItem = new ToolStripMenuItem();
        grpBoxButtonConfig = new GroupBox();
        btnSFaultClear = new Button();
        btnS3Clear = new Button();
        btnS2Clear = new Button();
        btnS1Clear = new Button();
        btnS0Clear = new Button();
        chkExtSrcLEDFeedback = new CheckBox();
        label9 = new Label();
        label8 = new Label();
        txtButtonName = new TextBox();
        label7 = new Label();
        lblStateFaultColor = new Label();
        btnButtonStateFaultSource = new Button();
        lblSF = new Label();
        lblState3Color = new Label();
        btnButtonState3Source = new Button();
        lblS3 = new Label();
        lblState2Color = new Label();
        btnButtonState2Source = new Button();
        lblS2 = new Label();
        lblState1Color = new Label();
        btnButtonState1Source = new Button();
        lblS1 = new Label();
        nudIconCode = new NumericUpDown();
        label15 = new Label();
        lblState0Color = new Label();
        chkHoldToReset = new CheckBox();
        btnButtonState0Source = new Button();
        lblS0 = new Label();
        nudOnStates = new NumericUpDown();
        lblCustomStatesHint = new Label();
        lblPOS = new Label();
        cmbButtonType = new ComboBox();
        label13 = new Label();
        groupBox1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)nudDimmedPercentage).BeginInit();
        ((System.ComponentModel.ISupportInitialize)nudBackLightBrightness).BeginInit();
        ((System.ComponentModel.ISupportInitialize)nudButtonBrightness).BeginInit();
        ((System.ComponentModel.ISupportInitialize)picKeypad).BeginInit();
        menuStrip1.SuspendLayout();
        grpBoxButtonConfig.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)nudIconCode).BeginInit();
        ((System.ComponentModel.ISupportInitialize)nudOnStates).BeginInit();
        SuspendLayout();
        // 
        // btnCancel
        // 
        btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        btnCancel.Location = new Point(845, 584);
        btnCancel.Name = "btnCancel";
        btnCancel.Size = new Size(75, 33);
        btnCancel.TabIndex = 13;
        btnCancel.Text = "Cancel";
        btnCancel.UseVisualStyleBackColor = true;
        btnCancel.Click += btnCancel_Click;
        // 
        // btnFinish
        // 
        btnFinish.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        btnFinish.Location = new Point(926, 584);
        btnFinish.Name = "btnFinish";
        btnFinish.Size = new Size(75, 33);
        btnFinish.TabIndex = 12;
        btnFinish.Text = "Finish";
        btnFinish.UseVisualStyleBackColor = true;
        btnFinish.Click += btnFinish_Click;
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new Point(6, 19);
        label1.Name = "label1";
        label1.Size = new Size(78, 15);
        label1.TabIndex = 14;
        label1.Text = "Part Number:";
        // 
        // groupBox1
        // 
        groupBox1.Controls.Add(cmbBLColour);
        groupBox1.Controls.Add(txtCanID);
        groupBox1.Controls.Add(label6);
        groupBox1.Controls.Add(chkStoreState);
        groupBox1.Controls.Add(btnSetDimmerSource);
        groupBox1.Controls.Add(nudDimmedPercentage);
        groupBox1.Controls.Add(label5);
        groupBox1.Controls.Add(nudBackLightBrightness);
        groupBox1.Controls.Add(label4);
        groupBox1.Controls.Add(nudButtonBrightness);
        groupBox1.Controls.Add(label3);
        groupBox1.Controls.Add(label2);
        groupBox1.Controls.Add(radioCan1);
        groupBox1.Controls.Add(radioCan2);
        groupBox1.Controls.Add(chkRotate);
        groupBox1.Controls.Add(cmbPartNumber);
        groupBox1.Controls.Add(label1);
        groupBox1.Location = new Point(6, 27);
        groupBox1.Name = "groupBox1";
        groupBox1.Size = new Size(289, 217);
        groupBox1.TabIndex = 15;
        groupBox1.TabStop = false;
        groupBox1.Text = "KeyPad Configuration";
        // 
        // cmbBLColour
        // 
        cmbBLColour.DropDownStyle = ComboBoxStyle.DropDownList;
        cmbBLColour.FormattingEnabled = true;
        cmbBLColour.Location = new Point(192, 134);
        cmbBLColour.Name = "cmbBLColour";
        cmbBLColour.Size = new Size(87, 23);
        cmbBLColour.TabIndex = 28;
        // 
        // txtCanID
        // 
        txtCanID.Location = new Point(51, 70);
        txtCanID.Name = "txtCanID";
        txtCanID.Size = new Size(86, 23);
        txtCanID.TabIndex = 19;
        txtCanID.Text = "100";
        txtCanID.TextChanged += txtCanID_TextChanged;
        // 
        // label6
        // 
        label6.AutoSize = true;
        label6.Location = new Point(36, 73);
        label6.Name = "label6";
        label6.Size = new Size(18, 15);
        label6.TabIndex = 19;
        label6.Text = "0x";
        // 
        // chkStoreState
        // 
        chkStoreState.AutoSize = true;
        chkStoreState.Location = new Point(25, 192);
        chkStoreState.Name = "chkStoreState";
        chkStoreState.Size = new Size(242, 19);
        chkStoreState.TabIndex = 27;
        chkStoreState.Text = "Store Button State between Power Cycles";
        chkStoreState.UseVisualStyleBackColor = true;
        // 
        // btnSetDimmerSource
        // 
        btnSetDimmerSource.Location = new Point(192, 160);
        btnSetDimmerSource.Name = "btnSetDimmerSource";
        btnSetDimmerSource.Size = new Size(75, 26);
        btnSetDimmerSource.TabIndex = 26;
        btnSetDimmerSource.Text = "Source...";
        btnSetDimmerSource.UseVisualStyleBackColor = true;
        btnSetDimmerSource.Click += button1_Click;
        // 
        // nudDimmedPercentage
        // 
        nudDimmedPercentage.Location = new Point(139, 161);
        nudDimmedPercentage.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        nudDimmedPercentage.Name = "nudDimmedPercentage";
        nudDimmedPercentage.Size = new Size(47, 23);
        nudDimmedPercentage.TabIndex = 25;
        nudDimmedPercentage.Value = new decimal(new int[] { 100, 0, 0, 0 });
        // 
        // label5
        // 
        label5.AutoSize = true;
        label5.Location = new Point(12, 163);
        label5.Name = "label5";
        label5.Size = new Size(118, 15);
        label5.TabIndex = 24;
        label5.Text = "Dimmed Percentage:";
        // 
        // nudBackLightBrightness
        // 
        nudBackLightBrightness.Location = new Point(139, 134);
        nudBackLightBrightness.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        nudBackLightBrightness.Name = "nudBackLightBrightness";
        nudBackLightBrightness.Size = new Size(47, 23);
        nudBackLightBrightness.TabIndex = 23;
        nudBackLightBrightness.Value = new decimal(new int[] { 100, 0, 0, 0 });
        // 
        // label4
        // 
        label4.AutoSize = true;
        label4.Location = new Point(12, 134);
        label4.Name = "label4";
        label4.Size = new Size(120, 15);
        label4.TabIndex = 22;
        label4.Text = "BackLight Brightness:";
        // 
        // nudButtonBrightness
        // 
        nudButtonBrightness.Location = new Point(139, 108);
        nudButtonBrightness.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        nudButtonBrightness.Name = "nudButtonBrightness";
        nudButtonBrightness.Size = new Size(47, 23);
        nudButtonBrightness.TabIndex = 21;
        nudButtonBrightness.Value = new decimal(new int[] { 100, 0, 0, 0 });
        // 
        // label3
        // 
        label3.AutoSize = true;
        label3.Location = new Point(12, 108);
        label3.Name = "label3";
        label3.Size = new Size(104, 15);
        label3.TabIndex = 19;
        label3.Text = "Button Brightness:";
        // 
        // label2
        // 
        label2.AutoSize = true;
        label2.Location = new Point(9, 73);
        label2.Name = "label2";
        label2.Size = new Size(21, 15);
        label2.TabIndex = 20;
        label2.Text = "ID:";
        // 
        // radioCan1
        // 
        radioCan1.AutoSize = true;
        radioCan1.Checked = true;
        radioCan1.Location = new Point(12, 45);
        radioCan1.Name = "radioCan1";
        radioCan1.Size = new Size(59, 19);
        radioCan1.TabIndex = 19;
        radioCan1.TabStop = true;
        radioCan1.Text = "CAN 1";
        radioCan1.UseVisualStyleBackColor = true;
        // 
        // radioCan2
        // 
        radioCan2.AutoSize = true;
        radioCan2.Location = new Point(90, 45);
        radioCan2.Name = "radioCan2";
        radioCan2.Size = new Size(59, 19);
        radioCan2.TabIndex = 19;
        radioCan2.Text = "CAN 2";
        radioCan2.UseVisualStyleBackColor = true;
        // 
        // chkRotate
        // 
        chkRotate.AutoSize = true;
        chkRotate.Location = new Point(172, 45);
        chkRotate.Name = "chkRotate";
        chkRotate.Size = new Size(75, 19);
        chkRotate.TabIndex = 16;
        chkRotate.Text = "Rotate 90";
        chkRotate.UseVisualStyleBackColor = true;
        chkRotate.CheckedChanged += chkRotate_CheckedChanged;
        // 
        // cmbPartNumber
        // 
        cmbPartNumber.DropDownStyle = ComboBoxStyle.DropDownList;
        cmbPartNumber.FormattingEnabled = true;
        cmbPartNumber.Location = new Point(90, 16);
        cmbPartNumber.Name = "cmbPartNumber";
        cmbPartNumber.Size = new Size(157, 23);
        cmbPartNumber.TabIndex = 15;
        cmbPartNumber.SelectedIndexChanged += cmbPartNumber_SelectedIndexChanged;
        // 
        // picKeypad
        // 
        picKeypad.BorderStyle = BorderStyle.FixedSingle;
        picKeypad.Location = new Point(395, 43);
        picKeypad.Name = "picKeypad";
        picKeypad.Size = new Size(606, 528);
        picKeypad.TabIndex = 16;
        picKeypad.TabStop = false;
        picKeypad.Paint += picKeypad_Paint;
        // 
        // propertyGrid
        // 
        propertyGrid.Location = new Point(1007, 40);
        propertyGrid.Name = "propertyGrid";
        propertyGrid.PropertySort = PropertySort.Categorized;
        propertyGrid.Size = new Size(302, 484);
        propertyGrid.TabIndex = 17;
        // 
        // menuStrip1
        // 
        menuStrip1.Items.AddRange(new ToolStripItem[] { fileToolStripMenuItem });
        menuStrip1.Location = new Point(0, 0);
        menuStrip1.Name = "menuStrip1";
        menuStrip1.Size = new Size(1005, 24);
        menuStrip1.TabIndex = 18;
        menuStrip1.Text = "menuStrip1";
        // 
        // fileToolStripMenuItem
        // 
        fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { importKeypadToolStripMenuItem, exportKeypadToolStripMenuItem, toolStripMenuItem1, closeToolStripMenuItem });
        fileToolStripMenuItem.Name = "fileToolStripMenuItem";
        fileToolStripMenuItem.Size = new Size(37, 20);
        fileToolStripMenuItem.Text = "File";
        // 
        // importKeypadToolStripMenuItem
        // 
        importKeypadToolStripMenuItem.Enabled = false;
        importKeypadToolStripMenuItem.Name = "importKeypadToolStripMenuItem";
        importKeypadToolStripMenuItem.Size = new Size(201, 22);
        importKeypadToolStripMenuItem.Text = "Import Keypad (ALPHA)";
        importKeypadToolStripMenuItem.Click += importKeypadToolStripMenuItem_Click;
        // 
        // exportKeypadToolStripMenuItem
        // 
        exportKeypadToolStripMenuItem.Name = "exportKeypadToolStripMenuItem";
        exportKeypadToolStripMenuItem.Size = new Size(201, 22);
        exportKeypadToolStripMenuItem.Text = "Export Keypad";
        exportKeypadToolStripMenuItem.Click += exportKeypadToolStripMenuItem_Click;
        // 
        // toolStripMenuItem1
        // 
        toolStripMenuItem1.Name = "toolStripMenuItem1";
        toolStripMenuItem1.Size = new Size(198, 6);
        // 
        // closeToolStripMenuItem
        // 
        closeToolStripMenuItem.Name = "closeToolStripMenuItem";
        closeToolStripMenuItem.Size = new Size(201, 22);
        closeToolStripMenuItem.Text = "Close";
        closeToolStripMenuItem.Click += closeToolStripMenuItem_Click;
        // 
        // grpBoxButtonConfig
        // 
        grpBoxButtonConfig.Controls.Add(btnSFaultClear);
        grpBoxButtonConfig.Controls.Add(btnS3Clear);
        grpBoxButtonConfig.Controls.Add(btnS2Clear);
        grpBoxButtonConfig.Controls.Add(btnS1Clear);
        grpBoxButtonConfig.Controls.Add(btnS0Clear);
        grpBoxButtonConfig.Controls.Add(chkExtSrcLEDFeedback);
        grpBoxButtonConfig.Controls.Add(label9);
        grpBoxButtonConfig.Controls.Add(label8);
        grpBoxButtonConfig.Controls.Add(txtButtonName);
        grpBoxButtonConfig.Controls.Add(label7);
        grpBoxButtonConfig.Controls.Add(lblStateFaultColor);
        grpBoxButtonConfig.Controls.Add(btnButtonStateFaultSource);
        grpBoxButtonConfig.Controls.Add(lblSF);
        grpBoxButtonConfig.Controls.Add(lblState3Color);
        grpBoxButtonConfig.Controls.Add(btnButtonState3Source);
        grpBoxButtonConfig.Controls.Add(lblS3);
        grpBoxButtonConfig.Controls.Add(lblState2Color);
        grpBoxButtonConfig.Controls.Add(btnButtonState2Source);
        grpBoxButtonConfig.Controls.Add(lblS2);
        grpBoxButtonConfig.Controls.Add(lblState1Color);
        grpBoxButtonConfig.Controls.Add(btnButtonState1Source);
        grpBoxButtonConfig.Controls.Add(lblS1);
        grpBoxButtonConfig.Controls.Add(nudIconCode);
        grpBoxButtonConfig.Controls.Add(label15);
        grpBoxButtonConfig.Controls.Add(lblState0Color);
        grpBoxButtonConfig.Controls.Add(chkHoldToReset);
        grpBoxButtonConfig.Controls.Add(btnButtonState0Source);
        grpBoxButtonConfig.Controls.Add(lblS0);
        grpBoxButtonConfig.Controls.Add(nudOnStates);
        grpBoxButtonConfig.Controls.Add(lblCustomStatesHint);
        grpBoxButtonConfig.Controls.Add(lblPOS);
        grpBoxButtonConfig.Controls.Add(cmbButtonType);
        grpBoxButtonConfig.Controls.Add(label13);
        grpBoxButtonConfig.Location = new Point(6, 250);
        grpBoxButtonConfig.Name = "grpBoxButtonConfig";
        grpBoxButtonConfig.Size = new Size(383, 350);
        grpBoxButtonConfig.TabIndex = 28;
        grpBoxButtonConfig.TabStop = false;
        grpBoxButtonConfig.Text = "Button Configuration";
        grpBoxButtonConfig.Enter += grpBoxButtonConfig_Enter;
        // 
        // btnSFaultClear
        // 
        btnSFaultClear.Location = new Point(343, 313);
        btnSFaultClear.Name = "btnSFaultClear";
        btnSFaultClear.Size = new Size(30, 29);
        btnSFaultClear.TabIndex = 45;
        btnSFaultClear.Text = "X";
        btnSFaultClear.UseVisualStyleBackColor = true;
        // 
        // btnS3Clear
        // 
        btnS3Clear.Enabled = false;
        btnS3Clear.Location = new Point(343, 278);
        btnS3Clear.Name = "btnS3Clear";
        btnS3Clear.Size = new Size(30, 29);
        btnS3Clear.TabIndex = 45;
        btnS3Clear.Text = "X";
        btnS3Clear.UseVisualStyleBackColor = true;
        // 
        // btnS2Clear
        // 
        btnS2Clear.Enabled = false;
        btnS2Clear.Location = new Point(343, 243);
        btnS2Clear.Name = "btnS2Clear";
        btnS2Clear.Size = new Size(30, 29);
        btnS2Clear.TabIndex = 45;
        btnS2Clear.Text = "X";
        btnS2Clear.UseVisualStyleBackColor = true;
        // 
        // btnS1Clear
        // 
        btnS1Clear.Location = new Point(343, 208);
        btnS1Clear.Name = "btnS1Clear";
        btnS1Clear.Size = new Size(30, 29);
        btnS1Clear.TabIndex = 45;
        btnS1Clear.Text = "X";
        btnS1Clear.UseVisualStyleBackColor = true;
        // 
        // btnS0Clear
        // 
        btnS0Clear.Location = new Point(343, 173);
        btnS0Clear.Name = "btnS0Clear";
        btnS0Clear.Size = new Size(30, 29);
        btnS0Clear.TabIndex = 45;
        btnS0Clear.Text = "X";
        btnS0Clear.UseVisualStyleBackColor = true;
        btnS0Clear.Click += btnS0Clear_Click;
        // 
        // chkExtSrcLEDFeedback
        // 
        chkExtSrcLEDFeedback.AutoSize = true;
        chkExtSrcLEDFeedback.Location = new Point(102, 110);
        chkExtSrcLEDFeedback.Name = "chkExtSrcLEDFeedback";
        chkExtSrcLEDFeedback.RightToLeft = RightToLeft.Yes;
        chkExtSrcLEDFeedback.Size = new Size(177, 19);
        chkExtSrcLEDFeedback.TabIndex = 29;
        chkExtSrcLEDFeedback.Text = "Ext. Source for LED Feedback";
        chkExtSrcLEDFeedback.UseVisualStyleBackColor = true;
        chkExtSrcLEDFeedback.CheckedChanged += chkExtSrcLEDFeedback_CheckedChanged;
        // 
        // label9
        // 
        label9.AutoSize = true;
        label9.Font = new Font("Segoe UI", 7F, FontStyle.Italic);
        label9.Location = new Point(18, 230);
        label9.Name = "label9";
        label9.Size = new Size(22, 12);
        label9.TabIndex = 44;
        label9.Text = "(on)";
        // 
        // label8
        // 
        label8.AutoSize = true;
        label8.Font = new Font("Segoe UI", 7F, FontStyle.Italic);
        label8.Location = new Point(18, 195);
        label8.Name = "label8";
        label8.Size = new Size(22, 12);
        label8.TabIndex = 44;
        label8.Text = "(off)";
        // 
        // txtButtonName
        // 
        txtButtonName.Location = new Point(66, 22);
        txtButtonName.MaxLength = 17;
        txtButtonName.Name = "txtButtonName";
        txtButtonName.Size = new Size(156, 23);
        txtButtonName.TabIndex = 28;
        txtButtonName.TextChanged += txtButtonName_TextChanged;
        // 
        // label7
        // 
        label7.AutoSize = true;
        label7.Location = new Point(20, 25);
        label7.Name = "label7";
        label7.Size = new Size(42, 15);
        label7.TabIndex = 29;
        label7.Text = "Name:";
        // 
        // lblStateFaultColor
        // 
        lblStateFaultColor.BorderStyle = BorderStyle.Fixed3D;
        lblStateFaultColor.Location = new Point(66, 313);
        lblStateFaultColor.Name = "lblStateFaultColor";
        lblStateFaultColor.Size = new Size(34, 29);
        lblStateFaultColor.TabIndex = 41;
        // 
        // btnButtonStateFaultSource
        // 
        btnButtonStateFaultSource.Location = new Point(106, 313);
        btnButtonStateFaultSource.Name = "btnButtonStateFaultSource";
        btnButtonStateFaultSource.Size = new Size(236, 29);
        btnButtonStateFaultSource.TabIndex = 43;
        btnButtonStateFaultSource.Text = "Source...";
        btnButtonStateFaultSource.TextAlign = ContentAlignment.MiddleLeft;
        btnButtonStateFaultSource.UseVisualStyleBackColor = true;
        // 
        // lblSF
        // 
        lblSF.AutoSize = true;
        lblSF.Location = new Point(20, 320);
        lblSF.Name = "lblSF";
        lblSF.Size = new Size(36, 15);
        lblSF.TabIndex = 42;
        lblSF.Text = "Fault:";
        // 
        // lblState3Color
        // 
        lblState3Color.BorderStyle = BorderStyle.Fixed3D;
        lblState3Color.Location = new Point(66, 278);
        lblState3Color.Name = "lblState3Color";
        lblState3Color.Size = new Size(34, 29);
        lblState3Color.TabIndex = 38;
        // 
        // btnButtonState3Source
        // 
        btnButtonState3Source.Enabled = false;
        btnButtonState3Source.Location = new Point(106, 278);
        btnButtonState3Source.Name = "btnButtonState3Source";
        btnButtonState3Source.Size = new Size(236, 29);
        btnButtonState3Source.TabIndex = 40;
        btnButtonState3Source.Text = "Source...";
        btnButtonState3Source.TextAlign = ContentAlignment.MiddleLeft;
        btnButtonState3Source.UseVisualStyleBackColor = true;
        // 
        // lblS3
        // 
        lblS3.AutoSize = true;
        lblS3.Location = new Point(11, 285);
        lblS3.Name = "lblS3";
        lblS3.Size = new Size(45, 15);
        lblS3.TabIndex = 39;
        lblS3.Text = "State 3:";
        // 
        // lblState2Color
        // 
        lblState2Color.BorderStyle = BorderStyle.Fixed3D;
        lblState2Color.Location = new Point(66, 243);
        lblState2Color.Name = "lblState2Color";
        lblState2Color.Size = new Size(34, 29);
        lblState2Color.TabIndex = 35;
        // 
        // btnButtonState2Source
        // 
        btnButtonState2Source.Enabled = false;
        btnButtonState2Source.Location = new Point(106, 243);
        btnButtonState2Source.Name = "btnButtonState2Source";
        btnButtonState2Source.Size = new Size(236, 29);
        btnButtonState2Source.TabIndex = 37;
        btnButtonState2Source.Text = "Source...";
        btnButtonState2Source.TextAlign = ContentAlignment.MiddleLeft;
        btnButtonState2Source.UseVisualStyleBackColor = true;
        // 
        // lblS2
        // 
        lblS2.AutoSize = true;
        lblS2.Location = new Point(11, 250);
        lblS2.Name = "lblS2";
        lblS2.Size = new Size(45, 15);
        lblS2.TabIndex = 36;
        lblS2.Text = "State 2:";
        // 
        // lblState1Color
        // 
        lblState1Color.BorderStyle = BorderStyle.Fixed3D;
        lblState1Color.Location = new Point(66, 208);
        lblState1Color.Name = "lblState1Color";
        lblState1Color.Size = new Size(34, 29);
        lblState1Color.TabIndex = 32;
        // 
        // btnButtonState1Source
        // 
        btnButtonState1Source.Location = new Point(106, 208);
        btnButtonState1Source.Name = "btnButtonState1Source";
        btnButtonState1Source.Size = new Size(236, 29);
        btnButtonState1Source.TabIndex = 34;
        btnButtonState1Source.Text = "Source...";
        btnButtonState1Source.TextAlign = ContentAlignment.MiddleLeft;
        btnButtonState1Source.UseVisualStyleBackColor = true;
        // 
        // lblS1
        // 
        lblS1.AutoSize = true;
        lblS1.Location = new Point(11, 215);
        lblS1.Name = "lblS1";
        lblS1.Size = new Size(45, 15);
        lblS1.TabIndex = 33;
        lblS1.Text = "State 1:";
        // 
        // nudIconCode
        // 
        nudIconCode.Enabled = false;
        nudIconCode.Location = new Point(307, 52);
        nudIconCode.Name = "nudIconCode";
        nudIconCode.Size = new Size(47, 23);
        nudIconCode.TabIndex = 31;
        nudIconCode.Value = new decimal(new int[] { 1, 0, 0, 0 });
        // 
        // label15
        // 
        label15.AutoSize = true;
        label15.Location = new Point(237, 55);
        label15.Name = "label15";
        label15.Size = new Size(64, 15);
        label15.TabIndex = 30;
        label15.Text = "Icon Code:";
        label15.Click += label15_Click;
        // 
        // lblState0Color
        // 
        lblState0Color.BorderStyle = BorderStyle.Fixed3D;
        lblState0Color.Location = new Point(66, 173);
        lblState0Color.Name = "lblState0Color";
        lblState0Color.Size = new Size(34, 29);
        lblState0Color.TabIndex = 19;
        // 
        // chkHoldToReset
        // 
        chkHoldToReset.AutoSize = true;
        chkHoldToReset.Location = new Point(172, 85);
        chkHoldToReset.Name = "chkHoldToReset";
        chkHoldToReset.Size = new Size(97, 19);
        chkHoldToReset.TabIndex = 27;
        chkHoldToReset.Text = "Hold to Reset";
        chkHoldToReset.UseVisualStyleBackColor = true;
        // 
        // btnButtonState0Source
        // 
        btnButtonState0Source.Location = new Point(106, 173);
        btnButtonState0Source.Name = "btnButtonState0Source";
        btnButtonState0Source.Size = new Size(236, 29);
        btnButtonState0Source.TabIndex = 26;
        btnButtonState0Source.Text = "Source...";
        btnButtonState0Source.TextAlign = ContentAlignment.MiddleLeft;
        btnButtonState0Source.UseVisualStyleBackColor = true;
        btnButtonState0Source.Click += btnButtonState0Source_Click;
        // 
        // lblS0
        // 
        lblS0.AutoSize = true;
        lblS0.Location = new Point(11, 180);
        lblS0.Name = "lblS0";
        lblS0.Size = new Size(45, 15);
        lblS0.TabIndex = 22;
        lblS0.Text = "State 0:";
        // 
        // nudOnStates
        // 
        nudOnStates.Location = new Point(119, 81);
        nudOnStates.Maximum = new decimal(new int[] { 3, 0, 0, 0 });
        nudOnStates.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        nudOnStates.Name = "nudOnStates";
        nudOnStates.Size = new Size(47, 23);
        nudOnStates.TabIndex = 21;
        nudOnStates.Value = new decimal(new int[] { 1, 0, 0, 0 });
        nudOnStates.ValueChanged += nudOnStates_ValueChanged;
        // 
        // lblCustomStatesHint
        // 
        lblCustomStatesHint.Font = new Font("Segoe UI", 9F, FontStyle.Italic);
        lblCustomStatesHint.Location = new Point(11, 125);
        lblCustomStatesHint.Name = "lblCustomStatesHint";
        lblCustomStatesHint.Size = new Size(365, 48);
        lblCustomStatesHint.TabIndex = 19;
        lblCustomStatesHint.Text = "The default indication sources below can be changed. They will show the chosen colour on that source being non-zero. They are prioritsed top to bottom.";
        lblCustomStatesHint.TextAlign = ContentAlignment.MiddleCenter;
        // 
        // lblPOS
        // 
        lblPOS.AutoSize = true;
        lblPOS.Location = new Point(9, 85);
        lblPOS.Name = "lblPOS";
        lblPOS.Size = new Size(108, 15);
        lblPOS.TabIndex = 19;
        lblPOS.Text = "Possible ON States:";
        // 
        // cmbButtonType
        // 
        cmbButtonType.DropDownStyle = ComboBoxStyle.DropDownList;
        cmbButtonType.FormattingEnabled = true;
        cmbButtonType.Location = new Point(65, 51);
        cmbButtonType.Name = "cmbButtonType";
        cmbButtonType.Size = new Size(157, 23);
        cmbButtonType.TabIndex = 15;
        cmbButtonType.SelectedIndexChanged += cmbButtonType_SelectedIndexChanged;
        // 
        // label13
        // 
        label13.AutoSize = true;
        label13.Location = new Point(15, 54);
        label13.Name = "label13";
        label13.Size = new Size(45, 15);
        label13.TabIndex = 14;
        label13.Text = "Action:";
        // 
        // frmWizCANKeyPad
        // 
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        ClientSize = new Size(1005, 625);
        Controls.Add(grpBoxButtonConfig);
        Controls.Add(propertyGrid);
        Controls.Add(picKeypad);
        Controls.Add(groupBox1);
        Controls.Add(btnCancel);
        Controls.Add(btnFinish);
        Controls.Add(menuStrip1);
        FormBorderStyle = FormBorderStyle.SizableToolWindow;
        MinimumSize = new Size(1005, 625);
        MainMenuStrip = menuStrip1;
        Name = "frmWizCANKeyPad";
        StartPosition = FormStartPosition.CenterParent;
        Text = "CAN Keypad Wizard";
        Load += frmWizCANKeyPad_Load;
        groupBox1.ResumeLayout(false);
        groupBox1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)nudDimmedPercentage).EndInit();
        ((System.ComponentModel.ISupportInitialize)nudBackLightBrightness).EndInit();
        ((System.ComponentModel.ISupportInitialize)nudButtonBrightness).EndInit();
        ((System.ComponentModel.ISupportInitialize)picKeypad).EndInit();
        menuStrip1.ResumeLayout(false);
        menuStrip1.PerformLayout();
        grpBoxButtonConfig.ResumeLayout(false);
        grpBoxButtonConfig.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)nudIconCode).EndInit();
        ((System.ComponentModel.ISupportInitialize)nudOnStates).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    private Button btnCancel;
    private Button btnFinish;
    private Label label1;
    private GroupBox groupBox1;
    private ComboBox cmbPartNumber;
    private PictureBox picKeypad;
    private PropertyGrid propertyGrid;
    private CheckBox chkRotate;
    private MenuStrip menuStrip1;
    private ToolStripMenuItem fileToolStripMenuItem;
    private ToolStripMenuItem importKeypadToolStripMenuItem;
    private ToolStripMenuItem exportKeypadToolStripMenuItem;
    private ToolStripSeparator toolStripMenuItem1;
    private ToolStripMenuItem closeToolStripMenuItem;
    private TextBox txtCanID;
    private Label label2;
    private RadioButton radioCan1;
    private RadioButton radioCan2;
    private Label label3;
    private NumericUpDown nudDimmedPercentage;
    private Label label5;
    private NumericUpDown nudBackLightBrightness;
    private Label label4;
    private NumericUpDown nudButtonBrightness;
    private CheckBox chkStoreState;
    private Button btnSetDimmerSource;
    private Label label6;
    private GroupBox grpBoxButtonConfig;
    private Label lblState0Color;
    private TextBox textBox1;
    private CheckBox chkHoldToReset;
    private Button btnButtonState0Source;
    private NumericUpDown numericUpDown1;
    private NumericUpDown numericUpDown2;
    private Label lblS0;
    private NumericUpDown nudOnStates;
    private Label lblPOS;
    private ComboBox cmbButtonType;
    private Label label13;
    private NumericUpDown nudIconCode;
    private Label label15;
    private Label lblStateFaultColor;
    private Button btnButtonStateFaultSource;
    private Label lblSF;
    private Label lblState3Color;
    private Button btnButtonState3Source;
    private Label lblS3;
    private Label lblState2Color;
    private Button btnButtonState2Source;
    private Label lblS2;
    private Label lblState1Color;
    private Button btnButtonState1Source;
    private Label lblS1;
    private TextBox txtButtonName;
    private Label label7;
    private Label label9;
    private Label label8;
    private Label lblCustomStatesHint;
    private ComboBox cmbBLColour;
    private CheckBox chkExtSrcLEDFeedback;
    private Button btnSFaultClear;
    private Button btnS3Clear;
    private Button btnS2Clear;
    private Button btnS1Clear;
    private Button btnS0Clear;
}
