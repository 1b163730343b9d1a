/*
 * Keeps a library of sensor definitions and slash-separated category paths in an XML file under
 * the user's local application data folder, and mirrors it in two static in-memory lists. The
 * static constructor creates the folder, writes a one-sensor default file if none exists, and
 * loads it. Methods that change data read the current sensors or categories fresh from the file,
 * edit that working copy, rewrite the whole file through SaveLibraryToFile and then reload the
 * in-memory lists. Lookups read only the in-memory lists. Sensors are matched by category plus
 * name, ignoring case, and every path this class adds is added together with its parent paths.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace EVLAZA.PDMObjects
{
    public static class SensorRepository
    {
        /// <summary>
        /// Set once in the static constructor. Every load, save, import and reload in this class
        /// reads or writes this single file.
        /// </summary>
        private static readonly string DefaultFilePath;

        /// <summary>
        /// Cleared and refilled by LoadFromFile after each write. Lookups hand out these instances
        /// directly, so edits to a returned object change the cached list but not the file until it
        /// is saved.
        /// </summary>
        public static List<SensorDefinition> AvailableSensors { get; }
        /// <summary>
        /// Sorted ordinally and case-insensitively after each load. EnsureCategoryExists appends to
        /// it without sorting again.
        /// </summary>
        public static List<string> AvailableCategoryPaths { get; }

        /// <summary>
        /// Runs on first use of the class. Any exception thrown here, such as an XmlException from
        /// a malformed file, surfaces as a TypeInitializationException and leaves the class
        /// unusable.
        /// </summary>
        static SensorRepository()
        {
            AvailableSensors = new List<SensorDefinition>();
            AvailableCategoryPaths = new List<string>();

            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string folder = Path.Combine(localAppData, "Example Instruments", "ApexPDM");
            // The folder must exist before the default file can be written. CreateDirectory does
            // nothing if the folder is already there.
            Directory.CreateDirectory(folder);

            DefaultFilePath = Path.Combine(folder, "SensorLib.xml");

            // Only a missing file is replaced. An existing file that is empty or malformed is
            // loaded as is and will throw.
            if (!File.Exists(DefaultFilePath))
            {
                // DefaultFilePath must be assigned first, because CreateDefaultXml writes to it.
                CreateDefaultXml();
            }

            LoadFromFile(DefaultFilePath);
        }

        public static string GetDefaultFilePath()
        {
            return DefaultFilePath;
        }

        /// <summary>
        /// Discards the in-memory state, including categories added by EnsureCategoryExists that
        /// were never written to the file.
        /// </summary>
        public static void Load()
        {
            LoadFromFile(DefaultFilePath);
        }

        /// <summary>
        /// Reads both lists from the file, adds the path and its parents, and rewrites the file.
        /// Adding "Pressure/Gauge" to an empty library stores "Pressure" and "Pressure/Gauge".
        /// </summary>
        public static void AddCategory(string categoryPath)
        {
            categoryPath = SensorDefinition.NormalizeCategoryPath(categoryPath);

            List<SensorDefinition> sensors = LoadSensorsFromFile(DefaultFilePath);
            List<string> categories = LoadCategoriesFromFile(DefaultFilePath);

            AddCategoryPathWithParents(categories, categoryPath);
            SaveLibraryToFile(DefaultFilePath, sensors, categories);
            ReloadFromDisk();
        }

        /// <summary>
        /// Inserts the sensor, or replaces the one with the same category and name. A null argument
        /// is ignored.
        /// </summary>
        public static void Save(SensorDefinition sensor)
        {
            if (sensor == null)
                return;

            // Normalizes the category on the caller's own object, so the argument itself is
            // modified.
            sensor.Category = SensorDefinition.NormalizeCategoryPath(sensor.Category);

            // Adds the category and its parents to the in-memory list, which is passed as the
            // category set when the file is written below.
            EnsureCategoryExists(sensor.Category);

            List<SensorDefinition> workingSensors = LoadSensorsFromFile(DefaultFilePath);

            // Matching ignores case, so "Temp"/"PROBE" replaces a stored "temp"/"Probe" at the
            // same position in the list.
            int existingIndex = workingSensors.FindIndex(s =>
                string.Equals(s.Category, sensor.Category, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(s.Name, sensor.Name, StringComparison.OrdinalIgnoreCase));

            if (existingIndex >= 0)
            {
                // A clone is stored, so the caller's object never enters the list that is written.
                workingSensors[existingIndex] = CloneSensor(sensor);
            }
            else
            {
                workingSensors.Add(CloneSensor(sensor));
            }

            // The categories come from the in-memory list rather than the file. SaveLibraryToFile
            // also adds each sensor's own category and its parents.
            SaveLibraryToFile(DefaultFilePath, workingSensors, AvailableCategoryPaths);
            // The reload rebuilds AvailableSensors from the file, so the caller's object is not
            // the instance held afterwards.
            ReloadFromDisk();
        }

        /// <summary>
        /// Same upsert as Save for each non-null item, but with a single file write. A later item
        /// with the same category and name as an earlier one overwrites it, because the earlier one
        /// is already in the working list.
        /// </summary>
        public static void SaveMany(IEnumerable<SensorDefinition> sensors)
        {
            if (sensors == null)
                return;

            List<SensorDefinition> workingSensors = LoadSensorsFromFile(DefaultFilePath);

            foreach (SensorDefinition sensor in sensors.Where(s => s != null))
            {
                sensor.Category = SensorDefinition.NormalizeCategoryPath(sensor.Category);
                EnsureCategoryExists(sensor.Category);

                int existingIndex = workingSensors.FindIndex(s =>
                    string.Equals(s.Category, sensor.Category, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(s.Name, sensor.Name, StringComparison.OrdinalIgnoreCase));

                if (existingIndex >= 0)
                {
                    workingSensors[existingIndex] = CloneSensor(sensor);
                }
                else
                {
                    workingSensors.Add(CloneSensor(sensor));
                }
            }

            SaveLibraryToFile(DefaultFilePath, workingSensors, AvailableCategoryPaths);
            ReloadFromDisk();
        }

        /// <summary>
        /// Removes every stored sensor that matches, so duplicates in the file all go. Returns
        /// false without writing when nothing matched.
        /// </summary>
        public static bool DeleteSensor(string category, string name)
        {
            category = SensorDefinition.NormalizeCategoryPath(category);

            List<SensorDefinition> workingSensors = LoadSensorsFromFile(DefaultFilePath);

            int removed = workingSensors.RemoveAll(s =>
                string.Equals(s.Category, category, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

            if (removed == 0)
                return false;

            SaveLibraryToFile(DefaultFilePath, workingSensors, AvailableCategoryPaths);
            ReloadFromDisk();
            return true;
        }

        /// <summary>
        /// Returns only sensors directly in this category, not in its subcategories. The query is
        /// deferred, so it runs against whatever the list holds when it is enumerated.
        /// </summary>
        public static IEnumerable<SensorDefinition> GetByCategory(string categoryPath)
        {
            categoryPath = SensorDefinition.NormalizeCategoryPath(categoryPath);

            return AvailableSensors.Where(s =>
                string.Equals(s.Category, categoryPath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Ignores category and returns the first match in list order, or null when there is none.
        /// </summary>
        public static SensorDefinition? GetByName(string name)
        {
            return AvailableSensors.FirstOrDefault(s =>
                string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Like TryGetSensor, but throws KeyNotFoundException when no sensor matches.
        /// </summary>
        public static SensorDefinition GetSensor(string category, string name)
        {
            category = SensorDefinition.NormalizeCategoryPath(category);

            var sensor = AvailableSensors.FirstOrDefault(s =>
                string.Equals(s.Category, category, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

            if (sensor == null)
                throw new KeyNotFoundException($"No sensor found in Category = '{category}' with Name = '{name}'.");

            return sensor;
        }

        public static bool TryGetSensor(string category, string name, out SensorDefinition sensor)
        {
            category = SensorDefinition.NormalizeCategoryPath(category);

            sensor = AvailableSensors.FirstOrDefault(s =>
                string.Equals(s.Category, category, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

            return sensor != null;
        }

        /// <summary>
        /// Checks only the in-memory list. If "Probe" and "Probe (2)" exist, this returns "Probe
        /// (3)". A base name of "Probe (2)" produces "Probe (2) (2)", because the suffix is always
        /// appended to the whole base name.
        /// </summary>
        public static string GetNextAvailableName(string category, string baseName)
        {
            category = SensorDefinition.NormalizeCategoryPath(category);

            if (!TryGetSensor(category, baseName, out _))
                return baseName;

            int i = 2;
            while (true)
            {
                string candidate = $"{baseName} ({i})";

                if (!TryGetSensor(category, candidate, out _))
                    return candidate;

                i++;
            }
        }

        /// <summary>
        /// Changes only the in-memory list and writes nothing to disk itself. A path added here is
        /// lost at the next reload unless a save includes it.
        /// </summary>
        public static void EnsureCategoryExists(string categoryPath)
        {
            categoryPath = SensorDefinition.NormalizeCategoryPath(categoryPath);

            // For "A/B/C" the loop checks "A", then "A/B", then "A/B/C", and adds each one that is
            // missing.
            string[] parts = categoryPath.Split('/');
            List<string> built = new List<string>();

            foreach (var part in parts)
            {
                built.Add(part);
                string candidate = string.Join("/", built);

                if (!AvailableCategoryPaths.Any(c => string.Equals(c, candidate, StringComparison.OrdinalIgnoreCase)))
                {
                    AvailableCategoryPaths.Add(candidate);
                }
            }
        }

        public static bool CategoryExists(string categoryPath)
        {
            categoryPath = SensorDefinition.NormalizeCategoryPath(categoryPath);
            return AvailableCategoryPaths.Any(c => string.Equals(c, categoryPath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A root is any path without a slash. Ordering uses the default string comparer, which
        /// depends on culture.
        /// </summary>
        public static IEnumerable<string> GetRootCategories()
        {
            return AvailableCategoryPaths
                .Where(c => !c.Contains('/'))
                .OrderBy(c => c);
        }

        /// <summary>
        /// Direct children only: a path must start with the parent plus "/" and have exactly one
        /// more slash. For parent "A", "A/B" qualifies, "A/B/C" has too many slashes, and "AB/C"
        /// fails the prefix test.
        /// </summary>
        public static IEnumerable<string> GetChildCategories(string parentPath)
        {
            parentPath = SensorDefinition.NormalizeCategoryPath(parentPath);
            string prefix = parentPath + "/";

            return AvailableCategoryPaths
                .Where(c => c.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) &&
                            c.Count(ch => ch == '/') == parentPath.Count(ch => ch == '/') + 1)
                .OrderBy(c => c);
        }

        /// <summary>
        /// Refuses, returning false, while the category directly holds sensors or has any
        /// subcategory, judged on the in-memory lists. It also returns false when the path is not
        /// among the file's categories, for example one added only by EnsureCategoryExists.
        /// </summary>
        public static bool DeleteCategory(string categoryPath)
        {
            categoryPath = SensorDefinition.NormalizeCategoryPath(categoryPath);

            bool hasSensors = AvailableSensors.Any(s =>
                string.Equals(s.Category, categoryPath, StringComparison.OrdinalIgnoreCase));

            bool hasChildren = AvailableCategoryPaths.Any(c =>
                c.StartsWith(categoryPath + "/", StringComparison.OrdinalIgnoreCase));

            if (hasSensors || hasChildren)
                return false;

            List<string> categories = LoadCategoriesFromFile(DefaultFilePath);

            int removed = categories.RemoveAll(c =>
                string.Equals(c, categoryPath, StringComparison.OrdinalIgnoreCase));

            if (removed == 0)
                return false;

            // Sensors are read again from the file so they are written back unchanged.
            SaveLibraryToFile(DefaultFilePath, LoadSensorsFromFile(DefaultFilePath), categories);
            ReloadFromDisk();
            return true;
        }

        /// <summary>
        /// Moves a category, all its descendants and their sensors to a new path. Returns false
        /// when the paths are equal ignoring case, so a rename that only changes case is rejected,
        /// and also when the new path already exists in memory.
        /// </summary>
        public static bool RenameCategory(string oldPath, string newPath)
        {
            oldPath = SensorDefinition.NormalizeCategoryPath(oldPath);
            newPath = SensorDefinition.NormalizeCategoryPath(newPath);

            if (string.Equals(oldPath, newPath, StringComparison.OrdinalIgnoreCase))
                return false;

            if (CategoryExists(newPath))
                return false;

            var sensors = LoadSensorsFromFile(DefaultFilePath);
            var categories = LoadCategoriesFromFile(DefaultFilePath);

            // The trailing slash keeps "Temp" from matching "Temperature". Renaming "A" to "X"
            // turns "A/B/C" into "X/B/C".
            string prefix = oldPath + "/";
            string replacementPrefix = newPath + "/";

            for (int i = 0; i < categories.Count; i++)
            {
                if (string.Equals(categories[i], oldPath, StringComparison.OrdinalIgnoreCase))
                {
                    categories[i] = newPath;
                }
                else if (categories[i].StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    categories[i] = replacementPrefix + categories[i].Substring(prefix.Length);
                }
            }

            for (int i = 0; i < sensors.Count; i++)
            {
                if (string.Equals(sensors[i].Category, oldPath, StringComparison.OrdinalIgnoreCase))
                {
                    sensors[i].Category = newPath;
                }
                else if (sensors[i].Category.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    sensors[i].Category = replacementPrefix + sensors[i].Category.Substring(prefix.Length);
                }
            }

            // Renaming can merge paths that now coincide, so the list is deduplicated and sorted.
            // Any new parents, such as "X" for "X/Y", are added by SaveLibraryToFile.
            categories = categories
                .Select(SensorDefinition.NormalizeCategoryPath)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(c => c)
                .ToList();

            SaveLibraryToFile(DefaultFilePath, sensors, categories);
            ReloadFromDisk();
            return true;
        }

        /// <summary>
        /// Merges another library file into the default one. Argument checks throw before anything
        /// is read, and a single write happens only after every sensor has been processed, so an
        /// exception along the way leaves the default file untouched.
        /// </summary>
        public static SensorImportResult ImportFromFile(string importFilePath, SensorImportCollisionMode collisionMode)
        {
            if (string.IsNullOrWhiteSpace(importFilePath))
                throw new ArgumentException("Import file path is blank.", nameof(importFilePath));

            if (!File.Exists(importFilePath))
                throw new FileNotFoundException("Import file not found.", importFilePath);

            List<SensorDefinition> importedSensors = LoadSensorsFromFile(importFilePath);
            List<string> importedCategories = LoadCategoriesFromFile(importFilePath);

            List<SensorDefinition> workingSensors = LoadSensorsFromFile(DefaultFilePath);
            List<string> workingCategories = LoadCategoriesFromFile(DefaultFilePath);

            foreach (var cat in importedCategories)
            {
                // Imported categories and their parents are added even when no imported sensor
                // uses them.
                AddCategoryPathWithParents(workingCategories, cat);
            }

            SensorImportResult result = new SensorImportResult();

            foreach (var incoming in importedSensors)
            {
                AddCategoryPathWithParents(workingCategories, incoming.Category);

                // The working list already holds sensors added earlier in this import, so
                // duplicates inside the import file also collide with each other.
                int existingIndex = workingSensors.FindIndex(s =>
                    string.Equals(s.Category, incoming.Category, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(s.Name, incoming.Name, StringComparison.OrdinalIgnoreCase));

                if (existingIndex < 0)
                {
                    workingSensors.Add(CloneSensor(incoming));
                    result.ImportedCount++;
                    continue;
                }

                // A collision mode not listed here neither changes the sensor nor adds to any
                // count.
                switch (collisionMode)
                {
                    case SensorImportCollisionMode.Skip:
                        result.SkippedCount++;
                        break;

                    case SensorImportCollisionMode.ReplaceExisting:
                        workingSensors[existingIndex] = CloneSensor(incoming);
                        result.ReplacedCount++;
                        break;

                    // Renames against the working list, so if "Probe" already exists the sensor is
                    // stored as "Probe (2)". It counts as both imported and renamed.
                    case SensorImportCollisionMode.KeepBothAutoRename:
                        {
                            var renamed = CloneSensor(incoming);
                            renamed.Name = GetNextAvailableNameFromList(workingSensors, renamed.Category, renamed.Name);
                            workingSensors.Add(renamed);
                            result.ImportedCount++;
                            result.RenamedCount++;
                        }
                        break;
                }
            }

            SaveLibraryToFile(DefaultFilePath, workingSensors, workingCategories);
            ReloadFromDisk();

            return result;
        }

        /// <summary>
        /// Writes the chosen sensors to a separate file in the same format. Neither the default
        /// file nor the in-memory lists change. The categories written are only those the exported
        /// sensors use, plus their parents.
        /// </summary>
        public static void ExportToFile(string exportFilePath, IEnumerable<SensorDefinition> sensorsToExport)
        {
            if (string.IsNullOrWhiteSpace(exportFilePath))
                throw new ArgumentException("Export file path is blank.", nameof(exportFilePath));

            if (sensorsToExport == null)
                throw new ArgumentNullException(nameof(sensorsToExport));

            // The separator keeps field boundaries apart: category "A" with name "BC" gives
            // "A|||BC", which differs from "AB|||C". The first of each duplicate group is kept.
            List<SensorDefinition> selectedSensors = sensorsToExport
                .Where(s => s != null)
                .Select(CloneSensor)
                .GroupBy(s => s.Category + "|||" + s.Name, StringComparer.OrdinalIgnoreCase)
                .Select(g => g.First())
                .OrderBy(s => s.Category)
                .ThenBy(s => s.Name)
                .ToList();

            List<string> categories = new List<string>();
            foreach (var sensor in selectedSensors)
            {
                AddCategoryPathWithParents(categories, sensor.Category);
            }

            SaveLibraryToFile(exportFilePath, selectedSensors, categories);
        }

        /// <summary>
        /// Returns null for null input. Otherwise it copies the transfer function too, so the clone
        /// shares no lists with the source.
        /// </summary>
        public static SensorDefinition CloneSensor(SensorDefinition source)
        {
            if (source == null)
                return null!;

            return new SensorDefinition(
                source.Category,
                source.Name,
                source.PartNumber,
                CloneTransferFunction(source.TransferFunction)
            );
        }

        /// <summary>
        /// Copies the value lists into new lists, replacing null lists with empty ones.
        /// </summary>
        public static TransferFunction CloneTransferFunction(TransferFunction source)
        {
            if (source == null)
                return null!;

            return new TransferFunction
            {
                NumberOfEntries = source.NumberOfEntries,
                InputUnit = source.InputUnit,
                OutputUnit = source.OutputUnit,
                InputArray = source.InputArray?.ToList() ?? new List<float>(),
                OutputArray = source.OutputArray?.ToList() ?? new List<float>()
            };
        }

        /// <summary>
        /// Matches by name only, taking the first across all categories. It returns the instance
        /// held in the list, not a copy.
        /// </summary>
        public static TransferFunction GetTransferFunctionByName(string name)
        {
            var sensor = AvailableSensors.FirstOrDefault(s =>
                string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

            if (sensor == null)
                throw new KeyNotFoundException($"No sensor definition found with Name = '{name}'.");

            return sensor.TransferFunction;
        }

        // ------------------------------------------------------------
        // PRIVATE FILE / LOAD / SAVE HELPERS
        // ------------------------------------------------------------

        private static void ReloadFromDisk()
        {
            // Every method that writes to the file calls this so the in-memory lists match what
            // was just written.
            LoadFromFile(DefaultFilePath);
        }

        /// <summary>
        /// Writes a library holding one sensor whose 16-point table is linear, mapping 0 to 5 V
        /// onto 0 to 100 %. Each step is 1/3 V in and 6.667 % out.
        /// </summary>
        private static void CreateDefaultXml()
        {
            var defaultFunction = new TransferFunction
            {
                NumberOfEntries = 16,
                InputUnit = "V",
                OutputUnit = "%",
                InputArray = new List<float>
                {
                    0.000f, 0.333f, 0.667f, 1.000f, 1.333f, 1.667f, 2.000f, 2.333f,
                    2.667f, 3.000f, 3.333f, 3.667f, 4.000f, 4.333f, 4.667f, 5.000f
                },
                OutputArray = new List<float>
                {
                    0.0f, 6.667f, 13.333f, 20.0f, 26.667f, 33.333f, 40.0f, 46.667f,
                    53.333f, 60.0f, 66.667f, 73.333f, 80.0f, 86.667f, 93.333f, 100.0f
                }
            };

            var defaultCategories = new List<string> { "Default" };

            var defaultSensors = new List<SensorDefinition>
            {
                new SensorDefinition("Default", "Default", string.Empty, defaultFunction)
            };

            SaveLibraryToFile(DefaultFilePath, defaultSensors, defaultCategories);
        }

        /// <summary>
        /// Both lists are cleared first, so if reading the file throws they stay empty.
        /// </summary>
        private static void LoadFromFile(string filePath)
        {
            AvailableSensors.Clear();
            AvailableCategoryPaths.Clear();

            // Each helper parses the file on its own.
            List<SensorDefinition> loadedSensors = LoadSensorsFromFile(filePath);
            List<string> loadedCategories = LoadCategoriesFromFile(filePath);

            foreach (var cat in loadedCategories)
            {
                AddCategoryPathWithParents(AvailableCategoryPaths, cat);
            }

            foreach (var sensor in loadedSensors)
            {
                // Adding each sensor's category guarantees it appears in the category list even
                // when the file's Categories section leaves it out.
                sensor.Category = SensorDefinition.NormalizeCategoryPath(sensor.Category);
                AddCategoryPathWithParents(AvailableCategoryPaths, sensor.Category);
                AvailableSensors.Add(sensor);
            }

            // Sorting is ordinal and case-insensitive here, while the file helpers order with the
            // default comparer.
            AvailableCategoryPaths.Sort(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Accepts two layouts: a SensorLibrary root with Sensors/Sensor children, or any other
        /// root with Sensor elements directly beneath it. Categories are read as stored, without
        /// normalizing.
        /// </summary>
        private static List<SensorDefinition> LoadSensorsFromFile(string filePath)
        {
            var sensors = new List<SensorDefinition>();
            XDocument doc = XDocument.Load(filePath);
            var root = doc.Root;
            if (root == null)
                return sensors;

            IEnumerable<XElement> sensorElements;

            if (root.Name == "SensorLibrary")
            {
                sensorElements = root.Element("Sensors")?.Elements("Sensor") ?? Enumerable.Empty<XElement>();
            }
            else
            {
                sensorElements = root.Elements("Sensor");
            }

            foreach (var el in sensorElements)
            {
                var tfEl = el.Element("TransferFunction");
                // A Sensor element without a TransferFunction child is skipped entirely.
                if (tfEl == null)
                    continue;

                var tf = new TransferFunction
                {
                    NumberOfEntries = ReadInt(tfEl.Element("NumberOfEntries"), 0),
                    InputUnit = (string?)tfEl.Element("InputUnit") ?? string.Empty,
                    OutputUnit = (string?)tfEl.Element("OutputUnit") ?? string.Empty,
                    InputArray = tfEl.Element("InputArray")?.Elements("Value").Select(x => ReadFloat(x.Value)).ToList() ?? new List<float>(),
                    OutputArray = tfEl.Element("OutputArray")?.Elements("Value").Select(x => ReadFloat(x.Value)).ToList() ?? new List<float>()
                };

                // CategoryPath takes precedence over Category. "Uncategorized" is used when
                // neither attribute is present.
                string category =
                    (string?)el.Attribute("CategoryPath") ??
                    (string?)el.Attribute("Category") ??
                    "Uncategorized";

                sensors.Add(new SensorDefinition(
                    category,
                    (string?)el.Attribute("Name") ?? string.Empty,
                    (string?)el.Attribute("PartNumber") ?? string.Empty,
                    tf
                ));
            }

            return sensors;
        }

        private static List<string> LoadCategoriesFromFile(string filePath)
        {
            var categories = new List<string>();
            XDocument doc = XDocument.Load(filePath);
            var root = doc.Root;
            if (root == null)
                return categories;

            if (root.Name == "SensorLibrary")
            {
                var categoryElements = root.Element("Categories")?.Elements("Category") ?? Enumerable.Empty<XElement>();
                foreach (var el in categoryElements)
                {
                    string path = (string?)el.Attribute("Path") ?? string.Empty;
                    AddCategoryPathWithParents(categories, path);
                }
            }
            else
            {
                var sensorElements = root.Elements("Sensor");
                foreach (var el in sensorElements)
                {
                    string category =
                        (string?)el.Attribute("Category") ?? "Uncategorized";

                    AddCategoryPathWithParents(categories, category);
                }
            }

            // The result is normalized, deduplicated ignoring case and ordered with the default
            // comparer.
            return categories
                .Select(SensorDefinition.NormalizeCategoryPath)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(c => c)
                .ToList();
        }

        /// <summary>
        /// Replaces the whole file. The categories written are the union of the given paths and
        /// every sensor's category, each with its parents. A null collection is treated as empty.
        /// </summary>
        private static void SaveLibraryToFile(string filePath, IEnumerable<SensorDefinition> sensors, IEnumerable<string> categories)
        {
            List<string> normalizedCategories = new List<string>();

            foreach (var category in categories ?? Enumerable.Empty<string>())
            {
                AddCategoryPathWithParents(normalizedCategories, category);
            }

            foreach (var sensor in sensors ?? Enumerable.Empty<SensorDefinition>())
            {
                AddCategoryPathWithParents(normalizedCategories, sensor.Category);
            }

            normalizedCategories = normalizedCategories
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(c => c)
                .ToList();

            // Values are written in the invariant culture, so 2.5 becomes "2.5" rather than "2,5",
            // and ReadFloat's first parse reads it back.
            var sensorElements = (sensors ?? Enumerable.Empty<SensorDefinition>())
                .Where(s => s != null)
                .Select(sensor =>
                    new XElement("Sensor",
                        new XAttribute("CategoryPath", SensorDefinition.NormalizeCategoryPath(sensor.Category)),
                        new XAttribute("Name", sensor.Name ?? string.Empty),
                        new XAttribute("PartNumber", sensor.PartNumber ?? string.Empty),
                        new XElement("TransferFunction",
                            new XElement("NumberOfEntries", sensor.TransferFunction?.NumberOfEntries ?? 0),
                            new XElement("InputUnit", sensor.TransferFunction?.InputUnit ?? string.Empty),
                            new XElement("OutputUnit", sensor.TransferFunction?.OutputUnit ?? string.Empty),
                            new XElement("InputArray",
                                (sensor.TransferFunction?.InputArray ?? new List<float>())
                                    .Select(v => new XElement("Value", v.ToString(CultureInfo.InvariantCulture)))
                            ),
                            new XElement("OutputArray",
                                (sensor.TransferFunction?.OutputArray ?? new List<float>())
                                    .Select(v => new XElement("Value", v.ToString(CultureInfo.InvariantCulture)))
                            )
                        )
                    )
                );

            var categoryElements = normalizedCategories
                .Select(c => new XElement("Category", new XAttribute("Path", c)));

            // The root and child names match the layout the two loaders check for first.
            var doc = new XDocument(
                new XElement("SensorLibrary",
                    new XElement("Categories", categoryElements),
                    new XElement("Sensors", sensorElements)
                )
            );

            doc.Save(filePath);
        }

        // ------------------------------------------------------------
        // IMPORT / PATH HELPERS
        // ------------------------------------------------------------

        private static void AddCategoryPathWithParents(List<string> target, string categoryPath)
        {
            // A linear, case-insensitive check for each prefix keeps the first spelling stored.
            // With "pressure" present, adding "Pressure/Gauge" keeps "pressure" and adds
            // "Pressure/Gauge".
            categoryPath = SensorDefinition.NormalizeCategoryPath(categoryPath);

            string[] parts = categoryPath.Split('/');
            List<string> built = new List<string>();

            foreach (var part in parts)
            {
                built.Add(part);
                string candidate = string.Join("/", built);

                if (!target.Any(c => string.Equals(c, candidate, StringComparison.OrdinalIgnoreCase)))
                {
                    target.Add(candidate);
                }
            }
        }

        /// <summary>
        /// Same naming scheme as GetNextAvailableName, but it checks the given list. That way names
        /// taken earlier in the same import count as used.
        /// </summary>
        private static string GetNextAvailableNameFromList(List<SensorDefinition> sensors, string category, string baseName)
        {
            bool Exists(string candidateName)
            {
                return sensors.Any(s =>
                    string.Equals(s.Category, category, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(s.Name, candidateName, StringComparison.OrdinalIgnoreCase));
            }

            if (!Exists(baseName))
                return baseName;

            int i = 2;
            while (true)
            {
                string candidate = $"{baseName} ({i})";
                if (!Exists(candidate))
                    return candidate;

                i++;
            }
        }

        /// <summary>
        /// Returns the default for a missing element or text that does not parse as an
        /// invariant-culture integer.
        /// </summary>
        private static int ReadInt(XElement? element, int defaultValue)
        {
            if (element == null)
                return defaultValue;

            if (!int.TryParse(element.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result))
                return defaultValue;

            return result;
        }

        /// <summary>
        /// Tries the invariant culture first, then the current culture. Without thousands
        /// separators allowed, "2,5" fails the first parse but reads as 2.5 under a culture with a
        /// comma decimal separator. Text that parses under neither becomes 0 with no error.
        /// </summary>
        private static float ReadFloat(string text)
        {
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float result))
                return result;

            if (float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out result))
                return result;

            return 0f;
        }
    }
}
