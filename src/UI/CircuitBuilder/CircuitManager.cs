using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using EVLAZA.Core;
using EVLAZA.Core.StateMachine;
using EVLAZA.PDMObjects;

namespace EVLAZA.UI.CircuitBuilder
{
    /// <summary>
    /// Manages the "Import" and "Export" logic for predefined circuits.
    /// Uses the Deep Clone method to save templates safely without affecting the active workspace.
    /// </summary>
    internal class CircuitManager
    {
        // Singleton pattern for easy access
        public static readonly CircuitManager Instance = new CircuitManager();

        /// <summary>
        /// Private, so Instance is the only instance.
        /// </summary>
        private CircuitManager() { }

        /// <summary>
        /// SAVER: Saves the specific selected objects as a predefined "Building Block".
        /// It clones them before saving.
        /// </summary>
        /// <param name="filePath">Destination path (ends in .pdm-circuit)</param>
        /// <param name="originalObjects">The selected objects to save.</param>
        public bool ExportPredefinedCircuit(string filePath, IEnumerable<PDMobjBaseClass> originalObjects, int objectVersion)
        {
            // The clones keep their original ObjectIDs and links, and IDs are renumbered only on
            // import. On any exception the error is logged and false is returned.
            try
            {
                // 1. DEEP CLONE (The Safety Net)
                // We clone objects so we don't accidentally mutate the 'Active' objects in the canvas.
                var clonedObjects = originalObjects.Select(o => DeepCloneObject(o)).ToList();

                // 2. NO SANITIZATION
                // Since we rely on ObjectID, there is no need to sanitize.
                // In the current architectural state of ObjID + linear memory pool, there's no way to sanitize.
                // By enabling sanitization, some objIDs become out of order.

                // Save the clean list
                return PDMApplicationCoordinator.Instance.SerializationService.SaveToJsonFile(filePath, clonedObjects, objectVersion);
            }
            catch (Exception ex)
            {
                AppLogger.LogInformation($"❌ ERROR exporting predefined circuit: {ex.Message}");
                return false;
            }
        }


        /// <summary>
        /// LOADER: Imports objects from file and re-maps their IDs to be safe for the current project.
        /// </summary>
        public List<PDMobjBaseClass> ImportPredefinedCircuit(string filePath)
        {
            try
            {
                var importResult = PDMApplicationCoordinator.Instance.SerializationService.LoadFromJsonFile(filePath);
                if (importResult == null || importResult.Objects.Count == 0)
                {
                    AppLogger.LogInformation("❌ No objects found in the predefined circuit file.");
                    // Callers get null both for an empty file and for any failure, never an empty
                    // list.
                    return null;
                }

                var importedObjects = importResult.Objects;

                Dictionary<int, int> idMap = new Dictionary<int, int>();
                int nextFreeID;

                // Pass 1: Assign NEW IDs to every object locally to build map
                foreach (var obj in importedObjects)
                {
                    // Each new ID comes from GetNextUserObjectID, in file order, so it skips every
                    // ID the design holds (a loaded design can have gaps below its highest ID).
                    nextFreeID = PDMApplicationCoordinator.Instance.Repository.GetNextUserObjectID();
                    idMap[obj.ObjectID] = nextFreeID;
                    obj.ObjectID = nextFreeID;
                }

                // Pass 2: Re-Link connections using the Map
                foreach (var obj in importedObjects)
                {
                    // Fix Standard Input Links (Wires). A logic or maths block's input links are its
                    // mapping sources themselves, remapped once below, so they are left to that step.
                    var links = obj.getInputLinks();
                    if (links != null && obj is not objLogicBlock && obj is not objMathsBlock)
                    {
                        foreach (var link in links)
                        {
                            // A source not in idMap points outside the file and keeps its old ID.
                            if (link.triggerSource != null && idMap.ContainsKey(link.triggerSource.SourceObjectID))
                            {
                                link.triggerSource.SourceObjectID = idMap[link.triggerSource.SourceObjectID];
                            }
                        }
                    }

                    // Fix Dictionary Mappings (Maths/Logic Blocks)
                    if (obj is objLogicBlock logicObj)
                    {
                        // The keys are copied first so SetVariableMapping can change the
                        // dictionary while this loop runs. A fresh TriggerSource carries the
                        // OutputLinkID over unchanged.
                        foreach (var key in logicObj.VariableMappings.Keys.ToList())
                        {
                            var mapping = logicObj.VariableMappings[key];
                            if (mapping != null && idMap.ContainsKey(mapping.SourceObjectID))
                            {
                                // Re-assign the new ID

                                var newTs = new TriggerSource
                                {
                                    SourceObjectID = idMap[mapping.SourceObjectID],
                                    OutputLinkID = mapping.OutputLinkID
                                };
                                logicObj.SetVariableMapping(key, newTs);
                            }
                        }
                    }
                    else if (obj is objMathsBlock mathObj)
                    {
                        // Same remapping as for logic blocks.
                        foreach (var key in mathObj.VariableMappings.Keys.ToList())
                        {
                            var mapping = mathObj.VariableMappings[key];
                            if (mapping != null && idMap.ContainsKey(mapping.SourceObjectID))
                            {
                                // Re-assign the new ID
                                var newTs = new TriggerSource
                                {
                                    SourceObjectID = idMap[mapping.SourceObjectID],
                                    OutputLinkID = mapping.OutputLinkID
                                };
                                mathObj.SetVariableMapping(key, newTs);
                            }
                        }
                    }
                }

                // Pass 3: Add to Repository (Final Step)
                foreach (var obj in importedObjects)
                {
                    // Objects reach the repository only after all IDs and links are remapped, so
                    // it never sees an ID from the file. An exception in the first two passes adds
                    // nothing.
                    PDMApplicationCoordinator.Instance.Repository.AddObject(obj);
                    AppLogger.LogInformation($"✅ Imported object: {obj.Name} with new ID {obj.ObjectID}");
                }

                // The remapped sources were looked up before their objects were added; look again.
                foreach (var obj in importedObjects)
                    foreach (var link in obj.getInputLinks())
                        link.triggerSource?.Refresh();

                return importedObjects;
            }
            catch (Exception ex)
            {
                AppLogger.LogInformation($"❌ ERROR importing predefined circuit: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Utility: Performs a deep clone of the object to avoid modifying the original.
        /// </summary>
        public static T DeepCloneObject<T>(T obj)
        {
            var options = new JsonSerializerOptions
            {
                Converters = { new PDMObjectJsonConverter() },
                WriteIndented = false 
            };

            // The copy holds only what PDMObjectJsonConverter writes and reads back, so T must
            // round-trip through it.
            return JsonSerializer.Deserialize<T>(
                JsonSerializer.Serialize(obj, options),
                    options);
        }
    }
}
