// Trial of the PDM device stand-in (stubs/PdmDevice) through the program's own comms: a
// SerialPortDeviceChannel connects (Initialize asks GetPDMInfo), then the program's request classes
// go out through SendMessage/AwaitResponse and come back decoded by its MessageFactory; the firmware
// update is served as FirmwareUpdateProtocolMessageHandler serves it.
// Usage: LD_PRELOAD=stubs/ptyfix/libptyfix.so mono ChannelTrial.exe /dev/ttyUSB<N>
using System.Collections.Concurrent;
using EVLAZA.Comms;
using EVLAZA.Comms.Channels;
using EVLAZA.Comms.Messages;
using EVLAZA.Comms.Messages.DataLog;
using EVLAZA.Comms.Messages.Enumerations.Status;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.FirmwareUpdate;
using EVLAZA.Comms.Messages.Modules;
using EVLAZA.Comms.Messages.Reporting;
using EVLAZA.Comms.Messages.Sys;
using EVLAZA.Models.Firmware;
using EVLAZA.PDMObjects;

class P
{
    static int fails;
    static void Check(bool ok, string what) { Console.WriteLine((ok ? "ok   " : "FAIL ") + what); if (!ok) fails++; }

    static byte[] Record(ushort id, byte type, string name, Action<BinaryWriter> body)
    {
        using var ms = new MemoryStream(); using var w = new BinaryWriter(ms);
        w.Write((byte)1); w.Write(id); w.Write((short)10); w.Write((short)20); w.Write((ushort)0); w.Write(type);
        var n = new byte[17]; System.Text.Encoding.ASCII.GetBytes(name).CopyTo(n, 0); w.Write(n); w.Write(new byte[17]);
        body(w); w.Flush(); return ms.ToArray();
    }

    static string Hex(uint addr, byte[] data)
    {
        var sb = new System.Text.StringBuilder();
        void Rec(byte type, ushort a, byte[] d)
        {
            var all = new List<byte> { (byte)d.Length, (byte)(a >> 8), (byte)a, type }; all.AddRange(d);
            all.Add((byte)(-(all.Sum(b => b)) & 0xFF));
            sb.Append(':').Append(BitConverter.ToString(all.ToArray()).Replace("-", "")).Append('\n');
        }
        Rec(4, 0, new byte[] { (byte)(addr >> 24), (byte)(addr >> 16) });
        for (int i = 0; i < data.Length; i += 16) Rec(0, (ushort)(addr + i), data.Skip(i).Take(16).ToArray());
        Rec(1, 0, new byte[0]);
        return sb.ToString();
    }

    static int Main(string[] args)
    {
        var ch = new SerialPortDeviceChannel(args[0]);
        var fwFrames = new BlockingCollection<MessageFrame>();
        var statuses = new List<DeviceStatus>();
        ch.DeviceStatusChanged += (s, st) => { lock (statuses) statuses.Add(st); };
        ch.MessageFrameReceived += (s, f) => { if (f.Class == EVLAZA.Comms.Messages.Enumerations.Class.MessageClass.FirmwareUpdate) fwFrames.Add(f); };
        ch.Connect();
        var until = DateTime.Now.AddSeconds(10);
        while (DateTime.Now < until && !statuses.Contains(DeviceStatus.CONNECTED)) Thread.Sleep(100);
        Check(statuses.Contains(DeviceStatus.CONNECTED), "SerialPortDeviceChannel connected (Initialize got GetPDMInfo): " + string.Join(",", statuses));

        T Ask<T>(MessageFrame req, int ms = 3000) where T : MessageFrame => ch.SendMessage(req).AwaitResponse(ms) as T;

        var info = Ask<GetPDMInfoResponse>(new GetPDMInfoRequest());
        Check(info != null, $"GetPDMInfo via channel: {info?.productName} fw {info?.PDMFwVersion} def {info?.version}");
        var c = new PDMobjBaseClass { ObjectID = 11, ObjectType = PDMObjectType.Constant, Name = "C",
            Record = Record(11, 21, "C", w => { w.Write((byte)1); w.Write((byte)1); w.Write((byte)0); w.Write(4.5f); w.Write((ushort)2100); }) };
        var set = Ask<SetPDMObjResponse>(new SetPDMObjRequest(c));
        Check(set?.Status == MessageStatus.Success, $"SetPDMObjRequest (src) -> SetPDMObjResponse Success, uTasker {set?.uTaskerBytesUsed}");
        var list = Ask<GetDataEntityListResponse>(new GetDataEntityListRequest(ObjectType.Module));
        Check(list?.Ids.Contains((ushort)11) == true, "GetDataEntityList has 11");
        var get = Ask<GetPDMObjResponse>(new GetPDMObjRequest(11));
        Check(get?.SerializedModule.SequenceEqual(c.Record) == true, "GetPDMObjResponse returns the record");
        var edit = new PDMobjBaseClass { ObjectID = 11, Record = new byte[] { 1 }.Concat(BitConverter.GetBytes(9f)).ToArray() };
        try
        {
            var er = ch.SendMessage(new EditPDMObjRequest(edit, SerializeDataType.ConfigData)).AwaitResponse(2000);
            Check(er != null, $"EditPDMObjRequest answered through the channel: {er?.GetType().Name ?? "null (ModulesResponseFactory has no EditModule branch)"}");
        }
        catch (Exception e) { Check(false, "EditPDMObjRequest through the channel: " + e.Message + " (MessageResponseInfoVisitor has no EditPDMObjRequest case)"); }
        var rep = Ask<SendReportResponse>(new SendReportRequest(new List<int> { 2100, 1100 }));
        Check(rep != null && rep.reportedEntities.Count == 2, $"SendReport via channel: {string.Join(", ", rep?.reportedEntities ?? new List<float>())}");
        var stats = Ask<GetStorageStatsResponse>(new GetStorageStatsRequest());
        Check(stats?.NumPools == 5, "GetStorageStats via channel");
        var rtc = Ask<SetRTCResponse>(new SetRTCRequest(5, 6, 2026, 7, 8));
        Check(rtc?.Status == MessageStatus.Success, "SetRTC via channel");
        var keypad = Ask<SetKeypadConfigResponse>(new SetKeypadConfigRequest(0, 0x15, 0x15, CanBaudRate.Baud250k, CanBaudRate.Baud500k, false, true));
        Check(keypad?.Status == MessageStatus.Success, "SetKeypadConfig via channel");
        var logs = Ask<GetLogsSummaryResponse>(new GetLogsSummaryRequest());
        Check(logs != null, $"GetLogsSummary via channel: {logs?.NumLogs} logs");
        var fmt = Ask<FormatMemoryResponse>(new FormatMemoryRequest(), 30000);
        Check(fmt?.Status == MessageStatus.Success, "FormatMemory via channel");

        // Firmware image through src's FWImageFile: HEX -> .dat -> read back.
        var data = Enumerable.Range(0, 700).Select(i => (byte)(i * 13 + 1)).ToArray();
        File.WriteAllText("/tmp/channel-trial-fw.hex", Hex(0x08004000, data));
        File.WriteAllText("/tmp/channel-trial-fw.def", "def");
        var fwInfo = new DeviceInformationModel("APEX-PDM", "APEX", "2", "1.3-RC1", "", "");
        // FWImageFile's own .dat writer and reader disagree (see report), so the image is made from
        // the HEX with src's FWImage and set on an FWImageFile by reflection.
        var fw = (FWImageFile)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(FWImageFile));
        typeof(FWImageFile).GetProperty("FirmwareData").SetValue(fw, new FWImage("/tmp/channel-trial-fw.hex"));
        typeof(FWImageFile).GetProperty("FWInformation").SetValue(fw, fwInfo);
        Console.WriteLine($"     image: {fw.FirmwareData.GetNumberOfRegions()} region(s), fw {fw.FWInformation.FWVersion}");
        var start = Ask<StartFWUpdateResponse>(new StartFWUpdateRequest(fw));
        Check(start?.Status == MessageStatus.Success, "StartFWUpdateRequest (src) accepted");
        StatusReportResponse done = null; int served = 0;
        until = DateTime.Now.AddSeconds(20);
        while (done == null && DateTime.Now < until && fwFrames.TryTake(out var f, 3000))
        {
            // What FirmwareUpdateProtocolMessageHandler does with each frame.
            if (f is RegionInfoGetRequest ri)
                ch.SendMessage(new RegionInfoGetResponse((byte)ri.RegionIdx, fw.FirmwareData.Regions[ri.RegionIdx]));
            else if (f is RegionDataGetRequest rd)
            { ch.SendMessage(new RegionDataGetResponse((byte)rd.RegionIdx, rd.Offset, rd.Length, fw.FirmwareData.Regions[rd.RegionIdx])); served++; }
            else if (f is StatusReportResponse sr) done = sr;
        }
        info = Ask<GetPDMInfoResponse>(new GetPDMInfoRequest());
        Check(done?.Status.IsSuccessful() == true && info?.PDMFwVersion == "1.3-RC1", $"firmware update: {served} chunks, status {done?.Status}, device fw now {info?.PDMFwVersion}");

        var rem = Ask<RemovePDMObjResponse>(new RemovePDMObjRequest(11));
        Check(rem?.Id == 11, "RemovePDMObj via channel");
        var reset = Ask<FactoryResetResponse>(new FactoryResetRequest(true));
        Check(reset?.Status == MessageStatus.Success, "FactoryReset via channel");
        ch.Disconnect();
        Console.WriteLine(fails == 0 ? "all checks passed" : fails + " failed");
        return fails;
    }
}
