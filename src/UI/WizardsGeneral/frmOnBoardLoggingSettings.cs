using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Logging;

namespace EVLAZA.UI.WizardsGeneral
{
    /// <summary>
    /// Edits the on-board datalogger's settings: the file interval and, for each logging group, its
    /// rate, log-on condition and logged channels. The edits are made on copies and only written
    /// to the datalogger on OK; the caller then sends the object to the system.
    /// </summary>
    public class frmOnBoardLoggingSettings : Form
    {
        private readonly objOnboardDatalogger _datalogger;
        private readonly OnBoardLoggingSettings _settings;

        private Label lblFileInterval;
        private NumericUpDown numFileInterval;
        private TabControl tabGroups;
        private Button btnDatalogManager;
        private Button btnSetRTCTime;
        private Button btnOK;
        private Button btnCancel;

        public frmOnBoardLoggingSettings(objOnboardDatalogger datalogger)
        {
            _datalogger = datalogger ?? throw new ArgumentNullException(nameof(datalogger));

            // Copies of the groups, so Cancel leaves the datalogger untouched.
            _settings = new OnBoardLoggingSettings
            {
                Groups = _datalogger.OnBoardLogging.Groups.Select(g => new LoggingGroup
                {
                    Name = g.Name,
                    RateHz = g.RateHz,
                    LogOnCondition = g.LogOnCondition == null ? null : new TriggerSource(g.LogOnCondition.SourceObjectID, g.LogOnCondition.OutputLinkID),
                    Channels = g.Channels.Select(c => new LoggedChannel
                    {
                        ChannelSource = new TriggerSource(c.ChannelSource.SourceObjectID, c.ChannelSource.OutputLinkID)
                    }).ToList()
                }).ToList()
            };
            // The firmware always has three group slots, so three tabs are shown.
            _settings.EnsureGroupCount(3);

            InitializeComponent();

            numFileInterval.Value = Math.Max(numFileInterval.Minimum, Math.Min(numFileInterval.Maximum, (decimal)_datalogger.OnBoardLoggingFileInterval));
            foreach (LoggingGroup group in _settings.Groups)
            {
                tabGroups.TabPages.Add(BuildGroupPage(group));
            }
        }

        /// <summary>
        /// One tab per group: rate, log-on condition with Set/Clear, and the channel list with
        /// Add/Remove.
        /// </summary>
        private TabPage BuildGroupPage(LoggingGroup group)
        {
            var page = new TabPage(group.Name) { Padding = new Padding(8) };

            var lblRate = new Label { AutoSize = true, Location = new System.Drawing.Point(8, 14), Text = "Logging rate:" };
            var cmbRate = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true, Location = new System.Drawing.Point(120, 10), Size = new System.Drawing.Size(100, 23) };
            foreach (LogRateHz rate in Enum.GetValues(typeof(LogRateHz)))
            {
                cmbRate.Items.Add(rate);
            }
            cmbRate.Format += (_, e) => e.Value = $"{(int)(LogRateHz)e.ListItem} Hz";
            cmbRate.SelectedItem = group.RateHz;
            cmbRate.SelectedIndexChanged += (_, __) => group.RateHz = (LogRateHz)cmbRate.SelectedItem;

            var lblCondition = new Label { AutoSize = true, Location = new System.Drawing.Point(8, 48), Text = "Log when:" };
            var txtCondition = new TextBox { ReadOnly = true, Location = new System.Drawing.Point(120, 44), Size = new System.Drawing.Size(230, 23), Text = group.LogOnConditionDisplay };
            var btnSetCondition = new Button { Location = new System.Drawing.Point(356, 43), Size = new System.Drawing.Size(60, 25), Text = "Set..." };
            var btnClearCondition = new Button { Location = new System.Drawing.Point(420, 43), Size = new System.Drawing.Size(60, 25), Text = "Clear" };
            btnSetCondition.Click += (_, __) =>
            {
                using (var selector = new frmPDMObjectsSelector())
                {
                    if (selector.ShowDialog(this) == DialogResult.OK && selector.SelectedTriggerSource != null)
                    {
                        group.LogOnCondition = selector.SelectedTriggerSource;
                        txtCondition.Text = group.LogOnConditionDisplay;
                    }
                }
            };
            btnClearCondition.Click += (_, __) =>
            {
                group.LogOnCondition = null;
                txtCondition.Text = group.LogOnConditionDisplay;
            };

            var lblChannels = new Label { AutoSize = true, Location = new System.Drawing.Point(8, 80), Text = "Logged channels:" };
            var lstChannels = new ListBox { Location = new System.Drawing.Point(8, 100), Size = new System.Drawing.Size(408, 184), SelectionMode = SelectionMode.MultiExtended, DisplayMember = nameof(LoggedChannel.DisplayText) };
            var btnAddChannels = new Button { Location = new System.Drawing.Point(420, 100), Size = new System.Drawing.Size(60, 25), Text = "Add..." };
            var btnRemoveChannels = new Button { Location = new System.Drawing.Point(420, 130), Size = new System.Drawing.Size(60, 25), Text = "Remove" };
            void RefreshChannels()
            {
                lstChannels.Items.Clear();
                lstChannels.Items.AddRange(group.Channels.ToArray());
            }
            btnAddChannels.Click += (_, __) =>
            {
                using (var selector = new frmPDMObjectsSelector(multiSelectMode: true))
                {
                    if (selector.ShowDialog(this) == DialogResult.OK)
                    {
                        foreach (TriggerSource source in selector.SelectedTriggerSources)
                        {
                            group.AddOrUpdateChannel(source);
                        }
                        RefreshChannels();
                    }
                }
            };
            btnRemoveChannels.Click += (_, __) =>
            {
                foreach (LoggedChannel channel in lstChannels.SelectedItems.Cast<LoggedChannel>().ToList())
                {
                    group.RemoveChannel(channel.ChannelSource);
                }
                RefreshChannels();
            };
            RefreshChannels();

            page.Controls.AddRange(new Control[] { lblRate, cmbRate, lblCondition, txtCondition, btnSetCondition, btnClearCondition, lblChannels, lstChannels, btnAddChannels, btnRemoveChannels });
            return page;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            _datalogger.OnBoardLoggingFileInterval = (float)numFileInterval.Value;
            // A different settings object, so the property setter normalises it and raises its change.
            _datalogger.OnBoardLogging = _settings;
            DialogResult = DialogResult.OK;
        }

        private void btnDatalogManager_Click(object sender, EventArgs e)
        {
            using (var manager = new frmDatalogManager())
            {
                manager.ShowDialog(this);
            }
        }

        private void btnSetRTCTime_Click(object sender, EventArgs e)
        {
            using (var rtc = new frmSetRTCTime(_datalogger))
            {
                rtc.ShowDialog(this);
            }
        }

        private void InitializeComponent()
        {
            lblFileInterval = new Label();
            numFileInterval = new NumericUpDown();
            tabGroups = new TabControl();
            btnDatalogManager = new Button();
            btnSetRTCTime = new Button();
            btnOK = new Button();
            btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)numFileInterval).BeginInit();
            SuspendLayout();
            // 
            // lblFileInterval
            // 
            lblFileInterval.AutoSize = true;
            lblFileInterval.Location = new System.Drawing.Point(12, 15);
            lblFileInterval.Name = "lblFileInterval";
            lblFileInterval.Text = "New log file every (min):";
            // 
            // numFileInterval
            // 
            numFileInterval.DecimalPlaces = 0;
            numFileInterval.Location = new System.Drawing.Point(170, 12);
            numFileInterval.Maximum = 1440;
            numFileInterval.Minimum = 1;
            numFileInterval.Name = "numFileInterval";
            numFileInterval.Size = new System.Drawing.Size(80, 23);
            numFileInterval.TabIndex = 0;
            numFileInterval.Value = 10;
            // 
            // tabGroups
            // 
            tabGroups.Location = new System.Drawing.Point(12, 44);
            tabGroups.Name = "tabGroups";
            tabGroups.Size = new System.Drawing.Size(500, 322);
            tabGroups.TabIndex = 1;
            // 
            // btnDatalogManager
            // 
            btnDatalogManager.Location = new System.Drawing.Point(12, 376);
            btnDatalogManager.Name = "btnDatalogManager";
            btnDatalogManager.Size = new System.Drawing.Size(120, 27);
            btnDatalogManager.TabIndex = 2;
            btnDatalogManager.Text = "Datalog Manager...";
            btnDatalogManager.UseVisualStyleBackColor = true;
            btnDatalogManager.Click += btnDatalogManager_Click;
            // 
            // btnSetRTCTime
            // 
            btnSetRTCTime.Location = new System.Drawing.Point(138, 376);
            btnSetRTCTime.Name = "btnSetRTCTime";
            btnSetRTCTime.Size = new System.Drawing.Size(120, 27);
            btnSetRTCTime.TabIndex = 3;
            btnSetRTCTime.Text = "Set PDM Clock...";
            btnSetRTCTime.UseVisualStyleBackColor = true;
            btnSetRTCTime.Click += btnSetRTCTime_Click;
            // 
            // btnOK
            // 
            btnOK.Location = new System.Drawing.Point(344, 376);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(80, 27);
            btnOK.TabIndex = 4;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(432, 376);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(80, 27);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmOnBoardLoggingSettings
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(524, 415);
            Controls.Add(lblFileInterval);
            Controls.Add(numFileInterval);
            Controls.Add(tabGroups);
            Controls.Add(btnDatalogManager);
            Controls.Add(btnSetRTCTime);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmOnBoardLoggingSettings";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "On-Board Logging Settings";
            ((System.ComponentModel.ISupportInitialize)numFileInterval).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
