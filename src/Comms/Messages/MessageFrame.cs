/*
 * Defines the common message frame: type, class, command and a byte payload. It serializes to the
 * wire layout DeviceModel decodes and computes a Fletcher-16 checksum over type, class, command
 * and payload. Requests and responses derive from it; Equals and ToString compare and describe
 * frames by these fields.
 */
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EVLAZA.Comms.Messages
{
    public abstract class MessageFrame : IMessageFrame
    {
        /// <summary>
        /// The same two sync bytes DeviceModel looks for at the start of each frame.
        /// </summary>
        public static readonly byte[] StartOfFrame = { 0x4D, 0x45 };

        public MessageType Type { get; protected set; }
        public MessageClass Class { get; protected set; }
        public MessageCommand Command { get; protected set; }
        /// <summary>
        /// Subclass constructors append to Payload after this base has added any payload passed to
        /// it.
        /// </summary>
        public List<byte> Payload { get; protected set; } = new List<byte>(); 

        public MessageFrame(MessageType messageType, MessageClass messageClass, MessageCommand commandId) : this(messageType, messageClass, commandId, null)
        {
        }

        public MessageFrame(MessageType messageType, MessageClass messageClass, MessageCommand messageCommand, byte[] payload)
        {
            Type = messageType;
            Class = messageClass;
            Command = messageCommand;
            
            if (payload != null)
            {
                Payload.AddRange(payload);
            }
        }

        public byte[] ToArray()
        {
            return ToArray(true);
        }

        /// <summary>
        /// Layout: two sync bytes, the payload length as two bytes, then type, class, command, the
        /// payload and the two CRC bytes. BitConverter writes in host order. An empty payload gives
        /// 9 bytes with the CRC and 7 without.
        /// </summary>
        public byte[] ToArray(bool includeCrc)
        {
            List<byte> data = new List<byte>();

            data.AddRange(StartOfFrame);
            data.AddRange(BitConverter.GetBytes((ushort)Payload.Count));
            data.Add((byte)Type);
            data.Add((byte)Class);
            data.Add((byte)Command);
            data.AddRange(Payload);

            if(includeCrc)
            {
                data.AddRange(BitConverter.GetBytes(this.ComputeCrc()));
            }
            
            return data.ToArray();
        }

        public ushort ComputeCrc()
        {
            List<byte> data = new List<byte>() { (byte)Type, (byte)Class, (byte)Command };

            data.AddRange(Payload);

            return ComputeCrc(data.ToArray());
        }

        /// <summary>
        /// crcA sums the bytes and crcB sums the running crcA, both modulo 255, with crcB as the
        /// high byte. Example: {0x01, 0x02} gives crcA 1 then 3 and crcB 1 then 4, so 0x0403; an
        /// empty array gives 0.
        /// </summary>
        public static ushort ComputeCrc(byte[] data) 
        {
            ushort crcA = 0;
            ushort crcB = 0;

            for (int crcIdx = 0; crcIdx < data.Length; crcIdx++)
            {
                crcA = (ushort)((crcA + data[crcIdx]) % 255);
                crcB = (ushort)((crcB + crcA) % 255);
            }

            return (ushort)((crcB << 8) | crcA);
        }

        /// <summary>
        /// Compares type, class, command and then the payload bytes in order; msg must not be null.
        /// </summary>
        public bool Equals(MessageFrame msg)
        {
            if (this.Type != msg.Type)
            {
                return false;
            }

            if (this.Class != msg.Class)
            {
                return false;
            }

            if (this.Command != msg.Command)
            {
                return false;
            }

            return Payload.SequenceEqual(msg.Payload);
        }

        public override string ToString()
        {
            // The hash code prefix tells instances apart in logs; the brackets hold the payload
            // size.
            return GetHashCode().ToString() +  " " + Type?.ToString() + " " + Class?.ToString() + "." + Command?.ToString() + " [" + Payload.Count.ToString() + "]";
        }

        public string ToString(bool printPayload)
        {
            string result = this.ToString();

            if (printPayload)
            {
                // Appends the whole frame, CRC included, as dash-separated hex pairs.
                result += "\n" + BitConverter.ToString(this.ToArray());
            }

            return result;
        }

    }
}
