/*
 * Byte-sized tag that says whether serialized data is config data or trigger sources.
 */
namespace EVLAZA.PDMObjects
{
    public enum SerializeDataType : byte
    {
        ConfigData = 0,
        TriggerSources = 1
    }
}
