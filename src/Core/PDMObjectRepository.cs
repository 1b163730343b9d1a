using EVLAZA.Comms;
using EVLAZA.PDMObjects;
using System.Collections.Concurrent;


namespace EVLAZA.Core
{
    /// <summary>
    /// Holds top-level objects keyed by ObjectID; child IDs are only reserved in the ID pool and
    /// are not stored as keys. IDs stay reserved after removal until ResetObjectIdCounter.
    /// </summary>
    public class PDMObjectRepository : IReadOnlyPDMObjectRepository
    {
        // --- Constants ---
        private const int OBJECT_START_ID = 11; // Friendly start for user objects
        private const int MAX_ID = 65535;

        public DeviceInformationModel DeviceInfo { get; private set; }
        // --- Events (NEW) ---
        public event EventHandler<PDMObjectEventArgs> ObjectAdded;
        public event EventHandler<PDMObjectEventArgs> ObjectRemoved;

        // --- Fields ---
        private readonly HashSet<int> _usedObjectIDs = new();
        private readonly ConcurrentDictionary<int, PDMobjBaseClass> _objects = new();
        public bool FreshRepo = true;
        public PDMObjectRepository(int ObjectVersion)
        {
            DeviceInfo = new DeviceInformationModel(ObjectVersion);
        }

        public string GetBackupCalibrationFileName()
        {
            // The name ends with local time to the minute and .pdmproj, so two backups made in the
            // same minute get the same name.
            return DeviceInfo.ProductName + "_" + DeviceInfo.ModelName + "_" + DeviceInfo.Version.ToString()
                + DateTime.Now.ToString("_yyyy_MM_dd_HH_mm") + ".pdmproj";
        }
        public PDMobjBaseClass AddObject(PDMobjBaseClass obj)
        {
            if (obj == null)
            {
                AppLogger.LogInformation("❌ ERROR: Attempted to add a null object to the repository.");
                return null;
            }

            // If obj.ObjectID is already assigned (e.g., from loading a file, or user input),
            // respect it. Otherwise, assign a new one.
            if (obj.ObjectID == 0) // Assuming 0 means unassigned by default or for new objects
            {
                // ID 0 means unassigned; the allocator picks the next free ID and reserves it in
                // one step.
                obj.ObjectID = GetNextUserObjectID();
                AppLogger.LogInformation($"🔹 Assigned new Object ID: {obj.ObjectID} to {obj.Name}");
            }
            else if (_objects.ContainsKey(obj.ObjectID))
            {
                // This scenario means we're trying to add an object with an ID that's already taken.
                // Depending on your business logic, this might be an error, or it might
                // mean the object is being re-added after being loaded (already handled by ConcurrentDictionary indexer below).
                // For "Add" method, typically we want to be strict here.
                AppLogger.LogInformation($"⚠️ WARN: Object with ID {obj.ObjectID} already exists. Overwriting is not standard add behavior. Consider UpdateObject.");
                // An existing object with the same ID is removed first, firing ObjectRemoved, so
                // the new object then takes its key and fires ObjectAdded.
                var existingObj = GetById(obj.ObjectID);
                if (existingObj != null) // Defensive check
                {
                    RemoveObject(existingObj);
                }
            }

            // Track the Main Object ID
            _usedObjectIDs.Add(obj.ObjectID);

            // True while at most one ID is tracked. After ResetObjectIdCounter the ten reserved
            // IDs already make this false on the first add.
            if (_usedObjectIDs.Count <= 1)
            {
                FreshRepo = true;
            }
            else
            {
                FreshRepo = false;
            }

            // Child IDs are reserved so the allocator will not hand them out; zero and negative
            // IDs are skipped.
            foreach (var childId in obj.GetChildObjectIDs())
            {
                if (childId > 0) // only track valid IDs
                {
                    _usedObjectIDs.Add(childId);
                }
            }

            // Store object using its assigned/original ObjectID as the key
            if (!_objects.ContainsKey(obj.ObjectID))
            {
                _objects[obj.ObjectID] = obj;
                AppLogger.LogInformation($"✅ Added {obj.Name} to Repository (ID={obj.ObjectID})");
                // NEW: Fire ObjectAdded event
                ObjectAdded?.Invoke(this, new PDMObjectEventArgs(obj));
                return obj;
            }
            else
            {
                // This means the object was already there, perhaps because it was loaded
                // or there was a transient state. Log and return the existing one.
                AppLogger.LogInformation($"ℹ️ Object {obj.Name} (ID={obj.ObjectID}) was already present (or duplicate ID handling prevented re-add).");
                return _objects[obj.ObjectID];
            }
        }

        public bool RemoveObject(PDMobjBaseClass obj)
        {
            if (obj == null)
            {
                return false;
            }

            return RemoveById(obj.ObjectID);
        }
        public void SetRepositoryVersion(int objectVersion)
        {
            // Implementation for setting the repository version
            DeviceInfo = new DeviceInformationModel(objectVersion);
        }
        public void SetDeviceInfo(DeviceInformationModel deviceInfo)
        {
            // Implementation for setting device information
            DeviceInfo = deviceInfo;
        }
        public bool RemoveById(int id)
        {
            if (_objects.TryRemove(id, out var removed))
            {
                AppLogger.LogInformation($"🗑️ Removed {removed.Name} from Repository (ID={id})");
                // NEW: Fire ObjectRemoved event
                ObjectRemoved?.Invoke(this, new PDMObjectEventArgs(removed));
                return true;
            }

            AppLogger.LogInformation($"⚠️ WARN: Attempted to remove non-existent object with ID={id}.");
            return false;
        }


        /// <summary>
        /// Checks top-level keys first, then the children returned by GetChildObjects of each
        /// top-level object, in a linear scan.
        /// </summary>
        public PDMobjBaseClass? GetById(int id)
        {
            // First, try to find the object directly by its key
            if (_objects.TryGetValue(id, out var obj))
            {
                return obj;
            }

            // If not found directly, search within child objects
            foreach (var topLevelObj in _objects.Values)
            {
                var foundObj = topLevelObj.GetChildObjects().FirstOrDefault(child => child.ObjectID == id);
                if (foundObj != null)
                {
                    return foundObj; // Return the child object found
                }
            }

            return null;
        }

        // --- Parent Lookup ---
        public PDMobjBaseClass? GetParentOf(int childId)
        {
            // If the childId is a top-level object, it has no parent in the repository context.
            // In a PDM system, top-level objects are often direct children of the "instance" or "module" root,
            // but for the Repository, they are roots.
            if (_objects.ContainsKey(childId))
            {
                return null;
            }

            // Iterate through top-level objects to find the one containing the child
            foreach (var parent in _objects.Values)
            {
                // Check if the parent has a child with the matching ID
                if (parent.GetChildObjects().Any(child => child.ObjectID == childId))
                {
                    return parent;
                }
            }
            return null;


        }

        public IReadOnlyList<PDMobjBaseClass> GetAll()
        {
            // Returns a snapshot list; later adds or removes do not change it.
            return _objects.Values.ToList();
        }

        public PDMobjBaseClass? FindByName(string name)
        {
            // Case-insensitive and top-level only; with duplicate names, the match returned
            // depends on dictionary enumeration order.
            return _objects.Values.FirstOrDefault(o =>
                string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IReadOnlyList<PDMobjBaseClass> FilterByType(PDMObjectType type)
        {
            return _objects.Values.Where(o => o.ObjectType == type).ToList();
        }

        public IReadOnlyList<T> GetObjectsOfType<T>() where T : PDMobjBaseClass
        {
            return _objects.Values.OfType<T>().ToList();
        }


        public void Clear()
        {
            // The snapshot is taken first so ObjectRemoved fires for each object after the store
            // is already empty. The ID pool is not cleared here.
            var removedObjects = _objects.Values.ToList(); // Get all objects before clearing
            _objects.Clear();

            // Fire ObjectRemoved for each object that was present
            foreach (var obj in removedObjects)
            {
                ObjectRemoved?.Invoke(this, new PDMObjectEventArgs(obj));
            }
            AppLogger.LogInformation("🧹 Repository cleared.");
        }

        public int GetNextUserObjectID()
        {
            // Use a locally tracked pool instead of scanning every time
            int nextId = OBJECT_START_ID;
            while (nextId <= MAX_ID)
            {
                if (!_usedObjectIDs.Contains(nextId))
                {
                    break;
                }
                nextId++;
            }

            // The loop ends at 65536 when 11 to 65535 are all taken; because the test is >=
            // MAX_ID, 65535 is refused as well.
            if (nextId >= MAX_ID)
            {
                throw new InvalidOperationException("❌ Out of Object IDs! All 0–65535 are in use.");
            }

            // Reserved at once so consecutive calls return distinct IDs even before the object is
            // added.
            _usedObjectIDs.Add(nextId);
            return nextId;
        }
        public void SetMemoryInformation(uint percUsedMallocMemory, uint percUsedUtaskerMemory)
        {
            DeviceInfo.PercUsedMallocMemory = percUsedMallocMemory;
            DeviceInfo.PercUsedUtaskerMemory = percUsedUtaskerMemory;
        }
        public void ResetObjectIdCounter()
        {
            // Also drops the reservations of objects still stored, so their IDs can be handed out
            // again unless those objects are re-added.
            _usedObjectIDs.Clear();

            // Always reserve core system IDs (1–10)
            for (int i = 1; i <= OBJECT_START_ID - 1; i++)
            {
                _usedObjectIDs.Add(i);
            }
            AppLogger.LogInformation("🔄 ObjectID counter reset (IDs 1-10 reserved, user IDs start at 11).");
        }

        /// <summary>
        /// Updates an existing object in the repository. Assumes object already exists and its ID hasn't changed.
        /// If the object doesn't exist, nothing is changed.
        /// </summary>
        /// <param name="obj">The PDMobjBaseClass to update.</param>
        /// <returns>True if updated, false if object not found or if obj is null.</returns>
        public bool UpdateObject(PDMobjBaseClass obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (_objects.ContainsKey(obj.ObjectID))
            {
                var oldObj = _objects[obj.ObjectID];
                // No ObjectAdded or ObjectRemoved event fires and child IDs are not re-reserved.
                // The change handler, which tracks by ObjectID, stays attached to the replaced
                // instance.
                _objects[obj.ObjectID] = obj; // Replace the object
                AppLogger.LogInformation($"🔄 Updated object {obj.Name} (ID={obj.ObjectID}) in Repository.");
                return true;
            }
            else
            {
                AppLogger.LogInformation($"⚠️ WARN: Attempted to update non-existent object {obj.Name} (ID={obj.ObjectID}).");

                return false;
            }
        }
    }
}
