namespace EVLAZA.UI.DBCHandling
{
    /// <summary>
    /// Converts between a DBC signal's start bit and the PDM's internal start bit.
    ///
    /// The PDM keeps signal start bits as the index of the signal's least significant bit.
    /// A raw DBC start bit uses the DBC's own convention, where Motorola signals point at
    /// their MSB instead - so for Motorola signals the two values differ.
    /// </summary>
    public static class DbcBitLayout
    {
        /// <summary>
        /// True when a Motorola signal's LSB lands in another byte (a "multibyte" Motorola
        /// signal): the field's least significant bit falls below bit 0 of its byte.
        /// </summary>
        public static bool IsMultiByteMotorola(int dbcStartBit, int length)
        {
            // Example: start bit 5, length 8 gives 5 - 7 = -2, so the LSB falls into the next
            // byte.
            return (dbcStartBit % 8) - (length - 1) < 0;
        }

        /// <summary>
        /// The PDM start bit for a DBC signal, or null when the signal cannot be represented
        /// (a multibyte Motorola signal that is not a whole number of bytes starting at bit 7).
        /// For a single byte Motorola signal, DBC's start bit is the MSB of the string.
        /// This assumes the max bit of the current byte and subtracts enough bits for the full length of the data to fit in the byte.
        /// </summary>
        public static int? ToPdmStartBit(int dbcStartBit, int length, bool motorola)
        {
            if ((!motorola) || length <= 0)
            {
                return dbcStartBit;
            }

            int byteStart = dbcStartBit / 8;
            int lsbOffset = dbcStartBit % 8;

            // Example: Motorola start bit 13 (byte 1, bit 5), length 4 gives 5 - 3 = 2, so the PDM
            // start bit is 8 + 2 = 10.
            if ((lsbOffset - (length - 1)) >= 0)
            {
                return (byteStart * 8) + lsbOffset - (length - 1);                  // LSB inside the start byte.
            }

            // Example: start bit 15, length 16 gives PDM start bit 8.
            if ((lsbOffset == 7) && (length % 8 == 0))
            {
                return (byteStart * 8);                                             // Full-byte multibyte Motorola.
            }

            return null;                                                            // Unrepresentable.
        }

        /// <summary>
        /// The raw DBC start bit for a PDM start bit. Exact inverse of ToPdmStartBit() for every
        /// representable signal.
        /// </summary>
        public static int ToDbcStartBit(int pdmStartBit, int length, bool littleEndian)
        {
            if (littleEndian || length <= 0) { return pdmStartBit; }

            // Example: PDM start bit 10, length 4 gives 2 + 4 <= 8, so DBC start bit 13, matching
            // the forward example.
            if (((pdmStartBit % 8) + length) <= 8) { return pdmStartBit + length - 1; }   // Signal fits inside one byte.
            // Example: PDM start bit 8, length 16 gives DBC start bit 15.
            if (((pdmStartBit % 8) == 0) && (length % 8 == 0)) { return pdmStartBit + 7; }   // Full-byte multibyte Motorola.
            return pdmStartBit;
        }
    }
}
