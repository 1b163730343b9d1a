namespace EVLAZA.UI
{
    partial class FormCompareObjects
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
            lblFile = new System.Windows.Forms.Label();
            lblPDM = new System.Windows.Forms.Label();
            lvFile = new System.Windows.Forms.ListView();
            lvPDM = new System.Windows.Forms.ListView();
            lblSummary = new System.Windows.Forms.Label();
            btnUseFile = new System.Windows.Forms.Button();
            btnKeepPDM = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // lblFile
            // 
            lblFile.Location = new System.Drawing.Point(12, 9);
            lblFile.Name = "lblFile";
            lblFile.Size = new System.Drawing.Size(380, 18);
            lblFile.Text = "Design file";
            // 
            // lblPDM
            // 
            lblPDM.Location = new System.Drawing.Point(408, 9);
            lblPDM.Name = "lblPDM";
            lblPDM.Size = new System.Drawing.Size(380, 18);
            lblPDM.Text = "PDM";
            // 
            // lvFile
            // 
            lvFile.Columns.Add("ID", 50);
            lvFile.Columns.Add("Name", 170);
            lvFile.Columns.Add("Type", 150);
            lvFile.FullRowSelect = true;
            lvFile.HideSelection = false;
            lvFile.Location = new System.Drawing.Point(12, 30);
            lvFile.MultiSelect = false;
            lvFile.Name = "lvFile";
            lvFile.Size = new System.Drawing.Size(380, 360);
            lvFile.View = System.Windows.Forms.View.Details;
            // 
            // lvPDM
            // 
            lvPDM.Columns.Add("ID", 50);
            lvPDM.Columns.Add("Name", 170);
            lvPDM.Columns.Add("Type", 150);
            lvPDM.FullRowSelect = true;
            lvPDM.HideSelection = false;
            lvPDM.Location = new System.Drawing.Point(408, 30);
            lvPDM.MultiSelect = false;
            lvPDM.Name = "lvPDM";
            lvPDM.Size = new System.Drawing.Size(380, 360);
            lvPDM.View = System.Windows.Forms.View.Details;
            // 
            // lblSummary
            // 
            lblSummary.Location = new System.Drawing.Point(12, 400);
            lblSummary.Name = "lblSummary";
            lblSummary.Size = new System.Drawing.Size(500, 18);
            // 
            // btnUseFile
            // 
            btnUseFile.DialogResult = System.Windows.Forms.DialogResult.Yes;
            btnUseFile.Location = new System.Drawing.Point(562, 396);
            btnUseFile.Name = "btnUseFile";
            btnUseFile.Size = new System.Drawing.Size(110, 27);
            btnUseFile.Text = "Use File";
            // 
            // btnKeepPDM
            // 
            btnKeepPDM.DialogResult = System.Windows.Forms.DialogResult.No;
            btnKeepPDM.Location = new System.Drawing.Point(678, 396);
            btnKeepPDM.Name = "btnKeepPDM";
            btnKeepPDM.Size = new System.Drawing.Size(110, 27);
            btnKeepPDM.Text = "Keep PDM";
            // 
            // FormCompareObjects
            // 
            AcceptButton = btnUseFile;
            CancelButton = btnKeepPDM;
            ClientSize = new System.Drawing.Size(800, 435);
            Controls.Add(lblFile);
            Controls.Add(lblPDM);
            Controls.Add(lvFile);
            Controls.Add(lvPDM);
            Controls.Add(lblSummary);
            Controls.Add(btnUseFile);
            Controls.Add(btnKeepPDM);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormCompareObjects";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Compare Objects";
            ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblFile;
        private System.Windows.Forms.Label lblPDM;
        private System.Windows.Forms.ListView lvFile;
        private System.Windows.Forms.ListView lvPDM;
        private System.Windows.Forms.Label lblSummary;
        private System.Windows.Forms.Button btnUseFile;
        private System.Windows.Forms.Button btnKeepPDM;
    }
}
