// Stand-in for the DbcParserLib NuGet package (namespace DbcParserLib.Model): the message and signal
// records that Parser fills from a DBC file, with the members the program reads.
namespace DbcParserLib.Model
{
    /// <summary>Raw value type of a signal: the SG_ sign, or SIG_VALTYPE_ for floating point.</summary>
    public enum DbcValueType
    {
        Signed,
        Unsigned,
        IEEEFloat,
        IEEEDouble
    }

    /// <summary>One BO_ entry of a DBC file.</summary>
    public class Message
    {
        /// <summary>CAN identifier without the extended-frame flag (bit 31 of the DBC id).</summary>
        public uint ID { get; internal set; }
        public bool IsExtID { get; internal set; }
        public string Name { get; internal set; }
        /// <summary>Text of the CM_ BO_ comment, or null when the file has none.</summary>
        public string Comment { get; internal set; }
        public List<Signal> Signals { get; } = new List<Signal>();

        internal uint RawID;
    }

    /// <summary>One SG_ line of a message.</summary>
    public class Signal
    {
        public string Name { get; internal set; }
        /// <summary>Start bit as written in the DBC (the MSB for Motorola signals).</summary>
        public int StartBit { get; internal set; }
        public int Length { get; internal set; }
        /// <summary>1 for Intel (@1), 0 for Motorola (@0).</summary>
        public byte ByteOrder { get; internal set; }
        public DbcValueType ValueType { get; internal set; }
        public double Factor { get; internal set; }
        public double Offset { get; internal set; }
        public string Unit { get; internal set; }
    }
}
