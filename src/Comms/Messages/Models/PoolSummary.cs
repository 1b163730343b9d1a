/*
 * Describes one memory pool by its slot size, slot counts, fragmentation and total size, parsed
 * from a fixed 16-byte binary record.
 */
namespace EVLAZA.Comms.Messages.Models
{
    public readonly struct PoolSummary
    {
        public ushort SlotSize { get; }
        public ushort TotalSlots { get; }
        public ushort AllocatedSlots { get; }
        public ushort ReservedSlots { get; }
        public uint InternalFragmentation { get; }
        public uint TotalSize { get; }
        
        public PoolSummary(ushort slotSize, ushort totalSlots, ushort allocatedSlots, 
                            ushort reservedSlots, uint internalFragmentation, uint totalSize)
        {
            SlotSize = slotSize;
            TotalSlots = totalSlots;
            AllocatedSlots = allocatedSlots;
            ReservedSlots = reservedSlots;
            InternalFragmentation = internalFragmentation;
            TotalSize = totalSize;
        }

        /// <summary>
        /// Reads the six fields in declaration order, four 16-bit values then two 32-bit values, in
        /// the host's byte order as BitConverter uses it. Returns the struct with the offset just
        /// past it, so records can be parsed back to back.
        /// </summary>
        public static (PoolSummary, int) FromBytes(byte[] payload, int offset)
        {
            if (payload == null) throw new ArgumentNullException(nameof(payload));
            // The bounds check comes before any read. With a 20-byte payload, offset 4 passes (4 +
            // 16 = 20) and offset 5 throws.
            if (offset + GetStructureSize() > payload.Length)
                throw new ArgumentOutOfRangeException(nameof(offset), "Insufficient data in payload to parse PoolSummary.");

            // Data
            ushort slotSize = BitConverter.ToUInt16(payload, offset);
            offset += 2;
            ushort totalSlots = BitConverter.ToUInt16(payload, offset);
            offset += 2;

            ushort allocatedSlots = BitConverter.ToUInt16(payload, offset);
            offset += 2;
            ushort reservedSlots = BitConverter.ToUInt16(payload, offset);
            offset += 2;

            uint internalFragmentation = BitConverter.ToUInt32(payload, offset);
            offset += 4;
            uint totalSize = BitConverter.ToUInt32(payload, offset);
            offset += 4;

            return (new PoolSummary(slotSize, totalSlots, allocatedSlots, reservedSlots, internalFragmentation, totalSize), offset);
        }

        public static int GetStructureSize()
        {
            // 2*2 + 2*2 + 2*4 = 16 bytes.
            return 2 * sizeof(ushort) + 2 * sizeof(ushort) + 2 * sizeof(uint); // 4 uint16 fields + 2 uint32 fields
        }

        public override string ToString()
        {
            // TotalSize 4096, AllocatedSlots 3, TotalSlots 8, SlotSize 512 and fragmentation 40
            // give "Pool (4096B): 3/8 slots used. Slot Size: 512B, Frag: 40B"; reserved slots are
            // not shown.
            return $"Pool ({TotalSize}B): {AllocatedSlots}/{TotalSlots} slots used. Slot Size: {SlotSize}B, Frag: {InternalFragmentation}B";
        }
    }
}
