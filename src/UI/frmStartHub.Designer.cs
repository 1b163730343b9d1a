using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EVLAZA.UI
{
    partial class frmStartHub
    {
        private IContainer components = null;

        private Panel pnlChoices;
        private Button btnNewBlank;
        private Button btnOpenExisting;
        private GroupBox grpConnect;
        private ListView lvDevices;
        private ColumnHeader colPort;
        private ColumnHeader colProduct;
        private ColumnHeader colModel;
        private ColumnHeader colVersion;
        private Label lblStatus;
        private Button btnConnect;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlChoices = new Panel();
            this.btnNewBlank = new Button();
            this.btnOpenExisting = new Button();
            this.grpConnect = new GroupBox();
            this.lvDevices = new ListView();
            this.colPort = new ColumnHeader();
            this.colProduct = new ColumnHeader();
            this.colModel = new ColumnHeader();
            this.colVersion = new ColumnHeader();
            this.lblStatus = new Label();
            this.btnConnect = new Button();
            this.pnlChoices.SuspendLayout();
            this.grpConnect.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlChoices
            // 
            this.pnlChoices.Controls.Add(this.btnNewBlank);
            this.pnlChoices.Controls.Add(this.btnOpenExisting);
            this.pnlChoices.Dock = DockStyle.Top;
            this.pnlChoices.Name = "pnlChoices";
            this.pnlChoices.Size = new System.Drawing.Size(484, 56);
            this.pnlChoices.TabIndex = 0;
            // 
            // btnNewBlank
            // 
            this.btnNewBlank.Location = new System.Drawing.Point(12, 12);
            this.btnNewBlank.Name = "btnNewBlank";
            this.btnNewBlank.Size = new System.Drawing.Size(224, 32);
            this.btnNewBlank.TabIndex = 0;
            this.btnNewBlank.Text = "New Blank Design (Offline)";
            this.btnNewBlank.Click += new EventHandler(this.btnNewBlank_Click);
            // 
            // btnOpenExisting
            // 
            this.btnOpenExisting.Location = new System.Drawing.Point(248, 12);
            this.btnOpenExisting.Name = "btnOpenExisting";
            this.btnOpenExisting.Size = new System.Drawing.Size(224, 32);
            this.btnOpenExisting.TabIndex = 1;
            this.btnOpenExisting.Text = "Open Existing Design...";
            this.btnOpenExisting.Click += new EventHandler(this.btnOpenExisting_Click);
            // 
            // grpConnect
            // 
            this.grpConnect.Controls.Add(this.lvDevices);
            this.grpConnect.Controls.Add(this.lblStatus);
            this.grpConnect.Controls.Add(this.btnConnect);
            this.grpConnect.Dock = DockStyle.Fill;
            this.grpConnect.Name = "grpConnect";
            this.grpConnect.Padding = new Padding(8);
            this.grpConnect.TabIndex = 1;
            this.grpConnect.TabStop = false;
            this.grpConnect.Text = "Connect to a PDM";
            // 
            // lvDevices
            // 
            this.lvDevices.Columns.AddRange(new ColumnHeader[] {
                this.colPort,
                this.colProduct,
                this.colModel,
                this.colVersion});
            this.lvDevices.Dock = DockStyle.Fill;
            this.lvDevices.FullRowSelect = true;
            this.lvDevices.HideSelection = false;
            this.lvDevices.MultiSelect = false;
            this.lvDevices.Name = "lvDevices";
            this.lvDevices.TabIndex = 0;
            this.lvDevices.View = View.Details;
            this.lvDevices.SelectedIndexChanged += new EventHandler(this.lvDevices_SelectedIndexChanged);
            this.lvDevices.DoubleClick += new EventHandler(this.btnConnect_Click);
            // 
            // colPort
            // 
            this.colPort.Text = "Port";
            this.colPort.Width = 120;
            // 
            // colProduct
            // 
            this.colProduct.Text = "Product";
            this.colProduct.Width = 130;
            // 
            // colModel
            // 
            this.colModel.Text = "Model";
            this.colModel.Width = 110;
            // 
            // colVersion
            // 
            this.colVersion.Text = "Version";
            this.colVersion.Width = 80;
            // 
            // lblStatus
            // 
            this.lblStatus.Dock = DockStyle.Bottom;
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(468, 24);
            this.lblStatus.TabIndex = 1;
            this.lblStatus.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // btnConnect
            // 
            this.btnConnect.Dock = DockStyle.Bottom;
            this.btnConnect.Enabled = false;
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(468, 32);
            this.btnConnect.TabIndex = 2;
            this.btnConnect.Text = "Connect";
            this.btnConnect.Click += new EventHandler(this.btnConnect_Click);
            // 
            // frmStartHub
            // 
            this.ClientSize = new System.Drawing.Size(484, 341);
            this.Controls.Add(this.grpConnect);
            this.Controls.Add(this.pnlChoices);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmStartHub";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ApexPDM Start Hub";
            this.pnlChoices.ResumeLayout(false);
            this.grpConnect.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
