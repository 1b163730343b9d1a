namespace EVLAZA.UI
{
    partial class frmExpertRealTimeInspector
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer? components = null;

        /// <summary>
        ///  Clean up any resources being used.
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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            lstObjects = new ListBox();
            label1 = new Label();
            lblValues = new Label();
            btnClose = new Button();
            tmrUpdate = new System.Windows.Forms.Timer(components);
            SuspendLayout();
            // 
            // lstObjects
            // 
            lstObjects.FormattingEnabled = true;
            lstObjects.ItemHeight = 15;
            lstObjects.Location = new Point(12, 12);
            lstObjects.Name = "lstObjects";
            lstObjects.Size = new Size(243, 424);
            lstObjects.TabIndex = 0;
            lstObjects.SelectedIndexChanged += lstObjects_SelectedIndexChanged;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            label1.Location = new Point(261, 12);
            label1.Name = "label1";
            label1.Size = new Size(103, 15);
            label1.TabIndex = 1;
            label1.Text = "Real Time Values:";
            // 
            // lblValues
            // 
            lblValues.BorderStyle = BorderStyle.Fixed3D;
            lblValues.Location = new Point(261, 27);
            lblValues.Name = "lblValues";
            lblValues.Size = new Size(250, 383);
            lblValues.TabIndex = 2;
            lblValues.Text = "...";
            // 
            // btnClose
            // 
            btnClose.Location = new Point(436, 413);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(75, 23);
            btnClose.TabIndex = 3;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += btnClose_Click;
            // 
            // tmrUpdate
            // 
            tmrUpdate.Enabled = true;
            tmrUpdate.Interval = 20;
            tmrUpdate.Tick += tmrUpdate_Tick;
            // 
            // frmExpertRealTimeInspector
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Font = new Font("Segoe UI", 9F);
            ClientSize = new Size(520, 450);
            Controls.Add(btnClose);
            Controls.Add(lblValues);
            Controls.Add(label1);
            Controls.Add(lstObjects);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "frmExpertRealTimeInspector";
            Text = "Real Time Inspector";
            Load += frmExpertRealTimeInspector_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private ListBox lstObjects;
        private Label label1;
        private Label lblValues;
        private Button btnClose;
        private System.Windows.Forms.Timer tmrUpdate;
    }
}
