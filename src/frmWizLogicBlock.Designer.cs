namespace EVLAZA
{
	partial class frmWizLogicBlock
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
			groupBox1 = new System.Windows.Forms.GroupBox();
			label5 = new System.Windows.Forms.Label();
			label4 = new System.Windows.Forms.Label();
			label3 = new System.Windows.Forms.Label();
			button2 = new System.Windows.Forms.Button();
			label2 = new System.Windows.Forms.Label();
			label1 = new System.Windows.Forms.Label();
			lstAutocomplete = new System.Windows.Forms.ListBox();
			btnEvaulateLogicalExpression = new System.Windows.Forms.Button();
			btnSave = new System.Windows.Forms.Button();
			txtParsedJson = new System.Windows.Forms.TextBox();
			txtExpression = new System.Windows.Forms.TextBox();
			btnParse = new System.Windows.Forms.Button();
			listVariables = new System.Windows.Forms.ListBox();
			btnAddVariable = new System.Windows.Forms.Button();
			picLogicEditor = new System.Windows.Forms.PictureBox();
			btnHelp = new System.Windows.Forms.Button();
			groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)picLogicEditor).BeginInit();
			SuspendLayout();
			// 
			// groupBox1
			// 
			groupBox1.Controls.Add(label5);
			groupBox1.Controls.Add(label4);
			groupBox1.Controls.Add(label3);
			groupBox1.Location = new System.Drawing.Point(733, 855);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(395, 185);
			groupBox1.TabIndex = 26;
			groupBox1.TabStop = false;
			// 
			// label5
			// 
			label5.Location = new System.Drawing.Point(6, 112);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(383, 57);
			label5.TabIndex = 15;
			label5.Text = "Logic functions always resolve to either 1 or 0 (True or false) in the output variable.";
			// 
			// label4
			// 
			label4.Location = new System.Drawing.Point(6, 76);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(383, 57);
			label4.TabIndex = 14;
			label4.Text = "Be sure to \"Test Evaluate\" to enter simulated data for verification of your function.";
			// 
			// label3
			// 
			label3.Location = new System.Drawing.Point(6, 19);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(383, 57);
			label3.TabIndex = 13;
			label3.Text = "Enter any logical expression including constants or names from your variable list.  Note you can use complex operations such as $X AND NOT ($Y > $Z) where X , Y and Z are your chosen ";
			// 
			// button2
			// 
			button2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			button2.Location = new System.Drawing.Point(955, 517);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(102, 41);
			button2.TabIndex = 25;
			button2.Text = "Cancel";
			button2.UseVisualStyleBackColor = true;
			button2.Click += button2_Click;
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(734, 837);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(240, 15);
			label2.TabIndex = 24;
			label2.Text = "Note type \"$\" to access your list of variables.";
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(734, 793);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(130, 15);
			label1.TabIndex = 23;
			label1.Text = "Enter Expression Below:";
			// 
			// lstAutocomplete
			// 
			lstAutocomplete.FormattingEnabled = true;
			lstAutocomplete.ItemHeight = 15;
			lstAutocomplete.Location = new System.Drawing.Point(646, 812);
			lstAutocomplete.Name = "lstAutocomplete";
			lstAutocomplete.Size = new System.Drawing.Size(28, 19);
			lstAutocomplete.TabIndex = 22;
			lstAutocomplete.Visible = false;
			lstAutocomplete.Click += lstAutocomplete_Click;
			lstAutocomplete.KeyDown += lstAutocomplete_KeyDown;
			lstAutocomplete.Leave += lstAutocomplete_Leave;
			// 
			// btnEvaulateLogicalExpression
			// 
			btnEvaulateLogicalExpression.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			btnEvaulateLogicalExpression.Location = new System.Drawing.Point(729, 517);
			btnEvaulateLogicalExpression.Name = "btnEvaulateLogicalExpression";
			btnEvaulateLogicalExpression.Size = new System.Drawing.Size(102, 41);
			btnEvaulateLogicalExpression.TabIndex = 21;
			btnEvaulateLogicalExpression.Text = "Test Evaluate";
			btnEvaulateLogicalExpression.UseVisualStyleBackColor = true;
			btnEvaulateLogicalExpression.Click += btnEvaulateLogicalExpression_Click;
			// 
			// btnSave
			// 
			btnSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			btnSave.Enabled = false;
			btnSave.Location = new System.Drawing.Point(837, 518);
			btnSave.Name = "btnSave";
			btnSave.Size = new System.Drawing.Size(112, 40);
			btnSave.TabIndex = 20;
			btnSave.Text = "OK / Save";
			btnSave.UseVisualStyleBackColor = true;
			btnSave.Click += btnSave_Click;
			// 
			// txtParsedJson
			// 
			txtParsedJson.Location = new System.Drawing.Point(12, 758);
			txtParsedJson.Multiline = true;
			txtParsedJson.Name = "txtParsedJson";
			txtParsedJson.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			txtParsedJson.Size = new System.Drawing.Size(626, 243);
			txtParsedJson.TabIndex = 19;
			txtParsedJson.Text = "txtParsedJson";
			// 
			// txtExpression
			// 
			txtExpression.Location = new System.Drawing.Point(734, 811);
			txtExpression.Name = "txtExpression";
			txtExpression.Size = new System.Drawing.Size(399, 23);
			txtExpression.TabIndex = 18;
			txtExpression.TextChanged += txtExpression_TextChanged;
			txtExpression.KeyDown += txtExpression_KeyDown;
			txtExpression.KeyUp += txtExpression_KeyUp;
			// 
			// btnParse
			// 
			btnParse.Location = new System.Drawing.Point(602, 1017);
			btnParse.Name = "btnParse";
			btnParse.Size = new System.Drawing.Size(75, 23);
			btnParse.TabIndex = 17;
			btnParse.Text = "Parse";
			btnParse.UseVisualStyleBackColor = true;
			btnParse.Click += btnParse_Click;
			// 
			// listVariables
			// 
			listVariables.FormattingEnabled = true;
			listVariables.ItemHeight = 15;
			listVariables.Location = new System.Drawing.Point(12, 42);
			listVariables.Name = "listVariables";
			listVariables.ScrollAlwaysVisible = true;
			listVariables.Size = new System.Drawing.Size(238, 469);
			listVariables.TabIndex = 16;
			// 
			// btnAddVariable
			// 
			btnAddVariable.Location = new System.Drawing.Point(12, 8);
			btnAddVariable.Name = "btnAddVariable";
			btnAddVariable.Size = new System.Drawing.Size(238, 32);
			btnAddVariable.TabIndex = 15;
			btnAddVariable.Text = "Add Input Variable";
			btnAddVariable.UseVisualStyleBackColor = true;
			btnAddVariable.Click += btnAddVariable_Click;
			// 
			// picLogicEditor
			// 
			picLogicEditor.Location = new System.Drawing.Point(256, 12);
			picLogicEditor.Name = "picLogicEditor";
			picLogicEditor.Size = new System.Drawing.Size(801, 499);
			picLogicEditor.TabIndex = 27;
			picLogicEditor.TabStop = false;
			// 
			// btnHelp
			// 
			btnHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			btnHelp.Location = new System.Drawing.Point(621, 516);
			btnHelp.Name = "btnHelp";
			btnHelp.Size = new System.Drawing.Size(102, 41);
			btnHelp.TabIndex = 25;
			btnHelp.Text = "Help";
			btnHelp.UseVisualStyleBackColor = true;
			btnHelp.Click += btnHelp_Click;
			// 
			// frmWizLogicBlock
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			ClientSize = new System.Drawing.Size(1069, 569);
			Controls.Add(picLogicEditor);
			Controls.Add(groupBox1);
			Controls.Add(btnHelp);
			Controls.Add(button2);
			Controls.Add(label2);
			Controls.Add(label1);
			Controls.Add(lstAutocomplete);
			Controls.Add(btnEvaulateLogicalExpression);
			Controls.Add(btnSave);
			Controls.Add(txtParsedJson);
			Controls.Add(txtExpression);
			Controls.Add(btnParse);
			Controls.Add(listVariables);
			Controls.Add(btnAddVariable);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			MinimumSize = new System.Drawing.Size(1069, 569);
			Name = "frmWizLogicBlock";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Logic Block Wizard";
			Load += frmVDLogicBlockWizard_Load;
			groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)picLogicEditor).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox lstAutocomplete;
		private System.Windows.Forms.Button btnEvaulateLogicalExpression;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.TextBox txtParsedJson;
		private System.Windows.Forms.TextBox txtExpression;
		private System.Windows.Forms.Button btnParse;
		private System.Windows.Forms.ListBox listVariables;
		private System.Windows.Forms.Button btnAddVariable;
		private System.Windows.Forms.PictureBox picLogicEditor;
		private System.Windows.Forms.Button btnHelp;
	}
}
