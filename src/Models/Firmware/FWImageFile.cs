/*
 * Reads and writes a firmware container and parses Intel HEX into memory regions. The container
 * holds four magic characters, a UInt32 offset, a copied DEF file, length-prefixed identity
 * strings and comments, eight zero bytes, then serialized regions up to end of file. Writing
 * parses a HEX file into FWImage, which merges contiguous records, and FWImageRegion serializes
 * each region behind a header with a checksum; reading uses the offset to jump past the DEF bytes
 * and rebuilds the regions from the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace EVLAZA.Models.Firmware
{
    public class FWImageFile
    {
        public static readonly string FILE_EXT = "mefw";
        internal static readonly char[] MagicStart = { 'M', 'E', 'F', 'W' };
        public Comms.DeviceInformationModel FWInformation { get; private set; }
        public FirmwareImageSource AssociatedDEFSource { get; private set; }
        public FWImage FirmwareData { get; private set; }
        private string HexFilename;
        private string DEFFilename;
        private string OutFilename;
        private string Comments;
        public FWImageFile(string filename)
        {
            try
            {
                AssociatedDEFSource = new FirmwareImageSource(filename);
                // BinaryReader decodes chars as UTF-8 while the writer stores ASCII bytes; for
                // ASCII text each char is one byte, so the length prefixes line up.
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                using (BinaryReader br = new BinaryReader(fs))
                {
                    //Check if file is valid.
                    if (!br.ReadChars(MagicStart.Length).Take(MagicStart.Length).SequenceEqual(MagicStart))
                    {
                        throw new InvalidDataException("Corrupted firmware file");
                    }

                    // The offset written by the other constructor lands just past the embedded DEF
                    // copy, so the seek skips it and reading resumes at the identity strings.
                    uint DefStartAddr = br.ReadUInt32();
                    fs.Seek(DefStartAddr, SeekOrigin.Begin);
                    // Each string is prefixed by one length byte, so it holds at most 255
                    // characters.
                    int len = br.ReadByte();
                    string ProductName = new string(br.ReadChars(len));

                    len = br.ReadByte();
                    string ModelName = new string(br.ReadChars(len));

                    len = br.ReadByte();
                    string FWVersion = new string(br.ReadChars(len));

                    len = br.ReadByte();
                    string FWSerialNumber = new string(br.ReadChars(len));

                    // The third field is the definition version (an integer), the fourth the
                    // firmware version, as the writer stores them.
                    FWInformation = new Comms.DeviceInformationModel(ProductName, ModelName, FWVersion, FWSerialNumber, "", "");
                    len = br.ReadUInt16();
                    Comments = new string(br.ReadChars(len));

                    //Eight bytes blank for padding
                    br.ReadBytes(8);

                    // Everything left after the padding is parsed as a run of regions.
                    FirmwareData = new FWImage(fs);
                }
            }
            catch (Exception e)
            {
                AppLogger.LogInformation($"Exception: {e}");
                throw;
            }
        }

        public FWImageFile(string OutFilename, string HexFilename, string DEFFilename, string Comments, Comms.DeviceInformationModel fwInformation)
        {
            this.OutFilename = OutFilename;
            this.HexFilename = HexFilename;
            this.DEFFilename = DEFFilename;
            this.Comments = Comments;
            this.FWInformation = fwInformation;
            FileStream fs = new FileStream(OutFilename, System.IO.FileMode.Create);
            FileStream DEF_fs = new FileStream(DEFFilename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            BinaryWriter writer = new BinaryWriter(fs);
            var image = new FWImage(HexFilename);

            // The header is 4 magic bytes plus a 4-byte offset, so with a 100-byte DEF file the
            // offset written is 108, pointing right after the copied DEF.
            writer.Write(Encoding.ASCII.GetBytes(MagicStart));

            //Address where to find the DEF
            writer.Write((UInt32)(Convert.ToUInt32(DEF_fs.Length) + 4 + MagicStart.Length));
            // Flushing first keeps the magic and offset ahead of the DEF bytes, which CopyTo
            // writes straight into the file stream rather than through the writer.
            writer.Flush();
            DEF_fs.CopyTo(fs);

            //FW Information
            writer.Write(Convert.ToByte(fwInformation.ProductName.Length));
            writer.Write(Encoding.ASCII.GetBytes(fwInformation.ProductName));

            // Convert.ToByte throws OverflowException for any field longer than 255 characters,
            // which stops the write.
            writer.Write(Convert.ToByte(fwInformation.ModelName.Length));
            writer.Write(Encoding.ASCII.GetBytes(fwInformation.ModelName));

            writer.Write(Convert.ToByte(fwInformation.Version.ToString().Length));
            writer.Write(Encoding.ASCII.GetBytes(fwInformation.Version.ToString()));

            writer.Write(Convert.ToByte(fwInformation.FWVersion.Length));
            writer.Write(Encoding.ASCII.GetBytes(fwInformation.FWVersion));

            // The comments are written as plain ASCII bytes, exactly as many as this UInt16 length
            // says.
            writer.Write(Convert.ToUInt16(Comments.Length));
            if (Comments.Length > 0)
            {
                writer.Write(Encoding.ASCII.GetBytes(Comments));
            }
            //Eight bytes blank for padding
            writer.Write(new Byte[8]);

            // The regions follow the eight padding bytes directly, each with its own header, and
            // run to end of file.
            writer.Write(image.GetBytes());
            writer.Flush();
            writer.Close();
            DEF_fs.Close();
        }
    }

    public class FWImage
    {
        public List<FWImageRegion> Regions { get; private set; }
        public int Size { get; private set; }
        public int GetNumberOfRegions()
        {
            return Regions.Count();
        }

        /// <summary>
        /// Turns len hex characters into len/2 bytes: two bytes form a big-endian value, so "1A2B"
        /// yields 0x1A2B; four bytes are combined with the first byte lowest; any other count
        /// yields 0.
        /// </summary>
        private UInt64 GetAddress(char[] buffer, int len)
        {
            UInt64 address;
            byte[] addr = new Byte[len];
            for (int i = 0; i < len / 2; i++)
            {
                addr[i] = Convert.ToByte(new string(buffer).Substring(i * 2, 2), 16);
            }

            switch (len / 2)
            {
                case 2:
                    address = (UInt16)((addr[0] << 8) | addr[1]);
                    break;
                case 4:
                    address = (UInt64)((addr[3] << 24) | (addr[2] << 16) | (addr[1] << 8) | (addr[0]));
                    break;
                default:
                    address = 0;
                    break;
            }

            Array.Resize<char>(ref buffer, 1024);
            return address;
        }

        /// <summary>
        /// Parses Intel HEX records; each record is ':' + length + 4-char address + type + data +
        /// checksum; a record whose bytes and checksum do not sum to zero is refused.
        /// </summary>
        public FWImage(string HexFilename)
        {
            Int32 lineCount = 0;
            StreamReader streamReader = new StreamReader(new FileStream(HexFilename, FileMode.Open, FileAccess.Read));
            Regions = new List<FWImageRegion>();

            UInt64 highAddress = 0;
            char[] buffer = new char[1024];
            byte[] data = new byte[1024];

            while (!streamReader.EndOfStream)
            {
                // lineCount counts records, each found by scanning to the next ':', so characters
                // between records, such as line endings, are skipped.
                lineCount++;
                char c;
                do
                {
                    c = (char)streamReader.Read();
                } while (c != ':' && !streamReader.EndOfStream);

                // Reaching end of stream while scanning, even right after a ':', ends parsing
                // without error.
                if (streamReader.EndOfStream)
                {
                    break;
                }

                if (c != ':')
                {
                    throw new InvalidDataException("Missing start of code character.");
                }

                // After ':' come two hex digits of length, four of address, two of type, the data,
                // then two of checksum.
                streamReader.ReadBlock(buffer, 0, 2);
                byte len = Convert.ToByte(new string(buffer).Substring(0, 2), 16);

                streamReader.ReadBlock(buffer, 0, 4);
                UInt64 addr = GetAddress(buffer, 4);
                int sum = len + (int)(addr >> 8) + (int)(addr & 0xFF);

                // The checksum covers only the record's 16-bit address field, so the sum is taken
                // before the high part from an earlier extended-address record is added.
                addr += highAddress;
                streamReader.ReadBlock(buffer, 0, 2);

                HexFileRecordType recordType = (HexFileRecordType)Convert.ToByte(new string(buffer).Substring(0, 2), 16);
                sum += (byte)recordType;

                switch (recordType)
                {
                    case HexFileRecordType.Data:
                        // len is at most 255, so len * 2 characters always fit the 1024-char
                        // buffer.
                        streamReader.ReadBlock(buffer, 0, len * 2);
                        for (int i = 0; i < len; i++)
                        {
                            data[i] = Convert.ToByte(new string(buffer).Substring(i * 2, 2), 16);
                        }
                        // data is reused for every record; the region copies its first len bytes.
                        Regions.Add(new FWImageRegion(addr, data, len));
                        break;
                    case HexFileRecordType.EoF:
                        streamReader.ReadBlock(buffer, 0, len * 2);
                        // An end-of-file record marks the latest region as last; it throws
                        // ArgumentOutOfRangeException if no data record came before it.
                        Regions[Regions.Count - 1].Last = true;
                        break;
                    case HexFileRecordType.ExtendedSegmentAddress:
                        streamReader.ReadBlock(buffer, 0, len * 2);
                        // An extended segment address is multiplied by 16: "1000" gives 0x10000,
                        // added to later record addresses.
                        highAddress = GetAddress(buffer, len * 2) * 16;
                        break;
                    case HexFileRecordType.StartSegmentAddress:
                        // Start-address records are read only so their bytes count toward the
                        // checksum.
                        streamReader.ReadBlock(buffer, 0, len * 2);
                        break;
                    case HexFileRecordType.ExtLinearAddress:
                        streamReader.ReadBlock(buffer, 0, len * 2);
                        // An extended linear address becomes the upper 16 bits: "0800" turns a
                        // later address 0x0010 into 0x08000010.
                        highAddress = GetAddress(buffer, len * 2) << 16;
                        break;
                    case HexFileRecordType.StartLinearAddress:
                        streamReader.ReadBlock(buffer, 0, len * 2);
                        break;
                    default:
                        break;
                }

                // The checksum makes the record's bytes sum to zero; the line ending is skipped by
                // the next scan for ':'.
                for (int i = 0; i < len; i++)
                {
                    // Worked example: ":02000000ABCD86" sums 0x02 + 0x00 + 0x00 + 0x00 + 0xAB +
                    // 0xCD = 0x17A, and adding the checksum 0x86 gives 0x200, whose low byte is 0.
                    sum += Convert.ToByte(new string(buffer, i * 2, 2), 16);
                }
                streamReader.ReadBlock(buffer, 0, 2);
                if (((sum + Convert.ToByte(new string(buffer, 0, 2), 16)) & 0xFF) != 0)
                {
                    throw new InvalidDataException($"Checksum error on line {lineCount}.");
                }
            }

            // Merge regions with contiguous address.
            for (int i = 0; i < Regions.Count - 1; i++)
            {
                // Only neighbours in list order are joined, and after a merge i steps back so the
                // same region is tried against its new neighbour; regions at 0x100 with 16 bytes
                // and at 0x110 become one 32-byte region at 0x100.
                if (Regions[i].Merge(Regions[i + 1]))
                {
                    Regions.Remove(Regions[i + 1]);
                    i--;
                }
            }

            if (Regions.Count() <= 0)
            {
                throw new InvalidDataException("Empty FW file");
            }
        }

        public FWImage(FileStream fs)
        {
            Regions = new List<FWImageRegion>();
            // Regions are read back to back until the stream position reaches its length, and Size
            // sums their data lengths.
            while (fs.Position != fs.Length)
            {
                try
                {
                    var current = new FWImageRegion(fs);
                    Size += current.data.Length;
                    Regions.Add(current);
                }
                catch (Exception e)
                {
                    // Any failure, including a truncated trailing header, is logged and replaced
                    // by a generic InvalidDataException, so the original exception appears only in
                    // the log.
                    AppLogger.LogInformation($"Exception: {e}");
                    throw new InvalidDataException("Invalid FW file");
                }
            }
        }

        public byte[] GetBytes()
        {
            var list = new List<Byte>();
            foreach (var region in Regions)
            {
                list.AddRange(region.GetBytes());
            }

            return list.ToArray();
        }
    }

    /// <summary>
    /// One contiguous block of firmware bytes with its start address, serialized as a 16-byte
    /// header ("FW", UInt32 address, UInt32 length, a last flag, three padding bytes, UInt16
    /// checksum) followed by the data.
    /// </summary>
    public class FWImageRegion
    {
        public static readonly char[] FW_REGION_MAGIC = { 'F', 'W' };
        public bool Last;
        public UInt64 StartAddress { get; private set; }
        public byte[] data { get; private set; }
        public int PaddingBytes { get; private set; }
        public UInt16 Crc { get; private set; }

        public FWImageRegion(UInt64 address, byte[] buffer, int bufferLen, bool Last = false)
        {
            this.Last = Last;
            StartAddress = address;
            data = new byte[bufferLen];
            Array.Copy(buffer, data, bufferLen);
        }

        public FWImageRegion(Stream stream)
        {
            // BinaryReader reads little-endian values while GetBytes uses BitConverter in host
            // order; the two agree on little-endian machines.
            BinaryReader reader = new BinaryReader(stream);

            if (!reader.ReadChars(FW_REGION_MAGIC.Length).Take(FW_REGION_MAGIC.Length).SequenceEqual(FW_REGION_MAGIC))
            {
                throw new InvalidDataException("Can't find magic for this sequence. Aborting");
            }

            StartAddress = reader.ReadUInt32();
            uint dataLength = reader.ReadUInt32();
            // Only a flag byte of exactly 1 means last; any other value means not last.
            if (reader.ReadByte() == 1)
            {
                Last = true;
            }
            else
            {
                Last = false;
            }

            // The first padding byte is kept as PaddingBytes and the next two are skipped,
            // matching the three zero bytes GetBytes writes.
            PaddingBytes = reader.ReadByte();
            reader.ReadBytes(2);
            Crc = reader.ReadUInt16();
            // A length above int.MaxValue, or beyond the bytes left in a seekable stream, is
            // refused before reading, so a truncated region cannot pass as shorter data.
            if (dataLength > int.MaxValue || (stream.CanSeek && dataLength > stream.Length - stream.Position))
            {
                throw new InvalidDataException("Region length exceeds the available data. Aborting");
            }
            data = reader.ReadBytes((int)dataLength);
        }

        /// <summary>
        /// Joins the other region onto this one when the two touch: appended when it starts where
        /// this ends, taking its Last; prepended when it ends where this starts, keeping this Last.
        /// Returns false and changes nothing otherwise.
        /// </summary>
        public bool Merge(FWImageRegion otherRegion)
        {
            bool hasMerged = false;
            if (((long)StartAddress + data.Length) == ((long)otherRegion.StartAddress))
            {
                data = data.Concat(otherRegion.data).ToArray();
                Last = otherRegion.Last;
                hasMerged = true;
            }
            else if (((long)otherRegion.StartAddress + otherRegion.data.Length) == ((long)StartAddress))
            {
                StartAddress = otherRegion.StartAddress;
                data = otherRegion.data.Concat(data).ToArray();
                hasMerged = true;
            }
            return hasMerged;
        }

        /// <summary>
        /// Fletcher-16 style checksum: two running sums modulo 255, packed as B high and A low;
        /// bytes {1, 2} give A = 3 and B = 4, so 0x0403, and empty data gives 0.
        /// </summary>
        public static UInt16 ComputeCrc(byte[] data)
        {
            UInt16 CkSum_A = 0, CkSum_B = 0;

            for (int i = 0; i < data.Length; i++)
            {
                CkSum_A = (ushort)((CkSum_A + data[i]) % 255);
                CkSum_B = (UInt16)((CkSum_B + CkSum_A) % 255);
            }

            return (UInt16)((CkSum_B << 8) | (CkSum_A));
        }

        public Byte[] GetBytes()
        {
            var list = new List<Byte>();

            list.AddRange(Encoding.ASCII.GetBytes(FW_REGION_MAGIC));
            // The start address is cast to 32 bits, so any higher bits are dropped.
            list.AddRange(BitConverter.GetBytes((UInt32)StartAddress));
            list.AddRange(BitConverter.GetBytes((UInt32)(data.Length)));
            if (Last)
            {
                list.Add(1);
            }
            else
            {
                list.Add(0);
            }
            // Padding 3 bytes.
            list.AddRange(new byte[3]);

            // The checksum is computed over the current data, so a merged region gets a checksum
            // of its combined bytes.
            list.AddRange(BitConverter.GetBytes(ComputeCrc(data)));
            list.AddRange(data);

            return list.ToArray();
        }
    }

}
