using System.Configuration;
using System.Windows.Forms;
using EVLAZA.Comms.Messages.Enumerations.Status;
using System.Net;
using System.Threading;
using EVLAZA.Comms;
using EVLAZA.Comms.Channels;
using EVLAZA.Comms.Messages;
using EVLAZA.Comms.Messages.FirmwareUpdate;
using EVLAZA.Core;
using EVLAZA.Models.Firmware;
using EVLAZA.Support;
using EVLAZA.UI.Controllers.Tools;
using EVLAZA.UI.Dispatcher;
using EVLAZA.UI.Forms.MessageBoxes;
using EVLAZA.UI.Model.Tools;
using EVLAZA.UI.Views.Tools;
using EVLAZA.Util.Config;
using Xunit;

namespace EVLAZA.Tests.Xunit
{
    /// <summary>
    /// PDM > Firmware Update (image file, compatibility, region transfer), the firmware cache sync
    /// at start, and Help > Check for Updates (manifest, version comparison, installer download).
    /// </summary>
    [Collection("WinForms")]
    public class FirmwareAndUpdateTests
    {
        // ── Intel hex helpers ────────────────────────────────────────────────

        private static string Record(int address, int type, params byte[] data)
        {
            // Builds one Intel hex line from the byte count, the address high then low byte, the
            // record type and the data, followed by a checksum that makes all bytes sum to zero
            // modulo 256. For Record(0, 1) the bytes are 00 00 00 01 and their sum is 1, so (-1) &
            // 0xFF gives FF and the line is ":00000001FF". Only the low 16 bits of address are
            // written; higher bits come from type 02 or 04 records.
            var bytes = new List<byte> { (byte)data.Length, (byte)(address >> 8), (byte)address, (byte)type };
            bytes.AddRange(data);
            // The mask turns the negative sum into 0..255, so ToString("X2") always yields exactly
            // two hex digits.
            int checksum = (-bytes.Sum(b => b)) & 0xFF;
            return ":" + string.Concat(bytes.Select(b => b.ToString("X2"))) + checksum.ToString("X2");
        }

        /// <summary>
        /// Forty-eight bytes 1, 6, 11 … 236 (i * 5 + 1 stays below 256): three full 16-byte records
        /// with a pattern that does not repeat, so misplaced bytes would show.
        /// </summary>
        private static readonly byte[] CodeBytes = Enumerable.Range(0, 48).Select(i => (byte)(i * 5 + 1)).ToArray();
        /// <summary>
        /// Sixteen bytes 0xA0 to 0xAF, exactly one record, used for the second region.
        /// </summary>
        private static readonly byte[] TableBytes = Enumerable.Range(0, 16).Select(i => (byte)(0xA0 + i)).ToArray();

        /// <summary>Three contiguous 16-byte records at 0x08004000 and one at 0x08010000.</summary>
        private static string WriteHex(string dir)
        {
            // The type 04 record sets the upper 16 address bits to 0x0800. The data records at
            // 0x4000, 0x4010 and 0x4020 therefore land at 0x08004000 to 0x0800402F with no gaps,
            // which is what lets them merge into one 48-byte region.
            var lines = new List<string> { Record(0, 4, 0x08, 0x00) };
            for (int i = 0; i < 3; i++)
                lines.Add(Record(0x4000 + i * 16, 0, CodeBytes.Skip(i * 16).Take(16).ToArray()));
            // Switching the upper bits to 0x0801 puts the next offset-0 record at 0x08010000, far
            // from the first block, so it forms a separate region.
            lines.Add(Record(0, 4, 0x08, 0x01));
            lines.Add(Record(0, 0, TableBytes));
            // Type 05 carries a 32-bit start address, here 0x08004000. It adds no data bytes, so
            // the image size stays 48 + 16 = 64.
            lines.Add(Record(0, 5, 0x08, 0x00, 0x40, 0x00));
            // Type 01 with no data ends the file.
            lines.Add(Record(0, 1));
            string path = Path.Combine(dir, "image.hex");
            File.WriteAllLines(path, lines);
            return path;
        }

        private static string NewTempDir()
        {
            // A GUID in "N" format gives each call its own folder, so tests using the same temp
            // path do not see each other's files.
            string dir = Path.Combine(Path.GetTempPath(), "fwtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Builds the .mefw image with the program's own writer, as its firmware tool does.</summary>
        private static string WriteImage(string dir, string fwVersion)
        {
            // The definition file only has to exist with some content; nothing here reads it back.
            string def = Path.Combine(dir, "image.def");
            File.WriteAllText(def, "definition");
            string image = Path.Combine(dir, "image." + FWImageFile.FILE_EXT);
            // Constructing FWImageFile with these arguments writes the image file to the given
            // path. The object itself is dropped and callers reopen the file by path. The version
            // argument "2" is read back later as the integer 2.
            new FWImageFile(image, WriteHex(dir), def, "Test image", new DeviceInformationModel("APEX-PDM", "APEX", "2", fwVersion, ""));
            return image;
        }

        // ── Jobs ─────────────────────────────────────────────────────────────

        [Fact]
        public void HexImageSplitsIntoRegionsAndItsImageFileReadsBack()
        {
            // Reopens the written image with the single-path constructor, so the assertions cover
            // both writing and parsing.
            string dir = NewTempDir();
            var image = new FWImageFile(WriteImage(dir, "1.3"));

            Assert.Equal(("APEX-PDM", "APEX", 2, "1.3"),
                (image.FWInformation.ProductName, image.FWInformation.ModelName, image.FWInformation.Version, image.FWInformation.FWVersion));
            // The merged 48-byte block at the lower address comes first. Last marks the final
            // region, and each region's Crc must equal FWImageRegion.ComputeCrc over its data.
            var regions = image.FirmwareData.Regions;
            Assert.Equal(2, regions.Count);
            Assert.Equal(0x08004000UL, regions[0].StartAddress);
            Assert.Equal(CodeBytes, regions[0].data);
            Assert.Equal(0x08010000UL, regions[1].StartAddress);
            Assert.Equal(TableBytes, regions[1].data);
            Assert.True(regions[1].Last);
            Assert.Equal(FWImageRegion.ComputeCrc(CodeBytes), regions[0].Crc);
            // Size counts data bytes only, 48 + 16 = 64, not the address range spanned between the
            // two regions.
            Assert.Equal(64, image.FirmwareData.Size);
        }

        /// <summary>A PDM channel that records what the program sends and lets the test answer.</summary>
        private sealed class RecordingChannel : IDeviceChannel
        {
            /// <summary>
            /// Every frame the program sends is appended here in order, so a test reads the reply
            /// to its last request as Sent.Last().
            /// </summary>
            public readonly List<MessageFrame> Sent = new List<MessageFrame>();
            public bool Disconnected;
            public event EventHandler<DeviceStatus> DeviceStatusChanged;
            public event EventHandler<MessageFrame> MessageFrameSent;
            public event EventHandler<MessageFrame> MessageFrameReceived;
            /// <summary>
            /// The event is raised synchronously on the calling thread, so subscribed handlers run
            /// before Receive returns.
            /// </summary>
            public void Receive(MessageFrame frame) => MessageFrameReceived?.Invoke(this, frame);
            public DeviceStatus DeviceStatus => default;
            public string DeviceId { get; set; } = "test";
            public int SentMessageCount { get; set; }
            public int ReceivedMessageCount { get; set; }
            public void Connect() { }
            public void Disconnect() => Disconnected = true;
            public void StopReconnect() { }
            public void Open() { }
            public void Close() { }
            public void Initialize(CancellationTokenSource cancellationTokenSource) { }
            /// <summary>
            /// The stream and entity members throw NotSupportedException, so a path that used them
            /// instead of SendMessage would fail the test rather than block.
            /// </summary>
            public void Write(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<byte> ReadByteAsync(CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<Tuple<ushort, MessageFrame>> ReadMessageAsync(CancellationToken cancellationToken) => throw new NotSupportedException();
            public void EnableTimeout() { }
            public void DisableTimeout() { }
            public EntityMessageResponse SendEntity(EntityMessageRequest request) => throw new NotSupportedException();
            public EntityMessageResponse SendEntity(EntityMessageRequest request, CancellationTokenSource cancellationTokenSource) => throw new NotSupportedException();
            public List<MessageFrameWrapper> SendEntities(List<EntityMessageRequest> requests) => throw new NotSupportedException();
            public List<MessageFrameWrapper> SendEntities(List<EntityMessageRequest> requests, CancellationTokenSource cancellationTokenSource) => throw new NotSupportedException();
            /// <summary>
            /// The one-argument form supplies a fresh CancellationTokenSource. Both forms only
            /// record the frame and wrap it.
            /// </summary>
            public MessageFrameWrapper SendMessage(MessageFrame message) => SendMessage(message, new CancellationTokenSource());
            public MessageFrameWrapper SendMessage(MessageFrame frame, CancellationTokenSource cancellationTokenSource)
            {
                Sent.Add(frame);
                return new MessageFrameWrapper(frame, cancellationTokenSource);
            }
            /// <summary>
            /// Each frame in the list goes through the one-argument SendMessage, so each one is
            /// recorded.
            /// </summary>
            public List<MessageFrameWrapper> SendMessages(List<MessageFrame> message) => message.Select(SendMessage).ToList();
            public List<MessageFrameWrapper> SendMessages(List<MessageFrame> frames, CancellationTokenSource cancellationTokenSource) => frames.Select(SendMessage).ToList();
        }

        /// <summary>
        /// Stands in for the firmware update window. Setters and events discard everything,
        /// UpdateProgress keeps only the latest progress and total, ContinueOnWarning always
        /// answers true, and CloseView just sets Closed for the test to check.
        /// </summary>
        private sealed class TestView : IFirmwareUpdateView
        {
            public DeviceInformationModel CurrentModelInformation { set { } }
            public DeviceInformationModel TargetModelInformation { set { } }
            public FirmwareUpdateCompatibilityReport CompatibilityReport { set { } }
            public string FilePath { set { } }
            /// <summary>
            /// The dialog runs on a dispatcher over a plain SynchronizationContext. The success box
            /// it shows is closed by the timer in the protocol test.
            /// </summary>
            public MessageBoxDialog MessageBoxDialog { get; } = new MessageBoxDialog(new TaskDispatcher(new SynchronizationContext(), 100));
            public event EventHandler<string> LoadFile { add { } remove { } }
            public event EventHandler Start { add { } remove { } }
            public event EventHandler Disposed { add { } remove { } }
            public int LastProgress, Total;
            public bool Closed;
            public void UpdateProgress(string message, int progress, int total) { LastProgress = progress; Total = total; }
            public bool ContinueOnWarning() => true;
            public void CloseView() => Closed = true;
        }

        /// <summary>
        /// The device asks for each region's info and then its data in chunks; the handler answers
        /// from the image, and the device's status report ends the update.
        /// </summary>
        [Fact]
        public void FirmwareRegionsReachTheDeviceThroughTheProtocolHandler()
        {
            var image = new FWImageFile(WriteImage(NewTempDir(), "1.3"));
            var channel = new RecordingChannel();
            var protocol = PDMApplicationCoordinator.Instance.CommService.ProtocolService;
            // The protocol service's DeviceChannel property is non-public, so it is swapped
            // through reflection. The service is a single process-wide instance, so the previous
            // channel is kept and restored in finally.
            var field = typeof(ProtocolService).GetProperty("DeviceChannel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var previous = field.GetValue(protocol);
            field.SetValue(protocol, channel);
            // MessageFrameReceivedForward is the service's private handler for incoming frames.
            // Hooking a wrapper that calls it to the channel's event makes frames raised by
            // channel.Receive reach the update handler.
            var forward = typeof(ProtocolService).GetMethod("MessageFrameReceivedForward", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            EventHandler<MessageFrame> forwardHandler = (s, f) => forward.Invoke(protocol, new object[] { s, f });
            channel.MessageFrameReceived += forwardHandler;
            var view = new TestView();
            // The image is set before StartFirmwareUpdate because the handler answers every region
            // request from it.
            var handler = new FirmwareUpdateProtocolMessageHandler(view) { FWImageFile = image };
            // The success message box shows on the dispatcher's thread and is closed as soon as it shows.
            using var closer = new System.Threading.Timer(_ =>
            {
                // The timer starts stopped (due time Timeout.Infinite) and is armed with Change
                // only just before the success report. Each tick snapshots the open forms with
                // ToList and asks each message box form to close itself on its own thread through
                // BeginInvoke. An InvalidOperationException in a tick is ignored, and the next
                // tick 200 ms later tries again.
                try { foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList()) f.BeginInvoke(new Action(f.Close)); }
                catch (InvalidOperationException) { }
            }, null, Timeout.Infinite, 200);
            try
            {
                handler.StartFirmwareUpdate();
                // Single checks both the type and that exactly one frame, the start request, went
                // out before any request arrived from the device side.
                Assert.IsType<StartFWUpdateRequest>(channel.Sent.Single());

                var received = new Dictionary<int, List<byte>>();
                for (int r = 0; r < image.FirmwareData.Regions.Count; r++)
                {
                    // The region info request's payload is just the region index as one byte.
                    channel.Receive(new RegionInfoGetRequest(new[] { (byte)r }));
                    var info = Assert.IsType<RegionInfoGetResponse>(channel.Sent.Last());
                    int length = image.FirmwareData.Regions[r].data.Length;
                    received[r] = new List<byte>();
                    // Data is pulled in 20-byte chunks. Region 0 (48 bytes) takes offsets 0, 20
                    // and 40 with lengths 20, 20 and 8, and region 1 (16 bytes) takes a single
                    // chunk of 16, so a short last chunk is covered.
                    for (uint offset = 0; offset < length; offset += 20)
                    {
                        uint chunk = (uint)Math.Min(20, length - offset);
                        // The payload is the region index byte, then the offset and length as
                        // 4-byte unsigned values in the machine's byte order, 9 bytes in all.
                        channel.Receive(new RegionDataGetRequest(new[] { (byte)r }.Concat(BitConverter.GetBytes(offset)).Concat(BitConverter.GetBytes(chunk)).ToArray()));
                        // The reply header is 1 + 1 + 4 + 4 = 10 bytes, which is what Skip(10)
                        // removes.
                        var data = Assert.IsType<RegionDataGetResponse>(channel.Sent.Last());
                        // Status, region index, offset and length come before the data.
                        received[r].AddRange(data.Payload.Skip(10));
                    }
                }
                // A request past the region's end gets no answer.
                int sentBefore = channel.Sent.Count;
                // Region 1 holds 16 bytes, and offset 8 with length 16 would end at 24, past its
                // end. Comparing Sent.Count before and after proves the handler sent nothing.
                channel.Receive(new RegionDataGetRequest(new byte[] { 1 }.Concat(BitConverter.GetBytes(8u)).Concat(BitConverter.GetBytes(16u)).ToArray()));
                Assert.Equal(sentBefore, channel.Sent.Count);

                Assert.Equal(CodeBytes, received[0]);
                Assert.Equal(TableBytes, received[1]);
                // The progress figures reach 64 of 64, the combined 48 + 16 data bytes, once the
                // last chunk has been served.
                Assert.Equal((64, 64), (view.LastProgress, view.Total));

                // Arms the closer now, because the success report makes the handler show a message
                // box that would otherwise stay open.
                closer.Change(200, 200);
                // A Success status report ends the update: the handler closes the view and
                // disconnects the channel.
                channel.Receive(new StatusReportResponse(MessageStatus.Success));
                Assert.True(view.Closed);
                Assert.True(channel.Disconnected);
            }
            finally
            {
                // Cleanup runs even on failure: it disposes the handler, unhooks the forwarder and
                // puts back the service's previous channel, so later tests find the service as it
                // was.
                handler.Dispose();
                channel.MessageFrameReceived -= forwardHandler;
                field.SetValue(protocol, previous);
            }
        }

        // ── A loopback HTTP server standing in for the vendor's web services ──

        private sealed class LoopbackSite : IDisposable
        {
            /// <summary>
            /// Requests are matched by exact URL path. HeadOnly is checked before Files, and CutOff
            /// only has an effect on paths that are also in Files.
            /// </summary>
            private readonly HttpListener _listener = new HttpListener();
            public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
            /// <summary>Paths that answer a HEAD but fail a GET with 503, as an overloaded server may.</summary>
            public readonly HashSet<string> HeadOnly = new HashSet<string>();
            /// <summary>Paths whose body breaks off halfway, as a dropped connection does.</summary>
            public readonly HashSet<string> CutOff = new HashSet<string>();
            public string BaseUrl { get; }

            public LoopbackSite()
            {
                // Binding a TcpListener to port 0 lets the OS pick a free port, read back from
                // LocalEndpoint. The probe is then stopped so HttpListener can take that port on
                // 127.0.0.1.
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                BaseUrl = $"http://127.0.0.1:{port}/";
                _listener.Prefixes.Add(BaseUrl);
                _listener.Start();
                // Serve runs on the thread pool for the listener's lifetime and handles requests
                // one at a time in arrival order.
                Task.Run(Serve);
            }

            private async Task Serve()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // Once Dispose closes the listener, GetContextAsync throws and the loop
                    // returns; this is how the server stops.
                    try { ctx = await _listener.GetContextAsync(); } catch { return; }
                    if (HeadOnly.Contains(ctx.Request.Url.AbsolutePath))
                    {
                        // A HEAD gets the default 200 with an empty body, and any other method on
                        // a HeadOnly path gets 503.
                        if (ctx.Request.HttpMethod != "HEAD") ctx.Response.StatusCode = 503;
                    }
                    else if (Files.TryGetValue(ctx.Request.Url.AbsolutePath, out var body))
                    {
                        // For every path in Files, Content-Length is the full body size, so on a
                        // CutOff path the client expects more bytes than it receives.
                        ctx.Response.ContentLength64 = body.Length;
                        if (CutOff.Contains(ctx.Request.Url.AbsolutePath))
                        {
                            // Only the first half is written, for example 100000 of 200000 bytes,
                            // and then Abort drops the connection. continue skips the Close below
                            // because the response is already aborted.
                            ctx.Response.OutputStream.Write(body, 0, body.Length / 2);
                            ctx.Response.Abort();
                            continue;
                        }
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    else ctx.Response.StatusCode = 404;
                    // Close sends the status and whatever body was written, finishing the
                    // response.
                    ctx.Response.Close();
                }
            }

            /// <summary>
            /// Closing the listener also ends the Serve loop.
            /// </summary>
            public void Dispose() => _listener.Close();
        }

        /// <summary>
        /// Lists a beta 2.1.0 above the stable 2.0.0 and an older 1.10.0. Every downloadUrl points
        /// back at this site's /downloads path, so installers can be served locally.
        /// </summary>
        private static string UpdateManifest(string baseUrl) => $@"{{
  ""minimumVersion"": ""1.0.0"",
  ""releases"": [
    {{ ""version"": ""2.1.0"", ""date"": ""2026-11-20T00:00:00Z"", ""downloadUrl"": ""{baseUrl}downloads/ApexPDMSetup-v2.1.0.exe"", ""releaseNotes"": [""beta""], ""isBeta"": true }},
    {{ ""version"": ""2.0.0"", ""date"": ""2026-10-01T00:00:00Z"", ""downloadUrl"": ""{baseUrl}downloads/ApexPDMSetup-v2.0.0.exe"", ""releaseNotes"": [""stable""], ""isBeta"": false }},
    {{ ""version"": ""1.10.0"", ""date"": ""2026-09-01T00:00:00Z"", ""downloadUrl"": ""{baseUrl}downloads/ApexPDMSetup-v1.10.0.exe"", ""releaseNotes"": [], ""isBeta"": false }}
  ]
}}";

        [Fact]
        public async Task UpdateCheckOffersTheNewestStableReleaseAndDownloadsItsInstaller()
        {
            using var site = new LoopbackSite();
            site.Files["/updates/pdm/manifest.json"] = System.Text.Encoding.UTF8.GetBytes(UpdateManifest(site.BaseUrl));
            byte[] installer = Enumerable.Range(0, 20000).Select(i => (byte)i).ToArray();
            site.Files["/downloads/ApexPDMSetup-v2.0.0.exe"] = installer;
            string manifestUrl = site.BaseUrl + "updates/pdm/manifest.json";

            // With the app at 1.9.0 the newest release offered is 2.0.0, because 2.1.0 is marked
            // isBeta and is passed over. AvailableReleases still lists all three entries in
            // manifest order, beta included.
            var older = await new UpdateCoordinator(() => "1.9.0", manifestUrl).CheckForUpdatesAsync();
            Assert.True(older.UpdateAvailable);
            Assert.Equal("2.0.0", older.LatestRelease.Version);
            Assert.Equal(new[] { "2.1.0", "2.0.0", "1.10.0" }, older.AvailableReleases.Select(r => r.Version));

            // Equal versions give no update, so only a strictly newer stable release counts.
            var equal = await new UpdateCoordinator(() => "2.0.0", manifestUrl).CheckForUpdatesAsync();
            Assert.False(equal.UpdateAvailable);

            string saveTo = Path.Combine(NewTempDir(), "setup.exe");
            // The installer is fetched from LatestRelease.DownloadUrl, which also checks that the
            // manifest's URL was carried into the result. The saved file is compared byte for
            // byte.
            await new UpdateHttpService("1.9.0").DownloadInstallerAsync(older.LatestRelease.DownloadUrl, saveTo);
            Assert.Equal(installer, File.ReadAllBytes(saveTo));
        }

        /// <summary>
        /// The boot-page check at start (Program.Main calls SplashForm.ShowIfNeeded): the site answers
        /// the HEAD probe but the page's GET fails; start-up goes on without notices.
        /// </summary>
        [Fact]
        public void StartupBootPageCheckGoesOnWhenThePageCannotBeFetched()
        {
            using var site = new LoopbackSite();
            site.HeadOnly.Add("/pdm-boot/");
            // The assembly's generated Settings class is reached through reflection via its static
            // Default property. Settings are process-wide, so the old SplashBootPageUrl is kept
            // and restored in finally.
            var settings = (SettingsBase)typeof(FWImageFile).Assembly.GetType("EVLAZA.Properties.Settings")
                .GetProperty("Default").GetValue(null);
            var previous = settings["SplashBootPageUrl"];
            settings["SplashBootPageUrl"] = site.BaseUrl + "pdm-boot/";
            try
            {
                // Record.Exception returns null when the call throws nothing. global::Xunit is
                // spelled out because Record is also the name of this class's hex helper.
                Assert.Null(global::Xunit.Record.Exception(() => EVLAZA.UI.SplashForm.ShowIfNeeded()));
            }
            finally { settings["SplashBootPageUrl"] = previous; }
        }

        /// <summary>
        /// Writes straight into the shared settings object, so FirmwareUpdateCoordinator instances
        /// created afterwards in this process use this manifest URL.
        /// </summary>
        private static void SetFirmwareManifestUrl(string url)
        {
            var settings = (SettingsBase)typeof(FWImageFile).Assembly.GetType("EVLAZA.Properties.Settings")
                .GetProperty("Default").GetValue(null);
            settings["FirmwareManifestUrl"] = url;
        }

        /// <summary>
        /// Each version becomes a release for the test product and model whose downloadUrl ends in
        /// the same file name the cache uses on disk. With no versions, the releases array is
        /// empty.
        /// </summary>
        private static string FirmwareManifest(string baseUrl, params string[] versions) =>
            "{ \"releases\": [" + string.Join(",", versions.Select(v =>
                $@"{{ ""version"": ""{v}"", ""date"": ""2026-08-15T00:00:00Z"", ""downloadUrl"": ""{baseUrl}firmware/TEST-PDM_T_v{v}.mefw"", ""productName"": ""TEST-PDM"", ""modelName"": ""T"", ""releaseNotes"": [""notes {v}""], ""isBeta"": false }}")) + "] }";

        [Fact]
        public async Task FirmwareCacheSyncDownloadsEachReleaseOnceAndOffersTheNewest()
        {
            using var site = new LoopbackSite();
            site.Files["/firmware-manifest.json"] = System.Text.Encoding.UTF8.GetBytes(FirmwareManifest(site.BaseUrl, "1.1", "1.2"));
            site.Files["/firmware/TEST-PDM_T_v1.1.mefw"] = new byte[] { 1, 1 };
            site.Files["/firmware/TEST-PDM_T_v1.2.mefw"] = new byte[] { 1, 2 };
            SetFirmwareManifestUrl(site.BaseUrl + "firmware-manifest.json");
            // Images are cached under product and model subfolders. The file is deleted first so
            // the first sync must download it, even if a previous run left it there.
            string cached = Path.Combine(Defaults.FIRMWARE_CACHE_FOLDER_PATH, "TEST-PDM", "T", "TEST-PDM_T_v1.2.mefw");
            if (File.Exists(cached)) File.Delete(cached);

            var coordinator = new FirmwareUpdateCoordinator();
            var downloaded = await coordinator.SyncFirmwareCacheAsync();
            // Contains is used rather than an exact list, because only the 1.2 file was cleared
            // and whether 1.1 gets downloaded depends on what the cache already holds.
            Assert.Contains(downloaded, r => r.Version == "1.2");
            Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(cached));
            // A second sync finds every release already on disk and returns an empty list.
            Assert.Empty(await coordinator.SyncFirmwareCacheAsync());

            // A device on 1.1 is offered 1.2, and the result points at the file the sync just
            // stored.
            var check = coordinator.CheckDeviceFirmware(new DeviceInformationModel("TEST-PDM", "T", "2", "1.1", ""));
            Assert.True(check.UpdateAvailable);
            Assert.Equal("1.2", check.LatestRelease.Version);
            Assert.Equal(cached, check.CachedFilePath);
        }

        /// <summary>
        /// Prepares the cache without any server. It writes the manifest JSON as
        /// firmware-manifest.json at the cache root and a one-byte file for each named image under
        /// the product and model folder, then checks a device reporting deviceVersion.
        /// </summary>
        private static FirmwareUpdateCoordinator.FirmwareCheckResult CheckCachedFirmware(string deviceVersion, string manifestJson, params string[] cachedImages)
        {
            string folder = Path.Combine(Defaults.FIRMWARE_CACHE_FOLDER_PATH, "TEST-PDM", "T");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(Defaults.FIRMWARE_CACHE_FOLDER_PATH, "firmware-manifest.json"), manifestJson);
            foreach (string image in cachedImages) File.WriteAllBytes(Path.Combine(folder, image), new byte[] { 1 });
            return new FirmwareUpdateCoordinator().CheckDeviceFirmware(new DeviceInformationModel("TEST-PDM", "T", "2", deviceVersion, ""));
        }

        [Fact]
        public void FirmwareCheckOffersNothingWhenTheManifestWritesTheDevicesReleaseWithABuildPart()
        {
            // The device reports 1.2 and the manifest lists 1.2.0. No update is offered, so the
            // two compare as the same release despite the extra part.
            var check = CheckCachedFirmware("1.2", FirmwareManifest("http://127.0.0.1/", "1.2.0"), "TEST-PDM_T_v1.2.0.mefw");
            Assert.False(check.UpdateAvailable);
        }

        [Fact]
        public void FirmwareCheckSkipsANewerReleaseWithNoDownloadUrl()
        {
            // Replace swaps the closing "] }" for one more release, 1.3, that has no downloadUrl.
            // Even though 1.3 is newer than 1.2, the check still picks 1.2.
            string manifest = FirmwareManifest("http://127.0.0.1/", "1.2").Replace("] }",
                @", { ""version"": ""1.3"", ""productName"": ""TEST-PDM"", ""modelName"": ""T"" } ] }");
            var check = CheckCachedFirmware("1.1", manifest, "TEST-PDM_T_v1.2.mefw");
            Assert.Equal("1.2", check.LatestRelease.Version);
        }

        [Fact]
        public async Task FirmwareCacheSyncKeepsNoImageWhoseDownloadBrokeOff()
        {
            using var site = new LoopbackSite();
            site.Files["/firmware-manifest.json"] = System.Text.Encoding.UTF8.GetBytes(FirmwareManifest(site.BaseUrl, "1.4"));
            // 200000 zero bytes, of which the site sends the first 100000 before aborting.
            site.Files["/firmware/TEST-PDM_T_v1.4.mefw"] = new byte[200000];
            site.CutOff.Add("/firmware/TEST-PDM_T_v1.4.mefw");
            SetFirmwareManifestUrl(site.BaseUrl + "firmware-manifest.json");
            string cached = Path.Combine(Defaults.FIRMWARE_CACHE_FOLDER_PATH, "TEST-PDM", "T", "TEST-PDM_T_v1.4.mefw");
            if (File.Exists(cached)) File.Delete(cached);

            // ThrowsAnyAsync accepts any exception type. The assertion after it requires that no
            // partial file is left at the cache path.
            await Assert.ThrowsAnyAsync<Exception>(() => new FirmwareUpdateCoordinator().SyncFirmwareCacheAsync());
            Assert.False(File.Exists(cached));
        }

        // ── Rules ────────────────────────────────────────────────────────────

        [Fact]
        public void HexRecordsAreCheckedAndAddressedByType()
        {
            string dir = NewTempDir();
            string bad = Path.Combine(dir, "bad.hex");
            // The record's bytes are 04 00 10 00 01 02 03 04, summing to 0x1E, so its correct
            // checksum is E2. Overwriting the last two digits with 00 breaks it, and FWImage must
            // throw InvalidDataException with "Checksum" in the message.
            string good = Record(0x0010, 0, 1, 2, 3, 4);
            File.WriteAllLines(bad, new[] { good.Substring(0, good.Length - 2) + "00", Record(0, 1) });
            var error = Assert.Throws<InvalidDataException>(() => new FWImage(bad));
            Assert.Contains("Checksum", error.Message);

            // An extended segment address (type 02) shifts by 4 bits, a linear one (04) by 16.
            string segmented = Path.Combine(dir, "segment.hex");
            // The type 02 value 0x1000 shifted left 4 bits gives base 0x10000, and adding the
            // record offset 0x0010 gives 0x10010.
            File.WriteAllLines(segmented, new[] { Record(0, 2, 0x10, 0x00), Record(0x0010, 0, 9, 8), Record(0, 1) });
            Assert.Equal(0x10010UL, new FWImage(segmented).Regions.Single().StartAddress);

            // Records that do not touch stay apart; ones that touch merge whichever comes first.
            string gaps = Path.Combine(dir, "gaps.hex");
            // The record at 0x0102 comes first. The one at 0x0100 is two bytes long and ends
            // exactly where 0x0102 starts, so they merge into one region at 0x100 holding 1, 2, 3,
            // 4. 0x0200 is past that region's end at 0x104 and stays separate.
            File.WriteAllLines(gaps, new[] { Record(0x0102, 0, 3, 4), Record(0x0100, 0, 1, 2), Record(0x0200, 0, 7), Record(0, 1) });
            var regions = new FWImage(gaps).Regions;
            Assert.Equal(new ulong[] { 0x100, 0x200 }, regions.Select(r => r.StartAddress));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, regions[0].data);
        }

        [Fact]
        public void CompatibilityReportFailsOtherProductsAndWarnsOtherDefinitions()
        {
            // The device side of every comparison below; each case changes one field of the image
            // information against it.
            var device = new DeviceInformationModel("APEX-PDM", "APEX", "2", "1.1", "");
            FirmwareUpdateCompatibilityReport Report(DeviceInformationModel image, bool ignoreChecks = false) =>
                FirmwareUpdateCompatibilityReport.GetCompatibilityReport(image, device, ignoreChecks);

            // Same product, model and version with a newer firmware version passes.
            Assert.True(Report(new DeviceInformationModel("APEX-PDM", "APEX", "2", "1.3", "")).isSuccessful());
            // A different product fails, and a different model with ignoreChecks set yields only
            // WARNING_EXPERT_MODE. A different version ("3" against "2") warns, a null image
            // fails, and a null device gives FAIL_NO_ECU instead.
            Assert.Equal(FirmwareUpdateCompatibilityReport.ComatibilityStatus.FAIL, Report(new DeviceInformationModel("OTHER", "APEX", "2", "1.3", "")).Status);
            Assert.Equal(FirmwareUpdateCompatibilityReport.ComatibilityStatus.WARNING_EXPERT_MODE, Report(new DeviceInformationModel("APEX-PDM", "MINI", "2", "1.3", ""), ignoreChecks: true).Status);
            Assert.Equal(FirmwareUpdateCompatibilityReport.ComatibilityStatus.WARNING, Report(new DeviceInformationModel("APEX-PDM", "APEX", "3", "1.3", "")).Status);
            Assert.Equal(FirmwareUpdateCompatibilityReport.ComatibilityStatus.FAIL, Report(null).Status);
            Assert.Equal(FirmwareUpdateCompatibilityReport.ComatibilityStatus.FAIL_NO_ECU,
                FirmwareUpdateCompatibilityReport.GetCompatibilityReport(device, null, false).Status);
        }

        [Fact]
        public void FirmwareVersionsOrderReleaseCandidatesBelowTheRelease()
        {
            // The minimum is 1.0-RC5.
            Assert.True(FirmwareUpdateCoordinator.IsDeviceFirmwareBelowMinimum("1.0-RC4"));
            // A version equal to the minimum is not below it.
            Assert.False(FirmwareUpdateCoordinator.IsDeviceFirmwareBelowMinimum("1.0-RC5"));
            // RC10 is above RC5, so release-candidate numbers compare as numbers; as text, "RC10"
            // would sort before "RC5".
            Assert.False(FirmwareUpdateCoordinator.IsDeviceFirmwareBelowMinimum("1.0-RC10"));
            // Extra dash-separated text after RC5 does not pull the version below RC5.
            Assert.False(FirmwareUpdateCoordinator.IsDeviceFirmwareBelowMinimum("1.0-RC5-3-g8f980bf"));
            // The plain release 1.0 ranks above its release candidates.
            Assert.False(FirmwareUpdateCoordinator.IsDeviceFirmwareBelowMinimum("1.0"));
            Assert.True(FirmwareUpdateCoordinator.IsDeviceFirmwareBelowMinimum("0.9"));
            // Unreadable versions are not held back.
            Assert.False(FirmwareUpdateCoordinator.IsDeviceFirmwareBelowMinimum("v1"));

        }

        [Fact]
        public async Task AManifestThatFailsToParseGivesNoUpdate()
        {
            using var site = new LoopbackSite();
            site.Files["/manifest.json"] = System.Text.Encoding.UTF8.GetBytes("{ \"releases\": [ { \"version\": ");
            // The body breaks off mid-object, so deserializing fails. ThrowsAnyAsync also accepts
            // subclasses of JsonException, whereas the ThrowsAsync below demands exactly
            // HttpRequestException for the site's 404.
            await Assert.ThrowsAnyAsync<System.Text.Json.JsonException>(
                () => new UpdateCoordinator(() => "1.9.0", site.BaseUrl + "manifest.json").CheckForUpdatesAsync());

            // A missing manifest is an HTTP error, not an empty update list.
            await Assert.ThrowsAsync<System.Net.Http.HttpRequestException>(
                () => new UpdateCoordinator(() => "1.9.0", site.BaseUrl + "missing.json").CheckForUpdatesAsync());

            // An unknown running version skips the check without asking the server.
            var unknown = await new UpdateCoordinator(() => "Unknown", site.BaseUrl + "missing.json").CheckForUpdatesAsync();
            // The URL points at a path the site answers with 404, so a request would have thrown
            // HttpRequestException as shown above; getting a result proves none was made.
            Assert.False(unknown.UpdateAvailable);
        }
    }
}
