namespace EVLAZA.UI
{
    partial class frmExpertCommunications
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            comboDevices = new ComboBox();
            txtOutput = new TextBox();
            btnConnect = new Button();
            btnSendAna = new Button();
            button1 = new Button();
            FWVersionTB = new TextBox();
            DEFVersionTB = new TextBox();
            modelNameTB = new TextBox();
            DisplayPDMInfoBtn = new Button();
            totalUTaskerMemoryTB = new TextBox();
            totalMallocMemoryTB = new TextBox();
            uTaskerMemoryPB = new ProgressBar();
            MallocMemoryPB = new ProgressBar();
            button3 = new Button();
            productNameTB = new TextBox();
            UUID_TB = new TextBox();
            SuspendLayout();
            // 
            // comboDevices
            // 
            comboDevices.FormattingEnabled = true;
            comboDevices.Location = new Point(12, 12);
            comboDevices.Name = "comboDevices";
            comboDevices.Size = new Size(121, 23);
            comboDevices.TabIndex = 0;
            // 
            // txtOutput
            // 
            txtOutput.Location = new Point(12, 41);
            txtOutput.Multiline = true;
            txtOutput.Name = "txtOutput";
            txtOutput.Size = new Size(363, 269);
            txtOutput.TabIndex = 1;
            // 
            // btnConnect
            // 
            btnConnect.Location = new Point(139, 12);
            btnConnect.Name = "btnConnect";
            btnConnect.Size = new Size(107, 23);
            btnConnect.TabIndex = 2;
            btnConnect.Text = "Connect";
            btnConnect.UseVisualStyleBackColor = true;
            btnConnect.Click += btnConnect_Click;
            // 
            // btnSendAna
            // 
            btnSendAna.Location = new Point(478, 41);
            btnSendAna.Name = "btnSendAna";
            btnSendAna.Size = new Size(110, 23);
            btnSendAna.TabIndex = 3;
            btnSendAna.Text = "Send Analogh";
            btnSendAna.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            button1.Location = new Point(594, 41);
            button1.Name = "button1";
            button1.Size = new Size(91, 23);
            button1.TabIndex = 4;
            button1.Text = "Get ID List";
            button1.UseVisualStyleBackColor = true;
            // 
            // FWVersionTB
            // 
            FWVersionTB.Location = new Point(381, 208);
            FWVersionTB.Multiline = true;
            FWVersionTB.Name = "FWVersionTB";
            FWVersionTB.Size = new Size(129, 21);
            FWVersionTB.TabIndex = 6;
            // 
            // DEFVersionTB
            // 
            DEFVersionTB.Location = new Point(381, 181);
            DEFVersionTB.Multiline = true;
            DEFVersionTB.Name = "DEFVersionTB";
            DEFVersionTB.Size = new Size(129, 21);
            DEFVersionTB.TabIndex = 7;
            // 
            // modelNameTB
            // 
            modelNameTB.Location = new Point(381, 154);
            modelNameTB.Multiline = true;
            modelNameTB.Name = "modelNameTB";
            modelNameTB.Size = new Size(129, 21);
            modelNameTB.TabIndex = 8;
            // 
            // DisplayPDMInfoBtn
            // 
            DisplayPDMInfoBtn.Location = new Point(516, 127);
            DisplayPDMInfoBtn.Name = "DisplayPDMInfoBtn";
            DisplayPDMInfoBtn.Size = new Size(169, 23);
            DisplayPDMInfoBtn.TabIndex = 9;
            DisplayPDMInfoBtn.Text = "Disp PDM Info";
            DisplayPDMInfoBtn.UseVisualStyleBackColor = true;
            DisplayPDMInfoBtn.Click += DisplayPDMInfoBtn_Click;
            // 
            // totalUTaskerMemoryTB
            // 
            totalUTaskerMemoryTB.Location = new Point(381, 262);
            totalUTaskerMemoryTB.Multiline = true;
            totalUTaskerMemoryTB.Name = "totalUTaskerMemoryTB";
            totalUTaskerMemoryTB.Size = new Size(129, 21);
            totalUTaskerMemoryTB.TabIndex = 10;
            // 
            // totalMallocMemoryTB
            // 
            totalMallocMemoryTB.Location = new Point(381, 289);
            totalMallocMemoryTB.Multiline = true;
            totalMallocMemoryTB.Name = "totalMallocMemoryTB";
            totalMallocMemoryTB.Size = new Size(129, 21);
            totalMallocMemoryTB.TabIndex = 11;
            // 
            // uTaskerMemoryPB
            // 
            uTaskerMemoryPB.Location = new Point(516, 235);
            uTaskerMemoryPB.Name = "uTaskerMemoryPB";
            uTaskerMemoryPB.Size = new Size(169, 21);
            uTaskerMemoryPB.TabIndex = 12;
            // 
            // MallocMemoryPB
            // 
            MallocMemoryPB.Location = new Point(516, 262);
            MallocMemoryPB.Name = "MallocMemoryPB";
            MallocMemoryPB.Size = new Size(169, 21);
            MallocMemoryPB.TabIndex = 13;
            // 
            // button3
            // 
            button3.Location = new Point(381, 40);
            button3.Name = "button3";
            button3.Size = new Size(91, 23);
            button3.TabIndex = 15;
            button3.Text = "Clear DB";
            button3.UseVisualStyleBackColor = true;
            button3.Click += button3_Click;
            // 
            // productNameTB
            // 
            productNameTB.Location = new Point(381, 127);
            productNameTB.Multiline = true;
            productNameTB.Name = "productNameTB";
            productNameTB.Size = new Size(129, 21);
            productNameTB.TabIndex = 16;
            // 
            // UUID_TB
            // 
            UUID_TB.Location = new Point(381, 235);
            UUID_TB.Multiline = true;
            UUID_TB.Name = "UUID_TB";
            UUID_TB.Size = new Size(129, 21);
            UUID_TB.TabIndex = 17;
            // 
            // frmExpertCommunications
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Font = new Font("Segoe UI", 9F);
            ClientSize = new Size(700, 319);
            Controls.Add(UUID_TB);
            Controls.Add(productNameTB);
            Controls.Add(button3);
            Controls.Add(MallocMemoryPB);
            Controls.Add(uTaskerMemoryPB);
            Controls.Add(totalMallocMemoryTB);
            Controls.Add(totalUTaskerMemoryTB);
            Controls.Add(DisplayPDMInfoBtn);
            Controls.Add(modelNameTB);
            Controls.Add(DEFVersionTB);
            Controls.Add(FWVersionTB);
            Controls.Add(button1);
            Controls.Add(btnSendAna);
            Controls.Add(btnConnect);
            Controls.Add(txtOutput);
            Controls.Add(comboDevices);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "frmExpertCommunications";
            Text = "Communications Testing";
            Load += frmCommunications_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private ComboBox comboDevices;
        private TextBox txtOutput;
        private Button btnConnect;
        private Button btnSendAna;
        private Button button1;
        private TextBox FWVersionTB;
        private TextBox DEFVersionTB;
        private TextBox modelNameTB;
        private Button DisplayPDMInfoBtn;
        private TextBox totalUTaskerMemoryTB;
        private TextBox totalMallocMemoryTB;
        private ProgressBar uTaskerMemoryPB;
        private ProgressBar MallocMemoryPB;
        private Button button3;
        private TextBox productNameTB;
        private TextBox UUID_TB;
    }
}
