// Stands in for the PDM device (APEX-PDM) on its USB serial link. Run it on one end of a socat
// pseudo-terminal pair whose other end is linked as /dev/ttyUSB<N>, where the program's port scan
// finds it (see README-part.md). Usage:
//   mono PdmDevice.exe <pty path> [--state <file>] [--verbose]
// Lines typed on standard input:
//   set <source id> <output> <value>   sets a measured input (e.g. "set 1 0 12.1": supply voltage)
//   show                               lists held objects, inputs and logs
//   quit
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace PdmDevice
{
    static class Program
    {
        static int Main(string[] args)
        {
            string port = null, statePath = null;
            bool verbose = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--state" && i + 1 < args.Length) statePath = args[++i];
                else if (args[i] == "--verbose") verbose = true;
                else port = args[i];
            }
            if (port == null)
            {
                System.Console.Error.WriteLine("usage: mono PdmDevice.exe <pty path> [--state <file>] [--verbose]");
                return 2;
            }

            var state = new DeviceState(statePath);
            // Separate streams for the two directions, so the reader thread never shares a buffer
            // with replies written from other threads.
            var input = new FileStream(port, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            var output = new FileStream(port, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            var device = new Device(state, output, verbose);
            Device.Log($"PDM stand-in on {port}: {state.ProductName} {state.ModelName} def v{state.DefinitionVersion} fw {state.FirmwareVersion}, " +
                       $"{state.Objects.Count} objects, {state.Logs.Count} logs{(statePath != null ? ", state " + statePath : "")}");

            new Thread(device.LoggerLoop) { IsBackground = true }.Start();
            new Thread(() => ReadCommands(state, device)) { IsBackground = true }.Start();

            var reader = new FrameReader(input);
            while (true)
            {
                Frame frame;
                try
                {
                    frame = reader.Read(Device.Log);
                }
                catch (Exception e) when (e is IOException || e is EndOfStreamException)
                {
                    // The pty returns an error while no one holds the other end; wait for the
                    // program to open the port again.
                    Thread.Sleep(200);
                    continue;
                }
                device.Handle(frame);
            }
        }

        static void ReadCommands(DeviceState state, Device device)
        {
            string line;
            while ((line = System.Console.In.ReadLine()) != null)
            {
                var f = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0) continue;
                lock (state.Lock)
                {
                    if (f[0] == "set" && f.Length == 4 && int.TryParse(f[1], out int src) && int.TryParse(f[2], out int outIdx)
                        && float.TryParse(f[3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v))
                    {
                        state.Inputs[DeviceState.LinkId(src, outIdx)] = v;
                        state.Save();
                        Device.Log($"input {src}.{outIdx} = {v}");
                    }
                    else if (f[0] == "show")
                    {
                        foreach (var o in state.Objects)
                            Device.Log($"object {o.Key}: type {o.Value[DeviceState.ObjectTypeOffset]}, {o.Value.Length} bytes");
                        foreach (var i in state.Inputs)
                        {
                            var (s, o) = DeviceState.FromLinkId(i.Key);
                            Device.Log($"input {s}.{o} = {i.Value} (now {device.ValueOf(i.Key)})");
                        }
                        foreach (var l in state.Logs)
                            Device.Log($"log {l.Id}: group {l.GroupId}, {l.Start:yyyy-MM-dd HH:mm}, {l.Entries.Count} entries of {l.Channels.Count} channels");
                        Device.Log($"clock {state.Now:yyyy-MM-dd HH:mm:ss}, firmware {state.FirmwareVersion} ({state.FirmwareRegions.Sum(r => r.Value.Length)} bytes)");
                    }
                    else if (f[0] == "quit")
                    {
                        Environment.Exit(0);
                    }
                    else
                    {
                        Device.Log("commands: set <source> <output> <value> | show | quit");
                    }
                }
            }
        }
    }
}
