/*
 * Converts PDM object lists to and from JSON text and files, and all serialization goes through
 * one options object that carries the custom PDM object converter. Export wraps the objects and a
 * version number in a container, and the file save writes that text only when export did not
 * return the "{}" failure marker. Both import paths wrap deserialization in the converter's
 * BeginImport and EndImport calls, which gather objects dropped for an unknown ClassType. They
 * then remove null entries and run post-import processing. That processing first moves object IDs
 * so internal types sit on their fixed IDs and user objects leave reserved IDs, then rewrites
 * trigger sources that referenced a moved ID, and finally rebuilds output links and re-parses
 * logic and maths block expressions.
 */
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Logging;
using EVLAZA.Core.StateMachine;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace EVLAZA.Core
{

    public class PDMSerializationService
    {
        /// <summary>
        /// The on-disk file shape is a version number plus the object list. Objects starts as an
        /// empty list when the JSON has no Objects property, so the later RemoveAll has a list to
        /// work on.
        /// </summary>
        public class PDMFileContainer { public int ObjectVersion { get; set; } public List<PDMobjBaseClass> Objects { get; set; } = new List<PDMobjBaseClass>(); }
        /// <summary>
        /// Same data as the file container, plus the objects the converter dropped on import,
        /// handed back so the caller can report them.
        /// </summary>
        public class PDMImportResult { public int ObjectVersion { get; set; } public List<PDMobjBaseClass> Objects { get; set; } = new List<PDMobjBaseClass>(); public List<PDMObjectJsonConverter.DroppedObject> DroppedUnknownObjects { get; set; } = new List<PDMObjectJsonConverter.DroppedObject>(); }

        private readonly JsonSerializerOptions _jsonOptions;


        public PDMSerializationService()
        {
            // One options instance is built here and reused by every serialize and deserialize
            // call in this service, so the converter is always applied.
            _jsonOptions = new JsonSerializerOptions { WriteIndented = true, Converters = { new PDMObjectJsonConverter() } };
        }

        public string ExportToJsonString(IEnumerable<PDMobjBaseClass> objects, int objectVersion)
        {
            // A null input returns the same "{}" text as a failed export, and SaveToJsonFile tells
            // the two apart by checking objects itself.
            if (objects == null) return "{}";
            try
            {
                // ToList enumerates the input once, so the count that is logged and the objects
                // that are serialized come from the same snapshot.
                var container = new PDMFileContainer { ObjectVersion = objectVersion, Objects = objects.ToList() };
                AppLogger.LogInformation($"Serializing {container.Objects.Count} objects with FWVersion {objectVersion}...");
                string json = JsonSerializer.Serialize(container, _jsonOptions);
                AppLogger.LogInformation("Serialization successful.");
                return json;
            }
            catch (Exception ex) { AppLogger.LogInformation($"❌ ERROR during JSON export: {ex.Message}\n{ex.StackTrace}"); return "{}"; }
        }

        public bool SaveToJsonFile(string filePath, IEnumerable<PDMobjBaseClass> objects, int objectVersion)
        {
            try
            {
                // On export failure ExportToJsonString returns "{}". That text is not written,
                // the existing file is kept, and this method returns false.
                string json = ExportToJsonString(objects, objectVersion);
                // This check is skipped when objects is null, so "{}" is then written to the file
                // and the call returns true.
                if (objects != null && json == "{}") { AppLogger.LogInformation($"❌ ERROR: export failed, file '{filePath}' not written."); return false; }
                AppLogger.LogInformation($"Saving JSON to file: {filePath}");
                // WriteAllText replaces any existing file content; a failure here is caught below
                // and returns false.
                File.WriteAllText(filePath, json);
                AppLogger.LogInformation("File save successful.");
                return true;
            }
            catch (Exception ex) { AppLogger.LogInformation($"❌ ERROR saving JSON to file '{filePath}': {ex.Message}"); return false; }
        }
        /// <summary>
        /// Imports a list of PDM objects from a JSON string.
        /// Handles deserialization using the registered custom JsonConverter.
        /// Automatically calls post-import processing (e.g., GraphData generation).
        /// </summary>
        /// <param name="json">The JSON string to deserialize.</param>
        /// <returns>List of deserialized objects, or null/empty list on error or invalid input.</returns>
        public List<PDMobjBaseClass>? ImportFromJsonString(string json)
        {
            // Blank input returns an empty list rather than null, so a caller can tell "nothing to
            // import" from a parse failure, which returns null.
            if (string.IsNullOrWhiteSpace(json))
            {
                AppLogger.LogInformation("⚠️ WARN: Attempted to import from empty or null JSON string.");
                return new List<PDMobjBaseClass>();
            }

            try
            {
                AppLogger.LogInformation($"Deserializing objects from JSON...");
                PDMObjectJsonConverter.BeginImport();
                // This expects a bare JSON array. The container object written by
                // ExportToJsonString raises a JsonException here, which returns null, so saved
                // files must be loaded through ImportContainerFromJsonString.
                var importedObjects = JsonSerializer.Deserialize<List<PDMobjBaseClass>>(json, _jsonOptions);
                // Only the count of dropped objects is used here, in the log line; this method
                // returns no dropped list to the caller.
                var dropped = PDMObjectJsonConverter.EndImport();

                if (importedObjects != null)
                {
                    // Null entries are removed before post-processing, which calls methods on
                    // every object in the list.
                    importedObjects.RemoveAll(o => o == null);
                    if (dropped.Count > 0)
                        AppLogger.LogInformation($"⚠️ {dropped.Count} object(s) with unknown ClassType were dropped on import.");
                    AppLogger.LogInformation($"✅ Deserialization successful! {importedObjects.Count} objects loaded initially.");
                    ProcessImportedObjects(importedObjects); // Call post-processing
                    return importedObjects; // Return the processed list
                }
                else
                {
                    AppLogger.LogInformation("⚠️ WARN: JSON deserialization returned null.");
                    return null; // Indicate parsing failure explicitly
                }
            }
            catch (JsonException jsonEx)
            {
                AppLogger.LogInformation($"❌ ERROR during JSON import (JsonException): {jsonEx.Message}");
                AppLogger.LogInformation($"   Path: {jsonEx.Path}, Line: {jsonEx.LineNumber}, Position: {jsonEx.BytePositionInLine}");
                return null; // Indicate parsing failure explicitly
            }
            catch (Exception ex)
            {
                AppLogger.LogInformation($"❌ ERROR during JSON import (General Exception): {ex.Message}\n{ex.StackTrace}");
                return null; // Indicate parsing failure explicitly
            }
        }

        public PDMImportResult? ImportContainerFromJsonString(string json)
        {
            // Unlike ImportFromJsonString, blank input returns null here, the same result as a
            // parse failure.
            if (string.IsNullOrWhiteSpace(json)) return null;
            try
            {
                PDMObjectJsonConverter.BeginImport();
                var container = JsonSerializer.Deserialize<PDMFileContainer>(json, _jsonOptions);
                var dropped = PDMObjectJsonConverter.EndImport();
                if (container != null)
                {
                    container.Objects.RemoveAll(o => o == null);
                    if (dropped.Count > 0)
                        AppLogger.LogInformation($"⚠️ {dropped.Count} object(s) with unknown ClassType were dropped on import.");
                    AppLogger.LogInformation($"✅ Deserialization successful! {container.Objects.Count} objects loaded. FWVersion: {container.ObjectVersion}");
                    ProcessImportedObjects(container.Objects);
                    // The dropped list is passed through so the caller can show which unknown
                    // objects were lost.
                    return new PDMImportResult { ObjectVersion = container.ObjectVersion, Objects = container.Objects, DroppedUnknownObjects = dropped };
                }
                else { AppLogger.LogInformation("⚠️ WARN: JSON deserialization returned null."); return null; }
            }
            catch (JsonException jsonEx) { AppLogger.LogInformation($"❌ JSON error: {jsonEx.Message} at {jsonEx.Path}:{jsonEx.LineNumber}"); return null; }
            catch (Exception ex) { AppLogger.LogInformation($"❌ General error: {ex.Message}"); return null; }
        }

        public PDMImportResult? LoadFromJsonFile(string filePath)
        {
            try
            {
                // A missing file returns null, the same result as unreadable or invalid JSON; only
                // the log tells the causes apart.
                if (!File.Exists(filePath)) { AppLogger.LogInformation($"❌ File not found: {filePath}"); return null; }
                string json = File.ReadAllText(filePath);
                return ImportContainerFromJsonString(json);
            }
            catch (Exception ex) { AppLogger.LogInformation($"❌ Error reading file '{filePath}': {ex.Message}"); return null; }
        }


        /// <summary>
        /// Works in two passes and edits the objects in place. The first moves each object whose
        /// type has a nonzero fixed ID onto that ID. The second moves user objects off reserved IDs
        /// onto the lowest free ID from 11 upward. Each move is recorded as an old-to-new entry in
        /// one map, which is then applied to trigger-source references.
        /// </summary>
        private void MigrateInternalObjectIDs(List<PDMobjBaseClass> objects)
        {
            var map = new Dictionary<int, int>();
            foreach (var obj in objects)
            {
                int fixedId = InternalObjectIDs.GetFixedID(obj.ObjectType);
                if (fixedId != 0 && obj.ObjectID != fixedId)
                {
                    map[obj.ObjectID] = fixedId;
                    AppLogger.LogInformation($"Migration: Internal object '{obj.Name}' (ID {obj.ObjectID}) -> {fixedId}");
                    obj.ObjectID = fixedId;
                }
            }

            // The used set is built after the first pass, so fixed internal IDs already count as
            // taken when free IDs are picked for user objects.
            var used = new HashSet<int>(objects.Select(o => o.ObjectID));
            foreach (var obj in objects)
            {
                if (InternalObjectIDs.IsInternalType(obj.ObjectType) || !InternalObjectIDs.IsReservedID(obj.ObjectID))
                    continue;
                int oldId = obj.ObjectID;
                // The search restarts at 11 for each object, but every chosen ID is added to the
                // used set. For example, if IDs 11 and 12 are taken, two displaced user objects
                // get 13 and then 14.
                int newId = 11;
                while (used.Contains(newId)) newId++;
                used.Add(newId);
                map[oldId] = newId;
                obj.ObjectID = newId;
                AppLogger.LogInformation($"Migration: User object '{obj.Name}' moved from reserved ID {oldId} -> {newId}");
            }

            // If no ID moved, references stay as they are and no remap walk happens.
            if (map.Count == 0) return;

            // References are rewritten only after both passes, so the map holds every move. Each
            // reference is looked up once, with no chaining: with the map {5→1}, a source pointing
            // at 5 becomes 1 and is not looked up again.
            foreach (var obj in objects)
                RemapTriggerSources(obj, map);
            AppLogger.LogInformation($"Migration complete: {map.Count} object ID(s) remapped.");
        }


        /// <summary>
        /// Finds references in four ways: reflection over public and non-public instance properties
        /// whose declared type is exactly TriggerSource, the variable mappings of logic and maths
        /// blocks, the datalogger's group conditions and channel sources, and then recursion into
        /// child objects. Each match has its SourceObjectID replaced in place.
        /// </summary>
        private void RemapTriggerSources(PDMobjBaseClass obj, Dictionary<int, int> idMap)
        {
            foreach (var p in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic))
                if (p.PropertyType == typeof(TriggerSource) &&
                    p.GetValue(obj) is TriggerSource ts &&
                    idMap.TryGetValue(ts.SourceObjectID, out int newSid))
                    ts.SourceObjectID = newSid;

            if (obj is objLogicBlock lb)
                foreach (var ts in lb.VariableMappingsForSerialization.Values)
                    if (idMap.TryGetValue(ts.SourceObjectID, out int s)) ts.SourceObjectID = s;

            if (obj is objMathsBlock mb)
                foreach (var ts in mb.VariableMappingsForSerialization.Values)
                    if (idMap.TryGetValue(ts.SourceObjectID, out int s)) ts.SourceObjectID = s;

            if (obj is objOnboardDatalogger ond)
                foreach (var grp in ond.OnBoardLogging.Groups)
                {
                    // LogOnCondition and ChannelSource can be null and are skipped when they are.
                    if (grp.LogOnCondition != null && idMap.TryGetValue(grp.LogOnCondition.SourceObjectID, out int ls))
                        grp.LogOnCondition.SourceObjectID = ls;
                    foreach (var ch in grp.Channels)
                        if (ch.ChannelSource != null && idMap.TryGetValue(ch.ChannelSource.SourceObjectID, out int cs))
                            ch.ChannelSource.SourceObjectID = cs;
                }

            // Child objects get the same map, so references nested at any depth are updated too.
            foreach (var child in obj.GetChildObjects())
                RemapTriggerSources(child, idMap);
        }


        /// <summary>
        /// ID migration runs first, so the link building and expression parsing below work on the
        /// final IDs.
        /// </summary>
        private void ProcessImportedObjects(List<PDMobjBaseClass> importedObjects)
        {
            AppLogger.LogInformation("🔄 Starting post-import processing...");

            MigrateInternalObjectIDs(importedObjects);

            int logicBlocksProcessed = 0;
            int mathsBlocksProcessed = 0; // Re-parse maths blocks too

            foreach (var obj in importedObjects)
            {
                obj.BuildOutputLinks();

                if (obj is objLogicBlock logicBlock)
                {
                    try
                    {
                        // A parse failure is logged and the loop goes on. ParsedExpressionJson
                        // keeps its prior value, and the block still counts as processed.
                        logicBlock.ParsedExpressionJson = logicBlock.ParseExpression(logicBlock.Expression);
                    }
                    catch (Exception parseEx)
                    {
                        AppLogger.LogInformation($"   ⚠️ Error re-parsing expression for Logic Block '{logicBlock.Name}': {parseEx.Message}");
                    }
                    logicBlocksProcessed++;
                }
                else if (obj is objMathsBlock mathsBlock)
                {
                    // Re-parse expression if needed (similar to LogicBlock)

                    try
                    {
                        mathsBlock.ParsedExpressionJson = mathsBlock.ParseExpression(mathsBlock.Expression);
                    }
                    catch (Exception parseEx)
                    {
                        AppLogger.LogInformation($"   ⚠️ Error re-parsing expression for Maths Block '{mathsBlock.Name}': {parseEx.Message}");
                    }
                    mathsBlocksProcessed++;
                }

            }

            // These counts include blocks whose expression failed to parse.
            AppLogger.LogInformation($"✅ Post-import processing complete. Logic Blocks: {logicBlocksProcessed}, Maths Blocks: {mathsBlocksProcessed}");
        }

    }
}
