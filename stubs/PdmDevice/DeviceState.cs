// Stands in for the PDM's memory and storage: the objects the program sends (kept as the bytes of
// PDMobjBaseClass.SerializeToFirmwareBinary), the uTasker slot pools they occupy, the clock, the
// CAN keypad settings, the on-board logs, the installed firmware, and the measured input values.
// Everything lives in memory; with a state file it is saved after each change and loaded at start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace PdmDevice
{
    class SlotPool
    {
        public ushort SlotSize, TotalSlots;
        public SlotPool(ushort slotSize, ushort totalSlots) { SlotSize = slotSize; TotalSlots = totalSlots; }
    }

    class LogRecord
    {
        public byte Id;
        public DateTime Start;          // device clock when the log began
        public DateTime HostStart;      // host clock then: sampling and duration do not jump when the clock is set
        public float DurationSeconds;
        public byte GroupId;
        public List<ushort> Channels = new List<ushort>();
        public List<float[]> Entries = new List<float[]>();   // [timestamp, value per channel]

        public long Bytes => (long)Entries.Count * (4 + 4 * Channels.Count);
    }

    class DeviceState
    {
        public const int ObjectTypeOffset = 9;         // PDMobjBaseClass header: handler, id, x, y, tab, type
        public const int HeaderSize = 44;               // ... name[17], group[17]

        public readonly object Lock = new object();
        private readonly string path;

        public string ProductName = "APEX-PDM";
        public string ModelName = "APEX";
        public int DefinitionVersion = 2;
        public string FirmwareVersion = "1.1";
        public string Uuid;

        /// <summary>Object id to its serialized bytes; type at offset 9.</summary>
        public SortedDictionary<ushort, byte[]> Objects = new SortedDictionary<ushort, byte[]>();
        /// <summary>Measured inputs by firmware link id (source*100 + 1000 + output).</summary>
        public SortedDictionary<int, float> Inputs = new SortedDictionary<int, float>();
        /// <summary>Device clock = host clock + offset, set by SetRTC.</summary>
        public TimeSpan ClockOffset = TimeSpan.Zero;
        /// <summary>Keypad CAN settings: (bus, node id) to baud rate value.</summary>
        public SortedDictionary<int, uint> Keypads = new SortedDictionary<int, uint>();
        public List<LogRecord> Logs = new List<LogRecord>();
        public byte NextLogId = 1;
        /// <summary>Firmware regions last installed: start address and data.</summary>
        public List<KeyValuePair<uint, byte[]>> FirmwareRegions = new List<KeyValuePair<uint, byte[]>>();

        public readonly SlotPool[] Pools =
        {
            new SlotPool(64, 128), new SlotPool(128, 64), new SlotPool(256, 32), new SlotPool(512, 16), new SlotPool(1024, 8)
        };
        public const uint TotalMallocMemory = 131072;
        public const uint MallocBase = 8192;            // kernel, tasks and buffers before any object
        public const uint ObjectMallocOverhead = 16;    // run-time record per object
        public const long LogStorageBytes = 8L * 1024 * 1024;

        public DeviceState(string path)
        {
            this.path = path;
            Uuid = Guid.NewGuid().ToString("N").Substring(0, 24).ToUpperInvariant();
            // Supply rails the PDM measures, as its inputs would read on a bench supply.
            Inputs[LinkId(1, 0)] = 13.8f;   // SystemStats.MainSupplyV
            Inputs[LinkId(1, 1)] = 5.0f;    // SystemStats.FiveVoltRail
            Inputs[LinkId(1, 4)] = 25.0f;   // SystemStats.InternalTemp1..3
            Inputs[LinkId(1, 5)] = 25.0f;
            Inputs[LinkId(1, 6)] = 25.0f;
            if (path != null && File.Exists(path)) Load();
        }

        public static int LinkId(int source, int output) => source == 0 ? 0 : source * 100 + 1000 + output;
        public static (int source, int output) FromLinkId(int link)
        {
            if (link == 0) return (0, 0);
            int source = (link - 1000) / 100;
            return (source, link - (source * 100 + 1000));
        }

        public DateTime Now => DateTime.Now + ClockOffset;

        public uint TotalUtaskerMemory => (uint)Pools.Sum(p => p.SlotSize * p.TotalSlots);

        /// <summary>Slots each object takes: the smallest slot that holds it, or whole largest slots.</summary>
        public static List<int> SlotsFor(SlotPool[] pools, int size)
        {
            var slots = new List<int>();
            for (int i = 0; i < pools.Length; i++)
            {
                if (size <= pools[i].SlotSize) { slots.Add(i); return slots; }
            }
            int last = pools.Length - 1;
            for (int left = size; left > 0; left -= pools[last].SlotSize) slots.Add(last);
            return slots;
        }

        /// <summary>Allocated slots per pool for a set of objects; null when one does not fit.</summary>
        public int[] Allocate(IEnumerable<byte[]> objects)
        {
            var used = new int[Pools.Length];
            foreach (var obj in objects)
            {
                foreach (int p in SlotsFor(Pools, obj.Length))
                {
                    // A full pool hands the object to the next larger one, as a slot allocator does.
                    int q = p;
                    while (q < Pools.Length && used[q] >= Pools[q].TotalSlots) q++;
                    if (q == Pools.Length) return null;
                    used[q]++;
                }
            }
            return used;
        }

        public uint UtaskerBytesUsed()
        {
            var used = Allocate(Objects.Values) ?? new int[Pools.Length];
            return (uint)Enumerable.Range(0, Pools.Length).Sum(i => used[i] * Pools[i].SlotSize);
        }

        public uint MallocBytesUsed() => MallocBase + (uint)Objects.Values.Sum(o => o.Length + ObjectMallocOverhead);

        public long LogBytesUsed() => Logs.Sum(l => l.Bytes);

        /// <summary>Hash of the held configuration, with the frame CRC over all objects in id order.</summary>
        public ushort ConfigHash() => Frame.ComputeCrc(Objects.Values.SelectMany(o => o));

        // ---- persistence: a plain text file, one record a line ----

        public void Save()
        {
            if (path == null) return;
            var sb = new StringBuilder();
            var inv = CultureInfo.InvariantCulture;
            sb.AppendLine("info\t" + ProductName + "\t" + ModelName + "\t" + DefinitionVersion + "\t" + FirmwareVersion + "\t" + Uuid);
            sb.AppendLine("clock\t" + ClockOffset.Ticks.ToString(inv));
            foreach (var o in Objects) sb.AppendLine("object\t" + o.Key + "\t" + Hex(o.Value));
            foreach (var v in Inputs) sb.AppendLine("input\t" + v.Key + "\t" + v.Value.ToString("R", inv));
            foreach (var k in Keypads) sb.AppendLine("keypad\t" + k.Key + "\t" + k.Value);
            sb.AppendLine("nextlog\t" + NextLogId);
            foreach (var l in Logs)
            {
                sb.AppendLine("log\t" + l.Id + "\t" + l.Start.Ticks.ToString(inv) + "\t" + l.DurationSeconds.ToString("R", inv) + "\t" + l.GroupId + "\t" + string.Join(",", l.Channels));
                foreach (var e in l.Entries) sb.AppendLine("entry\t" + string.Join(",", e.Select(f => f.ToString("R", inv))));
            }
            foreach (var r in FirmwareRegions) sb.AppendLine("firmware\t" + r.Key + "\t" + Hex(r.Value));
            File.WriteAllText(path + ".tmp", sb.ToString());
            if (File.Exists(path)) File.Delete(path);
            File.Move(path + ".tmp", path);
        }

        private void Load()
        {
            var inv = CultureInfo.InvariantCulture;
            LogRecord log = null;
            foreach (var line in File.ReadAllLines(path))
            {
                var f = line.Split('\t');
                switch (f[0])
                {
                    case "info":
                        ProductName = f[1]; ModelName = f[2]; DefinitionVersion = int.Parse(f[3], inv); FirmwareVersion = f[4]; Uuid = f[5];
                        break;
                    case "clock": ClockOffset = new TimeSpan(long.Parse(f[1], inv)); break;
                    case "object": Objects[ushort.Parse(f[1], inv)] = Unhex(f[2]); break;
                    case "input": Inputs[int.Parse(f[1], inv)] = float.Parse(f[2], inv); break;
                    case "keypad": Keypads[int.Parse(f[1], inv)] = uint.Parse(f[2], inv); break;
                    case "nextlog": NextLogId = byte.Parse(f[1], inv); break;
                    case "log":
                        log = new LogRecord
                        {
                            Id = byte.Parse(f[1], inv), Start = new DateTime(long.Parse(f[2], inv)),
                            DurationSeconds = float.Parse(f[3], inv), GroupId = byte.Parse(f[4], inv),
                            Channels = f[5].Length == 0 ? new List<ushort>() : f[5].Split(',').Select(s => ushort.Parse(s, inv)).ToList()
                        };
                        Logs.Add(log);
                        break;
                    case "entry": log.Entries.Add(f[1].Split(',').Select(s => float.Parse(s, inv)).ToArray()); break;
                    case "firmware": FirmwareRegions.Add(new KeyValuePair<uint, byte[]>(uint.Parse(f[1], inv), Unhex(f[2]))); break;
                }
            }
        }

        public static string Hex(byte[] data) => BitConverter.ToString(data).Replace("-", "");
        public static byte[] Unhex(string s)
        {
            var data = new byte[s.Length / 2];
            for (int i = 0; i < data.Length; i++) data[i] = Convert.ToByte(s.Substring(2 * i, 2), 16);
            return data;
        }
    }
}
