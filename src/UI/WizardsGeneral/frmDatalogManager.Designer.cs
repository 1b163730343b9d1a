using System.Drawing;
using System.Windows.Forms;

namespace EVLAZA.UI.WizardsGeneral
{
    partial class frmDatalogManager
    {
        private System.ComponentModel.IContainer? components = null;

        private ListView listViewLogs;
        private ColumnHeader colId;
        private ColumnHeader colGroup;
        private ColumnHeader colTimestamp;
        private ColumnHeader colDuration;
        private ColumnHeader colChannels;
        private ColumnHeader colEntries;
        private Button btnRefresh;
        private Button btnDownload;
        private Button btnErase;
        private Button btnFormat;
        private Button btnCancel;
        private ProgressBar progressBar;
        private Label lblStatus;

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
            listViewLogs = new ListView();
            colId = new ColumnHeader();
            colGroup = new ColumnHeader();
            colTimestamp = new ColumnHeader();
            colDuration = new ColumnHeader();
            colChannels = new ColumnHeader();
            colEntries = new ColumnHeader();
            btnRefresh = new Button();
            btnDownload = new Button();
            btnErase = new Button();
            btnFormat = new Button();
            btnCancel = new Button();
            progressBar = new ProgressBar();
            lblStatus = new Label();
            SuspendLayout();
            // 
            // listViewLogs
            // 
            listViewLogs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listViewLogs.Columns.AddRange(new ColumnHeader[] { colId, colGroup, colTimestamp, colDuration, colChannels, colEntries });
            listViewLogs.FullRowSelect = true;
            listViewLogs.GridLines = true;
            listViewLogs.Location = new Point(12, 12);
            listViewLogs.Name = "listViewLogs";
            listViewLogs.Size = new Size(560, 300);
            listViewLogs.TabIndex = 0;
            listViewLogs.UseCompatibleStateImageBehavior = false;
            listViewLogs.View = View.Details;
            // 
            // colId
            // 
            colId.Text = "ID";
            colId.Width = 40;
            // 
            // colGroup
            // 
            colGroup.Text = "Group";
            colGroup.Width = 70;
            // 
            // colTimestamp
            // 
            colTimestamp.Text = "Timestamp";
            colTimestamp.Width = 150;
            // 
            // colDuration
            // 
            colDuration.Text = "Duration";
            colDuration.Width = 80;
            // 
            // colChannels
            // 
            colChannels.Text = "Channels";
            colChannels.Width = 80;
            // 
            // colEntries
            // 
            colEntries.Text = "Entries";
            colEntries.Width = 80;
            // 
            // btnRefresh
            // 
            btnRefresh.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnRefresh.Location = new Point(12, 322);
            btnRefresh.Name = "btnRefresh";
            btnRefresh.Size = new Size(100, 30);
            btnRefresh.TabIndex = 1;
            btnRefresh.Text = "Refresh";
            btnRefresh.UseVisualStyleBackColor = true;
            btnRefresh.Click += btnRefresh_Click;
            // 
            // btnDownload
            // 
            btnDownload.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnDownload.Enabled = false;
            btnDownload.Location = new Point(118, 322);
            btnDownload.Name = "btnDownload";
            btnDownload.Size = new Size(100, 30);
            btnDownload.TabIndex = 2;
            btnDownload.Text = "Download";
            btnDownload.UseVisualStyleBackColor = true;
            btnDownload.Click += btnDownload_Click;
            // 
            // btnErase
            // 
            btnErase.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnErase.Enabled = false;
            btnErase.Location = new Point(224, 322);
            btnErase.Name = "btnErase";
            btnErase.Size = new Size(100, 30);
            btnErase.TabIndex = 3;
            btnErase.Text = "Erase";
            btnErase.UseVisualStyleBackColor = true;
            btnErase.Click += btnErase_Click;
            // 
            // btnFormat
            // 
            btnFormat.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnFormat.Location = new Point(330, 322);
            btnFormat.Name = "btnFormat";
            btnFormat.Size = new Size(100, 30);
            btnFormat.TabIndex = 4;
            btnFormat.Text = "Format All";
            btnFormat.UseVisualStyleBackColor = true;
            btnFormat.Click += btnFormat_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Location = new Point(472, 322);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(100, 30);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Visible = false;
            btnCancel.Click += btnCancel_Click;
            // 
            // progressBar
            // 
            progressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            progressBar.Location = new Point(12, 362);
            progressBar.Name = "progressBar";
            progressBar.Size = new Size(560, 23);
            progressBar.TabIndex = 6;
            // 
            // lblStatus
            // 
            lblStatus.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lblStatus.Location = new Point(12, 392);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new Size(560, 20);
            lblStatus.TabIndex = 7;
            lblStatus.Text = "Idle";
            // 
            // frmDatalogManager
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(584, 421);
            Controls.Add(lblStatus);
            Controls.Add(progressBar);
            Controls.Add(btnCancel);
            Controls.Add(btnFormat);
            Controls.Add(btnErase);
            Controls.Add(btnDownload);
            Controls.Add(btnRefresh);
            Controls.Add(listViewLogs);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MinimumSize = new Size(500, 350);
            Name = "frmDatalogManager";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Datalog Manager";
            Load += frmDatalogManager_Load;
            ResumeLayout(false);
        }
    }
}
