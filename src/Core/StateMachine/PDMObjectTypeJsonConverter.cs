/*
 * Converts PDMObjectType to and from its integer value in JSON; Read accepts only a number token,
 * so an enum name written as a JSON string throws JsonException.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using EVLAZA.PDMObjects;
using System;

namespace EVLAZA.Core.StateMachine
{
    public class PDMObjectTypeJsonConverter : JsonConverter<PDMObjectType>
    {
        public override PDMObjectType Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Number)
            {
                // Any Int32 is cast, even one with no named member; a fractional or out-of-range
                // number makes GetInt32 throw.
                return (PDMObjectType)reader.GetInt32();
            }
            throw new JsonException("Invalid format for PDMObjectType");
        }

        public override void Write(Utf8JsonWriter writer, PDMObjectType value, JsonSerializerOptions options)
        {
            writer.WriteNumberValue((int)value);
        }
    }

}
