using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using EVLAZA.Core;
using EVLAZA.PDMObjects;
using EVLAZA.UI.Helpers;
using MelneTor.Support;
using Xunit;

namespace EVLAZA.Tests.Xunit
{
    using Assert = global::Xunit.Assert;

    /// <summary>
    /// Help > Report Bug (BugReportBundleBuilder and BugReportHttpSender, as
    /// MainForm.reportBugToolStripMenuItem_Click joins them, against the web stand-in
    /// stubs/WebServices/webservices.py) and Generate Setup Sheet (SetupSheetGenerator over the
    /// design in the coordinator's repository, the PDF read back with pdftotext from poppler-utils).
    /// The coordinator is one instance per process, so these run in the device tests' collection.
    /// </summary>
    [Collection("PDM device")]
    public class BugReportAndSetupSheetTests
    {
        static string Root()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "stubs", "WebServices"))) dir = dir.Parent;
            return dir?.FullName ?? throw new InvalidOperationException("stubs/WebServices not found above the test folder");
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>The web stand-in on a free loopback port with its own upload folder.</summary>
        sealed class WebStandIn : IDisposable
        {
            public readonly int Port = FreePort();
            public readonly string Uploads = Path.Combine(Path.GetTempPath(), "apexpdm-bugtest-" + Guid.NewGuid().ToString("N"));
            readonly Process web;

            public WebStandIn()
            {
                web = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(Root(), "stubs/WebServices/webservices.py")}\" {Port} \"{Uploads}\"")
                { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
                var sw = Stopwatch.StartNew();
                while (sw.ElapsedMilliseconds < 5000)
                {
                    try { using (new TcpClient("127.0.0.1", Port)) return; }
                    catch (SocketException) { Thread.Sleep(100); }
                }
                throw new InvalidOperationException("the web stand-in did not start");
            }

            public string UploadUrl => $"http://127.0.0.1:{Port}/bugreport/bugreport_upload.php";

            public void Dispose()
            {
                try { if (!web.HasExited) { web.Kill(); web.WaitForExit(3000); } } catch (InvalidOperationException) { }
                if (Directory.Exists(Uploads)) Directory.Delete(Uploads, true);
            }
        }

        static PDMApplicationCoordinator BlankDesign()
        {
            var app = PDMApplicationCoordinator.Instance;
            if (app.CurrentState != EVLAZA.Core.StateMachine.WorkingOfflineState.Instance)
                app.ChangeState(EVLAZA.Core.StateMachine.WorkingOfflineState.Instance);
            app.ResetRepoToBlank();
            return app;
        }

        static objPowerOutput Output(PDMApplicationCoordinator app, string name, string pin, float fuse, float inrush)
        {
            var o = new objPowerOutput(app.GetNewObjectVersion()) { Name = name, OutputPin = pin, FuseCurrent = fuse, InrushLimit = inrush };
            app.AddObjectToSystem(o);
            return o;
        }

        static string PdfText(string pdf)
        {
            var p = Process.Start(new ProcessStartInfo("pdftotext", $"-layout \"{pdf}\" -") { UseShellExecute = false, RedirectStandardOutput = true });
            string text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Assert.True(p.ExitCode == 0, "pdftotext could not read " + pdf);
            return text;
        }

        /// <summary>
        /// Generate Setup Sheet: the PDF frmSetupSheet shows lists the design's outputs with their
        /// pins and fuse currents, and its inputs with their pins, under the page's name.
        /// </summary>
        [Fact]
        public void SetupSheetPdfHoldsTheDesignsOutputsAndInputs()
        {
            var app = BlankDesign();
            Output(app, "Headlights", "B34", 12f, 0f);
            Output(app, "FuelPump", "B35", 20f, 0f);
            app.AddObjectToSystem(new objDigitalInput(app.GetNewObjectVersion()) { Name = "DoorSwitch", SourcePin = "A5", Pullup = PullupMode.PullUp });

            string pdf = new SetupSheetGenerator(app.Repository).GenerateTemporaryPdf();
            try
            {
                string text = PdfText(pdf);
                Assert.Contains("Vehicle Wiring Setup Sheet", text);
                Assert.True(System.Text.RegularExpressions.Regex.IsMatch(text, @"B34\s+Headlights[\s\S]*12A Fuse"), @"B34\s+Headlights[\s\S]*12A Fuse");
                Assert.True(System.Text.RegularExpressions.Regex.IsMatch(text, @"B35\s+FuelPump[\s\S]*20A Fuse"), @"B35\s+FuelPump[\s\S]*20A Fuse");
                Assert.True(System.Text.RegularExpressions.Regex.IsMatch(text, @"A5\s+DoorSwitch"), @"A5\s+DoorSwitch");
                Assert.Contains("open-collector to GND", text);
            }
            finally { File.Delete(pdf); }
        }

        /// <summary>
        /// The power budget on the sheet: fuse currents summed as if all outputs were on, the
        /// largest single fuse, the main cable sized on 1.25 x the total, the inrush line only
        /// when some output declares one; an empty design gives zeros and the smallest cable.
        /// </summary>
        [Fact]
        public void SetupSheetPowerBudgetSumsTheOutputs()
        {
            var app = BlankDesign();
            string empty = new SetupSheetGenerator(app.Repository).GenerateTemporaryPdf();
            Output(app, "A", "B34", 10f, 30f);
            Output(app, "B", "B35", 15f, 0f);
            Output(app, "C", "B36", 40f, 50f);
            string three = new SetupSheetGenerator(app.Repository).GenerateTemporaryPdf();
            try
            {
                string text = PdfText(empty);
                Assert.Contains("Outputs configured: 0", text);
                Assert.Contains("Total fused current (worst-case continuous): 0.0 A", text);
                Assert.Contains("Recommended main Lug Supply Cable Gauge: 6 AWG", text);
                Assert.DoesNotContain("Total inrush limit", text);

                text = PdfText(three);
                Assert.Contains("Outputs configured: 3", text);
                Assert.Contains("Total fused current (worst-case continuous): 65.0 A", text);
                Assert.Contains("Largest single output fuse: 40.0 A", text);
                // 65 A x 1.25 = 81.25 A: past the 60 A band of 6 AWG.
                Assert.Contains("Recommended main Lug Supply Cable Gauge: 4 AWG", text);
                Assert.Contains("Total inrush limit (worst-case transient): 80.0 A", text);
                // Per output: 40 A needs more than a single pin.
                Assert.Contains("8 AWG* or larger", text);
            }
            finally { File.Delete(empty); File.Delete(three); }
        }

        /// <summary>
        /// Help > Report Bug: the bundle holds report.json, the saved design and the application
        /// log, and the upload reaches the endpoint, which answers with a ticket and keeps the ZIP.
        /// </summary>
        [Fact]
        public async Task BugReportBundleReachesTheEndpoint()
        {
            var app = BlankDesign();
            Output(app, "Headlights", "B34", 12f, 0f);
            string design = Path.Combine(Path.GetTempPath(), $"bugtest-{Guid.NewGuid():N}.pdmproj");
            AppLogger.LogInformation("bug report test: a line for the application log");
            var report = new BugReportData { Summary = "Fonts show boxes", Severity = "Medium", IncludeProjectFile = true, IncludeLogs = true };
            var logs = Directory.GetFiles(AppLogger.GetLogDirectory(), "*.txt").ToList();
            Assert.NotEmpty(logs);

            using var web = new WebStandIn();
            var build = new BugReportBundleBuilder().Build(new BugReportBundleBuilder.BuildOptions
            {
                UserReport = report,
                IncludeProjectFile = true,
                IncludeScreenshot = false,
                IncludeLogs = true,
                LogFilePaths = logs,
                OutputRootFolder = web.Uploads + "-out",
                SaveCurrentProjectAndGetPath = () => app.SaveConfiguration(design) ? design : null
            });
            try
            {
                using (var zip = ZipFile.OpenRead(build.ZipPath))
                {
                    var names = zip.Entries.Select(e => e.FullName.Replace('\\', '/')).ToList();
                    Assert.Contains("report.json", names);
                    Assert.Contains(Path.GetFileName(design), names);
                    Assert.Contains(names, n => n.StartsWith("logs/") && n.EndsWith(".txt"));
                    using var reader = new StreamReader(zip.GetEntry(Path.GetFileName(design)).Open());
                    Assert.Contains("Headlights", reader.ReadToEnd());
                }

                var res = await new BugReportHttpSender(web.UploadUrl, "").SendAsync(build.ZipPath, report, "1.0");
                Assert.True(res.Success, res.ResponseText);
                Assert.False(string.IsNullOrEmpty(res.TicketId));
                var stored = Directory.GetFiles(Path.Combine(web.Uploads, res.TicketId), "*.zip").Single();
                Assert.Equal(File.ReadAllBytes(build.ZipPath), File.ReadAllBytes(stored));
            }
            finally
            {
                File.Delete(design);
                Directory.Delete(web.Uploads + "-out", true);
            }
        }

        /// <summary>
        /// A server that accepts the upload and numbers its tickets ({"ticketId": 42}): the upload
        /// is reported as done, with that ticket, not as failed.
        /// </summary>
        [Fact]
        public async Task BugReportSenderKeepsANumericTicket()
        {
            string zip = Path.Combine(Path.GetTempPath(), $"bugtest-{Guid.NewGuid():N}.zip");
            using (var z = ZipFile.Open(zip, ZipArchiveMode.Create)) z.CreateEntry("report.json");
            var listener = new HttpListener();
            string url = $"http://127.0.0.1:{FreePort()}/bugreport/bugreport_upload.php";
            listener.Prefixes.Add(url.Substring(0, url.LastIndexOf('/') + 1));
            listener.Start();
            var serve = Task.Run(() =>
            {
                var ctx = listener.GetContext();
                ctx.Request.InputStream.CopyTo(Stream.Null);
                var body = System.Text.Encoding.UTF8.GetBytes("{\"ticketId\": 42}");
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            });
            try
            {
                var res = await new BugReportHttpSender(url, "").SendAsync(zip, new BugReportData { Summary = "x", Severity = "Low" }, "1.0");
                Assert.True(res.Success, res.ResponseText);
                Assert.Equal("42", res.TicketId);
                await serve;
            }
            finally { listener.Close(); File.Delete(zip); }
        }

        /// <summary>
        /// A failed upload: a server answering with an error status gives an unsuccessful result
        /// (MainForm then offers the e-mail fallback); no server at all throws, which MainForm shows
        /// as "Failed to send bug report".
        /// </summary>
        [Fact]
        public async Task BugReportSenderReportsAFailedUpload()
        {
            string zip = Path.Combine(Path.GetTempPath(), $"bugtest-{Guid.NewGuid():N}.zip");
            using (var z = ZipFile.Open(zip, ZipArchiveMode.Create)) z.CreateEntry("report.json");
            var report = new BugReportData { Summary = "x", Severity = "Low" };
            try
            {
                using (var web = new WebStandIn())
                {
                    var statuses = new List<string>();
                    var res = await new BugReportHttpSender($"http://127.0.0.1:{web.Port}/no/such/upload", "")
                        .SendAsync(zip, report, "1.0", new SyncProgress(r => statuses.Add(r.Status)));
                    Assert.False(res.Success);
                    Assert.Equal(HttpStatusCode.NotFound, res.StatusCode);
                    Assert.Null(res.TicketId);
                    Assert.Equal("Failed", statuses.Last());
                }

                var refused = new BugReportHttpSender($"http://127.0.0.1:{FreePort()}/bugreport/bugreport_upload.php", "");
                await Assert.ThrowsAsync<HttpRequestException>(() => refused.SendAsync(zip, report, "1.0"));
            }
            finally { File.Delete(zip); }
        }

        sealed class SyncProgress : IProgress<BugReportHttpSender.ProgressReport>
        {
            readonly Action<BugReportHttpSender.ProgressReport> action;
            public SyncProgress(Action<BugReportHttpSender.ProgressReport> action) { this.action = action; }
            public void Report(BugReportHttpSender.ProgressReport value) => action(value);
        }
    }
}
