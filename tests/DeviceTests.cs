using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using EVLAZA.Comms.Channels;
using EVLAZA.Comms.Messages;
using EVLAZA.Comms.Messages.DataLog;
using EVLAZA.Comms.Messages.Enumerations.Status;
using EVLAZA.Comms.Messages.Modules;
using EVLAZA.Comms.Messages.Sys;
using EVLAZA.Core;
using EVLAZA.Core.StateMachine;
using EVLAZA.PDMObjects;
using EVLAZA.UI;
using EVLAZA.UI.Forms.Tools;
using Xunit;

namespace EVLAZA.Tests.Xunit
{
    using Assert = global::Xunit.Assert;

    /// <summary>The coordinator is one instance per process: these tests run alone, one at a time.</summary>
    [CollectionDefinition("PDM device", DisableParallelization = true)]
    public class PdmDeviceCollection { }

    /// <summary>
    /// The PDM device jobs (PDM > Connect..., online edits, pull back) through
    /// PDMApplicationCoordinator and PDMCommunicationService against the device stand-in
    /// (stubs/PdmDevice) over a socat pseudo-terminal, and the protocol rules they rest on.
    /// Needs socat, the built stand-in and libptyfix.so preloaded into the test process (see README).
    /// </summary>
    [Collection("PDM device")]
    public class DeviceTests
    {
        static string Root()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "stubs", "PdmDevice"))) dir = dir.Parent;
            return dir?.FullName ?? throw new InvalidOperationException("stubs/PdmDevice not found above the test folder");
        }

        static bool WaitFor(Func<bool> condition, int ms)
        {
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > ms) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>socat pair and device stand-in on a fresh state file, killed on Dispose.</summary>
        sealed class DeviceStandIn : IDisposable
        {
            public readonly string Port, StateFile;
            readonly string devEnd;
            readonly Process socat, device;
            static int started;

            public DeviceStandIn()
            {
                string root = Root();
                Assert.True(File.ReadAllText("/proc/self/maps").Contains("libptyfix.so"),
                    "the test process needs LD_PRELOAD=<repo>/stubs/ptyfix/libptyfix.so (see README)");
                int pid = Process.GetCurrentProcess().Id;
                Port = $"/dev/ttyUSB9{pid}{++started}";
                devEnd = Path.Combine(Path.GetTempPath(), $"apexpdm-test-{pid}-dev");
                StateFile = Path.Combine(Path.GetTempPath(), $"apexpdm-test-{pid}.state");
                File.Delete(StateFile);
                socat = Start("socat", $"pty,raw,echo=0,link={Port} pty,raw,echo=0,link={devEnd}");
                try
                {
                    Assert.True(WaitFor(() => File.Exists(Port) && File.Exists(devEnd), 5000), "socat made no pty pair");
                    device = Start("mono", $"\"{Path.Combine(root, "stubs/PdmDevice/bin/Debug/net48/PdmDevice.exe")}\" {devEnd} --state {StateFile}");
                    Thread.Sleep(1000);
                    Assert.False(device.HasExited, "the device stand-in did not start (build stubs/PdmDevice first)");
                }
                catch { Dispose(); throw; }
            }

            static Process Start(string file, string args) => Process.Start(new ProcessStartInfo(file, args)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardError = false,
            });

            /// <summary>A line typed on the stand-in's standard input (e.g. "set 1 0 12.1").</summary>
            public void Type(string line) { device.StandardInput.WriteLine(line); device.StandardInput.Flush(); }

            public int ObjectsHeld() => File.Exists(StateFile) ? File.ReadAllLines(StateFile).Count(l => l.StartsWith("object\t")) : 0;

            public void Dispose()
            {
                foreach (var p in new[] { device, socat })
                {
                    try { if (p != null && !p.HasExited) { p.Kill(); p.WaitForExit(3000); } } catch (InvalidOperationException) { }
                }
                // socat killed leaves its links behind: remove them, or the port scan lists a dead port.
                foreach (var f in new[] { StateFile, Port, devEnd }) File.Delete(f);
            }
        }

        /// <summary>Stands in for MainForm as the coordinator's view: records what it is told to show.</summary>
        sealed class RecordingView : Form, IMainFormView
        {
            public readonly List<string> Messages = new List<string>();
            public double LastMallocUse = -1;
            public void RefreshDisplay() { }
            public UI.Component.PortScan.PortScanForm CreatePortScanForm() => null;
            public UI.frmStartHub CreateStartHubForm() => null;
            public void UpdateMemoryUse(double percUsedUtaskerMemory, double percUsedMallocMemory) => LastMallocUse = percUsedMallocMemory;
            public void UpdateRefreshRate(double fps) { }
            public void ShowMessage(string title, string message, MessageType type = MessageType.Info) { lock (Messages) Messages.Add(title + ": " + message); }
            public void ShowProgressBar(string title, string message, int min, int max, int val) { }
            public void HideProgressBar() { }
        }

        static Exception Thrown(Action action)
        {
            try { action(); return null; } catch (Exception e) { return e; }
        }

        /// <summary>As TryConnectFromOffline does with the port picked in the connection dialog.</summary>
        static void Connect(PDMApplicationCoordinator app, DeviceStandIn pdm)
        {
            app.CommService.ProtocolService.SetSelectedDevice(app.CommService.ProtocolService.GetDevice(pdm.Port));
            app.ChangeState(AttemptingConnectionState.Instance);
            Assert.True(WaitFor(() => app.CurrentState == WorkingOnlineState.Instance, 10000), $"not online: {app.CurrentState}");
        }

        static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        /// <summary>Runs the test thread's message loop (the forms' Invoke and timers) until the condition holds.</summary>
        static bool Pump(Func<bool> condition, int ms)
        {
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > ms) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        static void GoOffline(PDMApplicationCoordinator app)
        {
            if (app.CurrentState == WorkingOnlineState.Instance)
                app.HandleStateEvent(PDMStateEvent.UserChosenToGoOffline);
            else if (app.CurrentState != WorkingOfflineState.Instance)
                app.ChangeState(WorkingOfflineState.Instance);
        }

        /// <summary>
        /// PDM > Connect... to a blank PDM, the design sent object by object, one object edited
        /// whole and one by a single-object partial update while online, then offline and connected
        /// again: the design is pulled back from the PDM with the edited values.
        /// </summary>
        [Fact]
        public void ConnectSendEditAndPullBackThroughTheStandIn()
        {
            using var pdm = new DeviceStandIn();
            var app = PDMApplicationCoordinator.Instance;
            GoOffline(app);
            var view = new RecordingView();
            var programView = app._mainFormView;
            app.SetMainFormView(view);
            try
            {
                Connect(app, pdm);
                Assert.Empty(app.Repository.GetObjectsOfType<objConstant>());

                var supply = new objConstant(app.GetNewObjectVersion()) { Name = "Supply", ConstantValue = 12.5f };
                var limit = new objConstant(app.GetNewObjectVersion()) { Name = "Limit", ConstantValue = 3f };
                app.AddObjectsToSystem(new List<PDMobjBaseClass> { supply, limit });
                Assert.Equal(WorkingOnlineState.Instance, app.CurrentState);
                Assert.Equal(2, pdm.ObjectsHeld());
                Assert.True(view.LastMallocUse > 0, "no memory use reported for the status strip");

                supply.ConstantValue = 13.8f;
                app.EditObjectToSystem(supply);
                limit.ConstantValue = 4.25f;
                Assert.True(app.CommService.SendObjectPartialUpdate(limit, SerializeDataType.ConfigData));
                Assert.Equal(WorkingOnlineState.Instance, app.CurrentState);

                // A CAN keypad's id and baud as the keypad base setup sends them (SetKeypadConfigRequest).
                Assert.True(app.UpdateCanConfiguration(1, 0x15, 0x16, CanBaudRate.Baud125k, CanBaudRate.Baud250k, true, true));
                Assert.True(File.ReadAllText(pdm.StateFile).Contains("keypad\t" + (256 + 0x16) + "\t250000"), "the PDM holds no keypad 0x16 at 250k");

                // PDM > Disconnect: offline, and the link's close is not taken for a dropped link.
                app.HandleStateEvent(PDMStateEvent.UserChosenToGoOffline);
                Thread.Sleep(500);
                Assert.Equal(WorkingOfflineState.Instance, app.CurrentState);
                app.HandleStateEvent(PDMStateEvent.UserChosenToGoOnline);
                Assert.True(WaitFor(() => app.CurrentState == WorkingOnlineState.Instance
                    && app.Repository.GetObjectsOfType<objConstant>().Count() == 2, 10000), "the design was not pulled back");
                var pulled = app.Repository.GetObjectsOfType<objConstant>().ToDictionary(c => c.Name, c => c.ConstantValue);
                Assert.Equal(13.8f, pulled["Supply"]);
                Assert.Equal(4.25f, pulled["Limit"]);
                Assert.Empty(view.Messages);
            }
            finally
            {
                GoOffline(app);
                app._mainFormView = programView;
            }
        }

        /// <summary>
        /// CANBus > Manage CAN Outputs while online: the CAN ID of a message changed with Change CAN ID,
        /// then Finish, reaches the PDM.
        /// </summary>
        [Fact]
        public void CanOutputIdChangedInItsWizardReachesThePdm()
        {
            using var pdm = new DeviceStandIn();
            var app = PDMApplicationCoordinator.Instance;
            GoOffline(app);
            var view = new RecordingView();
            var programView = app._mainFormView;
            app.SetMainFormView(view);
            try
            {
                Connect(app, pdm);
                var message = new objCANOutputMessage(app.GetNewObjectVersion()) { Name = "Tx", MessageID = 0x100 };
                app.AddObjectToSystem(message);
                using var wizard = new UI.Wizards.frmWizCANOutputV2();
                wizard.Show();
                CanvasTests.AnswerNextModal(box => { CanvasTests.AllControls(box).OfType<TextBox>().Single().Text = "200"; CanvasTests.Click(box, "OK"); });
                CanvasTests.Call(wizard, "btnChangeCANID_Click", null, EventArgs.Empty);
                CanvasTests.Call(wizard, "btnFinish_Click", null, EventArgs.Empty);

                using var sent = new MemoryStream();
                message.SerializeToFirmwareBinary(new BinaryWriter(sent));
                Assert.Equal(0x200, message.MessageID);
                Assert.Contains($"object\t{message.ObjectID}\t{BitConverter.ToString(sent.ToArray()).Replace("-", "")}", File.ReadAllText(pdm.StateFile));
            }
            finally
            {
                GoOffline(app);
                app._mainFormView = programView;
            }
        }

        /// <summary>
        /// Expert Mode's tools, each opened as MainForm's menu handler opens it (the menu itself
        /// stays behind the expert password): Storage Stats asks the PDM for its pools, Comms Form
        /// shows the PDM's identity, Real Time Viewer lists the PDM's objects and follows a live value,
        /// PDM Objects Manager lists the objects.
        /// </summary>
        [Fact]
        public void ExpertToolsShowTheConnectedPdm()
        {
            using var pdm = new DeviceStandIn();
            var app = PDMApplicationCoordinator.Instance;
            GoOffline(app);
            var programView = app._mainFormView;
            app.SetMainFormView(new RecordingView());
            try
            {
                Connect(app, pdm);
                app.AddObjectsToSystem(new List<PDMobjBaseClass> {
                    new objSystemStats(app.GetNewObjectVersion()) { Name = "System", ObjectID = 1 },
                    new objConstant(app.GetNewObjectVersion()) { Name = "Supply", ConstantValue = 12f } });
                Assert.Equal(2, pdm.ObjectsHeld());

                var stats = new frmExpertStorageStats();
                stats.Show();
                Find<Button>(stats, "button1").PerformClick();
                Assert.True(Pump(() => Find<TextBox>(stats, "textBox1").Text.Length > 0, 5000), "no storage stats shown");
                stats.Close();

                using (var comms = new frmExpertCommunications())
                {
                    comms.Show();
                    Find<Button>(comms, "DisplayPDMInfoBtn").PerformClick();
                    Assert.Equal("APEX-PDM", Find<TextBox>(comms, "productNameTB").Text);
                    comms.Close();
                }
                // Opened again (as each menu click does): the new form logs the frames, the closed
                // one is no longer told of them.
                using (var comms = new frmExpertCommunications())
                {
                    comms.Show();
                    app.CommService.ProtocolService.SendMessageFrame(new GetPDMInfoRequest()).AwaitResponse();
                    var output = Find<TextBox>(comms, "txtOutput");
                    Assert.True(Pump(() => output.Text.Contains("Product: APEX-PDM"), 3000), "the reopened Comms Form logs no reply: " + output.Text);
                    Assert.Contains("SENT: GetPDMInfoRequest", output.Text);
                    comms.Close();
                }

                var viewer = new frmExpertRealTimeInspector();
                viewer.Show();
                var list = Find<ListBox>(viewer, "lstObjects");
                Assert.True(list.Items.Cast<PDMobjBaseClass>().Any(o => o.Name == "Supply"), "the viewer lists no Supply");
                list.SelectedItem = list.Items.Cast<PDMobjBaseClass>().Single(o => o.Name == "System");
                // The PDM's supply voltage changes: the periodic reports carry it to the viewer.
                pdm.Type("set 1 0 12.1");
                Assert.True(Pump(() => Find<Label>(viewer, "lblValues").Text.Contains("MainSupplyV: 12.1"), 5000),
                    "the viewer shows no new supply voltage: " + Find<Label>(viewer, "lblValues").Text);
                pdm.Type("set 1 0 13.4");
                Assert.True(Pump(() => Find<Label>(viewer, "lblValues").Text.Contains("MainSupplyV: 13.4"), 5000), "the viewer's value did not follow");
                viewer.Close();

                using (var manager = new frmExpertPDMObjectsManager())
                {
                    manager.Show();
                    var tree = Find<TreeView>(manager, "treeView1");
                    Assert.True(tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Any(n => n.Text == "Supply"), "the manager lists no Supply");
                    manager.Close();
                }
            }
            finally
            {
                GoOffline(app);
                app._mainFormView = programView;
            }
        }

        /// <summary>
        /// PDM > Factory Reset, its form opened as MainForm's handler opens it: the PDM is erased, and
        /// the design on the canvas (the repository) with it, without a reconnect. The design was
        /// pulled as at a start with the hub's Connect: while the canvas's Load still had its
        /// repository sync queued, each pulled object waiting for the canvas's UI thread.
        /// </summary>
        [Fact]
        public void FactoryResetEmptiesThePdmAndTheDesign()
        {
            using var pdm = new DeviceStandIn();
            var app = PDMApplicationCoordinator.Instance;
            GoOffline(app);
            var programView = app._mainFormView;
            app.SetMainFormView(new RecordingView());
            try
            {
                Connect(app, pdm);
                app.AddObjectsToSystem(new List<PDMobjBaseClass> {
                    new objConstant(app.GetNewObjectVersion()) { Name = "A", ConstantValue = 1f },
                    new objConstant(app.GetNewObjectVersion()) { Name = "B", ConstantValue = 2f } });
                Assert.Equal(2, pdm.ObjectsHeld());

                // The program started again: nothing in the design yet, the main window's canvas shown.
                GoOffline(app);
                app.Repository.Clear();
                using var host = new Form();
                var canvas = new cnVisualDesigner { Dock = DockStyle.Fill };
                host.Controls.Add(canvas);
                host.Show();
                app.HandleStateEvent(PDMStateEvent.UserChosenToGoOnline);
                Assert.True(WaitFor(() => app.Repository.GetAll().Any(), 10000), "nothing pulled");
                Assert.True(Pump(() => app.CurrentState == WorkingOnlineState.Instance && app.Repository.GetAll().Count() == 2, 10000), "the design was not pulled");
                Assert.Equal(new[] { "A", "B" }, canvas.VisualNodes.Select(n => n.nodeObj.Name).OrderBy(n => n));

                using var reset = new FactoryResetForm();
                reset.Show();
                Find<Button>(reset, "resetButton").PerformClick();
                Assert.True(Pump(() => Find<Label>(reset, "StatusLabel").Text == "Factory reset completed.", 5000),
                    "no completion shown: " + Find<Label>(reset, "StatusLabel").Text);
                Assert.Equal(0, pdm.ObjectsHeld());
                Assert.True(WaitFor(() => !app.Repository.GetAll().Any(), 2000), "the design still shows the erased objects");
                Assert.True(Pump(() => !canvas.VisualNodes.Any(), 2000), "the canvas still shows " + string.Join(", ", canvas.VisualNodes.Select(n => n.nodeObj.Name)));
                Assert.Equal(WorkingOnlineState.Instance, app.CurrentState);
                reset.Close();
            }
            finally
            {
                GoOffline(app);
                app._mainFormView = programView;
            }
        }

        /// <summary>
        /// File > Load Design while online. A blank PDM is asked to confirm it is blank (the state
        /// AwaitingBlankConfirmation) and then gets the design, with no comparison. A PDM that holds
        /// a design shows it beside the file's: Keep PDM leaves both as they are, Use File sends it.
        /// </summary>
        [Fact]
        public void LoadingADesignOntoThePdm()
        {
            using var pdm = new DeviceStandIn();
            var app = PDMApplicationCoordinator.Instance;
            GoOffline(app);
            var programView = app._mainFormView;
            var view = new RecordingView();
            _ = view.Handle;   // the comparison is shown through the view's thread, as MainForm's
            app.SetMainFormView(view);
            string file = Path.Combine(Path.GetTempPath(), $"apexpdm-test-{Process.GetCurrentProcess().Id}.pdmproj");
            var states = new List<IPDMState>();
            Action<IPDMState> record = states.Add;
            app.StateChanged += record;
            string compared = null;
            var answer = DialogResult.No;
            using var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<FormCompareObjects>().FirstOrDefault();
                if (dialog == null) return;
                compared = Find<Label>(dialog, "lblSummary").Text;
                dialog.DialogResult = answer;
            };
            timer.Start();
            try
            {
                Connect(app, pdm);
                int version = app.GetNewObjectVersion();
                PDMobjBaseClass Constant(float value) => new objConstant(version) { Name = "Supply", ObjectID = 11, ConstantValue = value };
                Assert.True(app.SerializationService.SaveToJsonFile(file, new[] { Constant(12f), new objConstant(version) { Name = "Limit", ObjectID = 12, ConstantValue = 3f } }, version));

                Assert.True(app.LoadConfiguration(file));
                Assert.Contains(AwaitingBlankConfirmation.Instance, states);
                Assert.Null(compared);
                Assert.Equal(2, pdm.ObjectsHeld());

                Assert.True(app.SerializationService.SaveToJsonFile(file, new[] { Constant(14f) }, version));
                string held = File.ReadAllText(pdm.StateFile);
                Assert.False(app.LoadConfiguration(file));
                Assert.Equal("File: 1 objects. PDM: 2 objects. Differences: 2.", compared);
                Assert.Equal(held, File.ReadAllText(pdm.StateFile));
                Assert.Equal(2, app.Repository.GetAll().Count());

                answer = DialogResult.Yes;
                Assert.True(app.LoadConfiguration(file));
                Assert.Equal(1, pdm.ObjectsHeld());
                Assert.Equal(14f, app.Repository.GetObjectsOfType<objConstant>().Single().ConstantValue);
                Assert.Equal(WorkingOnlineState.Instance, app.CurrentState);
            }
            finally
            {
                app.StateChanged -= record;
                GoOffline(app);
                app._mainFormView = programView;
                view.Dispose();
                File.Delete(file);
            }
        }

        /// <summary>A channel that reads its bytes from a buffer, for the frame reader.</summary>
        sealed class BufferChannel : AbstractDeviceChannel
        {
            readonly Queue<byte> bytes;
            public BufferChannel(byte[] data) { bytes = new Queue<byte>(data); }
            public override void Initialize(CancellationTokenSource cancellationTokenSource) { }
            public override void Open() { }
            public override void Close() { }
            public override void Write(byte[] buffer, int offset, int count, CancellationToken cancellationToken) { }
            public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                for (int i = 0; i < count; i++) buffer[offset + i] = bytes.Dequeue();
                return Task.FromResult(count);
            }
            public override Task<byte> ReadByteAsync(CancellationToken cancellationToken) => Task.FromResult(bytes.Dequeue());
        }

        static byte[] Frame(byte type, byte cls, byte cmd, params byte[] payload)
        {
            var body = new List<byte> { type, cls, cmd };
            body.AddRange(payload);
            var frame = new List<byte> { (byte)'M', (byte)'E' };
            frame.AddRange(BitConverter.GetBytes((ushort)payload.Length));
            frame.AddRange(body);
            frame.AddRange(BitConverter.GetBytes(MessageFrame.ComputeCrc(body.ToArray())));
            return frame.ToArray();
        }

        static byte[] EditReply(byte status, ushort id, byte command = 4) =>
            Frame(0x0F, 2, command, new[] { status }.Concat(BitConverter.GetBytes(id)).Concat(BitConverter.GetBytes(100u)).Concat(BitConverter.GetBytes(200u)).ToArray());

        [Fact]
        public void FramesEncodeAndDecode()
        {
            // A request as the program writes it: start bytes, length, type, class, command, payload, CRC.
            var request = new GetLogDetailRequest(0x0102);
            byte[] wire = request.ToArray();
            Assert.Equal(new byte[] { 0x4D, 0x45, 2, 0, 0 }, wire.Take(5).ToArray());
            Assert.Equal(request.ComputeCrc(), BitConverter.ToUInt16(wire, wire.Length - 2));
            Assert.Equal((ushort)0x0403, MessageFrame.ComputeCrc(new byte[] { 1, 2 }));

            // Noise and a lone 'M' before the start bytes are skipped; an edit reply decodes as such.
            var reply = EditReply(0, 7);
            var ch = new BufferChannel(new byte[] { 0x00, 0x4D, 0x11 }.Concat(reply).ToArray());
            var decoded = ch.ReadMessageAsync(CancellationToken.None).Result.Item2 as EditPDMObjResponse;
            Assert.NotNull(decoded);
            Assert.Equal((ushort)7, decoded.Id);
            Assert.Equal(200u, decoded.MallocBytesUsed);

            // A bad CRC gives no frame.
            reply[reply.Length - 1] ^= 0xFF;
            Assert.Null(new BufferChannel(reply).ReadMessageAsync(CancellationToken.None).Result.Item2);
        }

        static MessageFrame Decode(byte[] frame) => new BufferChannel(frame).ReadMessageAsync(CancellationToken.None).Result.Item2;

        [Fact]
        public void WrapperMatchesResponsesToTheirRequest()
        {
            var obj = new objConstant(1) { ObjectID = 7, Name = "c" };

            // The right class, command and id settles the request with that response.
            var ok = new MessageFrameWrapper(new EditPDMObjRequest(obj, SerializeDataType.ConfigData), new CancellationTokenSource());
            Assert.False(ok.CheckMessageFrame(new GetPDMInfoRequest()));   // not a response: still waiting
            Assert.True(ok.CheckMessageFrame(Decode(EditReply(0, 7))));
            Assert.IsType<EditPDMObjResponse>(ok.AwaitResponse(100));
            Assert.False(ok.CancellationTokenSource.IsCancellationRequested);

            // The first response to another command settles it with none, and cancels the wait.
            var other = new MessageFrameWrapper(new EditPDMObjRequest(obj, SerializeDataType.ConfigData), new CancellationTokenSource());
            var setReply = EditReply(0, 7, 0);   // Set Module
            Assert.IsType<SetPDMObjResponse>(Decode(setReply));
            Assert.True(other.CheckMessageFrame(Decode(setReply)));
            Assert.Null(other.AwaitResponse(100));
            Assert.True(other.CancellationTokenSource.IsCancellationRequested);

            // Nothing comes: the wait ends after its time with no response.
            var silent = new MessageFrameWrapper(new GetStorageStatsRequest(), new CancellationTokenSource());
            var sw = Stopwatch.StartNew();
            Assert.Null(silent.AwaitResponse(300));
            Assert.InRange(sw.ElapsedMilliseconds, 250, 2000);
        }

        [Fact]
        public void RejectedStatusEndsTheWaitAtOnce()
        {
            // A Failure reply is a response: it is kept, and the request's token is cancelled.
            var wrapper = new MessageFrameWrapper(new GetLogDetailRequest(1), new CancellationTokenSource());
            var rejected = Decode(Frame(0x0F, 6, 2, 1));
            Assert.IsType<GetLogDetailResponse>(rejected);
            Assert.True(wrapper.CheckMessageFrame(rejected));
            var sw = Stopwatch.StartNew();
            var response = wrapper.AwaitResponse(CancellationToken.None) as MessageResponse;
            Assert.True(sw.ElapsedMilliseconds < 1000);
            Assert.Equal(MessageStatus.Failure, response.Status);
            Assert.False(response.Status.IsSuccessful());
            Assert.True(wrapper.CancellationTokenSource.IsCancellationRequested);
        }

        /// <summary>As a port is probed: a DeviceModel whose first open fails (the port still held); the retry opens it.</summary>
        sealed class FirstOpenFails : Comms.Devices.Model.DeviceModel
        {
            bool failed;
            public FirstOpenFails(Comms.Devices.IDevice device) : base(device) { }
            public override void Open()
            {
                if (!failed) { failed = true; throw new IOException("port busy"); }
                base.Open();
            }
        }

        [Fact]
        public void ProbeAnswersWhenTheFirstOpenFails()
        {
            using var pdm = new DeviceStandIn();
            var controller = new Comms.Devices.Controller.DeviceController(new FirstOpenFails(new Comms.Devices.Serial.SerialDevice(pdm.Port)));
            var info = controller.Connect();
            controller.Disconnect();
            Assert.Equal("APEX-PDM", info?.ProductName);
        }

        /// <summary>
        /// A received-message handler sends a request while another request is under way: the
        /// other's reply is queued while the handler waits for the link.
        /// </summary>
        [Fact]
        public void ReceivedHandlerSendsWhileAnotherRequestIsUnderWay()
        {
            using var pdm = new DeviceStandIn();
            var model = new Comms.Devices.Model.DeviceModel(new Comms.Devices.Serial.SerialDevice(pdm.Port));
            var inHandler = new ManualResetEventSlim();
            IMessageFrame fromHandler = null;
            model.MessageReceived += (s, frame) =>
            {
                if (inHandler.IsSet) return;
                inHandler.Set();
                Thread.Sleep(300);   // the second request below is written meanwhile
                fromHandler = model.WriteMessage(new GetPDMInfoRequest());
            };
            model.Open();
            model.WriteMessage(new GetPDMInfoRequest());
            Assert.True(inHandler.Wait(5000));
            var second = Task.Run(() => model.WriteMessage(new GetPDMInfoRequest()));
            Assert.True(second.Wait(5000), "the second request never completed");
            Assert.True(WaitFor(() => fromHandler != null, 5000), "the handler's request never completed");
            model.Close();
            Assert.IsType<GetPDMInfoResponse>(second.Result);
            Assert.IsType<GetPDMInfoResponse>(fromHandler);
        }

        /// <summary>The link open with nothing said for a while is no timeout; a request then is answered.</summary>
        [Fact]
        public void QuietLinkRaisesNoTimeout()
        {
            using var pdm = new DeviceStandIn();
            var model = new Comms.Devices.Model.DeviceModel(new Comms.Devices.Serial.SerialDevice(pdm.Port));
            int timeouts = 0;
            model.Timeout += (s, e) => Interlocked.Increment(ref timeouts);
            model.Open();
            Thread.Sleep(1500);
            var reply = model.WriteMessage(new GetPDMInfoRequest());
            model.Close();
            Assert.IsType<GetPDMInfoResponse>(reply);
            Assert.Equal(0, timeouts);
        }

        [Fact]
        public void StateMachineTransitions()
        {
            var app = PDMApplicationCoordinator.Instance;
            GoOffline(app);
            try
            {
                // Online: each object send waits for its confirmation, then back online.
                app.ChangeState(WorkingOnlineState.Instance);
                app.HandleStateEvent(PDMStateEvent.SendingObjectAddRequest);
                Assert.Equal(AwaitingSingleObjectSentConfirmationState.Instance, app.CurrentState);
                app.HandleStateEvent(PDMStateEvent.ObjectAddEditConfirmed);
                Assert.Equal(WorkingOnlineState.Instance, app.CurrentState);

                // A dropped link goes to auto-reconnect, from the blank confirmation too; there the
                // user may go offline, and an event it does not expect is refused.
                app.HandleStateEvent(PDMStateEvent.ConnectionDropped);
                Assert.Equal(AutoReconnectState.Instance, app.CurrentState);
                app.ChangeState(AwaitingBlankConfirmation.Instance);
                app.HandleStateEvent(PDMStateEvent.ConnectionDropped);
                Assert.Equal(AutoReconnectState.Instance, app.CurrentState);
                Assert.IsType<InvalidOperationException>(Thrown(() => app.HandleStateEvent(PDMStateEvent.SendingObjectAddRequest)));
                app.HandleStateEvent(PDMStateEvent.UserChosenToGoOffline);
                Assert.Equal(WorkingOfflineState.Instance, app.CurrentState);

                // The connection attempt's "go offline" (its timeout prompt) leaves no channel trying.
                app.ChangeState(AttemptingConnectionState.Instance);
                app.HandleStateEvent(PDMStateEvent.UserChosenToGoOffline);
                Assert.Equal(WorkingOfflineState.Instance, app.CurrentState);

                // Offline ignores a second "go offline" and refuses events it does not know.
                app.HandleStateEvent(PDMStateEvent.UserChosenToGoOffline);
                Assert.Equal(WorkingOfflineState.Instance, app.CurrentState);
                Assert.IsType<ArgumentOutOfRangeException>(Thrown(() => app.HandleStateEvent(PDMStateEvent.ObjectAddEditConfirmed)));
            }
            finally
            {
                app.ChangeState(WorkingOfflineState.Instance);
            }
        }
    }
}
