namespace EVLAZA.UI.Forms.MessageBoxes;

partial class ControlMessageBox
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlMessageBox));
        this.buttonYes = new System.Windows.Forms.Button();
        this.buttonNo = new System.Windows.Forms.Button();
        this.buttonCancel = new System.Windows.Forms.Button();
        this.flowLayoutPanelButtons = new System.Windows.Forms.FlowLayoutPanel();
        this.buttonOk = new System.Windows.Forms.Button();
        this.checkBox = new System.Windows.Forms.CheckBox();
        this.labelImage = new System.Windows.Forms.Label();
        this.tableLayoutPanelContent = new System.Windows.Forms.TableLayoutPanel();
        this.flowLayoutPanelButtons.SuspendLayout();
        this.tableLayoutPanelContent.SuspendLayout();
        this.SuspendLayout();
        // 
        // buttonYes
        // 
        this.buttonYes.Anchor = System.Windows.Forms.AnchorStyles.None;
        this.buttonYes.Location = new System.Drawing.Point(114, 3);
        this.buttonYes.Name = "buttonYes";
        this.buttonYes.Size = new System.Drawing.Size(75, 23);
        this.buttonYes.TabIndex = 4;
        this.buttonYes.Text = "Yes";
        this.buttonYes.UseVisualStyleBackColor = true;
        // 
        // buttonNo
        // 
        this.buttonNo.Anchor = System.Windows.Forms.AnchorStyles.None;
        this.buttonNo.Location = new System.Drawing.Point(195, 3);
        this.buttonNo.Name = "buttonNo";
        this.buttonNo.Size = new System.Drawing.Size(75, 23);
        this.buttonNo.TabIndex = 5;
        this.buttonNo.Text = "No";
        this.buttonNo.UseVisualStyleBackColor = true;
        // 
        // buttonCancel
        // 
        this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
        this.buttonCancel.Location = new System.Drawing.Point(276, 3);
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.Size = new System.Drawing.Size(75, 23);
        this.buttonCancel.TabIndex = 6;
        this.buttonCancel.Text = "Cancel";
        this.buttonCancel.UseVisualStyleBackColor = true;
        // 
        // flowLayoutPanelButtons
        // 
        this.flowLayoutPanelButtons.Controls.Add(this.buttonCancel);
        this.flowLayoutPanelButtons.Controls.Add(this.buttonNo);
        this.flowLayoutPanelButtons.Controls.Add(this.buttonYes);
        this.flowLayoutPanelButtons.Controls.Add(this.buttonOk);
        this.flowLayoutPanelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.flowLayoutPanelButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
        this.flowLayoutPanelButtons.Location = new System.Drawing.Point(0, 73);
        this.flowLayoutPanelButtons.Margin = new System.Windows.Forms.Padding(0);
        this.flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
        this.flowLayoutPanelButtons.Padding = new System.Windows.Forms.Padding(5, 0, 5, 0);
        this.flowLayoutPanelButtons.Size = new System.Drawing.Size(364, 29);
        this.flowLayoutPanelButtons.TabIndex = 7;
        // 
        // buttonOk
        // 
        this.buttonOk.Location = new System.Drawing.Point(33, 3);
        this.buttonOk.Name = "buttonOk";
        this.buttonOk.Size = new System.Drawing.Size(75, 23);
        this.buttonOk.TabIndex = 3;
        this.buttonOk.Text = "Ok";
        this.buttonOk.UseVisualStyleBackColor = true;
        // 
        // checkBox
        // 
        this.tableLayoutPanelContent.SetColumnSpan(this.checkBox, 2);
        this.checkBox.Location = new System.Drawing.Point(3, 50);
        this.checkBox.Name = "checkBox";
        this.checkBox.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
        this.checkBox.Size = new System.Drawing.Size(358, 24);
        this.checkBox.TabIndex = 8;
        this.checkBox.Text = "Don\'t show this again.";
        this.checkBox.UseVisualStyleBackColor = true;
        // 
        // labelImage
        // 
        this.labelImage.Location = new System.Drawing.Point(12, 12);
        this.labelImage.Margin = new System.Windows.Forms.Padding(12, 12, 12, 3);
        this.labelImage.Name = "labelImage";
        this.labelImage.Size = new System.Drawing.Size(28, 32);
        this.labelImage.TabIndex = 0;
        this.labelImage.Text = "Icon";
        this.labelImage.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        // 
        // tableLayoutPanelContent
        // 
        this.tableLayoutPanelContent.AutoSize = true;
        this.tableLayoutPanelContent.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanelContent.ColumnCount = 2;
        this.tableLayoutPanelContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 56F));
        this.tableLayoutPanelContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanelContent.Controls.Add(this.labelImage, 0, 0);
        this.tableLayoutPanelContent.Controls.Add(this.checkBox, 0, 1);
        this.tableLayoutPanelContent.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelContent.Location = new System.Drawing.Point(0, 0);
        this.tableLayoutPanelContent.Name = "tableLayoutPanelContent";
        this.tableLayoutPanelContent.RowCount = 2;
        this.tableLayoutPanelContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanelContent.Size = new System.Drawing.Size(364, 73);
        this.tableLayoutPanelContent.TabIndex = 8;
        // 
        // ControlMessageBox
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AutoSize = true;
        this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.ClientSize = new System.Drawing.Size(364, 102);
        this.Controls.Add(this.tableLayoutPanelContent);
        this.Controls.Add(this.flowLayoutPanelButtons);
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.MinimumSize = new System.Drawing.Size(380, 140);
        this.Name = "ControlMessageBox";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "MessageBox";
        this.Load += new System.EventHandler(ControlMessageBox_Load);
        this.flowLayoutPanelButtons.ResumeLayout(false);
        this.tableLayoutPanelContent.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion

    protected System.Windows.Forms.Button buttonYes;
    protected System.Windows.Forms.Button buttonNo;
    protected System.Windows.Forms.Button buttonCancel;
    protected System.Windows.Forms.Button buttonOk;
    protected System.Windows.Forms.CheckBox checkBox;
    protected System.Windows.Forms.TableLayoutPanel tableLayoutPanelContent;
    protected System.Windows.Forms.Label labelImage;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelButtons;
}
