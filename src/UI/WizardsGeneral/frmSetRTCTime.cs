/*
 * Shows the datalogger's real-time clock and lets the user set it. A one-second timer re-reads
 * _datalogger.RTCTime and RTCDate into two read-only pickers. The save button sends a
 * SetRTCRequest built from two editable pickers, but only while the coordinator is in
 * WorkingOnlineState. The timer starts in the constructor and is stopped and disposed on
 * FormClosing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using EVLAZA.Comms.Messages.Enumerations;
using Status = EVLAZA.Comms.Messages.Enumerations.Status;
using EVLAZA.Core;
using EVLAZA.Core.StateMachine;
using EVLAZA.Comms.Messages.Sys;
using EVLAZA.PDMObjects;

namespace EVLAZA.UI.WizardsGeneral
{
    public class frmSetRTCTime : Form
    {
        private readonly objOnboardDatalogger _datalogger;
        /// <summary>
        /// Runs on the UI thread, so RefreshDeviceTime can set the pickers directly; it is created
        /// and started in the constructor.
        /// </summary>
        private readonly Timer _refreshTimer;

        public frmSetRTCTime(objOnboardDatalogger datalogger)
        {
            // Must run before the picker assignments below, because the pickers are created there.
            InitializeComponent();

            _datalogger = datalogger ?? throw new ArgumentNullException(nameof(datalogger));

            // Default manual pickers to current system time
            ManualTimePicker.Value = DateTime.Now;
            ManualDatePicker.Value = DateTime.Now;

            // Setup auto refresh timer
            _refreshTimer = new Timer { Interval = 1000 }; // 1 second
            _refreshTimer.Tick += RefreshTimer_Tick;
            // Ticks repeat until FormClosing stops the timer.
            _refreshTimer.Start();

            // Initial refresh
            RefreshDeviceTime();
        }

        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            RefreshDeviceTime();
        }

        private void RefreshDeviceTime()
        {
            try
            {
                // RTCTime holds seconds since midnight and RTCDate holds day, month and two-digit
                // year as decimal digit pairs, e.g. 45296 gives 12:34:56 and 150324 gives
                // 15/03/24.
                int rtcTimeInt = (int)_datalogger.RTCTime;
                int rtcDateInt = (int)_datalogger.RTCDate;

                int hour = rtcTimeInt / 3600;
                int minute = (rtcTimeInt % 3600) / 60;
                int second = rtcTimeInt % 60;

                int day = rtcDateInt / 10000;
                int month = (rtcDateInt / 100) % 100;
                int year = rtcDateInt % 100;

                // Values outside these ranges leave the pickers as they are. A day too large for
                // its month, such as 31 in April, passes this check, but the DateTime constructor
                // throws and the catch below absorbs it.
                if (day >= 1 && day <= 31 && month >= 1 && month <= 12 && year >= 0 && year <= 99 &&
                    hour >= 0 && hour <= 23 && minute >= 0 && minute <= 59 && second >= 0 && second <= 59)
                {
                    // Two-digit years map to 2000 through 2099.
                    DateTime pdmDT = new DateTime(2000 + year, month, day, hour, minute, second);
                    PDMTimePicker.Value = pdmDT;
                    PDMDatePicker.Value = pdmDT;
                }
            }
            catch
            {
                // Ignore parsing errors silently
            }
        }

        private void SaveToPDMButton_Click(object sender, EventArgs e)
        {
            // Any state other than online stops here, before a request is built.
            if (PDMApplicationCoordinator.Instance.CurrentState != WorkingOnlineState.Instance)
            {
                MessageBox.Show("Not connected to PDM.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Joins the date from one picker with the time of day from the other.
            DateTime manualDateTime = ManualDatePicker.Value.Date + ManualTimePicker.Value.TimeOfDay;

            // Seconds are not sent, and the year goes out as a full four-digit value.
            SetRTCRequest request = new SetRTCRequest(
                (byte)manualDateTime.Day,
                (byte)manualDateTime.Month,
                (ushort)manualDateTime.Year,
                (byte)manualDateTime.Hour,
                (byte)manualDateTime.Minute
            );

            try
            {
                // The cast gives null for a reply of any other type, and that takes the failure
                // branch.
                var response = PDMApplicationCoordinator.Instance.CommService.ProtocolService
                    .SendMessageFrame(request)
                    .AwaitResponse() as SetRTCResponse;

                if (response != null && response.Status == Status.MessageStatus.Success)
                {
                    MessageBox.Show("RTC updated successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("Failed to set RTC. No response from device.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to set RTC: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void frmSetRTCTime_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stopping here keeps ticks from reading the datalogger after the form closes.
            _refreshTimer.Stop();
            _refreshTimer.Dispose();
        }

        private IContainer? components = null;
        private Label label1;
        private DateTimePicker PDMDatePicker;
        private DateTimePicker PDMTimePicker;
        private DateTimePicker ManualTimePicker;
        private DateTimePicker ManualDatePicker;
        private Label label2;
        private Button SaveToPDMButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            PDMDatePicker = new DateTimePicker();
            PDMTimePicker = new DateTimePicker();
            ManualTimePicker = new DateTimePicker();
            ManualDatePicker = new DateTimePicker();
            label2 = new Label();
            SaveToPDMButton = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 9);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(115, 15);
            label1.TabIndex = 0;
            label1.Text = "PDM Date and Time:";
            // 
            // PDMDatePicker
            // 
            PDMDatePicker.Enabled = false;
            PDMDatePicker.Format = DateTimePickerFormat.Short;
            PDMDatePicker.Location = new System.Drawing.Point(232, 3);
            PDMDatePicker.Name = "PDMDatePicker";
            PDMDatePicker.Size = new System.Drawing.Size(109, 23);
            PDMDatePicker.TabIndex = 1;
            // 
            // PDMTimePicker
            // 
            PDMTimePicker.Enabled = false;
            PDMTimePicker.Format = DateTimePickerFormat.Time;
            PDMTimePicker.Location = new System.Drawing.Point(123, 3);
            PDMTimePicker.Name = "PDMTimePicker";
            PDMTimePicker.ShowUpDown = true;
            PDMTimePicker.Size = new System.Drawing.Size(103, 23);
            PDMTimePicker.TabIndex = 2;
            // 
            // ManualTimePicker
            // 
            ManualTimePicker.Format = DateTimePickerFormat.Time;
            ManualTimePicker.Location = new System.Drawing.Point(123, 34);
            ManualTimePicker.Name = "ManualTimePicker";
            ManualTimePicker.ShowUpDown = true;
            ManualTimePicker.Size = new System.Drawing.Size(103, 23);
            ManualTimePicker.TabIndex = 5;
            // 
            // ManualDatePicker
            // 
            ManualDatePicker.Format = DateTimePickerFormat.Short;
            ManualDatePicker.Location = new System.Drawing.Point(232, 34);
            ManualDatePicker.Name = "ManualDatePicker";
            ManualDatePicker.Size = new System.Drawing.Size(109, 23);
            ManualDatePicker.TabIndex = 4;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(12, 40);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(113, 15);
            label2.TabIndex = 3;
            label2.Text = "New Date and Time:";
            // 
            // SaveToPDMButton
            // 
            SaveToPDMButton.Location = new System.Drawing.Point(155, 78);
            SaveToPDMButton.Name = "SaveToPDMButton";
            SaveToPDMButton.Size = new System.Drawing.Size(85, 23);
            SaveToPDMButton.TabIndex = 7;
            SaveToPDMButton.Text = "Save To PDM";
            SaveToPDMButton.UseVisualStyleBackColor = true;
            SaveToPDMButton.Click += SaveToPDMButton_Click;
            // 
            // frmSetRTCTime
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(379, 124);
            Controls.Add(SaveToPDMButton);
            Controls.Add(ManualTimePicker);
            Controls.Add(ManualDatePicker);
            Controls.Add(label2);
            Controls.Add(PDMTimePicker);
            Controls.Add(PDMDatePicker);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MinimumSize = new System.Drawing.Size(379, 124);
            Name = "frmSetRTCTime";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Set Date & Time";
            FormClosing += frmSetRTCTime_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
