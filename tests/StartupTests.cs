/*
 * Tests that the start hub's choice reaches MainForm, that File > Launch Start Hub acts on a new
 * choice, that the hub's PDM list follows a port scan, and that the custom font draws real glyphs.
 * All of them share the PDMApplicationCoordinator singleton and run real Windows Forms windows on
 * the test thread. Small helpers pump the message loop while polling a condition. Timers started
 * before a modal ShowDialog call act on a dialog once it is visible. RunMainFormAfterHub copies
 * the hub's result into the coordinator before the main window is shown, as Program.Main does, and
 * the port scan test uses a scripted scanner and model with a device process behind a socat pty.
 */
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using EVLAZA.Comms.Model.Devices;
using EVLAZA.Core;
using EVLAZA.Core.StateMachine;
using EVLAZA.PDMObjects;
using EVLAZA.UI;
using EVLAZA.UI.Controllers;
using EVLAZA.UI.Model.PortScan;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace EVLAZA.Tests.Xunit
{
    /// <summary>
    /// Every test here changes the coordinator singleton and opens forms, so the collection turns
    /// off parallel runs; otherwise one test's state or open windows could reach another test's
    /// assertions.
    /// </summary>
    [CollectionDefinition("Start hub", DisableParallelization = true)]
    public class StartHubCollection { }

    /// <summary>
    /// Start (jobs 1 and 2): the start hub's choice reaching MainForm through
    /// PDMApplicationCoordinator as Program.Main joins them, File > Launch Start Hub, and the list
    /// of PDMs the hub's port scan fills. Under Xvfb.
    /// </summary>
    [Collection("Start hub")]
    public class StartupTests
    {
        /// <summary>
        /// State such as CurrentState, StartHubAction and Repository carries over from one test to
        /// the next, which is why each test first rebuilds what it needs.
        /// </summary>
        static PDMApplicationCoordinator Coordinator => PDMApplicationCoordinator.Instance;

        /// <summary>
        /// Reads a private instance field by reflection on the runtime type; if the name is wrong,
        /// GetField returns null and the GetValue call throws.
        /// </summary>
        internal static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        /// <summary>
        /// Polls the condition roughly every 20 ms and pumps messages in between, so events such as
        /// Shown and timer ticks can run on this thread; on timeout it returns quietly and leaves
        /// the caller to assert.
        /// </summary>
        static void PumpUntil(Func<bool> condition, int ms)
        {
            var sw = Stopwatch.StartNew();
            while (!condition() && sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Program.Main after the hub closes: its choice handed to the coordinator, then the main window shown.</summary>
        internal static MainForm RunMainFormAfterHub(MainForm mainForm, frmStartHub hub)
        {
            // The choice is set before Show, so whatever the main window does while being shown
            // already sees it.
            Coordinator.StartHubAction = hub.ChosenAction;
            Coordinator.StartHubPath = hub.SelectedPath;
            bool shown = false;
            // Subscribed before Show so the event cannot fire before the handler is attached.
            mainForm.Shown += (s, e) => shown = true;
            mainForm.Show();
            // Show returns before Shown has necessarily been raised, so the loop is pumped until
            // it fires or 10 s pass.
            PumpUntil(() => shown, 10000);
            Assert.True(shown, "MainForm was not shown");
            return mainForm;
        }

        /// <summary>
        /// Flattens the control tree depth first, each control before its children, so controls
        /// nested inside the file dialog can be found.
        /// </summary>
        static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        /// <summary>Once the file dialog titled so opens, types the path in its file name box and presses Open.</summary>
        internal static void PickInFileDialog(string title, string path)
        {
            // The timer is armed before the dialog exists because the dialog is shown modally
            // later; its ticks run inside that modal loop and keep polling every 200 ms until a
            // visible form with this title appears.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title && f.Visible);
                if (dialog == null) return;
                timer.Stop();
                // The exact type match excludes ComboBox subclasses; the first plain editable
                // drop-down is the box that takes the path.
                All(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                // Mnemonic ampersands are stripped so that a caption of "&Open" matches.
                All(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
            };
            timer.Start();
        }

        /// <summary>Shows the form modally, as Program.Main shows the hub, and acts on it once it is up.</summary>
        static void ShowModalAndDo(Form form, Action act)
        {
            // Same pattern as in PickInFileDialog: the timer starts before ShowDialog blocks, and
            // it stops on the first tick where the form is visible, so act runs exactly once.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                if (!form.Visible) return;
                timer.Stop();
                act();
            };
            timer.Start();
            // Returns only once the form closes, so act must lead to the form closing, or the test
            // hangs.
            form.ShowDialog();
        }

        [Theory]
        [InlineData(StartHubAction.NewBlankOfflineMode)]
        [InlineData(StartHubAction.OpenExisting)]
        [InlineData(StartHubAction.ConnectToPDM)]
        [InlineData(StartHubAction.None)]
        public void HubChoiceReachesMainFormThroughCoordinator(StartHubAction action)
        {
            // Rebuilds coordinator data first, as every coordinator test here does, because the
            // singleton keeps state between tests.
            Coordinator.CreateApex24PinList();
            // The process id keeps the temp file name distinct for each test process.
            string design = Path.Combine(Path.GetTempPath(), $"startup-test-{Process.GetCurrentProcess().Id}.pdmproj");
            var mainForm = new MainForm(false);
            // The hub comes from the main form, as in Program.Main, rather than from a bare
            // constructor.
            var hub = mainForm.CreateStartHubForm();
            try
            {
                if (action == StartHubAction.OpenExisting)
                {
                    // A saved design must exist for the dialog to pick, and the picker is armed
                    // before the hub is shown so it is waiting when btnOpenExisting opens the
                    // dialog.
                    Coordinator.BuildEmptyDBase();
                    Assert.True(Coordinator.SaveConfiguration(design));
                    PickInFileDialog("Load Existing Project", design);
                }
                if (action == StartHubAction.ConnectToPDM)
                {
                    // The port scan's controller closes the hub once a PDM is picked.
                    hub.PortSelected += (s, device) => hub.Close();
                }
                ShowModalAndDo(hub, () =>
                {
                    switch (action)
                    {
                        case StartHubAction.NewBlankOfflineMode:
                            Field<Button>(hub, "btnNewBlank").PerformClick();
                            break;
                        case StartHubAction.OpenExisting:
                            Field<Button>(hub, "btnOpenExisting").PerformClick();
                            break;
                        case StartHubAction.ConnectToPDM:
                            // Lists a device so that Connect has a PDM to pick; the PortSelected
                            // handler above then closes the hub.
                            hub.AddDevice(new EVLAZA.Comms.DeviceInformationModel("APEX-PDM", "APEX", "2", "", "", "/dev/null"));
                            Field<Button>(hub, "btnConnect").PerformClick();
                            break;
                        case StartHubAction.None:
                            hub.Close(); // the window's X
                            break;
                    }
                });
                // ShowDialog has returned here, so the hub's recorded result is checked before it
                // is handed on.
                if (action == StartHubAction.OpenExisting)
                    Assert.Equal(design, hub.SelectedPath);
                Assert.Equal(action, hub.ChosenAction);
                // Kept so the None case can show that the coordinator's state did not move.
                var stateBefore = Coordinator.CurrentState;

                RunMainFormAfterHub(mainForm, hub);

                switch (action)
                {
                    case StartHubAction.NewBlankOfflineMode:
                        Assert.Same(WorkingOfflineState.Instance, Coordinator.CurrentState);
                        Assert.NotNull(Coordinator.Repository.FindByName("System"));
                        break;
                    case StartHubAction.OpenExisting:
                        Assert.EndsWith(Path.GetFileName(design), mainForm.Text);
                        break;
                    case StartHubAction.ConnectToPDM:
                        Assert.Same(AttemptingConnectionState.Instance, Coordinator.CurrentState);
                        // Takes the coordinator out of the connection attempt so the state does
                        // not carry into later tests.
                        Coordinator.HandleStateEvent(PDMStateEvent.UserChosenToGoOffline);
                        break;
                    case StartHubAction.None:
                        Assert.Same(stateBefore, Coordinator.CurrentState);
                        // The assertion message carries the actual title, so a failure shows what
                        // it was.
                        Assert.False(mainForm.Text.Contains("—"), mainForm.Text);
                        break;
                }
            }
            finally
            {
                // File.Delete does not throw for a missing file, so this also covers cases that
                // never wrote the design.
                mainForm.Dispose();
                File.Delete(design);
            }
        }

        /// <summary>
        /// File > Launch Start Hub: the same hub, modal over the main window; its choice acts at once,
        /// and the main window takes it as at start: an opened design is the file Ctrl-S writes, a new
        /// blank design has none.
        /// </summary>
        [Fact]
        public void LaunchStartHubShowsTheHubAgainAndActsOnItsChoice()
        {
            Coordinator.CreateApex24PinList();
            string design1 = Path.Combine(Path.GetTempPath(), $"startup-test-{Process.GetCurrentProcess().Id}-1.pdmproj");
            // ChangeExtension swaps only the last extension, so startup-test-42-1.pdmproj becomes
            // startup-test-42-1.2.pdmproj.
            string design2 = Path.ChangeExtension(design1, ".2.pdmproj");
            // design1 is saved empty; design2 is saved after the "Two" constant is added, so only
            // design2's file contains it.
            Coordinator.BuildEmptyDBase();
            Assert.True(Coordinator.SaveConfiguration(design1));
            Coordinator.AddObjectToSystem(new objConstant(Coordinator.GetNewObjectVersion()) { Name = "Two" });
            Assert.True(Coordinator.SaveConfiguration(design2));
            // A snapshot taken so that a later Ctrl-S can be shown to leave design1 untouched.
            string saved1 = File.ReadAllText(design1);
            var mainForm = new MainForm(false);
            try
            {
                // Brings the main window up as it would be after a hub that made no choice.
                RunMainFormAfterHub(mainForm, new frmStartHub());
                frmStartHub shownHub = null;
                bool modal = false;
                // The menu item opens the hub modally, so PerformClick does not return until the
                // hub closes; the timer and the optional file picker are armed first, and the tick
                // records the hub and its Modal flag before pressing the button.
                void LaunchHub(string button, string open = null)
                {
                    if (open != null)
                        PickInFileDialog("Load Existing Project", open);
                    var timer = new Timer { Interval = 200 };
                    timer.Tick += (s, e) =>
                    {
                        shownHub = Application.OpenForms.OfType<frmStartHub>().FirstOrDefault();
                        if (shownHub == null) return;
                        timer.Stop();
                        modal = shownHub.Modal;
                        Field<Button>(shownHub, button).PerformClick();
                    };
                    timer.Start();
                    Field<ToolStripMenuItem>(mainForm, "launchStartHubToolStripMenuItem").PerformClick();
                }

                // Opens design1 and then design2, so design2 must replace design1 as the current
                // file.
                LaunchHub("btnOpenExisting", design1);
                LaunchHub("btnOpenExisting", design2);
                Assert.EndsWith(Path.GetFileName(design2), mainForm.Text);
                Assert.Equal(Path.GetFileName(design2), Field<ToolStripStatusLabel>(mainForm, "toolStripStatusLabel1").Text);
                // Deleting design2 forces the save to recreate it; its new content plus an
                // unchanged design1 proves the save went to the latest opened file.
                File.Delete(design2);
                Field<ToolStripMenuItem>(mainForm, "saveDesignToolStripMenuItem").PerformClick();
                Assert.Equal(saved1, File.ReadAllText(design1));
                Assert.Contains("\"Two\"", File.ReadAllText(design2));

                // After a new blank design, no file is current, so the title and status label must
                // show none.
                LaunchHub("btnNewBlank");
                Assert.NotNull(shownHub);
                Assert.True(modal);
                Assert.Same(WorkingOfflineState.Instance, Coordinator.CurrentState);
                Assert.NotNull(Coordinator.Repository.FindByName("System"));
                Assert.False(mainForm.Text.Contains("—"), mainForm.Text);
                Assert.Equal("No File Loaded", Field<ToolStripStatusLabel>(mainForm, "toolStripStatusLabel1").Text);
            }
            finally
            {
                mainForm.Dispose();
                File.Delete(design1);
                File.Delete(design2);
            }
        }

        /// <summary>
        /// A scanner whose events fire synchronously on the calling thread when the test calls Add
        /// or Remove, so the handlers have run by the time each call returns.
        /// </summary>
        sealed class ScriptedScanner : IPortScanner
        {
            public event EventHandler<PortScannerEventArgs> PortAvailable;
            public event EventHandler<PortScannerEventArgs> PortRemoved;
            public bool Running;
            public void Start() => Running = true;
            public void Stop() => Running = false;
            /// <summary>
            /// Returns the event args so the test can read Cancel as the controller left it.
            /// </summary>
            public PortScannerEventArgs Add(string port) { var a = new PortScannerEventArgs(port, false); PortAvailable?.Invoke(this, a); return a; }
            public void Remove(string port) => PortRemoved?.Invoke(this, new PortScannerEventArgs(port, false));
        }

        sealed class ScriptedModel : IPortScanModel
        {
            public IPortScanner PortScanner { get; } = new ScriptedScanner();
            public event EventHandler<string> PortSelected;
            /// <summary>
            /// Starts as "none", which matches no port, so the final assertion shows that a pick
            /// really reached the model.
            /// </summary>
            public string Selected = "none";
            public void SelectPort(string port) { Selected = port; PortSelected?.Invoke(this, port); }
        }

        /// <summary>
        /// The hub's list of PDMs: PortScanController probes each port the scanner reports (here the
        /// device stand-in on a socat pty, and a port with nothing on it), lists what answers, drops it
        /// when its port goes, and hands the picked PDM's port to the model.
        /// </summary>
        [Fact]
        public void PortScanListsTheAnsweringPdmAndHandsThePickToTheModel()
        {
            // Used as the link name for the program's end of the socat pty pair.
            string port = Path.Combine(Path.GetTempPath(), $"startup-test-{Process.GetCurrentProcess().Id}-pdm");
            var hub = new frmStartHub();
            // The using statement wraps the whole try, so the hub is disposed before the device
            // processes are killed.
            using (new DeviceStandIn(port))
            try
            {
                var model = new ScriptedModel();
                var scanner = (ScriptedScanner)model.PortScanner;
                // Constructing the controller starts the scanner, which the assertion below
                // checks.
                new PortScanController(hub, model);
                hub.Show();
                var list = Field<ListView>(hub, "lvDevices");
                Assert.True(scanner.Running);

                // Nothing answers on this port, and the controller sets Cancel before Add returns;
                // the list stays empty.
                Assert.True(scanner.Add(port + "-nothing").Cancel);
                Assert.Empty(list.Items);

                // The answering port is not cancelled, but its item appears later, so the loop is
                // pumped for up to 2 s.
                Assert.False(scanner.Add(port).Cancel);
                PumpUntil(() => list.Items.Count == 1, 2000);
                var item = Assert.Single(list.Items.Cast<ListViewItem>());
                // The first three subitems are the port, then the two names given in the device's
                // answer.
                Assert.Equal(new[] { port, "APEX-PDM", "APEX" }, item.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(3).Select(i => i.Text));
                Assert.True(item.Selected && Field<Button>(hub, "btnConnect").Enabled);

                // Removing the port must drop its item, again after pumping.
                scanner.Remove(port);
                PumpUntil(() => list.Items.Count == 0, 2000);
                Assert.Empty(list.Items);

                // Lists the same device again so that Connect has a selection to hand to the
                // model.
                hub.AddDevice((EVLAZA.Comms.DeviceInformationModel)item.Tag);
                Field<Button>(hub, "btnConnect").PerformClick();
                Assert.Equal(port, model.Selected);
                Assert.Equal(StartHubAction.ConnectToPDM, hub.ChosenAction);
                Assert.False(scanner.Running, "closing the hub stops the scan");
            }
            finally
            {
                hub.Dispose();
            }
        }

        /// <summary>The device stand-in (stubs/PdmDevice) on a socat pty pair whose program end is linked as port; killed on Dispose.</summary>
        sealed class DeviceStandIn : IDisposable
        {
            readonly Process socat, device;
            readonly string state;

            public DeviceStandIn(string port)
            {
                // Mapped libraries are listed in /proc/self/maps; without this preload the test
                // fails at once with instructions.
                Assert.True(File.ReadAllText("/proc/self/maps").Contains("libptyfix.so"),
                    "the test process needs LD_PRELOAD=<repo>/stubs/ptyfix/libptyfix.so (see README)");
                // Walks up from the test binaries to the first directory holding stubs/PdmDevice;
                // if none exists, root ends up null and the later path building throws.
                var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (root != null && !Directory.Exists(Path.Combine(root.FullName, "stubs", "PdmDevice"))) root = root.Parent;
                // The device end's link is named after port with "-dev" appended, and its state
                // file sits beside it.
                string devEnd = Path.Combine(Path.GetTempPath(), Path.GetFileName(port) + "-dev");
                state = devEnd + ".state";
                // Removes any state file left from an earlier run before the device starts.
                File.Delete(state);
                // socat joins two raw, non-echoing ptys and links them at port and devEnd; the
                // program opens the first and the device process the second.
                socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={port} pty,raw,echo=0,link={devEnd}") { UseShellExecute = false });
                // Waits up to 5 s for both links to appear before the device is started on its
                // end.
                PumpUntil(() => File.Exists(port) && File.Exists(devEnd), 5000);
                device = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(root.FullName, "stubs/PdmDevice/bin/Debug/net48/PdmDevice.exe")}\" {devEnd} --state {state}")
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true });
                device.ErrorDataReceived += (s, e) => { };
                device.BeginErrorReadLine();
                // Waits a fixed second and then checks that the device process is still running,
                // which catches a missing build early.
                Thread.Sleep(1000);
                Assert.False(device.HasExited, "the device stand-in did not start (build stubs/PdmDevice first)");
            }

            public void Dispose()
            {
                // Stops the device before socat; a process that exits between the HasExited check
                // and Kill throws InvalidOperationException, which is ignored.
                foreach (var p in new[] { device, socat })
                {
                    try { if (p != null && !p.HasExited) { p.Kill(); p.WaitForExit(3000); } } catch (InvalidOperationException) { }
                }
                File.Delete(state);
            }
        }

        /// <summary>
        /// The program's private font (CustomFontLoader, drawn on the canvas): under Mono it drew every
        /// character as the same box, so two different letters came out alike.
        /// </summary>
        [Fact]
        public void CustomFontDrawsGlyphsNotBoxes()
        {
            var font = CustomFontLoader.GetCustomFont(20);
            string Draw(string text)
            {
                using (var bmp = new Bitmap(40, 40))
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.DrawString(text, font, Brushes.Black, 2, 2);
                    // Encodes the 40x40 image row by row as 1600 characters, '#' where red is
                    // below 128 and '.' elsewhere; pixel i maps to x = i % 40 and y = i / 40.
                    return string.Concat(Enumerable.Range(0, 40 * 40).Select(i => bmp.GetPixel(i % 40, i / 40).R < 128 ? '#' : '.'));
                }
            }
            // Different letters must differ in at least one pixel.
            Assert.NotEqual(Draw("O"), Draw("I"));
        }
    }
}
