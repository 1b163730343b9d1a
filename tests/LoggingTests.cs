using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EVLAZA.Comms.Messages.DataLog;
using EVLAZA.Core;
using EVLAZA.Core.StateMachine;
using EVLAZA.Models.Datalogging;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Logging;
using EVLAZA.UI.Logger;
using EVLAZA.UI.WizardsGeneral;
using Xunit;

namespace EVLAZA.Tests.Xunit
{
    using Assert = global::Xunit.Assert;

    /// <summary>
    /// The Logger menu's jobs: the logger pane's groups kept with the logger layout
    /// (cnVisualLogger), the diagnostic log (PDMGlobalLogger) with its separator, and on-board
    /// logging on the device stand-in (frmOnBoardLoggingSettings, then DataLoggingService as
    /// frmDatalogManager drives it), with the rules they rest on. The device tests need socat, the
    /// built stand-in (stubs/PdmDevice) and libptyfix.so preloaded into the test process, as the
    /// device tests do. The coordinator is one instance per process: one collection with them.
    /// </summary>
    [Collection("PDM device")]
    public class LoggingTests
    {
        static PDMApplicationCoordinator BlankDesign()
        {
            var app = PDMApplicationCoordinator.Instance;
            GoOffline(app);
            app.ResetRepoToBlank();
            return app;
        }

        static void GoOffline(PDMApplicationCoordinator app)
        {
            if (app.CurrentState == WorkingOnlineState.Instance)
                app.HandleStateEvent(PDMStateEvent.UserChosenToGoOffline);
            else if (app.CurrentState != WorkingOfflineState.Instance)
                app.ChangeState(WorkingOfflineState.Instance);
        }

        static objConstant Constant(PDMApplicationCoordinator app, string name, float value) =>
            new objConstant(app.GetNewObjectVersion()) { Name = name, ConstantValue = value };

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

        /// <summary>
        /// View Logger: channels added with "Add Node(s) to Logger" in two groups are saved with the
        /// logger layout for the unit (at exit) and come back in their groups when the layout is
        /// loaded again (at the next start).
        /// </summary>
        [Fact]
        public void LoggerGroupsAreKeptWithTheLayout()
        {
            var app = BlankDesign();
            var rpm = Constant(app, "Rpm", 3000f);
            var oil = Constant(app, "OilPressure", 4.5f);
            app.AddObjectToSystem(rpm);
            app.AddObjectToSystem(oil);
            var system = app.Repository.GetObjectsOfType<objSystemStats>().Single();
            string unit = "TEST-" + Guid.NewGuid().ToString("N");

            using (var logger = new cnVisualLogger())
            {
                logger.AddObjectOutputToLogger(rpm, rpm.OutputLinks[0].OutputLinkName, "Engine");
                logger.AddObjectOutputToLogger(oil, oil.OutputLinks[0].OutputLinkName, "Engine");
                logger.AddObjectOutputToLogger(system, system.OutputLinks[0].OutputLinkName, "Supply");
                logger.SaveLayoutForUnit(unit);
            }

            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MelneTor", "ApexPDM", "LoggerLayouts", unit + ".json");
            try
            {
                using var restored = new cnVisualLogger();
                restored.LoadLayoutForUnit(unit);
                var groups = restored.GetChannelGroups();
                Assert.Equal(new[] { "Engine", "Supply" }, groups.Select(g => g.Name).ToArray());
                Assert.Equal(new[] { rpm, oil }, groups[0].Channels.Select(c => c.SourceObject).ToArray());
                Assert.Same(system, groups[1].Channels.Single().SourceObject);
                Assert.Equal($"Rpm:{rpm.OutputLinks[0].OutputLinkName}", groups[0].Channels[0].ChannelName);
            }
            finally { File.Delete(file); }
        }

        /// <summary>
        /// Two markers on a logger pane with two groups of one channel: each row's difference box
        /// holds ΔTime and its own channel, so the second row's box is as tall as the first's.
        /// </summary>
        [Fact]
        public void MarkerDifferenceBoxShowsOnlyItsRowsChannels()
        {
            var app = BlankDesign();
            var rpm = Constant(app, "Rpm", 3000f);
            var oil = Constant(app, "OilPressure", 4.5f);
            using var logger = new cnVisualLogger { Size = new System.Drawing.Size(400, 400) };
            logger.AddObjectOutputToLogger(rpm, rpm.OutputLinks[0].OutputLinkName, "Engine");
            logger.AddObjectOutputToLogger(oil, oil.OutputLinks[0].OutputLinkName, "Oil");
            var end = DateTime.UtcNow;
            var start = end.AddSeconds(-30);
            foreach (var chan in logger.GetChannelGroups().SelectMany(g => g.Channels))
                for (int s = 0; s <= 30; s += 15) chan.AddData(start.AddSeconds(s), s);

            using var bmp = new System.Drawing.Bitmap(400, 400);
            using (var g = System.Drawing.Graphics.FromImage(bmp))
            {
                g.Clear(System.Drawing.Color.Black);
                typeof(cnVisualLogger).GetMethod("DrawMarkerDifferences", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(logger, new object[] { g, 100f, 300f, start, end });
            }
            // The box's height down the middle column, from its top 5 px below the row's top.
            int BoxHeight(int top) { int y = top + 5; while (bmp.GetPixel(200, y).R != 0) y++; return y - top - 5; }
            Assert.True(BoxHeight(0) > 0);
            Assert.Equal(BoxHeight(0), BoxHeight(200));
        }

        /// <summary>
        /// Start Diagnostic Log / Stop with Use Comma and with Use Semicolon: the file has a header
        /// of the design's outputs and one row per report, split by the chosen separator, with '.'
        /// decimals.
        /// </summary>
        [Fact]
        public void DiagnosticLogFileUsesTheChosenSeparator()
        {
            var app = BlankDesign();
            var boostObj = Constant(app, "Boost", 1.25f);
            app.AddObjectToSystem(boostObj);
            // As PeriodicReportingService does with each PDM report, before it logs the values.
            boostObj.UpdateRealTimeValue(boostObj.OutputLinks[0].OutputLinkID, 1.25f);
            var log = new GlobalLogger();
            foreach (char sep in new[] { ';', ',' })
            {
                string file = Path.Combine(Path.GetTempPath(), $"diag-{Guid.NewGuid():N}", "PDM_Diag.csv");
                log.SetSeparator(sep);
                log.Configure(file);
                log.AttachObjects(app.Repository.GetAll().ToList());
                log.StartLogging();
                log.LogCurrentValues();
                log.LogCurrentValues();
                log.StopLogging();

                var lines = File.ReadAllLines(file);
                Directory.Delete(Path.GetDirectoryName(file), true);
                Assert.Equal(3, lines.Length);
                var header = lines[0].Split(sep);
                Assert.Equal("Timestamp", header[0]);
                Assert.Contains("Boost:" + app.Repository.FindByName("Boost").OutputLinks[0].OutputLinkName, header);
                int boost = Array.FindIndex(header, h => h.StartsWith("Boost:"));
                foreach (var row in lines.Skip(1))
                {
                    var cells = row.Split(sep);
                    Assert.Equal(header.Length, cells.Length);
                    Assert.Equal("1.25", cells[boost]);
                    Assert.True(System.Text.RegularExpressions.Regex.IsMatch(cells[0], @"^\d+\.\d{4}$"), cells[0]);
                }
            }
        }

        /// <summary>
        /// The separator is fixed while a log runs (its header was written with it): a change then
        /// is refused and the menu's check marks, read back from the logger, stay on the old one;
        /// after Stop the change is taken.
        /// </summary>
        [Fact]
        public void SeparatorChangeIsRefusedWhileLogging()
        {
            var app = BlankDesign();
            var log = new GlobalLogger();
            string file = Path.Combine(Path.GetTempPath(), $"diag-{Guid.NewGuid():N}.csv");
            log.SetSeparator(',');
            log.Configure(file);
            log.AttachObjects(app.Repository.GetAll().ToList());
            log.StartLogging();
            try
            {
                log.SetSeparator(';');
                Assert.Equal(',', log.CurrentSeparator);
                log.LogCurrentValues();
            }
            finally { log.StopLogging(); }
            var lines = File.ReadAllLines(file);
            File.Delete(file);
            Assert.Equal(lines[0].Split(',').Length, lines[1].Split(',').Length);
            Assert.DoesNotContain(";", lines[1]);

            log.SetSeparator(';');
            Assert.Equal(';', log.CurrentSeparator);
            log.SetSeparator(',');
        }

        /// <summary>
        /// Log region assembly: regions read in turn (as DataLoggingService asks for them, each as
        /// many entries as fit in 512 bytes) are joined in order, and the saved file has a header of
        /// the channels' names resolved from the design and one row per entry.
        /// </summary>
        [Fact]
        public void LogRegionsAreAssembledInOrderIntoTheFile()
        {
            var app = BlankDesign();
            var oil = Constant(app, "OilPressure", 0f);
            app.AddObjectToSystem(oil);
            ushort oilLink = (ushort)PDMobjBaseClass.LinkidToFW(oil.ObjectID, oil.OutputLinks[0].OutputLinkID);

            var log = new LogModel(new LogInfo(Summary(id: 4, entries: 3, channels: 2), 0));
            log.UpdateChannels(new List<ushort> { oilLink, 0xFFF0 });
            log.AddEntries(new GetLogRegionResponse(Region(4, 0, new[] { 0f, 1.5f, 2f }, new[] { 0.1f, 2.5f, 3f })).Entries);
            log.AddEntries(new GetLogRegionResponse(Region(4, 2, new[] { 0.2f, 3.5f, 4f })).Entries);
            Assert.Equal(42, 512 / LogModel.Entry.GetEntrySize(2));

            string file = Path.Combine(Path.GetTempPath(), $"log-{Guid.NewGuid():N}.csv");
            Assert.True(log.Save(file));
            var lines = File.ReadAllLines(file);
            File.Delete(file);
            Assert.Equal($"Timestamp,OilPressure.{oil.OutputLinks[0].OutputLinkName},Chan_{0xFFF0}", lines[0]);
            Assert.Equal(new[] { "0.0000,1.5000,2.0000", "0.1000,2.5000,3.0000", "0.2000,3.5000,4.0000" }, lines.Skip(1).ToArray());
        }

        static byte[] Summary(byte id, uint entries, ushort channels)
        {
            var b = new List<byte> { id, 14, 12, 0xEA, 0x07, 10, 30 };   // 14/12/2026 10:30
            b.AddRange(BitConverter.GetBytes(1.5f));
            b.AddRange(BitConverter.GetBytes(entries));
            b.AddRange(BitConverter.GetBytes(channels));
            b.Add(1);
            return b.ToArray();
        }

        static byte[] Region(byte id, uint start, params float[][] entries)
        {
            var b = new List<byte> { 0, id };
            b.AddRange(BitConverter.GetBytes((ushort)(entries[0].Length - 1)));
            b.AddRange(BitConverter.GetBytes(start));
            b.AddRange(BitConverter.GetBytes((uint)entries.Length));
            foreach (var e in entries) foreach (var v in e) b.AddRange(BitConverter.GetBytes(v));
            return b.ToArray();
        }

        /// <summary>PDMGlobalLogger is internal to the program: its members reached by name.</summary>
        sealed class GlobalLogger
        {
            static readonly Type type = typeof(PDMApplicationCoordinator).Assembly.GetType("EVLAZA.Core.PDMGlobalLogger");
            readonly object instance = type.GetProperty("Instance").GetValue(null);
            object Call(string name, params object[] args)
            {
                try { return type.GetMethod(name).Invoke(instance, args); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            }
            public void SetSeparator(char c) => Call("SetSeparator", c);
            public void Configure(string path) => Call("Configure", path);
            public void AttachObjects(IEnumerable<PDMobjBaseClass> objects) => Call("AttachObjects", objects);
            public void StartLogging() => Call("StartLogging");
            public void StopLogging() => Call("StopLogging");
            public void LogCurrentValues() => Call("LogCurrentValues");
            public char CurrentSeparator => (char)type.GetProperty("CurrentSeparator").GetValue(instance);
        }

        // ---------------- On-board logging on the device stand-in ----------------

        static string Root()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "stubs", "PdmDevice"))) dir = dir.Parent;
            return dir?.FullName ?? throw new InvalidOperationException("stubs/PdmDevice not found above the test folder");
        }

        /// <summary>socat pair and device stand-in on a fresh state file, killed on Dispose.</summary>
        sealed class DeviceStandIn : IDisposable
        {
            public readonly string Port, StateFile;
            readonly string devEnd;
            readonly Process socat;
            public Process Device;

            public DeviceStandIn()
            {
                Assert.True(File.ReadAllText("/proc/self/maps").Contains("libptyfix.so"),
                    "the test process needs LD_PRELOAD=<repo>/stubs/ptyfix/libptyfix.so (see README)");
                int pid = Process.GetCurrentProcess().Id;
                Port = $"/dev/ttyUSB8{pid}";
                devEnd = Path.Combine(Path.GetTempPath(), $"apexpdm-logtest-{pid}-dev");
                StateFile = Path.Combine(Path.GetTempPath(), $"apexpdm-logtest-{pid}.state");
                File.Delete(StateFile);
                socat = Start("socat", $"pty,raw,echo=0,link={Port} pty,raw,echo=0,link={devEnd}");
                Assert.True(WaitFor(() => File.Exists(Port) && File.Exists(devEnd), 5000), "socat made no pty pair");
                Device = Start("mono", $"\"{Path.Combine(Root(), "stubs/PdmDevice/bin/Debug/net48/PdmDevice.exe")}\" {devEnd} --state {StateFile}");
                Thread.Sleep(1000);
                Assert.False(Device.HasExited, "the device stand-in did not start (build stubs/PdmDevice first)");
            }

            static Process Start(string file, string args) => Process.Start(new ProcessStartInfo(file, args)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                // Left to the console: the stand-in logs every frame there, and an unread pipe
                // would fill and stop it.
                RedirectStandardError = false,
            });

            public void StopDevice()
            {
                try { if (!Device.HasExited) { Device.Kill(); Device.WaitForExit(3000); } } catch (InvalidOperationException) { }
            }

            public void Dispose()
            {
                StopDevice();
                try { if (!socat.HasExited) { socat.Kill(); socat.WaitForExit(3000); } } catch (InvalidOperationException) { }
                // A killed socat leaves its links behind, pointing at pty numbers others will reuse.
                File.Delete(Port);
                File.Delete(devEnd);
                File.Delete(StateFile);
            }
        }

        /// <summary>Stands in for MainForm as the coordinator's view.</summary>
        sealed class QuietView : IMainFormView
        {
            public void RefreshDisplay() { }
            public UI.Component.PortScan.PortScanForm CreatePortScanForm() => null;
            public UI.frmStartHub CreateStartHubForm() => null;
            public void UpdateMemoryUse(double percUsedUtaskerMemory, double percUsedMallocMemory) { }
            public void UpdateRefreshRate(double fps) { }
            public void ShowMessage(string title, string message, MessageType type = MessageType.Info) { }
            public void ShowProgressBar(string title, string message, int min, int max, int val) { }
            public void HideProgressBar() { }
        }

        /// <summary>
        /// PDM > Connect... to the stand-in, then Configure On-Board Logging: group 1 logs a pressure
        /// at 100 Hz while a condition is on, the form's OK and MainForm's send put it on the PDM,
        /// which then records the log; the datalog manager lists it, downloads it to a file (in
        /// several regions), erases it and formats the memory. With the device gone, a download
        /// ends by its timeout without a file.
        /// </summary>
        [Fact]
        public void OnBoardLoggingSettingsReachThePdmAndItsLogDownloads()
        {
            using var pdm = new DeviceStandIn();
            var app = PDMApplicationCoordinator.Instance;
            GoOffline(app);
            var programView = app._mainFormView;
            app.SetMainFormView(new QuietView());
            string dir = Path.Combine(Path.GetTempPath(), $"logdl-{Guid.NewGuid():N}");
            Directory.CreateDirectory(dir);
            try
            {
                app.CommService.ProtocolService.SetSelectedDevice(app.CommService.ProtocolService.GetDevice(pdm.Port));
                app.ChangeState(AttemptingConnectionState.Instance);
                Assert.True(WaitFor(() => app.CurrentState == WorkingOnlineState.Instance, 10000), $"not online: {app.CurrentState}");
                // A blank PDM: File > New Design online puts the system objects and the datalogger on it.
                app.ResetRepoToBlank();

                var on = Constant(app, "LogOn", 1f);
                var pressure = Constant(app, "Pressure", 3.5f);
                app.AddObjectsToSystem(new List<PDMobjBaseClass> { on, pressure });
                var datalogger = app.Repository.GetObjectsOfType<objOnboardDatalogger>().Single();
                var service = app.DataLoggingService;
                // MessageFrameWrapper.AwaitResponse() waits once: a pulse for another frame can end
                // it without an answer (null), so list requests are asked again until answered.
                List<LogModel> Summary() { List<LogModel> l = null; WaitFor(() => (l = service.GetLogsSummary()) != null, 10000); return l; }
                Assert.Empty(Summary());

                // Logger > Configure On-Board Logging, as MainForm opens it and sends it on close.
                using (var form = new frmOnBoardLoggingSettings(datalogger))
                {
                    form.Show();
                    var groups = (OnBoardLoggingSettings)typeof(frmOnBoardLoggingSettings)
                        .GetField("_settings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    // What the Set... and Add... pickers (frmPDMObjectsSelector) hand back.
                    groups.Groups[0].LogOnCondition = new TriggerSource(on.ObjectID, on.OutputLinks[0].OutputLinkID);
                    groups.Groups[0].AddOrUpdateChannel(new TriggerSource(pressure.ObjectID, pressure.OutputLinks[0].OutputLinkID));
                    var tabs = form.Controls.OfType<TabControl>().Single();
                    tabs.TabPages[0].Controls.OfType<ComboBox>().Single().SelectedItem = LogRateHz.Hz100;
                    form.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
                app.EditObjectToSystem(datalogger);
                Assert.Equal(LogRateHz.Hz100, datalogger.OnBoardLogging.Groups[0].RateHz);

                // The PDM logs while LogOn is on; switching it off closes the log.
                Thread.Sleep(2000);
                on.ConstantValue = 0f;
                app.EditObjectToSystem(on);
                Thread.Sleep(300);

                var logs = Summary();
                var log = Assert.Single(logs);
                Assert.Equal(1, log.GroupId);
                Assert.Equal(1, log.NumChannels);
                // 100 Hz for about two seconds: more entries than one 512-byte region holds (64).
                Assert.InRange(log.NumEntries, 150u, 280u);

                string file = Path.Combine(dir, "log.csv");
                bool done = false, timedOut = false;
                EventHandler complete = (s, e) => done = true, timeout = (s, e) => timedOut = true;
                service.DownloadComplete += complete;
                service.DownloadTimeout += timeout;
                try
                {
                    service.DownloadLogs(new List<(LogModel, string)> { (log, file) });
                    Assert.True(WaitFor(() => done || timedOut, 20000), "the download did not end");
                    Assert.True(done, "the download timed out");
                    var lines = File.ReadAllLines(file);
                    Assert.Equal($"Timestamp,Pressure.{pressure.OutputLinks[0].OutputLinkName}", lines[0]);
                    Assert.Equal((int)log.NumEntries, lines.Length - 1);
                    Assert.All(lines.Skip(1), l => Assert.EndsWith(",3.5000", l));
                    var times = lines.Skip(1).Select(l => float.Parse(l.Split(',')[0], System.Globalization.CultureInfo.InvariantCulture)).ToList();
                    Assert.Equal(times.OrderBy(t => t), times);

                    // Download again from the same list row: the same file, not the entries twice.
                    done = false;
                    string again = Path.Combine(dir, "again.csv");
                    service.DownloadLogs(new List<(LogModel, string)> { (log, again) });
                    Assert.True(WaitFor(() => done || timedOut, 20000) && done, "the second download did not complete");
                    Assert.Equal(lines, File.ReadAllLines(again));

                    Assert.True(service.EraseLog(log.Id));
                    Assert.Empty(Summary());
                    on.ConstantValue = 1f;
                    app.EditObjectToSystem(on);
                    Assert.True(WaitFor(() => service.GetLogsSummary()?.Count == 1, 5000), "no second log");
                    on.ConstantValue = 0f;
                    app.EditObjectToSystem(on);
                    Assert.True(service.FormatMemory());
                    Assert.Empty(Summary());

                    // The PDM stops answering: the download ends by its timeout, without a file.
                    done = timedOut = false;
                    pdm.StopDevice();
                    string lost = Path.Combine(dir, "lost.csv");
                    service.DownloadLogs(new List<(LogModel, string)> { (log, lost) });
                    Assert.True(WaitFor(() => timedOut || done, 15000), "no timeout reported");
                    Assert.True(timedOut);
                    Assert.False(File.Exists(lost));
                    Assert.True(WaitFor(() => !service.IsDownloading, 2000));
                }
                finally
                {
                    service.DownloadComplete -= complete;
                    service.DownloadTimeout -= timeout;
                }
            }
            finally
            {
                GoOffline(app);
                app._mainFormView = programView;
                Directory.Delete(dir, true);
            }
        }
    }
}
