// Stands in for the PDM firmware's side of the serial framing that src/Comms/Messages/MessageFrame.cs
// writes and src/Comms/Devices/Model/DeviceModel.cs and AbstractDeviceChannel read:
// 'M' 'E', payload length (uint16 LE), type, class, command, payload, CRC (uint16 LE, two running
// sums modulo 255 over type, class, command and payload).
using System;
using System.Collections.Generic;
using System.IO;

namespace PdmDevice
{
    /// <summary>Message type, class and command bytes as src/Comms/Messages/Enumerations defines them.</summary>
    static class Proto
    {
        public const byte REQ = 0x00, RSP = 0x0F;
        public const byte Success = 0x00, Failure = 0x01;

        // Classes
        public const byte Reporting = 0, Tables = 1, Modules = 2, DataLinks = 3, Sys = 4, FirmwareUpdate = 5, DataLog = 6, TriggerLogger = 7, DBW = 8;

        // Sys commands
        public const byte GetPDMInfo = 0, GetDataEntityList = 1, GetHash = 2, SetRTC = 3, FactoryReset = 4,
            PWLockSetState = 5, PWLockGetState = 6, GetStorageStats = 7, SetKeypadConfig = 8;
        // Modules commands
        public const byte SetModule = 0, GetModule = 1, StoreInNVM = 2, RemoveModule = 3, EditModule = 4;
        // Reporting
        public const byte SendReport = 0;
        // Firmware update
        public const byte StartFirmwareUpdate = 0, RegionInfoGet = 1, RegionDataGet = 2, StatusReport = 3;
        // Data log
        public const byte IsSupported = 0, GetLogsSummary = 1, GetLogDetail = 2, GetLogRegion = 3, EraseLog = 4, FormatMemory = 5;
        // Object types (Comms ObjectType) for GetDataEntityList
        public const byte ObjDataLink = 0, ObjModule = 1, ObjTable = 2, ObjChain = 3;
    }

    class Frame
    {
        public static readonly byte[] StartOfFrame = { 0x4D, 0x45 };

        public byte Type, Class, Command;
        public byte[] Payload;

        public Frame(byte type, byte cls, byte command, byte[] payload)
        {
            Type = type; Class = cls; Command = command; Payload = payload ?? new byte[0];
        }

        public static ushort ComputeCrc(IEnumerable<byte> data)
        {
            ushort a = 0, b = 0;
            foreach (byte d in data)
            {
                a = (ushort)((a + d) % 255);
                b = (ushort)((b + a) % 255);
            }
            return (ushort)((b << 8) | a);
        }

        public byte[] ToArray()
        {
            var body = new List<byte> { Type, Class, Command };
            body.AddRange(Payload);
            var data = new List<byte>(StartOfFrame);
            data.AddRange(BitConverter.GetBytes((ushort)Payload.Length));
            data.AddRange(body);
            data.AddRange(BitConverter.GetBytes(ComputeCrc(body)));
            return data.ToArray();
        }

        public override string ToString()
        {
            return $"{(Type == Proto.REQ ? "REQ" : Type == Proto.RSP ? "RSP" : "T" + Type)} class {Class} cmd {Command} [{Payload.Length}]";
        }
    }

    /// <summary>Reads frames from a byte stream the way DeviceModel decodes them: hunt for the
    /// start bytes (a first byte that is not followed by the second is checked again), then length,
    /// header, payload and CRC; a frame whose CRC fails is dropped.</summary>
    class FrameReader
    {
        private readonly Stream stream;
        public FrameReader(Stream stream) { this.stream = stream; }

        private byte ReadByte()
        {
            int b = stream.ReadByte();
            if (b < 0) throw new EndOfStreamException();
            return (byte)b;
        }

        private byte[] ReadExactly(int count)
        {
            var buf = new byte[count];
            int off = 0;
            while (off < count)
            {
                int n = stream.Read(buf, off, count - off);
                if (n <= 0) throw new EndOfStreamException();
                off += n;
            }
            return buf;
        }

        /// <summary>Returns the next frame with a good CRC; frames with a bad one are reported and skipped.</summary>
        public Frame Read(Action<string> log)
        {
            while (true)
            {
                byte value = ReadByte();
                while (true)
                {
                    if (value == Frame.StartOfFrame[0])
                    {
                        value = ReadByte();
                        if (value == Frame.StartOfFrame[1]) break;
                    }
                    else
                    {
                        value = ReadByte();
                    }
                }
                ushort length = BitConverter.ToUInt16(ReadExactly(2), 0);
                byte[] body = ReadExactly(3 + length);
                ushort crc = BitConverter.ToUInt16(ReadExactly(2), 0);
                ushort computed = Frame.ComputeCrc(body);
                if (crc != computed)
                {
                    log($"dropped frame: CRC {crc:X4}, computed {computed:X4} (type {body[0]} class {body[1]} cmd {body[2]})");
                    continue;
                }
                var payload = new byte[length];
                Array.Copy(body, 3, payload, 0, length);
                return new Frame(body[0], body[1], body[2], payload);
            }
        }
    }
}
