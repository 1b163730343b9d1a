using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EVLAZA.UI
{
    partial class UpdateForm
    {
        private IContainer components = null;

        private Label lblCurrentVersion;
        private Label lblLatestVersion;
        private DataGridView dgvReleases;
        private DataGridViewTextBoxColumn colVersion;
        private DataGridViewTextBoxColumn colDate;
        private DataGridViewTextBoxColumn colBeta;
        private DataGridViewTextBoxColumn colNotes;
        private CheckBox chkShowBeta;
        private Button btnDownload;
        private Button btnClose;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblCurrentVersion = new Label();
            this.lblLatestVersion = new Label();
            this.dgvReleases = new DataGridView();
            this.colVersion = new DataGridViewTextBoxColumn();
            this.colDate = new DataGridViewTextBoxColumn();
            this.colBeta = new DataGridViewTextBoxColumn();
            this.colNotes = new DataGridViewTextBoxColumn();
            this.chkShowBeta = new CheckBox();
            this.btnDownload = new Button();
            this.btnClose = new Button();

            ((System.ComponentModel.ISupportInitialize)(this.dgvReleases)).BeginInit();
            this.SuspendLayout();
            // 
            // lblCurrentVersion
            // 
            this.lblCurrentVersion.AutoSize = true;
            this.lblCurrentVersion.Location = new System.Drawing.Point(12, 12);
            this.lblCurrentVersion.Name = "lblCurrentVersion";
            this.lblCurrentVersion.Size = new System.Drawing.Size(120, 17);
            this.lblCurrentVersion.TabIndex = 0;
            this.lblCurrentVersion.Text = "Current Version: -";
            this.lblCurrentVersion.Font = new Font("Segoe UI", 9.75f, FontStyle.Bold);
            // 
            // lblLatestVersion
            // 
            this.lblLatestVersion.AutoSize = true;
            this.lblLatestVersion.Location = new System.Drawing.Point(12, 34);
            this.lblLatestVersion.Name = "lblLatestVersion";
            this.lblLatestVersion.Size = new System.Drawing.Size(110, 17);
            this.lblLatestVersion.TabIndex = 1;
            this.lblLatestVersion.Text = "Latest Version: -";
            this.lblLatestVersion.Font = new Font("Segoe UI", 9.75f, FontStyle.Bold);
            // 
            // dgvReleases
            // 
            this.dgvReleases.AllowUserToAddRows = false;
            this.dgvReleases.AllowUserToDeleteRows = false;
            this.dgvReleases.AutoSizeRowsMode = 
                 DataGridViewAutoSizeRowsMode.AllCells;          // ← allow rows to grow

            this.dgvReleases.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom);
            this.dgvReleases.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvReleases.Columns.AddRange(new DataGridViewColumn[] {
                this.colVersion,
                this.colDate,
                this.colBeta,
                this.colNotes
            });
            this.dgvReleases.Location = new System.Drawing.Point(12, 60);
            this.dgvReleases.MultiSelect = false;
            this.dgvReleases.Name = "dgvReleases";
            this.dgvReleases.ReadOnly = true;
            this.dgvReleases.RowHeadersVisible = false;
            this.dgvReleases.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvReleases.Size = new System.Drawing.Size(560, 250);
            this.dgvReleases.TabIndex = 2;
            // 
            // colVersion
            // 
            this.colVersion.HeaderText = "Version";
            this.colVersion.Name = "colVersion";
            this.colVersion.ReadOnly = true;
            this.colVersion.Width = 80;
            // 
            // colDate
            // 
            this.colDate.HeaderText = "Date";
            this.colDate.Name = "colDate";
            this.colDate.ReadOnly = true;
            this.colDate.Width = 90;
            // 
            // colBeta
            // 
            this.colBeta.HeaderText = "Beta";
            this.colBeta.Name = "colBeta";
            this.colBeta.ReadOnly = true;
            this.colBeta.Width = 50;
            // 
            // colNotes
            // 
            this.colNotes.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colNotes.DefaultCellStyle.WrapMode = DataGridViewTriState.True;   // wrap text
            this.colNotes.HeaderText = "Release Notes";
            this.colNotes.Name = "colNotes";
            this.colNotes.ReadOnly = true;
            // 
            // chkShowBeta
            // 
            this.chkShowBeta.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.chkShowBeta.AutoSize = true;
            this.chkShowBeta.Location = new System.Drawing.Point(12, 320);
            this.chkShowBeta.Name = "chkShowBeta";
            this.chkShowBeta.Size = new System.Drawing.Size(130, 19);
            this.chkShowBeta.TabIndex = 3;
            this.chkShowBeta.Text = "Show beta versions";
            this.chkShowBeta.UseVisualStyleBackColor = true;
            this.chkShowBeta.CheckedChanged += new EventHandler(this.chkShowBeta_CheckedChanged);
            // 
            // btnDownload
            // 
            this.btnDownload.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnDownload.Location = new System.Drawing.Point(346, 316);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(130, 28);
            this.btnDownload.TabIndex = 4;
            this.btnDownload.Text = "Download && Install";
            this.btnDownload.UseVisualStyleBackColor = true;
            this.btnDownload.Click += new EventHandler(this.btnDownload_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnClose.Location = new System.Drawing.Point(482, 316);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(90, 28);
            this.btnClose.TabIndex = 5;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // UpdateForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 351);
            this.Controls.Add(this.lblCurrentVersion);
            this.Controls.Add(this.lblLatestVersion);
            this.Controls.Add(this.dgvReleases);
            this.Controls.Add(this.chkShowBeta);
            this.Controls.Add(this.btnDownload);
            this.Controls.Add(this.btnClose);
            this.MinimumSize = new System.Drawing.Size(450, 300);
            this.Name = "UpdateForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Software Updates";

            ((System.ComponentModel.ISupportInitialize)(this.dgvReleases)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
