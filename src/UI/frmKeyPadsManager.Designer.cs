namespace EVLAZA.UI
{
    partial class frmKeyPadsManager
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
            lstKeypads = new System.Windows.Forms.ListBox();
            btnAddKeypad = new System.Windows.Forms.Button();
            btnRemoveKeypad = new System.Windows.Forms.Button();
            btnConfigureKeypad = new System.Windows.Forms.Button();
            btnClose = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // lstKeypads
            // 
            lstKeypads.FormattingEnabled = true;
            lstKeypads.ItemHeight = 15;
            lstKeypads.Location = new System.Drawing.Point(2, 3);
            lstKeypads.Name = "lstKeypads";
            lstKeypads.Size = new System.Drawing.Size(340, 289);
            lstKeypads.TabIndex = 0;
            lstKeypads.SelectedIndexChanged += lstKeypads_SelectedIndexChanged;
            lstKeypads.MouseDoubleClick += lstKeypads_MouseDoubleClick;
            // 
            // btnAddKeypad
            // 
            btnAddKeypad.Location = new System.Drawing.Point(2, 298);
            btnAddKeypad.Name = "btnAddKeypad";
            btnAddKeypad.Size = new System.Drawing.Size(75, 23);
            btnAddKeypad.TabIndex = 1;
            btnAddKeypad.Text = "Add Keypad";
            btnAddKeypad.UseVisualStyleBackColor = true;
            btnAddKeypad.Click += btnAddKeypad_Click;
            // 
            // btnRemoveKeypad
            // 
            btnRemoveKeypad.Enabled = false;
            btnRemoveKeypad.Location = new System.Drawing.Point(83, 298);
            btnRemoveKeypad.Name = "btnRemoveKeypad";
            btnRemoveKeypad.Size = new System.Drawing.Size(75, 23);
            btnRemoveKeypad.TabIndex = 2;
            btnRemoveKeypad.Text = "Remove Keypad";
            btnRemoveKeypad.UseVisualStyleBackColor = true;
            btnRemoveKeypad.Click += btnRemoveKeypad_Click;
            // 
            // btnConfigureKeypad
            // 
            btnConfigureKeypad.Enabled = false;
            btnConfigureKeypad.Location = new System.Drawing.Point(164, 298);
            btnConfigureKeypad.Name = "btnConfigureKeypad";
            btnConfigureKeypad.Size = new System.Drawing.Size(75, 23);
            btnConfigureKeypad.TabIndex = 3;
            btnConfigureKeypad.Text = "Configure...";
            btnConfigureKeypad.UseVisualStyleBackColor = true;
            btnConfigureKeypad.Click += btnConfigureKeypad_Click;
            // 
            // btnClose
            // 
            btnClose.Location = new System.Drawing.Point(245, 298);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(97, 23);
            btnClose.TabIndex = 4;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += btnClose_Click_1;
            // 
            // frmKeyPadsManager
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Font = new System.Drawing.Font("Segoe UI", 9F);
            ClientSize = new System.Drawing.Size(350, 324);
            Controls.Add(btnClose);
            Controls.Add(btnConfigureKeypad);
            Controls.Add(btnRemoveKeypad);
            Controls.Add(btnAddKeypad);
            Controls.Add(lstKeypads);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmKeyPadsManager";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "CANBus Keypad Manager";
            Load += frmKeyPadsManager_Load;
            ResumeLayout(false);
        }

        private System.Windows.Forms.ListBox lstKeypads;
        private System.Windows.Forms.Button btnAddKeypad;
        private System.Windows.Forms.Button btnRemoveKeypad;
        private System.Windows.Forms.Button btnConfigureKeypad;
        private System.Windows.Forms.Button btnClose;
    }
}
