using System;
using System.Diagnostics;
using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Media;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;

using EVLAZA.Core;
using System.ComponentModel;
using System.Text.Json;
using DbcParserLib;
using System.Threading;


namespace EVLAZA
{
        public partial class MainForm : Form, IMainFormView
        {
            /// <summary>
            /// Controls are created first, then have their layout suspended, configured, and
            /// finally resumed in that order.
            /// </summary>
            private void InitializeComponent()
            {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.MainPanel = new EVLAZA.UI.Helpers.NoAutoScrollPanel();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.cnVisualDesigner1 = new EVLAZA.cnVisualDesigner();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.launchStartHubToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.newDesignToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.recentFIlesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadDesignToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveDesignToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveDesignAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.preferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.defaultProjectFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorPreferences = new System.Windows.Forms.ToolStripSeparator();
            this.showConnectionValuesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sensorManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.snapToGridToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showMiniMapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renderThemeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.darkThemeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lightThemeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupsMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.locateObjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pDMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.configurePDMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorSimulation = new System.Windows.Forms.ToolStripSeparator();
            this.simulationModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetSimulationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stepSimulationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.fullEraseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.firmwareUpdateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorFwNotify = new System.Windows.Forms.ToolStripSeparator();
            this.firmwareNotifyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cANBusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cANBusSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.keypadsManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.manageCANInputToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manageCAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.blinkMarineKeyPadProgrammerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loggerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewLoggerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.diagnosticFileLoggingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.diagnosticLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showLogFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logSeperatorCharacterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.useCommaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.useSemicolonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configureOnBoardLoggingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.circuitBuildersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.simpleSwitchedCircuitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.analogTriggeredSwitchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.blinkerCircuitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fuelPumpCircuitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.wipersCircuitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.expertModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.realTimeViewerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pDMObjectsManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewPropertyGridToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.commsFormToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importACircuitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.storageStatsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newDCBtestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.runUnitTestsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pageManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pinsEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generateSetupSheetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openManualToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewHelpPaneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.changeLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkForUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reportBugToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.commsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.propertyGridWithThumbnail1 = new EVLAZA.CustomEditors.PropertyGridWithThumbnail();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.txtSystemState = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsSimulationState = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsIGNSTATE = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.FPSLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.heapMemoryTxt = new System.Windows.Forms.ToolStripStatusLabel();
            this.uTaskerMemTxt = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsXYZoom = new System.Windows.Forms.ToolStripStatusLabel();
            this.tmrComms = new System.Windows.Forms.Timer(this.components);
            this.splitContainer_Horizontal = new System.Windows.Forms.SplitContainer();
            this.splitContainer_Vertical = new System.Windows.Forms.SplitContainer();
            this.cnVisualLogger1 = new EVLAZA.UI.Logger.cnVisualLogger();
            this.pageTabs = new System.Windows.Forms.TabControl();
            this.splitContainer_Help = new System.Windows.Forms.SplitContainer();
            this.helpWebView = new Microsoft.Web.WebView2.WinForms.WebView2();
            this.generateProjectDBCFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showInteractiveHeaderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MainPanel.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_Horizontal)).BeginInit();
            this.splitContainer_Horizontal.Panel1.SuspendLayout();
            this.splitContainer_Horizontal.Panel2.SuspendLayout();
            this.splitContainer_Horizontal.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_Vertical)).BeginInit();
            this.splitContainer_Vertical.Panel1.SuspendLayout();
            this.splitContainer_Vertical.Panel2.SuspendLayout();
            this.splitContainer_Vertical.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_Help)).BeginInit();
            this.splitContainer_Help.Panel1.SuspendLayout();
            this.splitContainer_Help.Panel2.SuspendLayout();
            this.splitContainer_Help.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.helpWebView)).BeginInit();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.BackColor = System.Drawing.Color.AliceBlue;
            this.MainPanel.Controls.Add(this.progressBar);
            this.MainPanel.Controls.Add(this.cnVisualDesigner1);
            this.MainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainPanel.Location = new System.Drawing.Point(0, 0);
            this.MainPanel.Name = "MainPanel";
            this.MainPanel.Size = new System.Drawing.Size(1126, 322);
            this.MainPanel.TabIndex = 2;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(451, 295);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(289, 64);
            this.progressBar.TabIndex = 7;
            this.progressBar.Visible = false;
            // 
            // cnVisualDesigner1
            // 
            this.cnVisualDesigner1.BackColor = System.Drawing.Color.Black;
            this.cnVisualDesigner1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cnVisualDesigner1.BackgroundImage")));
            this.cnVisualDesigner1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.cnVisualDesigner1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cnVisualDesigner1.GridSize = 20;
            this.cnVisualDesigner1.Location = new System.Drawing.Point(0, 0);
            this.cnVisualDesigner1.Name = "cnVisualDesigner1";
            this.cnVisualDesigner1.ShowMiniMap = true;
            this.cnVisualDesigner1.Size = new System.Drawing.Size(1126, 322);
            this.cnVisualDesigner1.SnapToGrid = true;
            this.cnVisualDesigner1.TabIndex = 2;
            this.cnVisualDesigner1.Zoom = 1F;
            this.cnVisualDesigner1.Load += new System.EventHandler(this.cnVisualDesigner1_Load);
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.groupsMenu,
            this.editToolStripMenuItem,
            this.pDMToolStripMenuItem,
            this.cANBusToolStripMenuItem,
            this.loggerToolStripMenuItem,
            this.circuitBuildersToolStripMenuItem,
            this.expertModeToolStripMenuItem,
            this.generateSetupSheetToolStripMenuItem,
            this.simulationModeToolStripMenuItem,
            this.showInteractiveHeaderToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1126, 24);
            this.menuStrip1.TabIndex = 3;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.launchStartHubToolStripMenuItem,
            this.toolStripSeparator1,
            this.newDesignToolStripMenuItem,
            this.toolStripSeparator5,
            this.recentFIlesToolStripMenuItem,
            this.loadDesignToolStripMenuItem,
            this.saveDesignToolStripMenuItem,
            this.saveDesignAsToolStripMenuItem,
            this.toolStripSeparator3,
            this.preferencesToolStripMenuItem,
            this.toolStripSeparator7,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // launchStartHubToolStripMenuItem
            // 
            this.launchStartHubToolStripMenuItem.Name = "launchStartHubToolStripMenuItem";
            this.launchStartHubToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.launchStartHubToolStripMenuItem.Text = "Launch Start &Hub";
            this.launchStartHubToolStripMenuItem.Click += new System.EventHandler(this.launchStartHubToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(177, 6);
            // 
            // newDesignToolStripMenuItem
            // 
            this.newDesignToolStripMenuItem.Name = "newDesignToolStripMenuItem";
            this.newDesignToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.newDesignToolStripMenuItem.Text = "&New Design";
            this.newDesignToolStripMenuItem.Click += new System.EventHandler(this.newDesignToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(177, 6);
            // 
            // recentFIlesToolStripMenuItem
            // 
            this.recentFIlesToolStripMenuItem.Name = "recentFIlesToolStripMenuItem";
            this.recentFIlesToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.recentFIlesToolStripMenuItem.Text = "Recent Designs....";
            // 
            // loadDesignToolStripMenuItem
            // 
            this.loadDesignToolStripMenuItem.Name = "loadDesignToolStripMenuItem";
            this.loadDesignToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.loadDesignToolStripMenuItem.Text = "&Load Design";
            this.loadDesignToolStripMenuItem.Click += new System.EventHandler(this.loadDesignToolStripMenuItem_Click);
            // 
            // saveDesignToolStripMenuItem
            // 
            this.saveDesignToolStripMenuItem.Name = "saveDesignToolStripMenuItem";
            this.saveDesignToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.saveDesignToolStripMenuItem.Text = "&Save Design (Ctrl-S)";
            this.saveDesignToolStripMenuItem.Click += new System.EventHandler(this.saveDesignToolStripMenuItem_Click);
            // 
            // saveDesignAsToolStripMenuItem
            // 
            this.saveDesignAsToolStripMenuItem.Name = "saveDesignAsToolStripMenuItem";
            this.saveDesignAsToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.saveDesignAsToolStripMenuItem.Text = "Save Design As...";
            this.saveDesignAsToolStripMenuItem.Click += new System.EventHandler(this.saveDesignAsToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(177, 6);
            // 
            // preferencesToolStripMenuItem
            // 
            this.preferencesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.defaultProjectFolderToolStripMenuItem,
            this.toolStripSeparatorPreferences,
            this.showConnectionValuesToolStripMenuItem,
            this.sensorManagerToolStripMenuItem,
            this.snapToGridToolStripMenuItem,
            this.showMiniMapToolStripMenuItem,
            this.renderThemeToolStripMenuItem});
            this.preferencesToolStripMenuItem.Name = "preferencesToolStripMenuItem";
            this.preferencesToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.preferencesToolStripMenuItem.Text = "&Preferences";
            // 
            // defaultProjectFolderToolStripMenuItem
            // 
            this.defaultProjectFolderToolStripMenuItem.Name = "defaultProjectFolderToolStripMenuItem";
            this.defaultProjectFolderToolStripMenuItem.Size = new System.Drawing.Size(220, 22);
            this.defaultProjectFolderToolStripMenuItem.Text = "&Default Project Folder…";
            this.defaultProjectFolderToolStripMenuItem.Click += new System.EventHandler(this.defaultProjectFolderToolStripMenuItem_Click);
            // 
            // toolStripSeparatorPreferences
            // 
            this.toolStripSeparatorPreferences.Name = "toolStripSeparatorPreferences";
            this.toolStripSeparatorPreferences.Size = new System.Drawing.Size(217, 6);
            // 
            // showConnectionValuesToolStripMenuItem
            // 
            this.showConnectionValuesToolStripMenuItem.Name = "showConnectionValuesToolStripMenuItem";
            this.showConnectionValuesToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.showConnectionValuesToolStripMenuItem.Text = "Show Connection Values";
            // 
            // sensorManagerToolStripMenuItem
            // 
            this.sensorManagerToolStripMenuItem.Name = "sensorManagerToolStripMenuItem";
            this.sensorManagerToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.sensorManagerToolStripMenuItem.Text = "Sensor Database";
            this.sensorManagerToolStripMenuItem.Click += new System.EventHandler(this.sensorManagerToolStripMenuItem_Click);
            // 
            // snapToGridToolStripMenuItem
            // 
            this.snapToGridToolStripMenuItem.Checked = true;
            this.snapToGridToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.snapToGridToolStripMenuItem.Name = "snapToGridToolStripMenuItem";
            this.snapToGridToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.snapToGridToolStripMenuItem.Text = "Snap To Grid";
            this.snapToGridToolStripMenuItem.Click += new System.EventHandler(this.snapToGridToolStripMenuItem_Click);
            // 
            // showMiniMapToolStripMenuItem
            // 
            this.showMiniMapToolStripMenuItem.Checked = true;
            this.showMiniMapToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showMiniMapToolStripMenuItem.Name = "showMiniMapToolStripMenuItem";
            this.showMiniMapToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.showMiniMapToolStripMenuItem.Text = "Show MiniMap";
            this.showMiniMapToolStripMenuItem.Click += new System.EventHandler(this.showMiniMapToolStripMenuItem_Click);
            // 
            // renderThemeToolStripMenuItem
            // 
            this.renderThemeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.darkThemeToolStripMenuItem,
            this.lightThemeToolStripMenuItem});
            this.renderThemeToolStripMenuItem.Name = "renderThemeToolStripMenuItem";
            this.renderThemeToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.renderThemeToolStripMenuItem.Text = "Render Theme";
            // 
            // darkThemeToolStripMenuItem
            // 
            this.darkThemeToolStripMenuItem.Name = "darkThemeToolStripMenuItem";
            this.darkThemeToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.darkThemeToolStripMenuItem.Text = "Dark";
            this.darkThemeToolStripMenuItem.Click += new System.EventHandler(this.darkThemeToolStripMenuItem_Click);
            // 
            // lightThemeToolStripMenuItem
            // 
            this.lightThemeToolStripMenuItem.Name = "lightThemeToolStripMenuItem";
            this.lightThemeToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.lightThemeToolStripMenuItem.Text = "Light";
            this.lightThemeToolStripMenuItem.Click += new System.EventHandler(this.lightThemeToolStripMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(177, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // groupsMenu
            // 
            this.groupsMenu.Name = "groupsMenu";
            this.groupsMenu.Size = new System.Drawing.Size(57, 20);
            this.groupsMenu.Text = "Groups";
            this.groupsMenu.Visible = false;
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.locateObjectToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.editToolStripMenuItem.Text = "&Edit";
            // 
            // locateObjectToolStripMenuItem
            // 
            this.locateObjectToolStripMenuItem.Name = "locateObjectToolStripMenuItem";
            this.locateObjectToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.locateObjectToolStripMenuItem.Text = "Locate Object...";
            this.locateObjectToolStripMenuItem.Click += new System.EventHandler(this.locateObjectToolStripMenuItem_Click);
            // 
            // showInteractiveHeaderToolStripMenuItem
            // 
            this.showInteractiveHeaderToolStripMenuItem.Name = "showInteractiveHeaderToolStripMenuItem";
            this.showInteractiveHeaderToolStripMenuItem.Size = new System.Drawing.Size(154, 20);
            this.showInteractiveHeaderToolStripMenuItem.Text = "Show Interactive Header";
            this.showInteractiveHeaderToolStripMenuItem.Click += new System.EventHandler(this.showInteractiveHeaderToolStripMenuItem_Click);
            // 
            // pDMToolStripMenuItem
            // 
            this.pDMToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToolStripMenuItem1,
            this.configurePDMToolStripMenuItem,
            this.toolStripSeparatorSimulation,
            this.resetSimulationToolStripMenuItem,
            this.stepSimulationToolStripMenuItem,
            this.toolStripSeparator9,
            this.fullEraseToolStripMenuItem,
            this.firmwareUpdateToolStripMenuItem,
            this.toolStripSeparatorFwNotify,
            this.firmwareNotifyToolStripMenuItem});
            this.pDMToolStripMenuItem.Name = "pDMToolStripMenuItem";
            this.pDMToolStripMenuItem.Size = new System.Drawing.Size(45, 20);
            this.pDMToolStripMenuItem.Text = "&PDM";
            this.pDMToolStripMenuItem.Click += new System.EventHandler(this.pDMToolStripMenuItem_Click);
            // 
            // connectToolStripMenuItem1
            // 
            this.connectToolStripMenuItem1.Name = "connectToolStripMenuItem1";
            this.connectToolStripMenuItem1.Size = new System.Drawing.Size(235, 22);
            this.connectToolStripMenuItem1.Text = "Connect...";
            this.connectToolStripMenuItem1.Click += new System.EventHandler(this.connectToolStripMenuItem1_Click);
            // 
            // configurePDMToolStripMenuItem
            // 
            this.configurePDMToolStripMenuItem.Name = "configurePDMToolStripMenuItem";
            this.configurePDMToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
            this.configurePDMToolStripMenuItem.Text = "Configure PDM";
            this.configurePDMToolStripMenuItem.Click += new System.EventHandler(this.configurePDMToolStripMenuItem_Click);
            // 
            // toolStripSeparatorSimulation
            // 
            this.toolStripSeparatorSimulation.Name = "toolStripSeparatorSimulation";
            this.toolStripSeparatorSimulation.Size = new System.Drawing.Size(232, 6);
            // 
            // simulationModeToolStripMenuItem
            // 
            this.simulationModeToolStripMenuItem.CheckOnClick = true;
            this.simulationModeToolStripMenuItem.Name = "simulationModeToolStripMenuItem";
            this.simulationModeToolStripMenuItem.Size = new System.Drawing.Size(107, 20);
            this.simulationModeToolStripMenuItem.Text = "Simulation Mode";
            this.simulationModeToolStripMenuItem.Click += new System.EventHandler(this.simulationModeToolStripMenuItem_Click);
            // 
            // resetSimulationToolStripMenuItem
            // 
            this.resetSimulationToolStripMenuItem.Name = "resetSimulationToolStripMenuItem";
            this.resetSimulationToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
            this.resetSimulationToolStripMenuItem.Text = "Reset Simulation";
            this.resetSimulationToolStripMenuItem.Click += new System.EventHandler(this.resetSimulationToolStripMenuItem_Click);
            // 
            // stepSimulationToolStripMenuItem
            // 
            this.stepSimulationToolStripMenuItem.Name = "stepSimulationToolStripMenuItem";
            this.stepSimulationToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
            this.stepSimulationToolStripMenuItem.Text = "Step Simulation Once";
            this.stepSimulationToolStripMenuItem.Click += new System.EventHandler(this.stepSimulationToolStripMenuItem_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(232, 6);
            // 
            // fullEraseToolStripMenuItem
            // 
            this.fullEraseToolStripMenuItem.Name = "fullEraseToolStripMenuItem";
            this.fullEraseToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
            this.fullEraseToolStripMenuItem.Text = "Factory Reset";
            this.fullEraseToolStripMenuItem.Click += new System.EventHandler(this.fullEraseToolStripMenuItem_Click);
            // 
            // firmwareUpdateToolStripMenuItem
            // 
            this.firmwareUpdateToolStripMenuItem.Name = "firmwareUpdateToolStripMenuItem";
            this.firmwareUpdateToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
            this.firmwareUpdateToolStripMenuItem.Text = "Firmware Update";
            this.firmwareUpdateToolStripMenuItem.Click += new System.EventHandler(this.firmwareUpdateToolStripMenuItem_Click);
            // 
            // toolStripSeparatorFwNotify
            // 
            this.toolStripSeparatorFwNotify.Name = "toolStripSeparatorFwNotify";
            this.toolStripSeparatorFwNotify.Size = new System.Drawing.Size(232, 6);
            // 
            // firmwareNotifyToolStripMenuItem
            // 
            this.firmwareNotifyToolStripMenuItem.Name = "firmwareNotifyToolStripMenuItem";
            this.firmwareNotifyToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
            this.firmwareNotifyToolStripMenuItem.Text = "Firmware Update Notifications";
            // 
            // cANBusToolStripMenuItem
            // 
            this.cANBusToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cANBusSettingsToolStripMenuItem,
            this.toolStripSeparator2,
            this.keypadsManagerToolStripMenuItem,
            this.toolStripSeparator4,
            this.manageCANInputToolStripMenuItem,
            this.manageCAToolStripMenuItem,
            this.toolStripSeparator6,
            this.blinkMarineKeyPadProgrammerToolStripMenuItem,
            this.generateProjectDBCFileToolStripMenuItem});
            this.cANBusToolStripMenuItem.Name = "cANBusToolStripMenuItem";
            this.cANBusToolStripMenuItem.Size = new System.Drawing.Size(63, 20);
            this.cANBusToolStripMenuItem.Text = "&CANBus";
            // 
            // cANBusSettingsToolStripMenuItem
            // 
            this.cANBusSettingsToolStripMenuItem.Name = "cANBusSettingsToolStripMenuItem";
            this.cANBusSettingsToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.cANBusSettingsToolStripMenuItem.Text = "CANBus Settings";
            this.cANBusSettingsToolStripMenuItem.Click += new System.EventHandler(this.cANBusSettingsToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(249, 6);
            // 
            // keypadsManagerToolStripMenuItem
            // 
            this.keypadsManagerToolStripMenuItem.Name = "keypadsManagerToolStripMenuItem";
            this.keypadsManagerToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.keypadsManagerToolStripMenuItem.Text = "Manage CAN Keypads";
            this.keypadsManagerToolStripMenuItem.Click += new System.EventHandler(this.keypadsManagerToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(249, 6);
            // 
            // manageCANInputToolStripMenuItem
            // 
            this.manageCANInputToolStripMenuItem.Name = "manageCANInputToolStripMenuItem";
            this.manageCANInputToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.manageCANInputToolStripMenuItem.Text = "Manage CAN Inputs";
            this.manageCANInputToolStripMenuItem.Click += new System.EventHandler(this.manageCANInputToolStripMenuItem_Click);
            // 
            // manageCAToolStripMenuItem
            // 
            this.manageCAToolStripMenuItem.Name = "manageCAToolStripMenuItem";
            this.manageCAToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.manageCAToolStripMenuItem.Text = "Manage CAN Outputs";
            this.manageCAToolStripMenuItem.Click += new System.EventHandler(this.manageCAToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(249, 6);
            // 
            // blinkMarineKeyPadProgrammerToolStripMenuItem
            // 
            this.blinkMarineKeyPadProgrammerToolStripMenuItem.Name = "blinkMarineKeyPadProgrammerToolStripMenuItem";
            this.blinkMarineKeyPadProgrammerToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.blinkMarineKeyPadProgrammerToolStripMenuItem.Text = "Blink Marine KeyPad Programmer";
            this.blinkMarineKeyPadProgrammerToolStripMenuItem.Click += new System.EventHandler(this.blinkMarineKeyPadProgrammerToolStripMenuItem_Click);
            // 
            // loggerToolStripMenuItem
            // 
            this.loggerToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewLoggerToolStripMenuItem,
            this.diagnosticFileLoggingToolStripMenuItem,
            this.configureOnBoardLoggingToolStripMenuItem});
            this.loggerToolStripMenuItem.Name = "loggerToolStripMenuItem";
            this.loggerToolStripMenuItem.Size = new System.Drawing.Size(56, 20);
            this.loggerToolStripMenuItem.Text = "&Logger";
            // 
            // viewLoggerToolStripMenuItem
            // 
            this.viewLoggerToolStripMenuItem.Name = "viewLoggerToolStripMenuItem";
            this.viewLoggerToolStripMenuItem.Size = new System.Drawing.Size(229, 22);
            this.viewLoggerToolStripMenuItem.Text = "View Logger";
            this.viewLoggerToolStripMenuItem.Click += new System.EventHandler(this.viewLoggerToolStripMenuItem_Click);
            // 
            // diagnosticFileLoggingToolStripMenuItem
            // 
            this.diagnosticFileLoggingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.diagnosticLogToolStripMenuItem,
            this.showLogFolderToolStripMenuItem,
            this.logSeperatorCharacterToolStripMenuItem});
            this.diagnosticFileLoggingToolStripMenuItem.Name = "diagnosticFileLoggingToolStripMenuItem";
            this.diagnosticFileLoggingToolStripMenuItem.Size = new System.Drawing.Size(229, 22);
            this.diagnosticFileLoggingToolStripMenuItem.Text = "Diagnostic File Logging";
            // 
            // diagnosticLogToolStripMenuItem
            // 
            this.diagnosticLogToolStripMenuItem.Name = "diagnosticLogToolStripMenuItem";
            this.diagnosticLogToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.diagnosticLogToolStripMenuItem.Text = "Start Diagnostic Log";
            this.diagnosticLogToolStripMenuItem.Click += new System.EventHandler(this.diagnosticLogToolStripMenuItem_Click_1);
            // 
            // showLogFolderToolStripMenuItem
            // 
            this.showLogFolderToolStripMenuItem.Name = "showLogFolderToolStripMenuItem";
            this.showLogFolderToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.showLogFolderToolStripMenuItem.Text = "Show Log Folder";
            this.showLogFolderToolStripMenuItem.Click += new System.EventHandler(this.showLogFolderToolStripMenuItem_Click_1);
            // 
            // logSeperatorCharacterToolStripMenuItem
            // 
            this.logSeperatorCharacterToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.useCommaToolStripMenuItem,
            this.useSemicolonToolStripMenuItem});
            this.logSeperatorCharacterToolStripMenuItem.Name = "logSeperatorCharacterToolStripMenuItem";
            this.logSeperatorCharacterToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.logSeperatorCharacterToolStripMenuItem.Text = "Log Seperator Character";
            // 
            // useCommaToolStripMenuItem
            // 
            this.useCommaToolStripMenuItem.Checked = true;
            this.useCommaToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.useCommaToolStripMenuItem.Name = "useCommaToolStripMenuItem";
            this.useCommaToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
            this.useCommaToolStripMenuItem.Text = "Use Comma (,)";
            this.useCommaToolStripMenuItem.Click += new System.EventHandler(this.useCommaToolStripMenuItem_Click_1);
            // 
            // useSemicolonToolStripMenuItem
            // 
            this.useSemicolonToolStripMenuItem.Name = "useSemicolonToolStripMenuItem";
            this.useSemicolonToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
            this.useSemicolonToolStripMenuItem.Text = "Use Semicolon (;)";
            this.useSemicolonToolStripMenuItem.Click += new System.EventHandler(this.useSemicolonToolStripMenuItem_Click_1);
            // 
            // configureOnBoardLoggingToolStripMenuItem
            // 
            this.configureOnBoardLoggingToolStripMenuItem.Name = "configureOnBoardLoggingToolStripMenuItem";
            this.configureOnBoardLoggingToolStripMenuItem.Size = new System.Drawing.Size(229, 22);
            this.configureOnBoardLoggingToolStripMenuItem.Text = "Configure On-Board Logging";
            this.configureOnBoardLoggingToolStripMenuItem.Click += new System.EventHandler(this.configureOnBoardLoggingToolStripMenuItem_Click);
            // 
            // circuitBuildersToolStripMenuItem
            // 
            this.circuitBuildersToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.simpleSwitchedCircuitToolStripMenuItem,
            this.analogTriggeredSwitchToolStripMenuItem,
            this.blinkerCircuitToolStripMenuItem,
            this.fuelPumpCircuitToolStripMenuItem,
            this.wipersCircuitToolStripMenuItem});
            this.circuitBuildersToolStripMenuItem.Name = "circuitBuildersToolStripMenuItem";
            this.circuitBuildersToolStripMenuItem.Size = new System.Drawing.Size(99, 20);
            this.circuitBuildersToolStripMenuItem.Text = "Circuit &Builders";
            // 
            // simpleSwitchedCircuitToolStripMenuItem
            // 
            this.simpleSwitchedCircuitToolStripMenuItem.Name = "simpleSwitchedCircuitToolStripMenuItem";
            this.simpleSwitchedCircuitToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.simpleSwitchedCircuitToolStripMenuItem.Text = "Simple Switched Circuit";
            this.simpleSwitchedCircuitToolStripMenuItem.Click += new System.EventHandler(this.simpleSwitchedCircuitToolStripMenuItem_Click);
            // 
            // analogTriggeredSwitchToolStripMenuItem
            // 
            this.analogTriggeredSwitchToolStripMenuItem.Name = "analogTriggeredSwitchToolStripMenuItem";
            this.analogTriggeredSwitchToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.analogTriggeredSwitchToolStripMenuItem.Text = "Analog Triggered Switch";
            this.analogTriggeredSwitchToolStripMenuItem.Click += new System.EventHandler(this.analogTriggeredSwitchToolStripMenuItem_Click);
            // 
            // blinkerCircuitToolStripMenuItem
            // 
            this.blinkerCircuitToolStripMenuItem.Name = "blinkerCircuitToolStripMenuItem";
            this.blinkerCircuitToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.blinkerCircuitToolStripMenuItem.Text = "Blinker Circuit";
            this.blinkerCircuitToolStripMenuItem.Click += new System.EventHandler(this.blinkerCircuitToolStripMenuItem_Click);
            // 
            // fuelPumpCircuitToolStripMenuItem
            // 
            this.fuelPumpCircuitToolStripMenuItem.Name = "fuelPumpCircuitToolStripMenuItem";
            this.fuelPumpCircuitToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.fuelPumpCircuitToolStripMenuItem.Text = "Fuel Pump Circuit";
            this.fuelPumpCircuitToolStripMenuItem.Click += new System.EventHandler(this.fuelPumpCircuitToolStripMenuItem_Click);
            // 
            // wipersCircuitToolStripMenuItem
            // 
            this.wipersCircuitToolStripMenuItem.Name = "wipersCircuitToolStripMenuItem";
            this.wipersCircuitToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.wipersCircuitToolStripMenuItem.Text = "Wipers Circuit";
            this.wipersCircuitToolStripMenuItem.Click += new System.EventHandler(this.wipersCircuitToolStripMenuItem_Click);
            // 
            // expertModeToolStripMenuItem
            // 
            this.expertModeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.realTimeViewerToolStripMenuItem,
            this.pDMObjectsManagerToolStripMenuItem,
            this.viewPropertyGridToolStripMenuItem,
            this.commsFormToolStripMenuItem,
            this.importACircuitToolStripMenuItem,
            this.storageStatsToolStripMenuItem,
            this.newDCBtestToolStripMenuItem,
            this.runUnitTestsToolStripMenuItem,
            this.pageManagerToolStripMenuItem,
            this.pinsEditorToolStripMenuItem});
            this.expertModeToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.expertModeToolStripMenuItem.Name = "expertModeToolStripMenuItem";
            this.expertModeToolStripMenuItem.Size = new System.Drawing.Size(83, 20);
            this.expertModeToolStripMenuItem.Text = "Expert Mode";
            // 
            // realTimeViewerToolStripMenuItem
            // 
            this.realTimeViewerToolStripMenuItem.Name = "realTimeViewerToolStripMenuItem";
            this.realTimeViewerToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.realTimeViewerToolStripMenuItem.Text = "Real Time Viewer";
            this.realTimeViewerToolStripMenuItem.Click += new System.EventHandler(this.realTimeViewerToolStripMenuItem_Click);
            // 
            // pDMObjectsManagerToolStripMenuItem
            // 
            this.pDMObjectsManagerToolStripMenuItem.Name = "pDMObjectsManagerToolStripMenuItem";
            this.pDMObjectsManagerToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.pDMObjectsManagerToolStripMenuItem.Text = "PDM Objects Manager";
            this.pDMObjectsManagerToolStripMenuItem.Click += new System.EventHandler(this.pDMObjectsManagerToolStripMenuItem_Click);
            // 
            // viewPropertyGridToolStripMenuItem
            // 
            this.viewPropertyGridToolStripMenuItem.Name = "viewPropertyGridToolStripMenuItem";
            this.viewPropertyGridToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.viewPropertyGridToolStripMenuItem.Text = "View Property Grid";
            this.viewPropertyGridToolStripMenuItem.Click += new System.EventHandler(this.viewPropertyGridToolStripMenuItem_Click);
            // 
            // commsFormToolStripMenuItem
            // 
            this.commsFormToolStripMenuItem.Name = "commsFormToolStripMenuItem";
            this.commsFormToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.commsFormToolStripMenuItem.Text = "Comms Form";
            this.commsFormToolStripMenuItem.Click += new System.EventHandler(this.commsFormToolStripMenuItem_Click);
            // 
            // importACircuitToolStripMenuItem
            // 
            this.importACircuitToolStripMenuItem.Name = "importACircuitToolStripMenuItem";
            this.importACircuitToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.importACircuitToolStripMenuItem.Text = "Import A Circuit";
            this.importACircuitToolStripMenuItem.Click += new System.EventHandler(this.importACircuitToolStripMenuItem_Click);
            // 
            // storageStatsToolStripMenuItem
            // 
            this.storageStatsToolStripMenuItem.Name = "storageStatsToolStripMenuItem";
            this.storageStatsToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.storageStatsToolStripMenuItem.Text = "Storage Stats";
            this.storageStatsToolStripMenuItem.Click += new System.EventHandler(this.storageStatsToolStripMenuItem_Click);
            // 
            // newDCBtestToolStripMenuItem
            // 
            this.newDCBtestToolStripMenuItem.Name = "newDCBtestToolStripMenuItem";
            this.newDCBtestToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.newDCBtestToolStripMenuItem.Text = "NewDCBtest";
            this.newDCBtestToolStripMenuItem.Click += new System.EventHandler(this.newDCBtestToolStripMenuItem_Click);
            // 
            // runUnitTestsToolStripMenuItem
            // 
            this.runUnitTestsToolStripMenuItem.Name = "runUnitTestsToolStripMenuItem";
            this.runUnitTestsToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.runUnitTestsToolStripMenuItem.Text = "Run Unit Tests";
            this.runUnitTestsToolStripMenuItem.Click += new System.EventHandler(this.testToolStripMenuItem_Click);
            // 
            // pageManagerToolStripMenuItem
            // 
            this.pageManagerToolStripMenuItem.Name = "pageManagerToolStripMenuItem";
            this.pageManagerToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.pageManagerToolStripMenuItem.Text = "PageManager";
            // 
            // pinsEditorToolStripMenuItem
            // 
            this.pinsEditorToolStripMenuItem.Name = "pinsEditorToolStripMenuItem";
            this.pinsEditorToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.pinsEditorToolStripMenuItem.Text = "Pins Editor";
            this.pinsEditorToolStripMenuItem.Click += new System.EventHandler(this.pinsEditorToolStripMenuItem_Click);
            // 
            // generateSetupSheetToolStripMenuItem
            // 
            this.generateSetupSheetToolStripMenuItem.Name = "generateSetupSheetToolStripMenuItem";
            this.generateSetupSheetToolStripMenuItem.Size = new System.Drawing.Size(131, 20);
            this.generateSetupSheetToolStripMenuItem.Text = "Generate Se&tup Sheet";
            this.generateSetupSheetToolStripMenuItem.Click += new System.EventHandler(this.generateSetupSheetToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openManualToolStripMenuItem,
            this.viewHelpPaneToolStripMenuItem,
            this.toolStripSeparator10,
            this.changeLogToolStripMenuItem,
            this.checkForUpdatesToolStripMenuItem,
            this.aboutToolStripMenuItem,
            this.reportBugToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // openManualToolStripMenuItem
            // 
            this.openManualToolStripMenuItem.Name = "openManualToolStripMenuItem";
            this.openManualToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.openManualToolStripMenuItem.Text = "Help Contents";
            this.openManualToolStripMenuItem.Click += new System.EventHandler(this.openManualToolStripMenuItem_Click);
            // 
            // viewHelpPaneToolStripMenuItem
            // 
            this.viewHelpPaneToolStripMenuItem.Name = "viewHelpPaneToolStripMenuItem";
            this.viewHelpPaneToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.viewHelpPaneToolStripMenuItem.Text = "View Help Pane";
            this.viewHelpPaneToolStripMenuItem.Visible = false;
            this.viewHelpPaneToolStripMenuItem.Click += new System.EventHandler(this.viewHelpPaneToolStripMenuItem_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(177, 6);
            // 
            // changeLogToolStripMenuItem
            // 
            this.changeLogToolStripMenuItem.Name = "changeLogToolStripMenuItem";
            this.changeLogToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.changeLogToolStripMenuItem.Text = "Change Log";
            this.changeLogToolStripMenuItem.Click += new System.EventHandler(this.changeLogToolStripMenuItem_Click);
            // 
            // checkForUpdatesToolStripMenuItem
            // 
            this.checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
            this.checkForUpdatesToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.checkForUpdatesToolStripMenuItem.Text = "Check for Updates...";
            this.checkForUpdatesToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // reportBugToolStripMenuItem
            // 
            this.reportBugToolStripMenuItem.Name = "reportBugToolStripMenuItem";
            this.reportBugToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.reportBugToolStripMenuItem.Text = "Report Bug";
            this.reportBugToolStripMenuItem.Click += new System.EventHandler(this.reportBugToolStripMenuItem_Click);
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            this.connectToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
            // 
            // commsToolStripMenuItem
            // 
            this.commsToolStripMenuItem.Name = "commsToolStripMenuItem";
            this.commsToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
            this.commsToolStripMenuItem.Text = "Comms";
            this.commsToolStripMenuItem.Click += new System.EventHandler(this.commsToolStripMenuItem_Click);
            // 
            // propertyGridWithThumbnail1
            // 
            this.propertyGridWithThumbnail1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGridWithThumbnail1.Location = new System.Drawing.Point(0, 0);
            this.propertyGridWithThumbnail1.Name = "propertyGridWithThumbnail1";
            this.propertyGridWithThumbnail1.SelectedObject = null;
            this.propertyGridWithThumbnail1.Size = new System.Drawing.Size(96, 100);
            this.propertyGridWithThumbnail1.TabIndex = 4;
            // 
            // statusStrip1
            // 
            this.statusStrip1.AutoSize = false;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.txtSystemState,
            this.tsSimulationState,
            this.tsIGNSTATE,
            this.toolStripStatusLabel1,
            this.FPSLabel,
            this.heapMemoryTxt,
            this.uTaskerMemTxt,
            this.tsXYZoom});
            this.statusStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.statusStrip1.Location = new System.Drawing.Point(0, 477);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1126, 22);
            this.statusStrip1.TabIndex = 5;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // txtSystemState
            // 
            this.txtSystemState.BackColor = System.Drawing.Color.Red;
            this.txtSystemState.Name = "txtSystemState";
            this.txtSystemState.Size = new System.Drawing.Size(17, 17);
            this.txtSystemState.Text = "--";
            // 
            // tsSimulationState
            // 
            this.tsSimulationState.BackColor = System.Drawing.Color.DimGray;
            this.tsSimulationState.ForeColor = System.Drawing.Color.White;
            this.tsSimulationState.Name = "tsSimulationState";
            this.tsSimulationState.Size = new System.Drawing.Size(24, 17);
            this.tsSimulationState.Text = "SIM";
            this.tsSimulationState.ToolTipText = "Offline simulation is stopped";
            this.tsSimulationState.Visible = false;
            // 
            // tsIGNSTATE
            // 
            this.tsIGNSTATE.Name = "tsIGNSTATE";
            this.tsIGNSTATE.Size = new System.Drawing.Size(59, 17);
            this.tsIGNSTATE.Text = "IGNSTATE";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(86, 17);
            this.toolStripStatusLabel1.Text = "No File Loaded";
            // 
            // FPSLabel
            // 
            this.FPSLabel.ForeColor = System.Drawing.Color.Black;
            this.FPSLabel.Name = "FPSLabel";
            this.FPSLabel.Size = new System.Drawing.Size(32, 17);
            this.FPSLabel.Text = "FPS: ";
            // 
            // heapMemoryTxt
            // 
            this.heapMemoryTxt.AutoToolTip = true;
            this.heapMemoryTxt.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.heapMemoryTxt.ForeColor = System.Drawing.Color.Black;
            this.heapMemoryTxt.Name = "heapMemoryTxt";
            this.heapMemoryTxt.Size = new System.Drawing.Size(23, 17);
            this.heapMemoryTxt.Text = "0%";
            // 
            // uTaskerMemTxt
            // 
            this.uTaskerMemTxt.AutoToolTip = true;
            this.uTaskerMemTxt.ForeColor = System.Drawing.Color.Black;
            this.uTaskerMemTxt.Name = "uTaskerMemTxt";
            this.uTaskerMemTxt.Size = new System.Drawing.Size(23, 17);
            this.uTaskerMemTxt.Text = "0%";
            // 
            // tsXYZoom
            // 
            this.tsXYZoom.Name = "tsXYZoom";
            this.tsXYZoom.Size = new System.Drawing.Size(104, 17);
            this.tsXYZoom.Text = "X: 0 Y: 0 Zoom: 1.0";
            // 
            // tmrComms
            // 
            this.tmrComms.Enabled = true;
            this.tmrComms.Tick += new System.EventHandler(this.tmrComms_Tick);
            // 
            // splitContainer_Horizontal
            // 
            this.splitContainer_Horizontal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer_Horizontal.Location = new System.Drawing.Point(0, 0);
            this.splitContainer_Horizontal.Name = "splitContainer_Horizontal";
            // 
            // splitContainer_Horizontal.Panel1
            // 
            this.splitContainer_Horizontal.Panel1.Controls.Add(this.splitContainer_Vertical);
            // 
            // splitContainer_Horizontal.Panel2
            // 
            this.splitContainer_Horizontal.Panel2.Controls.Add(this.propertyGridWithThumbnail1);
            this.splitContainer_Horizontal.Panel2Collapsed = true;
            this.splitContainer_Horizontal.Panel2MinSize = 300;
            this.splitContainer_Horizontal.Size = new System.Drawing.Size(1126, 453);
            this.splitContainer_Horizontal.SplitterDistance = 25;
            this.splitContainer_Horizontal.TabIndex = 6;
            // 
            // splitContainer_Vertical
            // 
            this.splitContainer_Vertical.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer_Vertical.Location = new System.Drawing.Point(0, 0);
            this.splitContainer_Vertical.Name = "splitContainer_Vertical";
            this.splitContainer_Vertical.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer_Vertical.Panel1
            // 
            this.splitContainer_Vertical.Panel1.Controls.Add(this.MainPanel);
            // 
            // splitContainer_Vertical.Panel2
            // 
            this.splitContainer_Vertical.Panel2.Controls.Add(this.cnVisualLogger1);
            this.splitContainer_Vertical.Size = new System.Drawing.Size(1126, 453);
            this.splitContainer_Vertical.SplitterDistance = 322;
            this.splitContainer_Vertical.TabIndex = 0;
            // 
            // cnVisualLogger1
            // 
            this.cnVisualLogger1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cnVisualLogger1.Location = new System.Drawing.Point(0, 0);
            this.cnVisualLogger1.Name = "cnVisualLogger1";
            this.cnVisualLogger1.Size = new System.Drawing.Size(1126, 127);
            this.cnVisualLogger1.TabIndex = 0;
            this.cnVisualLogger1.TimeWindowSeconds = 30F;
            // 
            // pageTabs
            // 
            this.pageTabs.Dock = System.Windows.Forms.DockStyle.Top;
            this.pageTabs.Location = new System.Drawing.Point(0, 24);
            this.pageTabs.Name = "pageTabs";
            this.pageTabs.SelectedIndex = 0;
            this.pageTabs.Size = new System.Drawing.Size(1126, 26);
            this.pageTabs.TabIndex = 7;
            // 
            // splitContainer_Help
            // 
            this.splitContainer_Help.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer_Help.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer_Help.Location = new System.Drawing.Point(0, 24);
            this.splitContainer_Help.Name = "splitContainer_Help";
            // 
            // splitContainer_Help.Panel1
            // 
            this.splitContainer_Help.Panel1.Controls.Add(this.splitContainer_Horizontal);
            // 
            // splitContainer_Help.Panel2
            // 
            this.splitContainer_Help.Panel2.Controls.Add(this.helpWebView);
            this.splitContainer_Help.Panel2Collapsed = true;
            this.splitContainer_Help.Size = new System.Drawing.Size(1126, 453);
            this.splitContainer_Help.SplitterDistance = 833;
            this.splitContainer_Help.TabIndex = 8;
            // 
            // helpWebView
            // 
            this.helpWebView.AllowExternalDrop = true;
            this.helpWebView.CreationProperties = null;
            this.helpWebView.DefaultBackgroundColor = System.Drawing.Color.White;
            this.helpWebView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpWebView.Location = new System.Drawing.Point(0, 0);
            this.helpWebView.Name = "helpWebView";
            this.helpWebView.Size = new System.Drawing.Size(96, 100);
            this.helpWebView.TabIndex = 0;
            this.helpWebView.ZoomFactor = 1D;
            // 
            // generateProjectDBCFileToolStripMenuItem
            // 
            this.generateProjectDBCFileToolStripMenuItem.Name = "generateProjectDBCFileToolStripMenuItem"; this.generateProjectDBCFileToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.generateProjectDBCFileToolStripMenuItem.Text = "Generate Project DBC File";
            this.generateProjectDBCFileToolStripMenuItem.Click += new System.EventHandler(this.generateProjectDBCFileToolStripMenuItem_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.ClientSize = new System.Drawing.Size(1126, 499);
            this.Controls.Add(this.pageTabs);
            this.Controls.Add(this.splitContainer_Help);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.ForeColor = System.Drawing.Color.Black;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.Text = "Apex PDM | Pre-Alpha";
            this.Load += new System.EventHandler(this.frmVisualDesigner_Load);
            this.MainPanel.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.splitContainer_Horizontal.Panel1.ResumeLayout(false);
            this.splitContainer_Horizontal.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_Horizontal)).EndInit();
            this.splitContainer_Horizontal.ResumeLayout(false);
            this.splitContainer_Vertical.Panel1.ResumeLayout(false);
            this.splitContainer_Vertical.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_Vertical)).EndInit();
            this.splitContainer_Vertical.ResumeLayout(false);
            this.splitContainer_Help.Panel1.ResumeLayout(false);
            this.splitContainer_Help.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_Help)).EndInit();
            this.splitContainer_Help.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.helpWebView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
