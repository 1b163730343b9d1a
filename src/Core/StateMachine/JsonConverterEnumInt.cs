using System.Text.Json;
using System.Text.Json.Serialization;
using System;

namespace EVLAZA.Core.StateMachine
{
    /// <summary>
    /// Writes any enum as its integer value and reads it back the same way; Read needs a numeric
    /// token, since GetInt32 throws on anything else.
    /// </summary>
    public class JsonConverterEnumInt<T> : JsonConverter<T> where T : Enum
    {
        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Assuming the JSON contains an integer
            int intValue = reader.GetInt32();
            // You can map the integer to the corresponding enum value
            return (T)Enum.ToObject(typeof(T), intValue);
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            // Convert the enum value back to an integer when serializing
            writer.WriteNumberValue(Convert.ToInt32(value));
        }
    }
}
