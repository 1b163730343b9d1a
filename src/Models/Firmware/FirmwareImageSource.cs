using EVLAZA.IO;

namespace EVLAZA.Models.Firmware
{
    /// <summary>
    /// Represents a firmware image source backed by a local .dat file on disk.
    /// Reads the embedded firmware stream from the binary file using length-prefix scheme.
    /// </summary>
    public class FirmwareImageSource : Source
    {
        /// <summary>
        /// Initializes a new FirmwareImageSource with the specified file path.
        /// </summary>
        /// <param name="path">The filesystem path to the firmware binary file.</param>
        public FirmwareImageSource(string path) : base(path) { }

        /// <summary>
        /// Opens the firmware image file and extracts the embedded firmware bitstream.
        /// Validates the magic header and reads the length-prefixed firmware data.
        /// </summary>
        /// <returns>A memory stream containing the extracted firmware bytestream.</returns>
        public override Stream Open()
        {
            // The firmware bytes are copied into memory because this file is closed as soon as the
            // method returns.
            using var fs = new FileStream(Path, FileMode.Open, FileAccess.Read);

            using var br = new BinaryReader(fs);
            // A file shorter than the magic yields fewer chars, so the comparison fails and it is
            // reported as corrupted.
            if (!br.ReadChars(FWImageFile.MagicStart.Length)
                .Take(FWImageFile.MagicStart.Length)
                .SequenceEqual(FWImageFile.MagicStart))
                throw new InvalidDataException("Corrupted firmware file");

            uint length = br.ReadUInt32();

            // The stored value counts from the start of the file, so the bytes already consumed by
            // the header are subtracted to get the payload size.
            return new MemoryStream(br.ReadBytes((int)(length - fs.Position)));
        }
    }
}
