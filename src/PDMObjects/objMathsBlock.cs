using EVLAZA.HelperClasses;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;


namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// Represents a Maths Block in the PDM system for performing mathematical operations.
    /// This class allows for the creation, manipulation, and serialization of maths expressions
    /// along with variable mappings (input sources).
    /// </summary>
    public class objMathsBlock : PDMobjBaseClass
    {
        // Hidden backing fields per convention
        private string _expression;

        private string _parsedExpressionJson;

        [ReadOnly(true)]
        private Dictionary<string, TriggerSource> _variableMappings = new Dictionary<string, TriggerSource>();

        // Empty constructor for serialization (Object Reader)
        [JsonConstructor]
        public objMathsBlock(int ObjectVersion)
            : base(ObjectVersion)
        {
            Expression = string.Empty;
            _variableMappings = new Dictionary<string, TriggerSource>();
            ParsedExpressionJson = string.Empty;
        }

        // Constructor with expression and variable mappings
        public objMathsBlock(int ObjectVersion, string expression, Dictionary<string, TriggerSource> variableMappings)
            : base(ObjectVersion)
        {
            Expression = expression;
            // The caller's dictionary is copied; a null argument throws here, before the
            // expression is parsed.
            _variableMappings = new Dictionary<string, TriggerSource>(variableMappings);
            ParsedExpressionJson = ParseExpression(expression);
        }

        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.MathsBlock;

        [JsonIgnore]
        protected override string DefaultBaseName => "MathsBlock"; // Design-time naming

        //  visual aspects

        [JsonIgnore]
        public override bool hasVisualRepresentation
        {
            get { return true; }
        }

        /// <summary>
        /// Gets or sets the mathematical expression as a string
        /// </summary>
        [ReadOnly(true)]
        public string Expression
        {
            get => _expression;
            set { if (!Equals(_expression, value)) { _expression = value; OnPropertyChanged(nameof(Expression)); } }
        }

        /// <summary>
        /// Gets or sets the parse expression tree in JSON format
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public string ParsedExpressionJson
        {
            get => _parsedExpressionJson;
            set { if (!Equals(_parsedExpressionJson, value)) { _parsedExpressionJson = value; OnPropertyChanged(nameof(ParsedExpressionJson)); } }
        }

        /// <summary>
        /// Gets the dictionary of variable mappings to object and output link IDs
        /// </summary>
        [JsonIgnore]
        [ReadOnly(true)]
        [Browsable(true)]
        public IReadOnlyDictionary<string, TriggerSource> VariableMappings => _variableMappings;

        // JSON serialization support - hidden from UI and other serializers
        [JsonPropertyName("VariableMappings")]
        [Browsable(false)]
        public Dictionary<string, TriggerSource> VariableMappingsForSerialization
        {
            get => _variableMappings;
            // A null from JSON becomes an empty dictionary, so _variableMappings is never null
            // after deserialization.
            set => _variableMappings = value ?? new Dictionary<string, TriggerSource>();
        }

        /// <summary>
        /// Sets or updates a variable mapping with specific source object and output link IDs
        /// </summary>
        /// <param name="variableName">Variable name in the expression (e.g., "VAR1")</param>
        /// <param name="source">TriggerSource containing object and output link IDs</param>
        public void SetVariableMapping(string variableName, TriggerSource source)
        {
            if (string.IsNullOrEmpty(variableName))
                throw new ArgumentNullException(nameof(variableName));
            _variableMappings[variableName] = source ?? throw new ArgumentNullException(nameof(source));
            // Input links are built from the mappings, so every mapping change must invalidate the
            // cached links.
            InvalidateInputLinkCache();
            OnPropertyChanged(nameof(VariableMappings));
        }

        /// <summary>
        /// Removes a variable mapping
        /// </summary>
        /// <param name="variableName">Variable name to remove</param>
        /// <returns>True if found and removed, false otherwise</returns>
        public bool RemoveVariableMapping(string variableName)
        {
            if (string.IsNullOrEmpty(variableName))
                return false;

            var removed = _variableMappings.Remove(variableName);
            if (removed)
            {
                InvalidateInputLinkCache();
                OnPropertyChanged(nameof(VariableMappings));
            }
            return removed;
        }

        /// <summary>
        /// Clears all variable mappings
        /// </summary>
        public void ClearVariableMappings()
        {
            if (_variableMappings.Count > 0)
            {
                _variableMappings.Clear();
                InvalidateInputLinkCache();
                OnPropertyChanged(nameof(VariableMappings));
            }
        }

        /// <summary>
        /// Replaces all variable mappings with new mappings
        /// </summary>
        /// <param name="newMappings">Dictionary with new variable mappings</param>
        public void ReplaceVariableMappings(Dictionary<string, TriggerSource> newMappings)
        {
            // The incoming dictionary is copied so the caller cannot alter the mappings
            // afterwards; null gives an empty set.
            _variableMappings = newMappings != null
                ? new Dictionary<string, TriggerSource>(newMappings)
                : new Dictionary<string, TriggerSource>();
            InvalidateInputLinkCache();
            OnPropertyChanged(nameof(VariableMappings));
        }

        /// <summary>
        /// Checks if a variable has a mapping
        /// </summary>
        /// <param name="variableName">Variable name to check</param>
        /// <returns>True if mapping exists, false otherwise</returns>
        public bool HasVariableMapping(string variableName)
        {
            return !string.IsNullOrEmpty(variableName) && _variableMappings.ContainsKey(variableName);
        }

        /// <summary>
        /// Gets the source mapping for a variable (safe access)
        /// </summary>
        /// <param name="variableName">Variable name to get mapping for</param>
        /// <param name="source">TriggerSource output parameter</param>
        /// <returns>True if mapping exists, false otherwise</returns>
        public bool TryGetVariableMapping(string variableName, out TriggerSource source)
        {
            if (string.IsNullOrEmpty(variableName))
            {
                source = null;
                return false;
            }
            return _variableMappings.TryGetValue(variableName, out source);
        }

        /// <summary>
        /// Gets the maths block output value
        /// </summary>
        [JsonIgnore]
        public float MathsOutput => GetOutputValue(0);

        // ===================== Parsing =====================
        public string ParseExpression(string expression)
        {
            // Parsing resolves variable names against the current mappings, so set the mappings
            // first.
            var result = MathsExpressionParser.Parse(expression, _variableMappings);
            if (!result.Success)
            {
                // Failure is returned as a string starting with "Error: " and not as an exception.
                return "Error: " + result.ErrorMessage;
            }
            var options = new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            return JsonSerializer.Serialize(result.ParsedTree, options);

        }

        public override string GetObjectTypeAsString()
        {
            return "MathsBlock";
        }

        protected override List<InputLink> BuildRawInputLinks()
        {
            var raw = new List<InputLink>();
            foreach (var kvp in _variableMappings)
            {
                raw.Add(new InputLink { triggerSource = kvp.Value, InputLinkName = kvp.Key });
            }
            return raw;
        }

        // ===================== Serialization =====================

        /// <summary>
        /// Serializes the maths block object to a firmware binary format.
        /// </summary>
        /// <param name="writer">BinaryWriter to write the serialized data</param>
        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            // Start with base properties
            base.SerializeToFirmwareBinary(writer);
            var supportedConfigs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);
            // Write number of configs, outputs, and inputs
            writer.Write((byte)supportedConfigs.Count);
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            // Counts are single bytes, so more than 255 inputs would wrap and no longer match the
            // entries written.
            writer.Write((byte)_variableMappings.Count);
            AppLogger.LogInformation($"{Name} Serializing to firmware binary: Configs: {supportedConfigs.Count}, Outputs: {OutputLinks?.Count ?? 0}, Inputs: {_variableMappings.Count}");
            // Serialize configuration values
            SerializeConfigValues(writer, supportedConfigs.Cast<ConfigIndex>().ToList());

            // Serialize outputs - Serialize OutPutlink object ID's
            AppLogger.LogInformation($"Outputs:");
            foreach (var output in OutputLinks)
            {
                AppLogger.LogInformation($"  {output.OutputLinkName} (ID: {output.OutputLinkID}, ObjectID: {this.ObjectID})");

                // The link ID is written as ushort, so values above 65535 lose their upper bits.
                writer.Write((ushort)LinkidToFW(this.ObjectID, output.OutputLinkID));
            }

            // Prepare to serialize inputs and expression
            var inputIds = new List<int>();
            var inputNames = new List<string>();

            // IDs and names are gathered in one pass so the Nth ID pairs with the Nth name when
            // read back.
            foreach (var mapping in _variableMappings)
            {
                inputNames.Add(mapping.Key);
                inputIds.Add(LinkidToFW(mapping.Value.SourceObjectID, mapping.Value.OutputLinkID));
            }
            AppLogger.LogInformation($"Inputs: {inputNames.Count}");
            // Serialize input IDs
            foreach (var id in inputIds)
            {
                writer.Write((ushort)id);
                AppLogger.LogInformation($"  Input ID: {id}");
            }

            // Serialize input names (fixed 17 bytes each)
            var nameBytes = new byte[17];
            foreach (var name in inputNames)
            {
                Array.Clear(nameBytes, 0, nameBytes.Length);
                var nameData = System.Text.Encoding.ASCII.GetBytes(name);
                Array.Copy(nameData, nameBytes, Math.Min(nameData.Length, 17));
                writer.Write(nameBytes);
                AppLogger.LogInformation($"  Input Name: {name} (Length: {nameData.Length})");
            }

            // Serialize expression using MathsExpressionParser
            var expressionBytes = MathsExpressionParser.SerializeExpression(Expression, _variableMappings);
            writer.Write(expressionBytes);
            AppLogger.LogInformation($"Expression: {Expression}");
            AppLogger.LogInformation($"Serialized Expression Length: {expressionBytes.Length} bytes");
            var sb = new System.Text.StringBuilder();
            foreach (var b in expressionBytes)
                sb.AppendFormat("{0:X2} ", b);
            AppLogger.LogInformation($"  Bytes (hex): {sb.ToString().TrimEnd()}");
        }

        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            var supportedConfigs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);

            // Write number of supported configurations
            writer.Write((byte)supportedConfigs.Count);
            SerializeConfigValues(writer, supportedConfigs.Cast<ConfigIndex>().ToList());
        }

        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            foreach (var config in validCfgs)
            {
                /* no such config - maths bloc does not have any configs which
                   are not read only, so nothing here*/
            }
        }

        /// <summary>
        /// Deserializes the maths block object from a binary reader.
        /// </summary>
        /// <param name="reader">BinaryReader to read the serialized data</param>
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            // Read base properties
            base.DeserializeFromFirmwareBinary(reader);
            var supportedConfigs = Capability.Supported<ConfigIndex>(ObjectVersion);
            // Read counts
            byte numConfigs = reader.ReadByte();
            byte numOutputs = reader.ReadByte();
            byte numInputs = reader.ReadByte();

            // Validate number of configs
            if (numConfigs != supportedConfigs.Count)
            {
                AppLogger.LogError($"Mismatch in number of configs: Expected {supportedConfigs.Count}, but got {numConfigs}. Extra values will be ignored.");
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {supportedConfigs.Count}, but got {numConfigs}. Extra values will be ignored.");
            }
            DeserializeOutputLinksFromFirmwareBinary(reader, numOutputs);

            // Read input link IDs
            List<TriggerSource> inputIds = new List<TriggerSource>();
            // Input IDs are buffered because all IDs precede all names in the stream.
            for (int i = 0; i < numInputs; i++)
            {
                ushort linkId = reader.ReadUInt16();
                var (objId, outId) = FWToLinkid(linkId);
                inputIds.Add(new TriggerSource
                {
                    SourceObjectID = objId,
                    OutputLinkID = outId
                });
                AppLogger.LogInformation($"  Input Link ID: {linkId} (Source Object ID: {objId}, Output Link ID: {outId})");
            }
            // Read input names (fixed 17 bytes each)
            byte[] nameBytes = new byte[17];
            for (int i = 0; i < numInputs; i++)
            {
                nameBytes = reader.ReadBytes(17);
                string name = System.Text.Encoding.ASCII.GetString(nameBytes).TrimEnd('\0');
                // Add throws on a duplicate name; the mappings are expected to be empty on entry.
                _variableMappings.Add(name, inputIds[i]);
            }
            InvalidateInputLinkCache();
            // Read expression
            long startPos = reader.BaseStream.Position;
            long endPos = reader.BaseStream.Length;
            int exprLen = (int)(endPos - startPos);
            byte[] exprBytes = reader.ReadBytes(exprLen);
            var expressionResult = MathsExpressionParser.DeserializeExpression(exprBytes, _variableMappings);
            // Only Expression is regenerated; ParsedExpressionJson is not updated here.
            Expression = MathsExpressionParser.ToInfix(expressionResult.ParsedTree);
        }

        public enum ConfigIndex : byte
        {
        }

        public enum OutputIndex : byte
        {
            [FirmwareRange(1)]
            [Description("Output")]
            MathsOutput = 0
        }
    }
}
