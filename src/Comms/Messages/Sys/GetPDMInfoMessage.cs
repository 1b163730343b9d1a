/*
 * Requests general device information and parses the reply: a fixed binary header of counts and
 * memory figures, then a run of NUL-separated UTF-8 strings. The first four strings are always
 * read. The UUID, a hex hash and a feature flag are read only when the split yields enough parts.
 */
using System;
using System.Text;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Enumerations.Class;

namespace EVLAZA.Comms.Messages.Sys
{
    public class GetPDMInfoRequest : MessageRequest
    {
        public GetPDMInfoRequest() : base(MessageType.REQ, MessageClass.Sys, SysCommand.GetPDMInfo)
        {
        }
    }

    public class GetPDMInfoResponse : MessageResponse
    {
        public uint numDataLinks;
        public uint numModules;
        public uint numTables;
        public uint numChains;
        public uint TotalMallocMemory;
        public uint TotalUtaskerMemory;
        public uint PercUsedMallocMemory;
        public uint PercUsedUtaskerMemory;
        public string productName;
        public string modelName;
        public string version;
        public string PDMFwVersion;
        public string UUID;
        public ushort Hash = 0;
        public bool HasHash = false;
        public bool PasswordProtectionFeature = false;


        public static object CommandIds { get; }

        public GetPDMInfoResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Sys, SysCommand.GetPDMInfo, payload)
        {
            // Header: one byte, four 16-bit counts, two 32-bit totals and two percentage bytes, 1
            // + 8 + 8 + 2 = 19 bytes, so the strings begin at offset 19.
            int dataOffset = 0;

            //HW
            byte HWVersion = payload[dataOffset]; dataOffset += 1;

            //FW
            numDataLinks = BitConverter.ToUInt16(payload, dataOffset); dataOffset += 2;
            numModules = BitConverter.ToUInt16(payload, dataOffset); dataOffset += 2;
            numTables = BitConverter.ToUInt16(payload, dataOffset); dataOffset += 2;
            numChains = BitConverter.ToUInt16(payload, dataOffset); dataOffset += 2;

            //Memory
            TotalMallocMemory = BitConverter.ToUInt32(payload, dataOffset); dataOffset += 4;
            TotalUtaskerMemory = BitConverter.ToUInt32(payload, dataOffset); dataOffset += 4;

            //Perc mem use
            PercUsedUtaskerMemory = payload[dataOffset]; dataOffset += 1;
            PercUsedMallocMemory = payload[dataOffset]; dataOffset += 1;

            //Make sub array of only strings
            byte[] bNames = new byte[payload.Length - dataOffset];
            Buffer.BlockCopy(payload, dataOffset, bNames, 0, bNames.Length);

            //Unpack strings
            string decoded = Encoding.UTF8.GetString(bNames);
            // Split keeps empty parts, so a trailing NUL adds an empty last element; five strings
            // ending in a NUL give six parts.
            string[] sNames = decoded.Split('\0');

            productName = sNames[0];
            modelName = sNames[1];
            version = sNames[2];
            PDMFwVersion = sNames[3];
            if (sNames.Length > 5)
                UUID = sNames[4];

            if (sNames.Length > 6 && !string.IsNullOrEmpty(sNames[5]))
            {
                // The hash string is parsed as base 16, so "1A2F" gives 6703; a non-hex string
                // throws FormatException.
                Hash = Convert.ToUInt16(sNames[5], 16);
                HasHash = true;
            }
            else
                HasHash = false;

            // The flag is set only when more than seven parts exist and the seventh part compares
            // equal to PW under the current culture.
            if (sNames.Length > 7 && PW_PROT_FUNC.CompareTo(sNames[6]) == 0)
                PasswordProtectionFeature = true;
            else
                PasswordProtectionFeature = false;
        }

        public const string PW_PROT_FUNC = "PW";
    }
}
