using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.StateMachine
{
    /// <summary>
    /// Polymorphic converter that writes the concrete type as an integer "ClassType" and reads it
    /// back to choose the derived class.
    /// </summary>
    public class PDMObjectJsonConverter : JsonConverter<PDMobjBaseClass>
    {
        private static readonly Dictionary<PDMObjectType, Type> _typeMapping;
        private static readonly Dictionary<Type, PDMObjectType> _reverseTypeMapping;

        /// <summary>
        /// Summary of an object whose ClassType wasn't in this build's PDMObjectType enum and
        /// was therefore skipped during import. Surfaced via PDMObjectJsonConverter.EndImport
        /// so callers can show a single aggregated message after a DatabaseLoad instead of
        /// raising one modal dialog per unknown object.
        /// </summary>
        public readonly record struct DroppedObject(int ClassType, string Name, int ObjectID);

        // Per-import collector. ThreadStatic so concurrent imports (if any) don't interfere.
        [ThreadStatic]
        private static List<DroppedObject>? _droppedUnknownObjects;

        /// <summary>
        /// Built once per process: a class named "obj" plus a PDMObjectType member name maps to
        /// that member, so objFoo maps to PDMObjectType.Foo. Classes without the prefix or with no
        /// matching member are left out and cannot be read back.
        /// </summary>
        static PDMObjectJsonConverter()
        {
            // Get all derived PDM object types using reflection
            Assembly assembly = typeof(PDMobjBaseClass).Assembly;
            _typeMapping = new Dictionary<PDMObjectType, Type>();

            // Get all types that inherit from PDMobjBaseClass and have names starting with "obj"
            foreach (var type in assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(PDMobjBaseClass))))
            {
                string typeName = type.Name;
                if (typeName.StartsWith("obj"))
                {
                    // Parse the rest of the class name as a PDMObjectType
                    if (Enum.TryParse<PDMObjectType>(typeName.Substring(3), out var objectType))
                    {
                        _typeMapping[objectType] = type;
                    }
                }
            }
            // Each type is visited once, so the values are distinct and ToDictionary cannot meet a
            // duplicate key.
            _reverseTypeMapping = _typeMapping.ToDictionary(kvp => kvp.Value, kvp => kvp.Key);
        }

        /// <summary>
        /// Call this immediately before importing a batch of objects (e.g. a DatabaseLoad
        /// JSON) to start collecting unknown-ClassType drops. Pair with a EndImport() that
        /// retrieves the accumulated list. Not safe to nest: a nested BeginImport() replaces
        /// the outer collector.
        /// </summary>
        public static void BeginImport()
        {
            // ThreadStatic, so this replaces only this thread's collector.
            _droppedUnknownObjects = new List<DroppedObject>();
        }

        /// <summary>
        /// Returns and clears the unknown-ClassType drops collected since the most recent
        /// BeginImport(). Returns an empty list if no drops occurred or if BeginImport was
        /// never called.
        /// </summary>
        public static List<DroppedObject> EndImport()
        {
            var result = _droppedUnknownObjects ?? new List<DroppedObject>();
            // Cleared so that drops after EndImport are not recorded, because Read adds only while
            // a list exists.
            _droppedUnknownObjects = null;
            return result;
        }

        // Reading JSON and mapping to the correct PDM object.
        public override PDMobjBaseClass? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            try
            {
                // ParseValue consumes the whole value, which leaves the reader at its end token as
                // the converter contract requires.
                using var jsonDocument = JsonDocument.ParseValue(ref reader);
                // A missing or non-numeric ClassType throws here and is logged and rethrown below;
                // the int-to-enum cast never fails, so unknown numbers reach the lookup.
                int classTypeValue = jsonDocument.RootElement.GetProperty("ClassType").GetInt32();
                PDMObjectType classType = (PDMObjectType)classTypeValue;

                if (!_typeMapping.TryGetValue(classType, out var targetType))
                {
                    // Unknown ClassType — either a stray, malformed entry, or a genuinely newer object type
                    // that this build doesn't know about. Log it, drop it so the rest of the import
                    // can proceed, and return null.
                    //
                    // Drop is recorded on a per-import collector so the caller can post ONE aggregated
                    // summary modal after a DatabaseLoad rather than flooding the user with one dialog
                    // per unknown object. EndImport() returns the accumulated list.
                    string name = jsonDocument.RootElement.TryGetProperty("Name", out var nameEl) ? (nameEl.GetString() ?? "") : "";
                    // A missing ObjectID is recorded as 0, and a missing or null Name as an empty
                    // string.
                    int objectId = jsonDocument.RootElement.TryGetProperty("ObjectID", out var idEl) ? idEl.GetInt32() : 0;
                    AppLogger.LogInformation($"⚠️ Unknown ClassType {classTypeValue} on object '{name}' (ID {objectId}) — dropping on import.");
                    // Recorded only between BeginImport and EndImport on the same thread;
                    // otherwise the drop is only logged.
                    _droppedUnknownObjects?.Add(new DroppedObject(classTypeValue, name, objectId));
                    return null;
                }

                // The derived targetType does not re-enter this converter, because
                // JsonConverter<T> claims only the exact type T by default.
                return (PDMobjBaseClass?)JsonSerializer.Deserialize(jsonDocument.RootElement.GetRawText(), targetType, options);
            }
            catch (Exception ex)
            {
                AppLogger.LogInformation("Error in PDMObjectJsonConverter.Read: " + ex.Message + "\n" + ex.StackTrace);
                throw;  // Rethrow to preserve the original stack trace in outer catches.
            }
        }

        // Writing the object back to JSON.
        public override void Write(Utf8JsonWriter writer, PDMobjBaseClass value, JsonSerializerOptions options)
        {
            // Serialize the object to a JSON string
            var jsonString = JsonSerializer.Serialize(value, value.GetType(), options);

            // Deserialize the JSON string into a dictionary
            var jsonObject = JsonSerializer.Deserialize<Dictionary<string, object>>(jsonString, options);

            // Check if jsonObject is null before proceeding
            if (jsonObject != null)
            {
                // Remove any existing "ObjectType" property
                jsonObject.Remove("ObjectType");
                // Determine the appropriate int value based on the runtime type of the object
                int classTypeValue = GetPDMObjectType(value.GetType());
                // Add the "ClassType" property with the determined value
                jsonObject["ClassType"] = classTypeValue;
            }

            // Serialize the modified dictionary back to JSON
            JsonSerializer.Serialize(writer, jsonObject, options);
        }

        /// <summary>
        /// Any type absent from the reverse mapping is written with the fixed value 11 instead of
        /// failing.
        /// </summary>
        private int GetPDMObjectType(Type type)
        {
            // Use the reverse mapping to efficiently get the PDMObjectType.
            if (_reverseTypeMapping.TryGetValue(type, out var objectType))
            {
                return (int)objectType;
            }
            return 11;
        }
    }
}
