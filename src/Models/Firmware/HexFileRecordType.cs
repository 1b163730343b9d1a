/*
 * Numbers the Intel HEX record types, stored as a byte.
 */
namespace EVLAZA.Models.Firmware {
    public enum HexFileRecordType : byte {
        Data = 0,
        EoF = 1,
        ExtendedSegmentAddress = 2,
        StartSegmentAddress = 3,
        ExtLinearAddress = 4,
        StartLinearAddress = 5
    }
}
