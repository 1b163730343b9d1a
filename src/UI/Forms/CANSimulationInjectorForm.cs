/*
 * Builds its lists from the coordinator's repository and drives the coordinator's simulation
 * service. Choosing a message copies its bus, ID and extended flag into the frame fields and
 * rebuilds the variable rows. Inject parses the hex ID and data bytes and passes them to the
 * simulation, which returns how many messages matched. The stop, value and not-received buttons
 * write to the simulation's stimuli by object id. Three simulation events are subscribed in the
 * constructor and removed in OnFormClosed, and each of them redraws the variable rows.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using EVLAZA.Core;
using EVLAZA.Core.Simulation;
using EVLAZA.PDMObjects;

namespace EVLAZA.UI.Forms
{
    /// <summary>
    /// Feeds CAN traffic to the offline simulation. A raw frame (bus, ID, extended flag, up to 8
    /// data bytes) is injected into every CAN input message it matches; a single CAN input
    /// variable can also be given a value directly. The variables of the chosen message show the
    /// values the simulation decoded, refreshed on every simulation step.
    /// </summary>
    public class CANSimulationInjectorForm : Form
    {
        private readonly PDMApplicationCoordinator _coordinator;

        private Label lblMessage;
        private ComboBox cmbMessage;
        private Label lblBus;
        private ComboBox cmbBus;
        private Label lblCanId;
        private TextBox txtCanId;
        private CheckBox chkExtended;
        private Label lblData;
        private TextBox txtData;
        private Button btnInject;
        private Button btnStopFrame;
        private ListView lvVariables;
        private Label lblValue;
        private TextBox txtValue;
        private Button btnSetValue;
        private Button btnSetMissing;
        private Label lblStatus;

        /// <summary>
        /// Read through the coordinator on every access, so subscribing and unsubscribing reach the
        /// same service only while the coordinator keeps returning the same instance.
        /// </summary>
        private PDMSimulationService Simulation => _coordinator.SimulationService;

        public CANSimulationInjectorForm(PDMApplicationCoordinator coordinator)
        {
            _coordinator = coordinator ?? throw new ArgumentNullException(nameof(coordinator));
            InitializeComponent();

            // The bus combo holds boxed CANBus values, which btnInject_Click casts back from
            // SelectedItem; selecting index 0 keeps that cast from ever seeing null.
            cmbBus.Items.AddRange(Enum.GetValues(typeof(CANBus)).Cast<object>().ToArray());
            cmbBus.SelectedIndex = 0;
            // Setting SelectedIndex fires cmbMessage_SelectedIndexChanged, which was wired in
            // InitializeComponent, so the frame fields and variable rows for the first message are
            // filled before the simulation events are subscribed.
            cmbMessage.Items.AddRange(_coordinator.Repository.GetObjectsOfType<objCANInputMessage>().Cast<object>().ToArray());
            if (cmbMessage.Items.Count > 0)
                cmbMessage.SelectedIndex = 0;
            else
                lblStatus.Text = "The design has no CAN input messages; a frame can still be injected by ID.";

            Simulation.SimulationTicked += Simulation_Changed;
            Simulation.SimulationReset += Simulation_Changed;
            Simulation.Stimuli.StimulusChanged += Simulation_Changed;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The service outlives this window, so its events must not keep calling into it.
            Simulation.SimulationTicked -= Simulation_Changed;
            Simulation.SimulationReset -= Simulation_Changed;
            Simulation.Stimuli.StimulusChanged -= Simulation_Changed;
            base.OnFormClosed(e);
        }

        private objCANInputMessage SelectedMessage => cmbMessage.SelectedItem as objCANInputMessage;

        /// <summary>
        /// Rows get their Tag in cmbMessage_SelectedIndexChanged; null when no row is selected.
        /// </summary>
        private objCANInputVariable SelectedVariable =>
            lvVariables.SelectedItems.Count > 0 ? lvVariables.SelectedItems[0].Tag as objCANInputVariable : null;

        private void cmbMessage_Format(object sender, ListControlConvertEventArgs e)
        {
            var message = (objCANInputMessage)e.ListItem;
            // The cast holds because the constructor adds only objCANInputMessage items to this
            // combo.
            e.Value = $"{message} {message.Name}";
        }

        private void cmbMessage_SelectedIndexChanged(object sender, EventArgs e)
        {
            var message = SelectedMessage;
            if (message == null) return;

            // The frame fields take the message's address, so Inject reaches it.
            cmbBus.SelectedItem = message.CANBus;
            // Written as hex without a prefix, the form btnInject_Click parses back; for example,
            // ID 416 shows as "1A0".
            txtCanId.Text = message.CANID.ToString("X");
            chkExtended.Checked = message.IsExtended;

            lvVariables.Items.Clear();
            // A null Variables list gives an empty table instead of an exception. Each row gets
            // four cells, one per column, and RefreshValues fills cells 1 to 3.
            foreach (var variable in message.Variables ?? Enumerable.Empty<objCANInputVariable>())
            {
                var item = new ListViewItem(new[] { variable.Name, string.Empty, string.Empty, string.Empty }) { Tag = variable };
                lvVariables.Items.Add(item);
            }
            RefreshValues();
        }

        private void Simulation_Changed(object sender, EventArgs e)
        {
            // Simulation events may still arrive after the form is disposed, and its controls must
            // not be touched then.
            if (IsDisposed) return;
            RefreshValues();
        }

        /// <summary>
        /// Shows each variable's simulated value and received flag, and the range a value may take.
        /// </summary>
        private void RefreshValues()
        {
            foreach (ListViewItem item in lvVariables.Items)
            {
                var variable = (objCANInputVariable)item.Tag;
                var range = SimulationCANValueRangeCalculator.GetOutputRange(variable);
                // Invariant culture with up to three decimals, so 3.14159 with unit "V" shows as
                // "3.142 V"; Trim drops the trailing space when the unit is empty.
                item.SubItems[1].Text = $"{variable.curValue.ToString("0.###", CultureInfo.InvariantCulture)} {variable.DisplayUnit}".Trim();
                // curState is a float flag; any value above 0.5 counts as received.
                item.SubItems[2].Text = variable.curState > 0.5f ? "Yes" : "No";
                item.SubItems[3].Text = $"{range.Min.ToString("0.###", CultureInfo.InvariantCulture)} .. {range.Max.ToString("0.###", CultureInfo.InvariantCulture)}";
            }
        }

        private void btnInject_Click(object sender, EventArgs e)
        {
            // The 0x prefixes are stripped because HexNumber does not accept them. The upper bound
            // is 0x7FF for a standard frame and CANIDParser.MaxCANID for an extended one.
            // "FFFFFFFF" parses to -1, so the negative check rejects it.
            if (!int.TryParse(txtCanId.Text.Trim().Replace("0x", "").Replace("0X", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int canId)
                || canId < 0 || canId > (chkExtended.Checked ? HelperClasses.CANIDParser.MaxCANID : 0x7FF))
            {
                lblStatus.Text = chkExtended.Checked
                    ? "CAN ID must be hexadecimal, 0 to 1FFFFFFF for an extended frame."
                    : "CAN ID must be hexadecimal, 0 to 7FF for a standard frame.";
                return;
            }

            // Space, comma and semicolon all separate bytes, and empty entries are dropped, so
            // "01,,02" gives two bytes. Empty text gives a zero-length frame.
            string[] parts = txtData.Text.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 8)
            {
                lblStatus.Text = "A CAN frame carries at most 8 data bytes.";
                return;
            }
            var data = new byte[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                // Each part must fit a byte, so "1FF" fails. The out argument writes straight into
                // data[i].
                if (!byte.TryParse(parts[i].Replace("0x", "").Replace("0X", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out data[i]))
                {
                    lblStatus.Text = $"Data byte {i + 1} (\"{parts[i]}\") is not a hexadecimal byte 00 to FF.";
                    return;
                }
            }

            // The count is the number of CAN input messages that took the frame; zero goes to the
            // "no listener" text.
            int matched = Simulation.InjectCANFrame((CANBus)cmbBus.SelectedItem, canId, chkExtended.Checked, data);
            lblStatus.Text = matched == 0
                ? $"No CAN input message listens to {(CANBus)cmbBus.SelectedItem} 0x{canId:X}{(chkExtended.Checked ? " (extended)" : string.Empty)}."
                : $"Frame injected into {matched} CAN input message(s).{RunningHint()}";
        }

        private void btnStopFrame_Click(object sender, EventArgs e)
        {
            var message = SelectedMessage;
            if (message == null) return;

            // Works on the selected message only; a frame typed by ID with no message selected
            // cannot be stopped here.
            Simulation.Stimuli.SetCANInputMessageMissing(message.ObjectID);
            lblStatus.Text = $"{message} no longer receives frames; its variables use their own values.{RunningHint()}";
        }

        private void btnSetValue_Click(object sender, EventArgs e)
        {
            var variable = SelectedVariable;
            if (variable == null)
            {
                lblStatus.Text = "Select a CAN input variable first.";
                return;
            }
            if (!float.TryParse(txtValue.Text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                lblStatus.Text = "The value must be a number, e.g. 12.5.";
                return;
            }

            // Values snap to what the variable's bits, scale and offset can carry.
            var range = SimulationCANValueRangeCalculator.GetOutputRange(variable);
            // The snapped value, not the typed one, is stored and shown in the status.
            float snapped = range.Snap(value);
            Simulation.Stimuli.SetCANInputVariableValue(variable.ObjectID, snapped);

            var message = SelectedMessage;
            // The variable's row came from the selected message, so that message's received
            // stimulus decides whether the injected frame overrides the new value.
            lblStatus.Text = message != null && Simulation.Stimuli.GetCANInputMessageStimulus(message.ObjectID).Received
                ? $"{variable.Name} set to {snapped.ToString("0.###", CultureInfo.InvariantCulture)}, but the injected frame for {message} takes priority; stop the frame to use it."
                : $"{variable.Name} set to {snapped.ToString("0.###", CultureInfo.InvariantCulture)}.{RunningHint()}";
        }

        private void btnSetMissing_Click(object sender, EventArgs e)
        {
            var variable = SelectedVariable;
            if (variable == null)
            {
                lblStatus.Text = "Select a CAN input variable first.";
                return;
            }

            Simulation.Stimuli.SetCANInputVariableMissing(variable.ObjectID);
            lblStatus.Text = $"{variable.Name} is now not received and falls back to {variable.FallbackValue.ToString(CultureInfo.InvariantCulture)}.{RunningHint()}";
        }

        private string RunningHint()
        {
            // The leading space lets the hint follow the preceding sentence in every status text
            // that appends it.
            return Simulation.Enabled ? string.Empty : " Start the simulation to see it take effect.";
        }

        private void InitializeComponent()
        {
            lblMessage = new Label();
            cmbMessage = new ComboBox();
            lblBus = new Label();
            cmbBus = new ComboBox();
            lblCanId = new Label();
            txtCanId = new TextBox();
            chkExtended = new CheckBox();
            lblData = new Label();
            txtData = new TextBox();
            btnInject = new Button();
            btnStopFrame = new Button();
            lvVariables = new ListView();
            lblValue = new Label();
            txtValue = new TextBox();
            btnSetValue = new Button();
            btnSetMissing = new Button();
            lblStatus = new Label();
            SuspendLayout();
            // 
            // lblMessage
            // 
            lblMessage.AutoSize = true;
            lblMessage.Location = new System.Drawing.Point(12, 15);
            lblMessage.Name = "lblMessage";
            lblMessage.Text = "CAN input message:";
            // 
            // cmbMessage
            // 
            cmbMessage.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbMessage.FormattingEnabled = true;
            cmbMessage.Location = new System.Drawing.Point(140, 12);
            cmbMessage.Name = "cmbMessage";
            cmbMessage.Size = new System.Drawing.Size(330, 23);
            cmbMessage.TabIndex = 0;
            cmbMessage.Format += cmbMessage_Format;
            cmbMessage.SelectedIndexChanged += cmbMessage_SelectedIndexChanged;
            // 
            // lblBus
            // 
            lblBus.AutoSize = true;
            lblBus.Location = new System.Drawing.Point(12, 48);
            lblBus.Name = "lblBus";
            lblBus.Text = "Bus:";
            // 
            // cmbBus
            // 
            cmbBus.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbBus.Location = new System.Drawing.Point(140, 45);
            cmbBus.Name = "cmbBus";
            cmbBus.Size = new System.Drawing.Size(70, 23);
            cmbBus.TabIndex = 1;
            // 
            // lblCanId
            // 
            lblCanId.AutoSize = true;
            lblCanId.Location = new System.Drawing.Point(220, 48);
            lblCanId.Name = "lblCanId";
            lblCanId.Text = "ID (hex):";
            // 
            // txtCanId
            // 
            txtCanId.Location = new System.Drawing.Point(280, 45);
            txtCanId.Name = "txtCanId";
            txtCanId.Size = new System.Drawing.Size(90, 23);
            txtCanId.TabIndex = 2;
            // 
            // chkExtended
            // 
            chkExtended.AutoSize = true;
            chkExtended.Location = new System.Drawing.Point(380, 47);
            chkExtended.Name = "chkExtended";
            chkExtended.TabIndex = 3;
            chkExtended.Text = "Extended";
            chkExtended.UseVisualStyleBackColor = true;
            // 
            // lblData
            // 
            lblData.AutoSize = true;
            lblData.Location = new System.Drawing.Point(12, 81);
            lblData.Name = "lblData";
            lblData.Text = "Data bytes (hex):";
            // 
            // txtData
            // 
            txtData.Location = new System.Drawing.Point(140, 78);
            txtData.Name = "txtData";
            txtData.Size = new System.Drawing.Size(230, 23);
            txtData.TabIndex = 4;
            txtData.Text = "00 00 00 00 00 00 00 00";
            // 
            // btnInject
            // 
            btnInject.Location = new System.Drawing.Point(380, 77);
            btnInject.Name = "btnInject";
            btnInject.Size = new System.Drawing.Size(90, 25);
            btnInject.TabIndex = 5;
            btnInject.Text = "Inject Frame";
            btnInject.UseVisualStyleBackColor = true;
            btnInject.Click += btnInject_Click;
            // 
            // btnStopFrame
            // 
            btnStopFrame.Location = new System.Drawing.Point(380, 107);
            btnStopFrame.Name = "btnStopFrame";
            btnStopFrame.Size = new System.Drawing.Size(90, 25);
            btnStopFrame.TabIndex = 6;
            btnStopFrame.Text = "Stop Frame";
            btnStopFrame.UseVisualStyleBackColor = true;
            btnStopFrame.Click += btnStopFrame_Click;
            // 
            // lvVariables
            // 
            lvVariables.Columns.Add("Variable", 140);
            lvVariables.Columns.Add("Value", 100);
            lvVariables.Columns.Add("Received", 65);
            lvVariables.Columns.Add("Range", 140);
            lvVariables.FullRowSelect = true;
            lvVariables.HideSelection = false;
            lvVariables.Location = new System.Drawing.Point(12, 140);
            lvVariables.MultiSelect = false;
            lvVariables.Name = "lvVariables";
            lvVariables.Size = new System.Drawing.Size(458, 170);
            lvVariables.TabIndex = 7;
            lvVariables.View = View.Details;
            // 
            // lblValue
            // 
            lblValue.AutoSize = true;
            lblValue.Location = new System.Drawing.Point(12, 323);
            lblValue.Name = "lblValue";
            lblValue.Text = "Variable value:";
            // 
            // txtValue
            // 
            txtValue.Location = new System.Drawing.Point(140, 320);
            txtValue.Name = "txtValue";
            txtValue.Size = new System.Drawing.Size(90, 23);
            txtValue.TabIndex = 8;
            // 
            // btnSetValue
            // 
            btnSetValue.Location = new System.Drawing.Point(240, 319);
            btnSetValue.Name = "btnSetValue";
            btnSetValue.Size = new System.Drawing.Size(90, 25);
            btnSetValue.TabIndex = 9;
            btnSetValue.Text = "Set Value";
            btnSetValue.UseVisualStyleBackColor = true;
            btnSetValue.Click += btnSetValue_Click;
            // 
            // btnSetMissing
            // 
            btnSetMissing.Location = new System.Drawing.Point(336, 319);
            btnSetMissing.Name = "btnSetMissing";
            btnSetMissing.Size = new System.Drawing.Size(134, 25);
            btnSetMissing.TabIndex = 10;
            btnSetMissing.Text = "Set Not Received";
            btnSetMissing.UseVisualStyleBackColor = true;
            btnSetMissing.Click += btnSetMissing_Click;
            // 
            // lblStatus
            // 
            lblStatus.AutoSize = false;
            lblStatus.Location = new System.Drawing.Point(12, 352);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new System.Drawing.Size(458, 36);
            // 
            // CANSimulationInjectorForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(482, 396);
            Controls.Add(lblMessage);
            Controls.Add(cmbMessage);
            Controls.Add(lblBus);
            Controls.Add(cmbBus);
            Controls.Add(lblCanId);
            Controls.Add(txtCanId);
            Controls.Add(chkExtended);
            Controls.Add(lblData);
            Controls.Add(txtData);
            Controls.Add(btnInject);
            Controls.Add(btnStopFrame);
            Controls.Add(lvVariables);
            Controls.Add(lblValue);
            Controls.Add(txtValue);
            Controls.Add(btnSetValue);
            Controls.Add(btnSetMissing);
            Controls.Add(lblStatus);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "CANSimulationInjectorForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "CAN Simulation Injector";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
