/*
 * Handles DBC data for CAN inputs. GetDataFormat maps a parsed signal to an input format: Float
 * when the scaling factor is fractional, otherwise SignedInt or UnsignedInt according to the
 * signal's value type.
 */
using DbcParserLib;
using DbcParserLib.Model;
using static EVLAZA.PDMObjects.objCANInputMessage;

namespace EVLAZA.HelperClasses.DBCSystem
{
    public static class DBCSystem
    {
        public static void LoadDBCFile(string filePath)
        {
        }

        private static CANDataInputFormats GetDataFormat(Signal sig)
        {
            // Factor % 1 is nonzero only for a fractional factor. For example, 0.1 gives Float,
            // while 1 or 2 fall through to the integer checks.
            if (sig.Factor % 1d != 0d)
            {
                return CANDataInputFormats.Float;
            }
            else
            {
                if (sig.ValueType == DbcValueType.Signed)
                {
                    return CANDataInputFormats.SignedInt;
                }
                else
                {
                    return CANDataInputFormats.UnsignedInt;
                }
            }
        }
    }
}
