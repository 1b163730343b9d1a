/*
 * Parses reported values: a 16-bit count at payload bytes 1 and 2, then that many 32-bit floats
 * from byte 3, stored in order in reportedEntities.
 */
namespace EVLAZA.Comms.Messages.Reporting
{
    /// <summary>
    /// Message Reported data Packet
     /// byte        command
     /// uint16_t    N.Entitites
    /// </summary>
    public class SendReportResponse : MessageResponse
    {
        public List<float> reportedEntities { get; } = new List<float>();

        public SendReportResponse(byte[] payload) :
            base(Enumerations.Type.MessageType.RSP,
                 Enumerations.Class.MessageClass.Reporting,
                 Enumerations.Commands.ReportingCommand.SendReport,
                 payload)
        {
            var count = BitConverter.ToUInt16(payload, 1);
            // Integer division checks that the floats fit: a 15-byte payload holds (15 - 3) / 4 =
            // 3 floats, so a count of 4 throws.
            if (count > (payload.Length - 3) / sizeof(float))
                throw new ArgumentOutOfRangeException(nameof(payload), "Insufficient data in payload for the declared entity count.");
            for(int i = 0; i< count; i++)
            {
                // Value i starts at byte 3 + 4i.
                var value = BitConverter.ToSingle(payload, 3 + (i *sizeof(float)));
                
                reportedEntities.Add(value);
            }
        }
    }
}
