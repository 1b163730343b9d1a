/*
 * Shows a modal dialog for choosing a firmware image file and running an update, and serves as the
 * IFirmwareUpdateView for a FirmwareUpdateController it creates itself. User actions leave the
 * form only through the LoadFile and Start events. Property setters, UpdateProgress and CloseView
 * pass their values to a TaskDispatcher, which later runs the matching UI_ method that changes
 * controls. ContinueOnWarning turns the stored compatibility report into a go or stop answer,
 * asking the user on warnings. Beta flags come from a JSON manifest in the firmware cache folder,
 * matched on version, product and model.
 */
using EVLAZA.Comms;
using Microsoft.Extensions.Logging;
using EVLAZA.Models.App;
using EVLAZA.Resources;
using EVLAZA.UI.Controllers.Tools;
using EVLAZA.UI.Dispatcher;
using EVLAZA.UI.Forms.MessageBoxes;
using EVLAZA.UI.Model.Tools;
using EVLAZA.UI.Views.Tools;
using EVLAZA.Util.Config;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;

namespace EVLAZA.UI.Forms.Tools
{
    public class FirmwareUpdateForm : Form, IFirmwareUpdateView
    {
        private DeviceInformationModel currentModelInformation;
        public DeviceInformationModel targetModelInformation;
        /// <summary>
        /// Read by ContinueOnWarning; while it is null, that method answers false.
        /// </summary>
        public FirmwareUpdateCompatibilityReport compatibilityReport;

        public event EventHandler<string> LoadFile;
        public event EventHandler Start;

        public string FilePath
        {
            set
            {
                TaskDispatcher.ScheduleAction(UI_UpdateFilePath, value);
            }
        }

        public DeviceInformationModel CurrentModelInformation
        {
            set
            {
                currentModelInformation = value;
                TaskDispatcher.ScheduleAction(UI_UpdateCurrentModelInformation, value);
            }
        }

        public DeviceInformationModel TargetModelInformation
        {
            set
            {
                targetModelInformation = value;
                TaskDispatcher.ScheduleAction(UI_UpdateTargetDeviceInformation, value);
            }
        }

        /// <summary>
        /// Only stores the report and schedules nothing on screen, so it has to be set before
        /// ContinueOnWarning is called for the answer to reflect it.
        /// </summary>
        public FirmwareUpdateCompatibilityReport CompatibilityReport
        {
            set
            {
                compatibilityReport = value;
            }
        }

        private IFirmwareUpdateController FirmwareUpdateController { get; set; }
        private TaskDispatcher TaskDispatcher { get; set; }
        public MessageBoxDialog MessageBoxDialog { get; private set; }

        // Constructors
        public FirmwareUpdateForm()
        {
            InitializeComponent();

            // A null dispatcher stops construction here, before the message box helper and
            // controller can be built around it.
            TaskDispatcher = TaskDispatcherRegistry.INSTANCE.GetHighSpeedDispatcher()
                ?? throw new InvalidOperationException("Failed to initialize TaskDispatcher");
            MessageBoxDialog = new MessageBoxDialog(TaskDispatcher);
            // Created last so that the dispatcher and message box helper exist before the
            // controller receives this view.
            FirmwareUpdateController = new FirmwareUpdateController(this);
        }

        public FirmwareUpdateForm(String file) : this()
        {
            // Runs after this(), so the controller already exists when LoadFile is raised and any
            // handler it attached receives the file path.
            OnLoadFile(file);
        }

        public static void ShowFirmwareUpdateDialog(String file)
        {
            FirmwareUpdateForm firmwareUpdateForm = new FirmwareUpdateForm(file);

            // Blocks until the form closes, whether by Cancel, Escape or a scheduled UI_CloseView.
            firmwareUpdateForm.ShowDialog();
        }

        private void StartUpdateButton_Click(object sender, EventArgs e)
        {
            OnStart();
        }

        private void browseForFile_Click(object sender, EventArgs e)
        {
            var fileDialog = new OpenFileDialog();
            fileDialog.Filter += "Nordwind Firmware Image File | *." + Models.Firmware.FWImageFile.FILE_EXT;
            fileDialog.FilterIndex = 1;
            fileDialog.RestoreDirectory = true;

            // Only set the initial directory if the cache folder exists.
            string cacheFolder = Defaults.FIRMWARE_CACHE_FOLDER_PATH;
            if (System.IO.Directory.Exists(cacheFolder))
            {
                fileDialog.InitialDirectory = cacheFolder;
            }

            // A cancelled dialog raises nothing, so the current file and displayed details stay
            // unchanged.
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                OnLoadFile(fileDialog.FileName);
            }
        }

        /// <summary>
        /// Exceptions thrown by LoadFile subscribers are logged at information level and swallowed,
        /// so they never reach the browse click handler or the constructor.
        /// </summary>
        protected void OnLoadFile(String file)
        {
            try
            {
                LoadFile?.Invoke(this, file);
            }
            catch (Exception Ex)
            {
                AppLogger.LogInformation(Ex.ToString());
            }
        }

        protected void OnStart()
        {
            try
            {
                Start?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception Ex)
            {
                AppLogger.LogInformation(Ex.ToString());
            }
        }

        public void UpdateProgress(String message, int progress, int total)
        {
            // Packs the three values into one Tuple<String, int, int>, because the dispatcher
            // passes a single object; UI_UpdateProgress casts it back to exactly that type.
            TaskDispatcher.ScheduleAction(UI_UpdateProgress, Tuple.Create(message, progress, total));
        }

        public bool ContinueOnWarning()
        {
            // With no report stored, the update is refused without showing any message.
            if (compatibilityReport == null)
                return false;

            switch (compatibilityReport.Status)
            {
                case FirmwareUpdateCompatibilityReport.ComatibilityStatus.FAIL_NO_ECU:
                    MessageBoxDialog.ShowError(Strings.Failure + "\nDevice not connected\n" + compatibilityReport.Report, Strings.StartFWUpdateFileTitle);
                    return false;
                case FirmwareUpdateCompatibilityReport.ComatibilityStatus.FAIL:
                    MessageBoxDialog.ShowError(Strings.Failure + "\nIncompatible FW Image file\n" + compatibilityReport.Report, Strings.StartFWUpdateFileTitle);
                    return false;
                case FirmwareUpdateCompatibilityReport.ComatibilityStatus.WARNING:
                    DialogResult result = MessageBoxDialog.ShowQuestionWithWarning("Warning!\n" + compatibilityReport.Report + "\n\nDo you want to continue?", Strings.StartFWUpdateFileTitle, false);
                    if (result == DialogResult.Yes)
                        return true;
                    else
                        return false;
                case FirmwareUpdateCompatibilityReport.ComatibilityStatus.WARNING_EXPERT_MODE:
                    DialogResult result_expert = MessageBoxDialog.ShowQuestionWithStop("Expert Mode: Warning!\n\n" + compatibilityReport.Report + "\n\nDo you want to continue?", Strings.StartFWUpdateFileTitle, false);
                    if (result_expert == DialogResult.Yes)
                        return true;
                    else
                        return false;
                // Any status not listed above, including statuses added later, lets the update
                // continue silently.
                default:
                    return true;
            }
        }

        public void CloseView()
        {
            TaskDispatcher.ScheduleAction(UI_CloseView);
        }

        private void UI_UpdateCurrentModelInformation(object data)
        {
            // The as cast makes null or non-model data a no-op instead of an exception.
            var newModel = data as Comms.DeviceInformationModel;
            if (newModel != null)
            {
                CurrentFWProductNameTextBox.Text = newModel.ProductName;
                CurrentFWModelNameTextBox.Text = newModel.ModelName;
                CurrentFW_FWVersionTextBox.Text = newModel.FWVersion;
                CurrentFWBetaTextBox.Text = LookupBetaStatus(newModel);
            }
        }

        private void UI_UpdateTargetDeviceInformation(object data)
        {
            var newModel = data as Comms.DeviceInformationModel;
            if (newModel != null)
            {
                NewFWProductNameTextBox.Text = newModel.ProductName;
                NewFWModelNameTextBox.Text = newModel.ModelName;
                NewFW_FWVersionTextBox.Text = newModel.FWVersion;
                NewFWBetaTextBox.Text = LookupBetaStatus(newModel);
            }
        }

        /// <summary>
        /// Returns "Yes" when a matching release has IsBeta true, "No" when a release matches but
        /// is not beta, and "" when the manifest is missing, nothing matches or reading or parsing
        /// fails. For example, a device reporting version "v2.1" matches a release listed as "V2.1"
        /// with equal product and model names, because every comparison ignores case.
        /// </summary>
        private string LookupBetaStatus(DeviceInformationModel info)
        {
            try
            {
                string manifestPath = System.IO.Path.Combine(
                    Defaults.FIRMWARE_CACHE_FOLDER_PATH, "firmware-manifest.json");
                // A missing manifest is treated as unknown rather than as an error, so nothing is
                // logged.
                if (!System.IO.File.Exists(manifestPath)) return "";

                string json = System.IO.File.ReadAllText(manifestPath);
                // PropertyNameCaseInsensitive lets the JSON use any casing for the
                // FirmwareManifest property names.
                var manifest = JsonSerializer.Deserialize<FirmwareManifest>(json, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

                var match = manifest?.Releases?.FirstOrDefault(r =>
                    string.Equals(r.Version, info.FWVersion, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(r.ProductName, info.ProductName, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(r.ModelName, info.ModelName, StringComparison.OrdinalIgnoreCase));

                return match?.IsBeta == true ? "Yes" : match != null ? "No" : "";
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, as a warning, and the text box shows
                // empty.
                AppLogger.LogWarning($"Beta status lookup failed: {ex.Message}");
                return "";
            }
        }


        public void UI_UpdateFilePath(object data)
        {
            var message = data as String;
            if (message != null)
                FirmwareFilePath.Text = message;
        }

        /// <summary>
        /// The first progress report disables both Start and Cancel, and nothing shown here enables
        /// them again.
        /// </summary>
        public void UI_UpdateProgress(object data)
        {
            var tuple = data as Tuple<String, int, int>;

            if (tuple != null)
            {
                cancelButton.Enabled = false;
                StartUpdateButton.Enabled = false;
                CommentsTextBox.Text = tuple.Item1;
                // ProgressBar.Value must lie between Minimum and Maximum, so Maximum is set first;
                // after an earlier total of 100, a report of progress 150 of total 200 succeeds
                // only because Maximum becomes 200 before Value is assigned.
                ProgressBar.Maximum = tuple.Item3;
                ProgressBar.Value = tuple.Item2;
            }
        }

        public void UI_CloseView()
        {
            Close();
        }
        
        /// <summary>
        /// The designer also sets DialogResult.Cancel and makes this the form's CancelButton, so
        /// pressing Escape gives the same outcome.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }


        // Designer stuff
        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Frees the components container when it exists, before the base Form releases its own
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed-size dialog. Every text box is disabled, so users cannot type into them
        /// and the UI_ methods alone fill them. The file path box reads right to left.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.FirmwareFilePath = new System.Windows.Forms.TextBox();
            this.browseForFWFile = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.NewFW_FWVersionTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.NewFWModelNameTextBox = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.NewFWProductNameTextBox = new System.Windows.Forms.TextBox();
            this.CurrentFWProductNameTextBox = new System.Windows.Forms.TextBox();
            this.CurrentFWModelNameTextBox = new System.Windows.Forms.TextBox();
            this.CurrentFW_FWVersionTextBox = new System.Windows.Forms.TextBox();
            this.CommentsTextBox = new System.Windows.Forms.TextBox();
            this.ReleaseNotesLabel = new System.Windows.Forms.Label();
            this.lblBeta = new System.Windows.Forms.Label();
            this.CurrentFWBetaTextBox = new System.Windows.Forms.TextBox();
            this.NewFWBetaTextBox = new System.Windows.Forms.TextBox();
            this.StartUpdateButton = new System.Windows.Forms.Button();
            this.ProgressBar = new System.Windows.Forms.ProgressBar();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 15);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 15);
            this.label1.TabIndex = 7;
            this.label1.Text = "FW File:";
            // 
            // FirmwareFilePath
            // 
            this.FirmwareFilePath.Enabled = false;
            this.FirmwareFilePath.Location = new System.Drawing.Point(71, 12);
            this.FirmwareFilePath.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.FirmwareFilePath.Name = "FirmwareFilePath";
            this.FirmwareFilePath.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.FirmwareFilePath.Size = new System.Drawing.Size(280, 23);
            this.FirmwareFilePath.TabIndex = 6;
            // 
            // browseForFWFile
            // 
            this.browseForFWFile.Location = new System.Drawing.Point(359, 12);
            this.browseForFWFile.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.browseForFWFile.Name = "browseForFWFile";
            this.browseForFWFile.Size = new System.Drawing.Size(38, 27);
            this.browseForFWFile.TabIndex = 5;
            this.browseForFWFile.Text = "...";
            this.browseForFWFile.UseVisualStyleBackColor = true;
            this.browseForFWFile.Click += new System.EventHandler(this.browseForFile_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(274, 48);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(86, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "New Firmware";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(113, 48);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(102, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Current Firmware";
            // 
            // NewFW_FWVersionTextBox
            // 
            this.NewFW_FWVersionTextBox.Enabled = false;
            this.NewFW_FWVersionTextBox.Location = new System.Drawing.Point(254, 127);
            this.NewFW_FWVersionTextBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.NewFW_FWVersionTextBox.Name = "NewFW_FWVersionTextBox";
            this.NewFW_FWVersionTextBox.Size = new System.Drawing.Size(143, 23);
            this.NewFW_FWVersionTextBox.TabIndex = 18;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(21, 130);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(68, 15);
            this.label5.TabIndex = 17;
            this.label5.Text = "FW Version:";
            // 
            // NewFWModelNameTextBox
            // 
            this.NewFWModelNameTextBox.Enabled = false;
            this.NewFWModelNameTextBox.Location = new System.Drawing.Point(254, 97);
            this.NewFWModelNameTextBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.NewFWModelNameTextBox.Name = "NewFWModelNameTextBox";
            this.NewFWModelNameTextBox.Size = new System.Drawing.Size(143, 23);
            this.NewFWModelNameTextBox.TabIndex = 15;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(51, 100);
            this.label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(44, 15);
            this.label7.TabIndex = 14;
            this.label7.Text = "Model:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(42, 70);
            this.label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(52, 15);
            this.label8.TabIndex = 13;
            this.label8.Text = "Product:";
            // 
            // NewFWProductNameTextBox
            // 
            this.NewFWProductNameTextBox.Enabled = false;
            this.NewFWProductNameTextBox.Location = new System.Drawing.Point(254, 67);
            this.NewFWProductNameTextBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.NewFWProductNameTextBox.Name = "NewFWProductNameTextBox";
            this.NewFWProductNameTextBox.Size = new System.Drawing.Size(143, 23);
            this.NewFWProductNameTextBox.TabIndex = 12;
            // 
            // CurrentFWProductNameTextBox
            // 
            this.CurrentFWProductNameTextBox.Enabled = false;
            this.CurrentFWProductNameTextBox.Location = new System.Drawing.Point(104, 67);
            this.CurrentFWProductNameTextBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.CurrentFWProductNameTextBox.Name = "CurrentFWProductNameTextBox";
            this.CurrentFWProductNameTextBox.Size = new System.Drawing.Size(143, 23);
            this.CurrentFWProductNameTextBox.TabIndex = 20;
            // 
            // CurrentFWModelNameTextBox
            // 
            this.CurrentFWModelNameTextBox.Enabled = false;
            this.CurrentFWModelNameTextBox.Location = new System.Drawing.Point(104, 97);
            this.CurrentFWModelNameTextBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.CurrentFWModelNameTextBox.Name = "CurrentFWModelNameTextBox";
            this.CurrentFWModelNameTextBox.Size = new System.Drawing.Size(143, 23);
            this.CurrentFWModelNameTextBox.TabIndex = 21;
            // 
            // CurrentFW_FWVersionTextBox
            // 
            this.CurrentFW_FWVersionTextBox.Enabled = false;
            this.CurrentFW_FWVersionTextBox.Location = new System.Drawing.Point(104, 127);
            this.CurrentFW_FWVersionTextBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.CurrentFW_FWVersionTextBox.Name = "CurrentFW_FWVersionTextBox";
            this.CurrentFW_FWVersionTextBox.Size = new System.Drawing.Size(143, 23);
            this.CurrentFW_FWVersionTextBox.TabIndex = 23;
            // 
            // CommentsTextBox
            // 
            this.CommentsTextBox.Enabled = false;
            this.CommentsTextBox.Location = new System.Drawing.Point(7, 201);
            this.CommentsTextBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.CommentsTextBox.Multiline = true;
            this.CommentsTextBox.Name = "CommentsTextBox";
            this.CommentsTextBox.Size = new System.Drawing.Size(390, 109);
            this.CommentsTextBox.TabIndex = 29;
            // 
            // ReleaseNotesLabel
            // 
            this.ReleaseNotesLabel.AutoSize = true;
            this.ReleaseNotesLabel.Location = new System.Drawing.Point(4, 216);
            this.ReleaseNotesLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.ReleaseNotesLabel.Name = "ReleaseNotesLabel";
            this.ReleaseNotesLabel.Size = new System.Drawing.Size(96, 15);
            this.ReleaseNotesLabel.TabIndex = 28;
            this.ReleaseNotesLabel.Text = "Update Progress:";
            // 
            // lblBeta
            // 
            this.lblBeta.AutoSize = true;
            this.lblBeta.Location = new System.Drawing.Point(57, 160);
            this.lblBeta.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblBeta.Name = "lblBeta";
            this.lblBeta.Size = new System.Drawing.Size(33, 15);
            this.lblBeta.TabIndex = 34;
            this.lblBeta.Text = "Beta:";
            // 
            // CurrentFWBetaTextBox
            // 
            this.CurrentFWBetaTextBox.Enabled = false;
            this.CurrentFWBetaTextBox.Location = new System.Drawing.Point(104, 157);
            this.CurrentFWBetaTextBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.CurrentFWBetaTextBox.Name = "CurrentFWBetaTextBox";
            this.CurrentFWBetaTextBox.Size = new System.Drawing.Size(143, 23);
            this.CurrentFWBetaTextBox.TabIndex = 35;
            // 
            // NewFWBetaTextBox
            // 
            this.NewFWBetaTextBox.Enabled = false;
            this.NewFWBetaTextBox.Location = new System.Drawing.Point(254, 157);
            this.NewFWBetaTextBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.NewFWBetaTextBox.Name = "NewFWBetaTextBox";
            this.NewFWBetaTextBox.Size = new System.Drawing.Size(143, 23);
            this.NewFWBetaTextBox.TabIndex = 36;
            // 
            // StartUpdateButton
            // 
            this.StartUpdateButton.Location = new System.Drawing.Point(160, 351);
            this.StartUpdateButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.StartUpdateButton.Name = "StartUpdateButton";
            this.StartUpdateButton.Size = new System.Drawing.Size(88, 27);
            this.StartUpdateButton.TabIndex = 31;
            this.StartUpdateButton.Text = "Start Update";
            this.StartUpdateButton.UseVisualStyleBackColor = true;
            this.StartUpdateButton.Click += new System.EventHandler(this.StartUpdateButton_Click);
            // 
            // ProgressBar
            // 
            this.ProgressBar.Location = new System.Drawing.Point(10, 317);
            this.ProgressBar.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(387, 27);
            this.ProgressBar.TabIndex = 32;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(254, 351);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(88, 27);
            this.cancelButton.TabIndex = 33;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // FirmwareUpdateForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(412, 388);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.ProgressBar);
            this.Controls.Add(this.StartUpdateButton);
            this.Controls.Add(this.CommentsTextBox);
            this.Controls.Add(this.ReleaseNotesLabel);
            this.Controls.Add(this.CurrentFW_FWVersionTextBox);
            this.Controls.Add(this.CurrentFWModelNameTextBox);
            this.Controls.Add(this.CurrentFWProductNameTextBox);
            this.Controls.Add(this.NewFWBetaTextBox);
            this.Controls.Add(this.CurrentFWBetaTextBox);
            this.Controls.Add(this.lblBeta);
            this.Controls.Add(this.NewFW_FWVersionTextBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.NewFWModelNameTextBox);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.NewFWProductNameTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.FirmwareFilePath);
            this.Controls.Add(this.browseForFWFile);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FirmwareUpdateForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Firmware Update Tool";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Control fields assigned in InitializeComponent; the UI_ methods write the file path, the
        /// current and new detail boxes, the progress text, the progress bar and the two buttons'
        /// enabled state.
        /// </summary>
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox FirmwareFilePath;
        private System.Windows.Forms.Button browseForFWFile;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox NewFW_FWVersionTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox NewFWModelNameTextBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox NewFWProductNameTextBox;
        private System.Windows.Forms.TextBox CurrentFWProductNameTextBox;
        private System.Windows.Forms.TextBox CurrentFWModelNameTextBox;
        private System.Windows.Forms.TextBox CurrentFW_FWVersionTextBox;
        private System.Windows.Forms.TextBox CommentsTextBox;
        private System.Windows.Forms.Label ReleaseNotesLabel;
        private System.Windows.Forms.Button StartUpdateButton;
        private System.Windows.Forms.ProgressBar ProgressBar;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label lblBeta;
        private System.Windows.Forms.TextBox CurrentFWBetaTextBox;
        private System.Windows.Forms.TextBox NewFWBetaTextBox;
    }
}
