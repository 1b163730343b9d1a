// Trial client for the PDM device stand-in (stubs/PdmDevice): plays the program's side of the link.
// It builds requests with the program's own Comms message classes (MessageFrame.ToArray writes the
// frames), opens the port with Mono's SerialPort as SerialPortDeviceChannel does (run it with
// LD_PRELOAD=stubs/ptyfix/libptyfix.so), decodes the answers with the program's response classes
// and checks them. Usage: mono PdmClient.exe /dev/ttyUSB<N>
using System.Collections.Concurrent;
using System.IO.Ports;
using EVLAZA.Comms.Messages;
using EVLAZA.Comms.Messages.DataLog;
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Status;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.FirmwareUpdate;
using EVLAZA.Comms.Messages.Modules;
using EVLAZA.Comms.Messages.Reporting;
using EVLAZA.Comms.Messages.Sys;
using EVLAZA.Models.Firmware;

namespace PdmClient
{
    /// <summary>A frame as the device sent it, with the bytes after the header.</summary>
    class RawFrame : MessageFrame
    {
        public RawFrame(byte type, byte cls, byte cmd, byte[] payload)
            : base(type, FindClass(cls), FindCommand(cls, cmd), payload) { }
        static MessageClass FindClass(byte b) => (MessageClass)b;
        static MessageCommand FindCommand(byte cls, byte cmd) => cls switch
        {
            0 => (ReportingCommand)cmd, 2 => (ModulesCommand)cmd, 4 => (SysCommand)cmd,
            5 => (FirmwareUpdateCommand)cmd, 6 => (DataLogCommand)cmd, _ => null
        };
    }

    /// <summary>Laid out as SetPDMObjRequest: id, object type, uint16 size, the serialized object.</summary>
    class SetObject : EntityMessageRequest
    {
        public SetObject(ushort id, byte type, byte[] record) : base(MessageType.REQ, MessageClass.Modules, ModulesCommand.SetModule, id)
        {
            Payload.Add(type); Payload.AddRange(BitConverter.GetBytes((ushort)record.Length)); Payload.AddRange(record);
        }
    }

    /// <summary>Laid out as EditPDMObjRequest: id, data type, uint16 size, the partial record.</summary>
    class EditObject : EntityMessageRequest
    {
        public EditObject(ushort id, byte dataType, byte[] part) : base(MessageType.REQ, MessageClass.Modules, ModulesCommand.EditModule, id)
        {
            Payload.Add(dataType); Payload.AddRange(BitConverter.GetBytes((ushort)part.Length)); Payload.AddRange(part);
        }
    }

    /// <summary>Laid out as StartFWUpdateRequest: region count, 8 zero bytes, product, model, version.</summary>
    class StartUpdate : MessageRequest
    {
        public StartUpdate(int regions, string product, string model, string version)
            : base(MessageType.REQ, MessageClass.FirmwareUpdate, FirmwareUpdateCommand.StartFirmwareUpdate)
        {
            Payload.Add((byte)regions); Payload.AddRange(new byte[8]);
            foreach (var s in new[] { product, model, version }) { Payload.Add((byte)s.Length); Payload.AddRange(System.Text.Encoding.ASCII.GetBytes(s)); }
        }
    }

    /// <summary>Laid out as GetLogRegionRequest: log index, uint32 first entry, uint32 count
    /// (src's file also holds the response, which needs LogModel, so it is not linked here).</summary>
    class LogRegionRequest : MessageRequest
    {
        public LogRegionRequest(byte idx, uint start, uint count) : base(MessageType.REQ, MessageClass.DataLog, DataLogCommand.GetLogRegion)
        {
            Payload.Add(idx); Payload.AddRange(BitConverter.GetBytes(start)); Payload.AddRange(BitConverter.GetBytes(count));
        }
    }

    static class Program
    {
        static SerialPort port;
        static readonly BlockingCollection<RawFrame> received = new BlockingCollection<RawFrame>();
        static int failures;

        static void Check(bool ok, string what)
        {
            Console.WriteLine((ok ? "ok   " : "FAIL ") + what);
            if (!ok) failures++;
        }

        static int Main(string[] args)
        {
            port = new SerialPort(args[0], 230400) { ReadTimeout = 350, WriteTimeout = 500 };
            port.Open();
            port.DiscardInBuffer();
            new Thread(ReadLoop) { IsBackground = true }.Start();

            // Identification, as the port scan and Initialize ask.
            var info = Ask<GetPDMInfoResponse>(new GetPDMInfoRequest());
            Check(info != null && info.productName == "APEX-PDM" && int.TryParse(info.version, out _), $"GetPDMInfo: {info?.productName} {info?.modelName} def {info?.version} fw {info?.PDMFwVersion} uuid {info?.UUID} hash {info?.Hash:X4} modules {info?.numModules}");
            var list = Ask<GetDataEntityListResponse>(new GetDataEntityListRequest(ObjectType.Module));
            Check(list != null && list.NumDataEntities == 0, $"blank device lists {list?.NumDataEntities} modules");

            // Clock.
            var rtc = Ask<SetRTCResponse>(new SetRTCRequest(1, 2, 2025, 10, 30));
            var report = Ask<SendReportResponse>(new SendReportRequest(new List<int> { 2 * 100 + 1000 + 4, 2 * 100 + 1000 + 3 }));
            Check(rtc?.Status == MessageStatus.Success && report?.reportedEntities[0] == 10225f && Math.Abs(report.reportedEntities[1] - 37800) < 5, $"SetRTC 01/02/2025 10:30 -> RTC date {report?.reportedEntities[0]}, time {report?.reportedEntities[1]}");
            var badRtc = Ask<SetRTCResponse>(new SetRTCRequest(31, 2, 2025, 10, 30));
            Check(badRtc?.Status == MessageStatus.Failure, "SetRTC 31/02 answers Failure");

            // Send two objects: a Constant (id 11, value 3.5) and the on-board data logger (id 2)
            // logging the constant's output and the supply voltage at 10 Hz while the constant is non-zero.
            ushort constLink = (ushort)(11 * 100 + 1000), supplyLink = 1 * 100 + 1000;
            var constant = Record(11, 21, "Const1", w => { w.Write((byte)1); w.Write((byte)1); w.Write((byte)0); w.Write(3.5f); w.Write(constLink); });
            var logger = Record(2, 31, "Logger", w =>
            {
                w.Write((byte)1); w.Write((byte)0); w.Write((byte)0); w.Write(10f);
                w.Write((byte)1); w.Write(constLink); w.Write((byte)10); w.Write((byte)2); w.Write(constLink); w.Write(supplyLink);
            });
            var set1 = Ask<SetPDMObjResponse>(new SetObject(11, 21, constant));
            var set2 = Ask<SetPDMObjResponse>(new SetObject(2, 31, logger));
            Check(set1?.Status == MessageStatus.Success && set2?.Status == MessageStatus.Success && set2.uTaskerBytesUsed > 0, $"SetPDMObj x2: uTasker {set2?.uTaskerBytesUsed} B, malloc {set2?.MallocBytesUsed} B");
            list = Ask<GetDataEntityListResponse>(new GetDataEntityListRequest(ObjectType.Module));
            Check(list != null && list.Ids.SequenceEqual(new ushort[] { 2, 11 }), $"entity list now {string.Join(",", list?.Ids ?? new ushort[0])}");
            var get = Ask<GetPDMObjResponse>(new GetPDMObjRequest(11));
            Check(get != null && get.Id == 11 && get.SerializedModule.SequenceEqual(constant), $"GetPDMObj 11 returns the {get?.SerializedModule.Length} bytes sent, type byte {get?.SerializedModule[9]}");
            var wrongType = Ask<SetPDMObjResponse>(new SetObject(12, 4, Record(12, 21, "Const2", w => { w.Write((byte)0); w.Write((byte)0); w.Write((byte)0); })));
            Check(wrongType?.Status == MessageStatus.Failure, "SetPDMObj whose type byte differs from its record answers Failure");
            var missing = Ask<GetPDMObjResponse>(new GetPDMObjRequest(99));
            Check(missing != null && missing.Status == MessageStatus.Failure, "GetPDMObj 99 (not held) answers Failure");

            // Values reported from what the device holds.
            report = Ask<SendReportResponse>(new SendReportRequest(new List<int> { constLink, supplyLink, 1 * 100 + 1000 + 7 }));
            float supplyV = report?.reportedEntities[1] ?? -1;
            Check(report != null && report.reportedEntities[0] == 3.5f && supplyV > 0, $"SendReport: {string.Join(", ", report?.reportedEntities ?? new List<float>())}");

            // Partial edit of the constant's config, then its reported value follows.
            var part = new List<byte> { 1 }; part.AddRange(BitConverter.GetBytes(7.25f));
            var edit = Ask<RawFrame>(new EditObject(11, 0, part.ToArray()));
            Check(edit != null && edit.Payload[0] == 0, "EditPDMObj config answered Success");
            report = Ask<SendReportResponse>(new SendReportRequest(new List<int> { constLink }));
            Check(report?.reportedEntities[0] == 7.25f, $"after edit the constant reports {report?.reportedEntities[0]}");

            var stats = Ask<GetStorageStatsResponse>(new GetStorageStatsRequest());
            Check(stats != null && stats.NumPools > 0 && stats.PoolStats.Sum(p => p.AllocatedSlots) == 2, "GetStorageStats: " + string.Join("; ", stats?.PoolStats.Select(p => p.ToString()) ?? new string[0]));

            // Logs: the logger group runs while the constant is non-zero.
            Thread.Sleep(1200);
            var zero = new List<byte> { 1 }; zero.AddRange(BitConverter.GetBytes(0f));
            Ask<RawFrame>(new EditObject(11, 0, zero.ToArray()));
            Thread.Sleep(100);
            var logs = Ask<GetLogsSummaryResponse>(new GetLogsSummaryRequest());
            var first = logs?.LogsSummaries.FirstOrDefault() ?? default;
            Check(logs != null && logs.NumLogs == 1 && first.NumEntries >= 10 && first.NumOfChannels == 2 && first.Timestamp.Year == 2025, $"GetLogsSummary: {logs?.NumLogs} log(s); log {first.Id} at {first.Timestamp:yyyy-MM-dd HH:mm}, {first.NumEntries} entries, {first.DurationSeconds:F2} s");
            var detail = Ask<GetLogDetailResponse>(new GetLogDetailRequest(first.Id));
            Check(detail != null && detail.ChanIds.SequenceEqual(new ushort[] { constLink, supplyLink }), $"GetLogDetail: channels {string.Join(",", detail?.ChanIds ?? new List<ushort>())}");
            var region = Ask<RawFrame>(new LogRegionRequest(first.Id, 5, 5));
            // status, index, channel count, start, count, then entries of timestamp + one float per channel (GetLogRegionResponse).
            var p0 = region?.Payload.ToArray();
            uint n = p0 != null ? BitConverter.ToUInt32(p0, 8) : 0;
            Check(p0 != null && p0[0] == 0 && n == 5 && Math.Abs(BitConverter.ToSingle(p0, 12) - 0.5f) < 0.001f && BitConverter.ToSingle(p0, 12 + 4) == 7.25f && BitConverter.ToSingle(p0, 12 + 8) == supplyV,
                $"GetLogRegion 5..10: {n} entries, first t={BitConverter.ToSingle(p0, 12)} values {BitConverter.ToSingle(p0, 16)}, {BitConverter.ToSingle(p0, 20)}");
            var erase = Ask<EraseLogResponse>(new EraseLogRequest(first.Id));
            logs = Ask<GetLogsSummaryResponse>(new GetLogsSummaryRequest());
            Check(erase?.Status == MessageStatus.Success && erase.LogId == first.Id && logs?.NumLogs == 0, $"EraseLog {erase?.LogId}: {logs?.NumLogs} logs left");

            var keypad = Ask<SetKeypadConfigResponse>(new SetKeypadConfigRequest(1, 0x15, 0x16, EVLAZA.PDMObjects.CanBaudRate.Baud250k, EVLAZA.PDMObjects.CanBaudRate.Baud500k, true, true));
            Check(keypad?.Status == MessageStatus.Success, "SetKeypadConfig bus 1 id 0x15 -> 0x16 at 500 answered Success");
            var format = Ask<FormatMemoryResponse>(new FormatMemoryRequest());
            Check(format?.Status == MessageStatus.Success, "FormatMemory answered Success");
            var noRegions = Ask<StartFWUpdateResponse>(new StartUpdate(0, "APEX-PDM", "APEX", "9.9"));
            Check(noRegions?.Status == MessageStatus.Failure, "StartFWUpdate with no regions answers Failure");

            // Firmware update: the device pulls one region of 1000 bytes in chunks.
            var data = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();
            var fw = new FWImageRegion { StartAddress = 0x8000, data = data, Crc = FrameCrc(data) };
            var start = Ask<StartFWUpdateResponse>(new StartUpdate(1, "APEX-PDM", "APEX", "1.2"));
            Check(start?.Status == MessageStatus.Success, "StartFWUpdate accepted");
            StatusReportResponse done = null;
            int chunks = 0;
            var until = DateTime.Now.AddSeconds(20);
            while (done == null && DateTime.Now < until && received.TryTake(out var f, 5000))
            {
                if (f.Type == MessageType.REQ && f.Command == FirmwareUpdateCommand.RegionInfoGet)
                    Write(new RegionInfoGetResponse(f.Payload[0], fw));
                else if (f.Type == MessageType.REQ && f.Command == FirmwareUpdateCommand.RegionDataGet)
                {
                    var req = new RegionDataGetRequest(f.Payload.ToArray());
                    Write(new RegionDataGetResponse((byte)req.RegionIdx, req.Offset, req.Length, fw));
                    chunks++;
                }
                else if (f.Command == FirmwareUpdateCommand.StatusReport)
                    done = new StatusReportResponse(f.Payload.ToArray());
            }
            info = Ask<GetPDMInfoResponse>(new GetPDMInfoRequest());
            Check(done?.Status == MessageStatus.Success && info?.PDMFwVersion == "1.2", $"firmware: {chunks} chunks served, status {done?.Status}, device now reports fw {info?.PDMFwVersion}");

            // Remove and factory reset.
            var rem = Ask<RemovePDMObjResponse>(new RemovePDMObjRequest(11));
            list = Ask<GetDataEntityListResponse>(new GetDataEntityListRequest(ObjectType.Module));
            Check(rem?.Status == MessageStatus.Success && rem.Id == 11 && list.Ids.SequenceEqual(new ushort[] { 2 }), $"RemovePDMObj 11: list now {string.Join(",", list?.Ids ?? new ushort[0])}");
            var reset = Ask<FactoryResetResponse>(new FactoryResetRequest(false));
            list = Ask<GetDataEntityListResponse>(new GetDataEntityListRequest(ObjectType.Module));
            Check(reset?.Status == MessageStatus.Success && list?.NumDataEntities == 0, $"FactoryReset: {list?.NumDataEntities} modules left");

            port.Close();
            Console.WriteLine(failures == 0 ? "all checks passed" : failures + " check(s) failed");
            return failures == 0 ? 0 : 1;
        }

        static ushort FrameCrc(byte[] data) => MessageFrame.ComputeCrc(data);

        /// <summary>A PDMobjBaseClass header (handler, id, x, y, tab, type, name[17], group[17]) and the body.</summary>
        static byte[] Record(ushort id, byte type, string name, Action<BinaryWriter> body)
        {
            using var ms = new MemoryStream();
            using var w = new BinaryWriter(ms);
            w.Write((byte)1); w.Write(id); w.Write((short)120); w.Write((short)80); w.Write((ushort)0); w.Write(type);
            var n = new byte[17]; System.Text.Encoding.ASCII.GetBytes(name).CopyTo(n, 0); w.Write(n);
            w.Write(new byte[17]);
            body(w);
            w.Flush();
            return ms.ToArray();
        }

        static void Write(MessageFrame frame)
        {
            var bytes = frame.ToArray();
            port.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Sends the request and decodes the first response of the same class and command
        /// with the program's response class T.</summary>
        static T Ask<T>(MessageFrame request) where T : MessageFrame
        {
            Write(request);
            var until = DateTime.Now.AddSeconds(2);
            while (DateTime.Now < until)
            {
                if (!received.TryTake(out var f, 100)) continue;
                if (f.Type != MessageType.RSP || f.Class != request.Class || f.Command != request.Command) continue;
                if (typeof(T) == typeof(RawFrame)) return (T)(MessageFrame)f;
                return (T)Activator.CreateInstance(typeof(T), new object[] { f.Payload.ToArray() });
            }
            Console.WriteLine("     no answer to " + request);
            return null;
        }

        static byte ReadByte()
        {
            while (true)
            {
                try { return (byte)port.ReadByte(); }
                catch (TimeoutException) { }
            }
        }

        /// <summary>Start bytes, length, type, class, command, payload, CRC, as MessageFrame.ToArray writes them.</summary>
        static void ReadLoop()
        {
            while (port.IsOpen)
            {
                try
                {
                    if (ReadByte() != MessageFrame.StartOfFrame[0] || ReadByte() != MessageFrame.StartOfFrame[1]) continue;
                    int length = ReadByte() | (ReadByte() << 8);
                    var body = new byte[3 + length];
                    for (int i = 0; i < body.Length; i++) body[i] = ReadByte();
                    ushort crc = (ushort)(ReadByte() | (ReadByte() << 8));
                    var frame = new RawFrame(body[0], body[1], body[2], body.Skip(3).ToArray());
                    if (crc != frame.ComputeCrc()) { Console.WriteLine("     CRC mismatch"); continue; }
                    received.Add(frame);
                }
                catch (Exception) when (!port.IsOpen) { }
            }
        }
    }
}
