/*
 * Stands for an empty PDM slot: it has no visual form, ignores real-time data, and its firmware
 * config block is a single byte.
 */
using System.IO;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace EVLAZA.PDMObjects
{
    public class objEmpty : PDMobjBaseClass
    {
        public objEmpty(int ObjectVersion) : base(ObjectVersion) { }

        [JsonIgnore] public override PDMObjectType ObjectType => PDMObjectType.Empty;
        [JsonIgnore] public override bool hasVisualRepresentation => false;
        public override string GetObjectTypeAsString() => "Empty";
        public override string ToString() => "EMPTY";

        // Empty object does not have real-time data
        public override void UpdateRealTimeData(byte[] data) { }

        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            // Writing only a zero count lets a reader of the config block skip this object,
            // because no float values follow.
            writer.Write((byte)0); // 0 configs
        }
    }
}
