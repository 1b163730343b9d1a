namespace EVLAZA
{
    partial class frmExpertPDMObjectsManager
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
            treeView1 = new TreeView();
            propertyGrid1 = new PropertyGrid();
            menuStrip1 = new MenuStrip();
            fileToolStripMenuItem = new ToolStripMenuItem();
            exportJSONToolStripMenuItem = new ToolStripMenuItem();
            importJSONToolStripMenuItem = new ToolStripMenuItem();
            closeToolStripMenuItem = new ToolStripMenuItem();
            objectToolStripMenuItem = new ToolStripMenuItem();
            createToolStripMenuItem = new ToolStripMenuItem();
            variableConstantToolStripMenuItem = new ToolStripMenuItem();
            wiredInputToolStripMenuItem = new ToolStripMenuItem();
            analogInputToolStripMenuItem = new ToolStripMenuItem();
            digitalInputToolStripMenuItem = new ToolStripMenuItem();
            cANInputToolStripMenuItem = new ToolStripMenuItem();
            cANOutputToolStripMenuItem = new ToolStripMenuItem();
            cANInputToolStripMenuItem1 = new ToolStripMenuItem();
            functionToolStripMenuItem = new ToolStripMenuItem();
            mathsFunctionToolStripMenuItem = new ToolStripMenuItem();
            logicalFunctionToolStripMenuItem = new ToolStripMenuItem();
            moduleToolStripMenuItem = new ToolStripMenuItem();
            blinkerModuleToolStripMenuItem = new ToolStripMenuItem();
            wiperModuleToolStripMenuItem = new ToolStripMenuItem();
            demistModuleToolStripMenuItem = new ToolStripMenuItem();
            timerToolStripMenuItem = new ToolStripMenuItem();
            systemObjectToolStripMenuItem = new ToolStripMenuItem();
            menuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // treeView1
            // 
            treeView1.Dock = DockStyle.Left;
            treeView1.Location = new Point(0, 24);
            treeView1.Name = "treeView1";
            treeView1.Size = new Size(214, 682);
            treeView1.TabIndex = 0;
            treeView1.AfterSelect += treeView1_AfterSelect;
            // 
            // propertyGrid1
            // 
            propertyGrid1.Dock = DockStyle.Right;
            propertyGrid1.Location = new Point(214, 24);
            propertyGrid1.Name = "propertyGrid1";
            propertyGrid1.Size = new Size(576, 682);
            propertyGrid1.TabIndex = 1;
            // 
            // menuStrip1
            // 
            menuStrip1.ImageScalingSize = new Size(20, 20);
            menuStrip1.Items.AddRange(new ToolStripItem[] { fileToolStripMenuItem, objectToolStripMenuItem });
            menuStrip1.Location = new Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size(790, 24);
            menuStrip1.TabIndex = 2;
            menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { exportJSONToolStripMenuItem, importJSONToolStripMenuItem, closeToolStripMenuItem });
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            fileToolStripMenuItem.Size = new Size(37, 20);
            fileToolStripMenuItem.Text = "File";
            // 
            // exportJSONToolStripMenuItem
            // 
            exportJSONToolStripMenuItem.Name = "exportJSONToolStripMenuItem";
            exportJSONToolStripMenuItem.Size = new Size(141, 22);
            exportJSONToolStripMenuItem.Text = "Export JSON";
            exportJSONToolStripMenuItem.Click += exportJSONToolStripMenuItem_Click;
            // 
            // importJSONToolStripMenuItem
            // 
            importJSONToolStripMenuItem.Name = "importJSONToolStripMenuItem";
            importJSONToolStripMenuItem.Size = new Size(141, 22);
            importJSONToolStripMenuItem.Text = "Import JSON";
            importJSONToolStripMenuItem.Click += importJSONToolStripMenuItem_Click;
            // 
            // closeToolStripMenuItem
            // 
            closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            closeToolStripMenuItem.Size = new Size(141, 22);
            closeToolStripMenuItem.Text = "Close";
            closeToolStripMenuItem.Click += closeToolStripMenuItem_Click;
            // 
            // objectToolStripMenuItem
            // 
            objectToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { createToolStripMenuItem });
            objectToolStripMenuItem.Name = "objectToolStripMenuItem";
            objectToolStripMenuItem.Size = new Size(54, 20);
            objectToolStripMenuItem.Text = "Object";
            // 
            // createToolStripMenuItem
            // 
            createToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { variableConstantToolStripMenuItem, wiredInputToolStripMenuItem, cANInputToolStripMenuItem, functionToolStripMenuItem, moduleToolStripMenuItem, timerToolStripMenuItem, systemObjectToolStripMenuItem });
            createToolStripMenuItem.Name = "createToolStripMenuItem";
            createToolStripMenuItem.Size = new Size(180, 22);
            createToolStripMenuItem.Text = "Create";
            // 
            // variableConstantToolStripMenuItem
            // 
            variableConstantToolStripMenuItem.Name = "variableConstantToolStripMenuItem";
            variableConstantToolStripMenuItem.Size = new Size(180, 22);
            variableConstantToolStripMenuItem.Text = "Variable/Constant";
            variableConstantToolStripMenuItem.Click += variableConstantToolStripMenuItem_Click;
            // 
            // wiredInputToolStripMenuItem
            // 
            wiredInputToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { analogInputToolStripMenuItem, digitalInputToolStripMenuItem });
            wiredInputToolStripMenuItem.Name = "wiredInputToolStripMenuItem";
            wiredInputToolStripMenuItem.Size = new Size(180, 22);
            wiredInputToolStripMenuItem.Text = "...Wired Input";
            // 
            // analogInputToolStripMenuItem
            // 
            analogInputToolStripMenuItem.Name = "analogInputToolStripMenuItem";
            analogInputToolStripMenuItem.Size = new Size(143, 22);
            analogInputToolStripMenuItem.Text = "Analog Input";
            analogInputToolStripMenuItem.Click += analogInputToolStripMenuItem_Click;
            // 
            // digitalInputToolStripMenuItem
            // 
            digitalInputToolStripMenuItem.Name = "digitalInputToolStripMenuItem";
            digitalInputToolStripMenuItem.Size = new Size(143, 22);
            digitalInputToolStripMenuItem.Text = "Digital Input";
            digitalInputToolStripMenuItem.Click += digitalInputToolStripMenuItem_Click;
            // 
            // cANInputToolStripMenuItem
            // 
            cANInputToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { cANOutputToolStripMenuItem, cANInputToolStripMenuItem1 });
            cANInputToolStripMenuItem.Name = "cANInputToolStripMenuItem";
            cANInputToolStripMenuItem.Size = new Size(180, 22);
            cANInputToolStripMenuItem.Text = "...CAN";
            // 
            // cANOutputToolStripMenuItem
            // 
            cANOutputToolStripMenuItem.Name = "cANOutputToolStripMenuItem";
            cANOutputToolStripMenuItem.Size = new Size(140, 22);
            cANOutputToolStripMenuItem.Text = "CAN Output";
            cANOutputToolStripMenuItem.Click += cANOutputToolStripMenuItem_Click;
            // 
            // cANInputToolStripMenuItem1
            // 
            cANInputToolStripMenuItem1.Name = "cANInputToolStripMenuItem1";
            cANInputToolStripMenuItem1.Size = new Size(140, 22);
            cANInputToolStripMenuItem1.Text = "CAN Input";
            // 
            // functionToolStripMenuItem
            // 
            functionToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { mathsFunctionToolStripMenuItem, logicalFunctionToolStripMenuItem });
            functionToolStripMenuItem.Name = "functionToolStripMenuItem";
            functionToolStripMenuItem.Size = new Size(180, 22);
            functionToolStripMenuItem.Text = "...Function";
            // 
            // mathsFunctionToolStripMenuItem
            // 
            mathsFunctionToolStripMenuItem.Name = "mathsFunctionToolStripMenuItem";
            mathsFunctionToolStripMenuItem.Size = new Size(162, 22);
            mathsFunctionToolStripMenuItem.Text = "Maths Function";
            // 
            // logicalFunctionToolStripMenuItem
            // 
            logicalFunctionToolStripMenuItem.Name = "logicalFunctionToolStripMenuItem";
            logicalFunctionToolStripMenuItem.Size = new Size(162, 22);
            logicalFunctionToolStripMenuItem.Text = "Logical Function";
            // 
            // moduleToolStripMenuItem
            // 
            moduleToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { blinkerModuleToolStripMenuItem, wiperModuleToolStripMenuItem, demistModuleToolStripMenuItem });
            moduleToolStripMenuItem.Name = "moduleToolStripMenuItem";
            moduleToolStripMenuItem.Size = new Size(180, 22);
            moduleToolStripMenuItem.Text = "...Module";
            // 
            // blinkerModuleToolStripMenuItem
            // 
            blinkerModuleToolStripMenuItem.Name = "blinkerModuleToolStripMenuItem";
            blinkerModuleToolStripMenuItem.Size = new Size(155, 22);
            blinkerModuleToolStripMenuItem.Text = "Blinker Module";
            blinkerModuleToolStripMenuItem.Click += blinkerModuleToolStripMenuItem_Click;
            // 
            // wiperModuleToolStripMenuItem
            // 
            wiperModuleToolStripMenuItem.Name = "wiperModuleToolStripMenuItem";
            wiperModuleToolStripMenuItem.Size = new Size(155, 22);
            wiperModuleToolStripMenuItem.Text = "Wiper Module";
            wiperModuleToolStripMenuItem.Click += wiperModuleToolStripMenuItem_Click;
            // 
            // demistModuleToolStripMenuItem
            // 
            demistModuleToolStripMenuItem.Name = "demistModuleToolStripMenuItem";
            demistModuleToolStripMenuItem.Size = new Size(155, 22);
            demistModuleToolStripMenuItem.Text = "Demist Module";
            // 
            // timerToolStripMenuItem
            // 
            timerToolStripMenuItem.Name = "timerToolStripMenuItem";
            timerToolStripMenuItem.Size = new Size(180, 22);
            timerToolStripMenuItem.Text = "..Timer";
            timerToolStripMenuItem.Click += timerToolStripMenuItem_Click;
            // 
            // systemObjectToolStripMenuItem
            // 
            systemObjectToolStripMenuItem.Name = "systemObjectToolStripMenuItem";
            systemObjectToolStripMenuItem.Size = new Size(180, 22);
            systemObjectToolStripMenuItem.Text = "System Object";
            systemObjectToolStripMenuItem.Click += systemObjectToolStripMenuItem_Click;
            // 
            // frmExpertPDMObjectsManager
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(790, 706);
            Controls.Add(propertyGrid1);
            Controls.Add(treeView1);
            Controls.Add(menuStrip1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MainMenuStrip = menuStrip1;
            Name = "frmExpertPDMObjectsManager";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "PDM Objects Manager";
            Load += PDMObjectsManager_Load;
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private TreeView treeView1;
        private PropertyGrid propertyGrid1;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem objectToolStripMenuItem;
        private ToolStripMenuItem createToolStripMenuItem;
        private ToolStripMenuItem wiredInputToolStripMenuItem;
        private ToolStripMenuItem analogInputToolStripMenuItem;
        private ToolStripMenuItem digitalInputToolStripMenuItem;
        private ToolStripMenuItem cANInputToolStripMenuItem;
        private ToolStripMenuItem functionToolStripMenuItem;
        private ToolStripMenuItem mathsFunctionToolStripMenuItem;
        private ToolStripMenuItem logicalFunctionToolStripMenuItem;
        private ToolStripMenuItem moduleToolStripMenuItem;
        private ToolStripMenuItem blinkerModuleToolStripMenuItem;
        private ToolStripMenuItem wiperModuleToolStripMenuItem;
        private ToolStripMenuItem demistModuleToolStripMenuItem;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem exportJSONToolStripMenuItem;
        private ToolStripMenuItem importJSONToolStripMenuItem;
        private ToolStripMenuItem variableConstantToolStripMenuItem;
        private ToolStripMenuItem timerToolStripMenuItem;
        private ToolStripMenuItem cANOutputToolStripMenuItem;
        private ToolStripMenuItem cANInputToolStripMenuItem1;
        private ToolStripMenuItem closeToolStripMenuItem;
        private Button button1;
        private ToolStripMenuItem systemObjectToolStripMenuItem;
    }
}
