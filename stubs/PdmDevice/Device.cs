// Stands in for the PDM firmware's message handling: answers each request the program's Comms code
// sends (src/Comms/Messages/**: Sys, Modules, Reporting, DataLog, FirmwareUpdate) from the state it
// holds, runs the on-board data logger configured by the OnboardDatalogger object, and pulls
// firmware regions from the program after a start request, as FirmwareUpdateProtocolMessageHandler
// expects.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace PdmDevice
{
    class Device
    {
        private const byte TypeConstant = 21, TypeSystemStats = 7, TypeOnboardDatalogger = 31;
        private const int SystemStatsId = 1, DataloggerId = 2;
        private const int FirmwareChunk = 256;

        private readonly DeviceState s;
        private readonly Stream output;
        private readonly object writeLock = new object();
        private readonly bool verbose;
        private readonly DateTime bootTime = DateTime.Now;
        private readonly BlockingCollection<Frame> firmwareResponses = new BlockingCollection<Frame>();
        private volatile bool updating;

        public Device(DeviceState state, Stream output, bool verbose)
        {
            s = state; this.output = output; this.verbose = verbose;
        }

        public static void Log(string text) => Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);

        private void Send(Frame frame)
        {
            var bytes = frame.ToArray();
            lock (writeLock)
            {
                output.Write(bytes, 0, bytes.Length);
                output.Flush();
            }
            if (verbose || frame.Class != Proto.Reporting) Log("-> " + frame);
        }

        private void Reply(Frame request, byte status, params byte[][] parts)
        {
            var payload = new List<byte> { status };
            foreach (var p in parts) payload.AddRange(p);
            Send(new Frame(Proto.RSP, request.Class, request.Command, payload.ToArray()));
        }

        private static byte[] U16(int v) => BitConverter.GetBytes((ushort)v);
        private static byte[] U32(long v) => BitConverter.GetBytes((uint)v);
        private static byte[] F32(float v) => BitConverter.GetBytes(v);
        private static byte[] B(params byte[] b) => b;

        public void Handle(Frame f)
        {
            if (verbose || f.Class != Proto.Reporting) Log("<- " + f);
            try
            {
                if (f.Type == Proto.RSP && f.Class == Proto.FirmwareUpdate)
                {
                    // Answers to the region requests this device made during an update.
                    if (updating) firmwareResponses.Add(f);
                    return;
                }
                if (f.Type != Proto.REQ) return;
                lock (s.Lock)
                {
                    switch (f.Class)
                    {
                        case Proto.Sys: HandleSys(f); break;
                        case Proto.Modules: HandleModules(f); break;
                        case Proto.Reporting: HandleReporting(f); break;
                        case Proto.DataLog: HandleDataLog(f); break;
                        case Proto.FirmwareUpdate: HandleFirmware(f); break;
                        default: Log($"   class {f.Class} is not handled by this PDM; no answer"); break;
                    }
                }
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException)
            {
                // A payload shorter than its command needs: the firmware answers Failure.
                Log("   malformed request: " + e.Message);
                Reply(f, Proto.Failure);
            }
        }

        // ---------------- Sys ----------------

        private void HandleSys(Frame f)
        {
            var p = f.Payload;
            switch (f.Command)
            {
                case Proto.GetPDMInfo:
                {
                    // The first byte is read by the program both as status and as hardware version.
                    uint ut = s.UtaskerBytesUsed(), ma = s.MallocBytesUsed();
                    string names = string.Join("\0", s.ProductName, s.ModelName, s.DefinitionVersion.ToString(), s.FirmwareVersion,
                        s.Uuid, s.ConfigHash().ToString("X4"), "", "");
                    Reply(f, Proto.Success,
                        U16(0),                               // data links
                        U16(s.Objects.Count),                 // modules
                        U16(0), U16(0),                       // tables, chains
                        U32(DeviceState.TotalMallocMemory), U32(s.TotalUtaskerMemory),
                        B((byte)(ut * 100 / s.TotalUtaskerMemory)), B((byte)(ma * 100 / DeviceState.TotalMallocMemory)),
                        Encoding.UTF8.GetBytes(names));
                    break;
                }
                case Proto.GetDataEntityList:
                {
                    var ids = p[0] == Proto.ObjModule ? s.Objects.Keys.ToList() : new List<ushort>();
                    Reply(f, Proto.Success, U16(ids.Count), ids.SelectMany(id => U16(id)).ToArray());
                    break;
                }
                case Proto.GetHash:
                    Reply(f, Proto.Success, U16(s.ConfigHash()));
                    break;
                case Proto.SetRTC:
                {
                    int day = p[0], month = p[1], year = BitConverter.ToUInt16(p, 2), hour = p[4], minute = p[5];
                    DateTime set;
                    try { set = new DateTime(year, month, day, hour, minute, 0); }
                    catch (ArgumentOutOfRangeException) { Log("   invalid date"); Reply(f, Proto.Failure); break; }
                    s.ClockOffset = set - DateTime.Now;
                    s.Save();
                    Log($"   clock set to {set:yyyy-MM-dd HH:mm}");
                    Reply(f, Proto.Success);
                    break;
                }
                case Proto.FactoryReset:
                {
                    bool reboot = p.Length > 0 && p[0] != 0;
                    s.Objects.Clear();
                    s.Keypads.Clear();
                    s.Save();
                    Log($"   factory reset: configuration erased{(reboot ? ", rebooting" : "")}");
                    Reply(f, Proto.Success);
                    break;
                }
                case Proto.GetStorageStats:
                {
                    var used = s.Allocate(s.Objects.Values) ?? new int[s.Pools.Length];
                    var reserved = s.Allocate(s.Objects.Where(o => o.Key <= 10).Select(o => o.Value)) ?? new int[s.Pools.Length];
                    var frag = new long[s.Pools.Length];
                    foreach (var obj in s.Objects.Values)
                    {
                        var slots = DeviceState.SlotsFor(s.Pools, obj.Length);
                        frag[slots[slots.Count - 1]] += slots.Sum(i => s.Pools[i].SlotSize) - obj.Length;
                    }
                    var pools = new List<byte>();
                    for (int i = 0; i < s.Pools.Length; i++)
                    {
                        var pool = s.Pools[i];
                        pools.AddRange(U16(pool.SlotSize)); pools.AddRange(U16(pool.TotalSlots));
                        pools.AddRange(U16(used[i])); pools.AddRange(U16(reserved[i]));
                        pools.AddRange(U32(frag[i])); pools.AddRange(U32(pool.SlotSize * pool.TotalSlots));
                    }
                    Reply(f, Proto.Success, U16(s.Pools.Length), pools.ToArray());
                    break;
                }
                case Proto.SetKeypadConfig:
                {
                    byte bus = p[0], currentId = p[1];
                    uint currentBaud = BitConverter.ToUInt32(p, 2);
                    bool changeId = p[6] != 0, changeBaud = p[7] != 0;
                    byte newId = p[8];
                    uint newBaud = BitConverter.ToUInt32(p, 9);
                    int key = bus * 256 + currentId;
                    s.Keypads.Remove(key);
                    s.Keypads[bus * 256 + (changeId ? newId : currentId)] = changeBaud ? newBaud : currentBaud;
                    s.Save();
                    Log($"   keypad on bus {bus}: id {currentId} -> {(changeId ? newId : currentId)}, baud {(changeBaud ? newBaud : currentBaud)}");
                    Reply(f, Proto.Success);
                    break;
                }
                default:
                    Log($"   Sys command {f.Command} is not handled; no answer");
                    break;
            }
        }

        // ---------------- Modules ----------------

        private void ReplyEntity(Frame f, byte status, ushort id, params byte[][] rest)
        {
            var parts = new List<byte[]> { U16(id), U32(s.UtaskerBytesUsed()), U32(s.MallocBytesUsed()) };
            parts.AddRange(rest);
            Reply(f, status, parts.ToArray());
        }

        private void HandleModules(Frame f)
        {
            var p = f.Payload;
            ushort id = BitConverter.ToUInt16(p, 0);
            switch (f.Command)
            {
                case Proto.SetModule:
                {
                    // id, object type, uint16 size, serialized object (SetPDMObjRequest).
                    byte type = p[2];
                    int size = BitConverter.ToUInt16(p, 3);
                    if (p.Length - 5 != size || size < DeviceState.HeaderSize || p[5 + DeviceState.ObjectTypeOffset] != type || BitConverter.ToUInt16(p, 6) != id)
                    {
                        Log($"   object {id}: size or header does not match the record");
                        ReplyEntity(f, Proto.Failure, id);
                        break;
                    }
                    var data = p.Skip(5).ToArray();
                    var after = new Dictionary<ushort, byte[]>(s.Objects) { [id] = data };
                    if (s.Allocate(after.Values) == null || s.MallocBytesUsed() + data.Length + DeviceState.ObjectMallocOverhead > DeviceState.TotalMallocMemory)
                    {
                        Log($"   object {id}: out of memory");
                        ReplyEntity(f, Proto.Failure, id);
                        break;
                    }
                    s.Objects[id] = data;
                    s.Save();
                    Log($"   stored object {id} type {type} '{Name(data)}' ({size} bytes); {s.Objects.Count} held");
                    ReplyEntity(f, Proto.Success, id);
                    break;
                }
                case Proto.GetModule:
                {
                    if (s.Objects.TryGetValue(id, out var data))
                        ReplyEntity(f, Proto.Success, id, U16(data.Length), data);
                    else
                        ReplyEntity(f, Proto.Failure, id, U16(0));
                    break;
                }
                case Proto.RemoveModule:
                {
                    bool removed = s.Objects.Remove(id);
                    if (removed) s.Save();
                    Log($"   object {id} {(removed ? "removed" : "not held")}");
                    Reply(f, removed ? Proto.Success : Proto.Failure, U16(id));
                    break;
                }
                case Proto.EditModule:
                {
                    // id, data type (0 config, 1 trigger sources), uint16 size, partial record.
                    byte dataType = p[2];
                    int size = BitConverter.ToUInt16(p, 3);
                    var part = p.Skip(5).ToArray();
                    byte[] data = null;
                    bool ok = part.Length == size && s.Objects.TryGetValue(id, out data) && ApplyEdit(ref data, dataType, part);
                    if (ok)
                    {
                        s.Objects[id] = data;
                        s.Save();
                    }
                    Log($"   object {id}: {(dataType == 0 ? "config" : "trigger sources")} edit {(ok ? "applied" : "refused")}");
                    ReplyEntity(f, ok ? Proto.Success : Proto.Failure, id);
                    break;
                }
                default:
                    Log($"   Modules command {f.Command} is not handled; no answer");
                    break;
            }
        }

        /// <summary>
        /// Records are header, config count c, link count l, trigger count t, c floats, l link words,
        /// t trigger words, then a type's own tail. A config edit is a count and that many floats; a
        /// trigger edit is a count and that many words. The counts must match the stored record.
        /// </summary>
        private static bool ApplyEdit(ref byte[] data, byte dataType, byte[] part)
        {
            const int h = DeviceState.HeaderSize;
            if (data.Length < h + 3 || part.Length < 1) return false;
            int c = data[h], l = data[h + 1], t = data[h + 2];
            int cfgAt = h + 3, trigAt = cfgAt + 4 * c + 2 * l;
            var copy = (byte[])data.Clone();
            if (dataType == 0)
            {
                if (part[0] != c || part.Length != 1 + 4 * c) return false;
                Array.Copy(part, 1, copy, cfgAt, 4 * c);
            }
            else if (dataType == 1)
            {
                if (part[0] != t || part.Length != 1 + 2 * t || trigAt + 2 * t > data.Length) return false;
                Array.Copy(part, 1, copy, trigAt, 2 * t);
            }
            else return false;
            data = copy;
            return true;
        }

        private static string Name(byte[] data) => Encoding.ASCII.GetString(data, 10, 17).TrimEnd('\0');

        // ---------------- Reporting ----------------

        private void HandleReporting(Frame f)
        {
            if (f.Command != Proto.SendReport) { Log($"   Reporting command {f.Command} is not handled"); return; }
            var p = f.Payload;
            int count = BitConverter.ToUInt16(p, 0);
            var values = new List<byte>();
            for (int i = 0; i < count; i++) values.AddRange(F32(ValueOf(BitConverter.ToUInt16(p, 2 + 2 * i))));
            Reply(f, Proto.Success, U16(count), values.ToArray());
        }

        /// <summary>The present value of an output, by firmware link id.</summary>
        public float ValueOf(int link)
        {
            var (source, output) = DeviceState.FromLinkId(link);
            s.Objects.TryGetValue((ushort)source, out var obj);
            byte type = obj != null ? obj[DeviceState.ObjectTypeOffset] : (byte)0;

            if (source == DataloggerId)
            {
                var active = activeLogs.FirstOrDefault(a => a != null);
                var now = s.Now;
                switch (output)
                {
                    case 0: return active != null ? active.GroupId : 0;                                   // IsLogging
                    case 1: return (float)(s.LogBytesUsed() * 100.0 / DeviceState.LogStorageBytes);       // Storage used %
                    case 2: return active != null ? (float)(DateTime.Now - active.HostStart).TotalSeconds : 0;   // current log duration
                    case 3: return (float)now.TimeOfDay.TotalSeconds;                                     // RTC time
                    case 4: return now.Day * 10000 + now.Month * 100 + now.Year % 100;                    // RTC date DDMMYY
                    case 5: return active != null ? 2 : 1;                                                // SD card: logging / ready
                }
            }
            if (source == SystemStatsId && output == 7)
            {
                // Processor load grows with the objects the scheduler runs each cycle.
                return Math.Min(100f, 2f + 0.5f * s.Objects.Count);
            }
            if (type == TypeConstant && output == 0 && obj.Length >= DeviceState.HeaderSize + 7 && obj[DeviceState.HeaderSize] >= 1)
            {
                return BitConverter.ToSingle(obj, DeviceState.HeaderSize + 3);
            }
            return s.Inputs.TryGetValue(link, out var v) ? v : 0f;
        }

        // ---------------- On-board data logger ----------------

        private LogRecord[] activeLogs = new LogRecord[0];
        private DateTime[] nextSample = new DateTime[0];

        private class LogGroup { public ushort Condition; public int RateHz; public List<ushort> Channels = new List<ushort>(); }

        /// <summary>Logging groups of the OnboardDatalogger record: count, then per group a condition
        /// link, a rate byte, a channel count and the channel links.</summary>
        private List<LogGroup> LogGroups()
        {
            var groups = new List<LogGroup>();
            if (!s.Objects.TryGetValue(DataloggerId, out var d) || d.Length < DeviceState.HeaderSize + 4 || d[DeviceState.ObjectTypeOffset] != TypeOnboardDatalogger)
                return groups;
            const int h = DeviceState.HeaderSize;
            int pos = h + 3 + 4 * d[h] + 2 * d[h + 1] + 2 * d[h + 2];
            if (pos >= d.Length) return groups;
            int n = d[pos++];
            for (int g = 0; g < n && pos + 4 <= d.Length; g++)
            {
                var grp = new LogGroup { Condition = BitConverter.ToUInt16(d, pos), RateHz = d[pos + 2] };
                int ch = d[pos + 3];
                pos += 4;
                for (int i = 0; i < ch && pos + 2 <= d.Length; i++, pos += 2) grp.Channels.Add(BitConverter.ToUInt16(d, pos));
                groups.Add(grp);
            }
            return groups;
        }

        /// <summary>Every 10 ms: a group whose condition output is non-zero logs its channels at its
        /// rate into a new log; the log is closed when the condition drops.</summary>
        public void LoggerLoop()
        {
            while (true)
            {
                Thread.Sleep(10);
                lock (s.Lock)
                {
                    var groups = LogGroups();
                    if (activeLogs.Length != groups.Count)
                    {
                        for (int i = 0; i < activeLogs.Length; i++) if (activeLogs[i] != null) Close(i);
                        activeLogs = new LogRecord[groups.Count];
                        nextSample = new DateTime[groups.Count];
                    }
                    var now = DateTime.Now;
                    for (int g = 0; g < groups.Count; g++)
                    {
                        var grp = groups[g];
                        bool on = grp.Condition != 0 && grp.Channels.Count > 0 && grp.RateHz > 0 && ValueOf(grp.Condition) != 0;
                        if (on && activeLogs[g] == null)
                        {
                            activeLogs[g] = new LogRecord { Id = s.NextLogId, Start = s.Now, HostStart = now, GroupId = (byte)(g + 1), Channels = grp.Channels };
                            s.NextLogId = (byte)(s.NextLogId == 255 ? 1 : s.NextLogId + 1);
                            s.Logs.Add(activeLogs[g]);
                            nextSample[g] = now;
                            Log($"   log {activeLogs[g].Id} started (group {g + 1}, {grp.Channels.Count} channels at {grp.RateHz} Hz)");
                        }
                        else if (!on && activeLogs[g] != null)
                        {
                            Close(g);
                        }
                        var log = activeLogs[g];
                        if (log == null) continue;
                        while (nextSample[g] <= now && s.LogBytesUsed() + 4 + 4 * log.Channels.Count <= DeviceState.LogStorageBytes)
                        {
                            var entry = new float[1 + log.Channels.Count];
                            entry[0] = (float)(nextSample[g] - log.HostStart).TotalSeconds;
                            for (int i = 0; i < log.Channels.Count; i++) entry[1 + i] = ValueOf(log.Channels[i]);
                            log.Entries.Add(entry);
                            log.DurationSeconds = entry[0];
                            nextSample[g] = nextSample[g].AddSeconds(1.0 / grp.RateHz);
                        }
                        if (nextSample[g] <= now) nextSample[g] = now;   // storage full: stop sampling
                    }
                }
            }
        }

        private void Close(int g)
        {
            var log = activeLogs[g];
            activeLogs[g] = null;
            log.DurationSeconds = (float)(DateTime.Now - log.HostStart).TotalSeconds;
            s.Save();
            Log($"   log {log.Id} closed: {log.Entries.Count} entries, {log.DurationSeconds:F1} s");
        }

        private static byte[] LogInfo(LogRecord l)
        {
            var b = new List<byte> { l.Id, (byte)l.Start.Day, (byte)l.Start.Month };
            b.AddRange(U16(l.Start.Year));
            b.Add((byte)l.Start.Hour); b.Add((byte)l.Start.Minute);
            b.AddRange(F32(l.DurationSeconds));
            b.AddRange(U32(l.Entries.Count));
            b.AddRange(U16(l.Channels.Count));
            b.Add(l.GroupId);
            return b.ToArray();   // 18 bytes, LogInfo.SERIALIZED_SIZE
        }

        private void HandleDataLog(Frame f)
        {
            var p = f.Payload;
            switch (f.Command)
            {
                case Proto.IsSupported:
                    Reply(f, Proto.Success, U16(100), U16(32));   // highest LogRateHz, channels per group
                    break;
                case Proto.GetLogsSummary:
                    Reply(f, Proto.Success, U16(s.Logs.Count), U32(s.LogBytesUsed()), U32(DeviceState.LogStorageBytes),
                        s.Logs.SelectMany(LogInfo).ToArray());
                    break;
                case Proto.GetLogDetail:
                {
                    var log = s.Logs.FirstOrDefault(l => l.Id == BitConverter.ToUInt16(p, 0));
                    if (log == null) { Reply(f, Proto.Failure); break; }
                    Reply(f, Proto.Success, LogInfo(log), log.Channels.SelectMany(c => U16(c)).ToArray());
                    break;
                }
                case Proto.GetLogRegion:
                {
                    byte idx = p[0];
                    uint start = BitConverter.ToUInt32(p, 1), count = BitConverter.ToUInt32(p, 5);
                    var log = s.Logs.FirstOrDefault(l => l.Id == idx);
                    if (log == null || start > log.Entries.Count) { Reply(f, Proto.Failure, B(idx)); break; }
                    // Entries past the end are not sent, nor more than fit a 512-byte region.
                    int entrySize = 4 + 4 * log.Channels.Count;
                    count = (uint)Math.Min(Math.Min(count, log.Entries.Count - start), Math.Max(1, 512 / entrySize));
                    var entries = log.Entries.Skip((int)start).Take((int)count).SelectMany(e => e.SelectMany(F32)).ToArray();
                    Reply(f, Proto.Success, B(idx), U16(log.Channels.Count), U32(start), U32(count), entries);
                    break;
                }
                case Proto.EraseLog:
                {
                    byte idx = p[0];
                    bool active = activeLogs.Any(a => a != null && a.Id == idx);
                    int removed = active ? 0 : s.Logs.RemoveAll(l => l.Id == idx);
                    if (removed > 0) s.Save();
                    Log($"   log {idx} {(removed > 0 ? "erased" : active ? "is being written; not erased" : "not held")}");
                    Reply(f, removed > 0 ? Proto.Success : Proto.Failure, B(idx));
                    break;
                }
                case Proto.FormatMemory:
                {
                    for (int i = 0; i < activeLogs.Length; i++) activeLogs[i] = null;
                    s.Logs.Clear();
                    s.NextLogId = 1;
                    s.Save();
                    Log("   log memory formatted");
                    Reply(f, Proto.Success);
                    break;
                }
                default:
                    Log($"   DataLog command {f.Command} is not handled; no answer");
                    break;
            }
        }

        // ---------------- Firmware update ----------------

        private void HandleFirmware(Frame f)
        {
            if (f.Command != Proto.StartFirmwareUpdate) { Log($"   FirmwareUpdate request {f.Command} is not handled"); return; }
            var p = f.Payload;
            int regions = p[0];
            int pos = 9;
            string Next() { int len = p[pos]; var str = Encoding.ASCII.GetString(p, pos + 1, len); pos += 1 + len; return str; }
            string product = Next(), model = Next(), version = Next();
            Log($"   firmware update offered: {product} / {model} v{version}, {regions} regions");
            if (regions == 0 || updating)
            {
                Reply(f, Proto.Failure);
                return;
            }
            updating = true;
            while (firmwareResponses.TryTake(out _)) { }
            Reply(f, Proto.Success);
            new Thread(() => PullFirmware(regions, version)) { IsBackground = true }.Start();
        }

        private Frame Request(byte command, byte[] payload, Func<Frame, bool> matches)
        {
            for (int attempt = 0; attempt < 3; attempt++)
            {
                Send(new Frame(Proto.REQ, Proto.FirmwareUpdate, command, payload));
                var until = DateTime.Now.AddSeconds(3);
                while (DateTime.Now < until)
                {
                    if (firmwareResponses.TryTake(out var r, 200) && r.Command == command && matches(r)) return r;
                }
            }
            return null;
        }

        /// <summary>Asks for each region's info, then its data in chunks, checks the region CRC when
        /// the program gives one, installs the image and reports the outcome.</summary>
        private void PullFirmware(int regionCount, string version)
        {
            bool ok = true;
            var image = new List<KeyValuePair<uint, byte[]>>();
            try
            {
                for (byte idx = 0; idx < regionCount && ok; idx++)
                {
                    var info = Request(Proto.RegionInfoGet, B(idx), r => r.Payload.Length >= 12 && r.Payload[1] == idx);
                    if (info == null || info.Payload[0] != Proto.Success) { Log($"   region {idx}: no info"); ok = false; break; }
                    // status, index, start address, length, padding, CRC (RegionInfoGetResponse).
                    uint start = BitConverter.ToUInt32(info.Payload, 2), length = BitConverter.ToUInt32(info.Payload, 6);
                    ushort crc = BitConverter.ToUInt16(info.Payload, 11);
                    var data = new byte[length];
                    for (uint offset = 0; offset < length; offset += FirmwareChunk)
                    {
                        uint n = Math.Min(FirmwareChunk, length - offset);
                        var req = new List<byte> { idx };
                        req.AddRange(U32(offset)); req.AddRange(U32(n));
                        // status, index, offset, length, data (RegionDataGetResponse).
                        var chunk = Request(Proto.RegionDataGet, req.ToArray(), r => r.Payload.Length >= 10 && r.Payload[1] == idx
                            && BitConverter.ToUInt32(r.Payload, 2) == offset && BitConverter.ToUInt32(r.Payload, 6) == n && r.Payload.Length == 10 + n);
                        if (chunk == null || chunk.Payload[0] != Proto.Success) { Log($"   region {idx}: no data at {offset}"); ok = false; break; }
                        Array.Copy(chunk.Payload, 10, data, offset, n);
                    }
                    if (!ok) break;
                    if (crc != 0 && Frame.ComputeCrc(data) != crc) { Log($"   region {idx}: CRC mismatch"); ok = false; break; }
                    Log($"   region {idx}: {length} bytes at 0x{start:X8} received");
                    image.Add(new KeyValuePair<uint, byte[]>(start, data));
                }
            }
            finally
            {
                if (ok)
                {
                    lock (s.Lock)
                    {
                        s.FirmwareRegions = image;
                        s.FirmwareVersion = version;
                        s.Save();
                    }
                    Log($"   firmware v{version} installed");
                }
                updating = false;
                Send(new Frame(Proto.RSP, Proto.FirmwareUpdate, Proto.StatusReport, B(ok ? Proto.Success : Proto.Failure)));
            }
        }
    }
}
