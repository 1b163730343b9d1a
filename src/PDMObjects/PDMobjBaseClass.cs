/*
 * Provides the abstract base for every PDM object: identity and placement properties with change
 * notification, reflection-driven discovery of a derived class's nested OutputIndex and
 * TriggerIndex enums and its TriggerSource properties, and the binary layout exchanged with
 * firmware. Outputs and inputs are filtered by ObjectVersion through Capability, so an instance
 * must come from the versioned constructor before any link, serialization or conversion member is
 * used. Links between objects travel as one integer code built by LinkidToFW and split by
 * FWToLinkid. Trigger words are written and read in the sorted order from
 * GetSupportedTriggerIndices. Setters funnel through OnPropertyChanged, which marks Changed and
 * can rebuild output links.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Forms;
using EVLAZA.Core;

namespace EVLAZA.PDMObjects
{
public abstract class PDMobjBaseClass : INotifyPropertyChanged
{
    /// <summary>
    /// Set to true by every OnPropertyChanged call and never cleared in this class; excluded from
    /// JSON, so clones do not carry it.
    /// </summary>
    [JsonIgnore]
    public bool Changed = false;
    /// <summary>
    /// -1 means "not set": the parameterless constructor leaves it there, and the ObjectVersion
    /// getter then throws, which makes every version-filtered link and serialization member throw
    /// too.
    /// </summary>
    private int _objectVersion = -1; // Default to an invalid value
    private int _objectId;
    private int _ownerTab;
    private List<OutPutLink> _outputLinks;
    /// <summary>
    /// Fixed byte width of Name and GroupName in the firmware record; both setters clamp to it and
    /// SerializeToFirmwareBinary pads to it.
    /// </summary>
    public const int MaximumNameLen = 17;
    private string _name = "notset";
    private string _groupName = "";
    private string _description;
    private float _x;
    private float _y;
    /// <summary>
    /// Filled lazily by getInputLinks and emptied by InvalidateInputLinkCache.
    /// </summary>
    private List<InputLink> _cachedInputLinks = null;


    public abstract string GetObjectTypeAsString();

    public event PropertyChangedEventHandler PropertyChanged;

    public void NotifyExternalChange(string propertyName) => OnPropertyChanged(propertyName);

    protected void OnPropertyChanged(string propertyName)
    {
        // A change named "OutputLinks" rebuilds the list first; the rebuild goes through the
        // OutputLinks setter, which raises PropertyChanged itself rather than calling back here,
        // so there is no recursion.
        if (propertyName == "OutputLinks")
        {
            BuildOutputLinks();
        }
        Changed = true;
        PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
        PropertyChanged?.Invoke(this, e);
    }

    [Category("Base Settings")]
    public int ObjectVersion
    {
        get
        {
            if (_objectVersion == -1)
            {
                throw new InvalidOperationException("ObjectVersion has not been initialized.");
            }
            return _objectVersion;
        }
        private set { _objectVersion = value; }
    }

    [Category("Base Settings")]
    protected virtual string DefaultBaseName => "Object";

    [Category("Base Settings")]
    public virtual bool hasVisualRepresentation => false;

    [Category("Base Settings")]
    [Display(Order = 1)]
    [ReadOnly(true)]
    public int ObjectID
    {
        get => _objectId;
        set
        {
            if (_objectId != value)
            {
                _objectId = value;
                OnPropertyChanged("ObjectID");
            }
        }
    }

    [Category("Base Settings")]
    [Display(Order = 1)]
    [ReadOnly(true)]
    public int OwnerTab
    {
        get => _ownerTab;
        set
        {
            if (_ownerTab != value)
            {
                _ownerTab = value;
                OnPropertyChanged("OwnerTab");
            }
        }
    }

    [Category("Base Settings")]
    [Browsable(false)]
    [ReadOnly(true)]
    [JsonIgnore]
    public List<OutPutLink> OutputLinks
    {
        get => _outputLinks;
        set
        {
            // BuildRawOutputLinks always returns a new list, so a rebuild always passes this
            // reference check and notifies.
            if (_outputLinks != value)
            {
                _outputLinks = value;
                PropertyChangedEventArgs e = new PropertyChangedEventArgs("OutputLinks");
                // Raised directly instead of through OnPropertyChanged, so replacing the list
                // neither sets Changed nor triggers another rebuild.
                PropertyChanged?.Invoke(this, e);
            }
        }
    }

    [Category("Base Settings")]
    [Display(Order = 2)]
    public string Name
    {
        get => _name;
        set
        {
            string normalized = value;
            // Null passes through unchanged here, unlike GroupName. A 20-character name keeps only
            // its first 17 characters.
            if (normalized != null && normalized.Length > MaximumNameLen)
            {
                // Long names silently truncated at the pack site. Log so it's visible.
                AppLogger.LogWarning(
                    $"Name '{value}' exceeds MaximumNameLen ({MaximumNameLen}); clamping to '{value.Substring(0, MaximumNameLen)}'",
                    "Name");
                normalized = value.Substring(0, MaximumNameLen);
            }
            // The comparison runs after clamping, so setting an over-long name that clamps to the
            // current value raises no event.
            if (_name == normalized) return;
            _name = normalized;
            OnPropertyChanged("Name");
        }
    }


    [Category("Base Settings")]
    [Display(Order = 3)]
    public string Description
    {
        get => _description;
        set
        {
            if (_description != value)
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }
    }

    [Category("Base Settings")]
    [Display(Order = 4)]
    [ReadOnly(true)]
    public virtual PDMObjectType ObjectType => PDMObjectType.Unknown;



    public string GroupName
    {
        get => _groupName;
        set
        {
            // Null is stored as an empty string, so serialization always has text to encode.
            string normalized = value ?? string.Empty;
            if (normalized.Length > MaximumNameLen)
            {
                AppLogger.LogWarning(
                    $"GroupName '{normalized}' exceeds MaximumNameLen ({MaximumNameLen}); clamping to '{normalized.Substring(0, MaximumNameLen)}'",
                    "GroupName");
                normalized = normalized.Substring(0, MaximumNameLen);
            }
            if (_groupName != normalized)
            {
                _groupName = normalized;
                OnPropertyChanged("GroupName");
            }
        }
    }
    [Category("Visual Positioning")]
    [Display(Order = 4)]
    [ReadOnly(true)]
    public float X
    {
        get { return _x; }
        set
        {
            // Moves of 0.01 or less are ignored: setting X from 10.0 to 10.005 keeps 10.0 and
            // raises nothing.
            if (Math.Abs(_x - value) > 0.01f)
            {
                _x = value;
                OnPropertyChanged("X");
            }
        }
    }

    [Category("Visual Positioning")]
    [Display(Order = 4)]
    [ReadOnly(true)]
    public float Y
    {
        get { return _y; }
        set
        {
            if (Math.Abs(_y - value) > 0.01f)
            {
                _y = value;
                OnPropertyChanged("Y");
            }
        }
    }

    /// <summary>
    /// Base objects have no children; both child methods return empty sequences unless overridden.
    /// </summary>
    public virtual IEnumerable<int> GetChildObjectIDs()
    {
        return Enumerable.Empty<int>();
    }

    public virtual IEnumerable<PDMobjBaseClass> GetChildObjects()
    {
        return Enumerable.Empty<PDMobjBaseClass>();
    }

    /// <summary>
    /// Takes the page name from the first objSystemStats in the repository; with none present, or
    /// if the lookup throws, it falls back to text such as "Page 3".
    /// </summary>
    public static string GetTabName(int tabIndex)
    {
        try
        {
            objSystemStats systemStats = Core.PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objSystemStats>().FirstOrDefault();
            if (systemStats == null)
            {
                return $"Page {tabIndex}";
            }
            return systemStats.GetPageName(tabIndex);
        }
        catch
        {
            return $"Page {tabIndex}";
        }
    }

    [JsonIgnore]
    [Browsable(false)]
    public string OwnerTabName => GetTabName(OwnerTab);

    public virtual Type GetOutputStatesEnumType()
    {
        return typeof(OutputStates);
    }

    /// <summary>
    /// The float is truncated toward zero before lookup, so 1.9 becomes 1. With the base
    /// OutputStates enum only 0 is defined, so 2.7 yields "Unknown (2)".
    /// </summary>
    public virtual string ConvertOutputStateValueToName(float rawValue)
    {
        Type enumType = GetOutputStatesEnumType();
        int intValue = (int)rawValue;
        if (Enum.IsDefined(enumType, intValue))
        {
            return OutputLinkHelper.GetEnumDescription(Enum.ToObject(enumType, intValue) as Enum);
        }
        return $"Unknown ({intValue})";
    }

    protected PDMobjBaseClass() { }

    /// <summary>
    /// The only constructor that sets ObjectVersion; it must do so before BuildOutputLinks because
    /// the output list is filtered by version. ConvertToVersion creates instances through it.
    /// </summary>
    protected PDMobjBaseClass(int ObjectVersion)
    {
        this.ObjectVersion = ObjectVersion;
        BuildOutputLinks();
        PropertyChanged += (object? sender, PropertyChangedEventArgs args) =>
        {
            return;
        };
    }

    public void BuildOutputLinks()
    {
        OutputLinks = BuildRawOutputLinks();
    }


    /// <summary>
    /// Reads the nested OutputIndex enum; when it is absent or not an enum the object has no
    /// outputs. Each member kept by Capability becomes a link whose ID is its numeric value and
    /// whose name is its Description text or member name. Unlike GetSupportedOutputIndices, this
    /// list is not re-sorted.
    /// </summary>
    public virtual List<OutPutLink> BuildRawOutputLinks()
    {
        // Get enum type for output indices
        Type outputIndexType = GetType().GetNestedType("OutputIndex", BindingFlags.Public | BindingFlags.NonPublic);
        if (outputIndexType == null || !outputIndexType.IsEnum)
        {
        return new List<OutPutLink>();
        }

        // Use the version-aware enumeration
        return Capability.Supported(outputIndexType, ObjectVersion)
            .Select(e => new OutPutLink
            {
                OutputLinkID = Convert.ToInt32(e),
                OutputLinkName = GetEnumDescription(e)
            })
            .ToList();
    }


    public List<InputLink> getInputLinks()
    {
        // Built once and reused; code that replaces a TriggerSource property must call
        // InvalidateInputLinkCache or callers keep seeing the old set.
        if (_cachedInputLinks == null)
        {
            _cachedInputLinks = BuildRawInputLinks();
        }
        return _cachedInputLinks;
    }


    /// <summary>
    /// Collects public and non-public instance properties whose declared type is exactly
    /// TriggerSource, skipping those whose FirmwareRange excludes the current version and those
    /// currently null. Order follows reflection, which is not guaranteed sorted, so callers should
    /// not rely on position.
    /// </summary>
    protected virtual System.Collections.Generic.List<InputLink> BuildRawInputLinks()
    {
        System.Collections.Generic.List<InputLink> links = new List<InputLink>();

        int cv = this.ObjectVersion; // firmware/object version you’re targeting

        // Get all properties of type TriggerSource
        var properties = this.GetType().GetProperties(
            System.Reflection.BindingFlags.Public |
            System.Reflection.BindingFlags.NonPublic |
            System.Reflection.BindingFlags.Instance);

        foreach (PropertyInfo property in properties)
        {
            if (property.PropertyType != typeof(TriggerSource))
                continue;

            // Respect FirmwareRange on the property
            var fw = property.GetCustomAttribute<FirmwareRangeAttribute>();
            if (fw != null && !fw.IsInRange(cv))
            {
                AppLogger.LogInformation($"❌ Skipping {property.Name} – not supported in FW {cv} (Allowed: {fw.Since} to {fw.Until})");
                continue;
            }

            TriggerSource triggerSource = property.GetValue(this) as TriggerSource;
            if (triggerSource == null)
                continue;

            // The label is the Description text, else the property name; SetTriggerSource accepts
            // either form.
            string inputLinkName = property.GetCustomAttribute<System.ComponentModel.DescriptionAttribute>()?.Description
                                   ?? property.Name;

            AppLogger.LogInformation($"✅ Adding {property.Name} → {inputLinkName}");

            links.Add(new InputLink
            {
                triggerSource = triggerSource,
                InputLinkName = inputLinkName
            });
        }

        return links;
    }

    public void InvalidateInputLinkCache()
    {
        _cachedInputLinks = null;
    }

    /// <summary>
    /// Returns every InputLink on every other object in the repository whose
    /// TriggerSource currently points at THIS objects ObjectID — regardless of
    /// which input port the connection sits on. Used by the bidirectional bind
    /// dialog to show "used by N objects" for an output and to display the
    /// consuming objects + their input labels in the "Used by" pane.
    /// </summary>
    public IReadOnlyList<TriggerUsageInfo> GetReferencingObjectsWithInputs()
    {
        var results = new List<TriggerUsageInfo>();
        int thisID = this.ObjectID;
        // ID 0 means unassigned and is also the "not connected" source value, so nothing can
        // meaningfully point at it.
        if (thisID == 0) return results;

        foreach (PDMobjBaseClass other in Core.PDMApplicationCoordinator.Instance.Repository.GetAll())
        {
            if (other == null || other.ObjectID == thisID) continue;
            // Fills the input-link cache of each scanned object as a side effect.
            var inputs = other.getInputLinks();
            if (inputs == null) continue;
            foreach (InputLink link in inputs)
            {
                var src = link.triggerSource;
                if (src != null && src.SourceObjectID == thisID)
                {
                    results.Add(new TriggerUsageInfo { ConsumerObject = other, InputLink = link });
                }
            }
        }
        return results;
    }


    /// <summary>
    /// Override this method in derived classes to map input indexes to TriggerSource properties.
    /// </summary>
    protected virtual TriggerSource GetTriggerSourceByIndex(Enum index)
    {
        // Base class has no triggers
        return null;
    }

    /// <summary>
    /// Mutates the TriggerSource returned for the index; indices the derived class does not map are
    /// silently ignored.
    /// </summary>
    protected void SetTriggerSourceByIndex(Enum index, int sourceObjId, int sourceOutputId)
    {
        TriggerSource trig = GetTriggerSourceByIndex(index);
        if (trig != null)
        {
            trig.SourceObjectID = sourceObjId;
            trig.OutputLinkID = sourceOutputId;
        }
    }

    /// <summary>
    /// Retrieves the nested TriggerIndex enum type defined in a derived class.
    /// </summary>
    protected virtual Type GetTriggerIndexType()
    {
        // By default, derived classes must define `TriggerIndex`
        return GetType().GetNestedType("TriggerIndex", BindingFlags.Public | BindingFlags.NonPublic);
    }

    /// <summary>
    /// Returns the TriggerSource indices that are supported by this object
    /// for its current ObjectVersion (Capability-aware, enum-driven).
    /// Returns an empty list if the enum type can’t be found.
    /// </summary>
    protected List<Enum> GetSupportedTriggerIndices()
    {
        // The sort uses Convert.ToByte, so every TriggerIndex member value must lie between 0 and
        // 255 or the conversion throws. This sorted order is the wire order for trigger words in
        // both directions.
        Type triggerEnumType = GetTriggerIndexType();

        // In theory this should never happen
        if (triggerEnumType == null)
        {
            return new List<Enum>(); 
        }

        // Version-aware path:
        // Capability.Supported returns all enum members enabled for this ObjectVersion.
        // We sort by the underlying numeric value to keep a stable order.
        return Capability
            .Supported(triggerEnumType, this.ObjectVersion)
            .OrderBy(e => Convert.ToByte(e))
            .ToList();
    }

    /// <summary>
    /// Same version filtering and byte-range sort rule as GetSupportedTriggerIndices, applied to
    /// the nested OutputIndex enum.
    /// </summary>
    protected List<Enum> GetSupportedOutputIndices()
    {
        // Grab the nested OutputIndex enum type dynamically
        Type outputIndexType = GetType().GetNestedType("OutputIndex", BindingFlags.Public | BindingFlags.NonPublic);
        if (outputIndexType == null || !outputIndexType.IsEnum)
        {
            return new List<Enum>(); 
        }

        // Version-aware: get only those outputs enabled for this ObjectVersion
        return Capability
            .Supported(outputIndexType, this.ObjectVersion)
            .OrderBy(e => Convert.ToByte(e))
            .ToList();
    }


    /// <summary>
    /// Requires the firmware's output count to equal the supported count for this version, logging
    /// and throwing otherwise, then steps over one 2-byte word per output without storing anything.
    /// </summary>
    protected void DeserializeOutputLinksFromFirmwareBinary(BinaryReader reader, byte numOuts)
    {
        List<Enum> validOutputs = GetSupportedOutputIndices();
        if (numOuts != validOutputs.Count)
        {
            AppLogger.LogError($"[{Name}] Mismatch in number of outputs: Expected {validOutputs.Count}, but got {numOuts}.");
            throw new InvalidOperationException($"Mismatch in number of outputs: Expected {validOutputs.Count}, but got {numOuts}.");
        }

        for (int loop = 0; loop < numOuts; loop++)
        {
            reader.ReadUInt16();
        }
    }

    /// <summary>
    /// Expects one 2-byte word per supported trigger, in the sorted order
    /// SerializeTriggersToFirmwareBinary writes; a count mismatch is logged and thrown before any
    /// word is read.
    /// </summary>
    protected void DeserializeTriggersFromFirmwareBinary(BinaryReader reader, byte numIns)
    {
        List<Enum> validInputs = GetSupportedTriggerIndices();
        if (numIns != validInputs.Count)
        {
            AppLogger.LogError($"[{Name}] Mismatch in number of inputs: Expected {validInputs.Count}, but got {numIns}.");
            throw new InvalidOperationException($"Mismatch in number of inputs: Expected {validInputs.Count}, but got {numIns}.");
        }

        for (int loop = 0; loop < numIns; loop++)
        {
            ushort fwWord = reader.ReadUInt16();
            // Treat zero as "not connected". Only call SetTriggerSourceByIndex
            // for non-zero links, so connections loaded by an earlier step
            // are not overwritten.
            if (fwWord != 0)
            {
                // Example: word 1503 decodes to source object 5, output 3.
                var (inputObjId, outputLinkId) = FWToLinkid(fwWord);
                SetTriggerSourceByIndex(validInputs[loop], inputObjId, outputLinkId);
            }
        }
    }


    /// <summary>
    /// Returns the enum member's Description text, or the member name when it has none.
    /// </summary>
    public static string GetEnumDescription(Enum value)
    {
        DescriptionAttribute[] descriptions =
            (DescriptionAttribute[])value.GetType().GetField(value.ToString())
            .GetCustomAttributes(typeof(DescriptionAttribute), false);

        return descriptions.Length > 0 ? descriptions[0].Description : value.ToString();
    }

    public List<int> GetOutputLinkIdsFW()
    {
        // Encodes each output of this object; ObjectID 0 yields all zeros, and a null OutputLinks
        // list yields an empty list.
        return OutputLinks?.Select(link => LinkidToFW(ObjectID, link.OutputLinkID)).ToList() ?? [];
    }

    /// <summary>
    /// Packs source and output into one code: source 5 with output 3 gives 5*100+1000+3 = 1503.
    /// Source 0 always yields 0, the "not connected" value. The code decodes back through
    /// FWToLinkid only while outputID stays between 0 and 99.
    /// </summary>
    public static int LinkidToFW(int sourceID, int outputID)
    {
        if (sourceID == 0) return 0;
        return (sourceID * 100) + 1000 + outputID;
    }

    public static (int sourceID, int outputID) FWToLinkid(int fwLinkID)
    {
        if (fwLinkID == 0) return (0, 0);

        // Integer division drops the output part: (1503 - 1000) / 100 = 5, then 1503 - 1500 = 3.
        int sourceID = (fwLinkID - 1000) / 100;  // Determine base ID
        int outputID = fwLinkID - ((sourceID * 100) + 1000); // Compute output_id

        return (sourceID, outputID);
    }

    /// <summary>
    /// method is to update the real time data.
    /// </summary>
    /// <param name="data"></param>
    public virtual void UpdateRealTimeData(byte[] data)
    {
        // This method can be overridden in derived classes to provide specific real-time data handling.
        // The default implementation does nothing.
    }

  

    /// <summary>
    /// An ID with no matching link is ignored.
    /// </summary>
    public virtual void UpdateRealTimeValue(int outputLinkId, float value)
    {
        var outputLink = OutputLinks?.FirstOrDefault(o => o.OutputLinkID == outputLinkId);
        if (outputLink != null)
        {
            outputLink.CurrentValue = value;
        }
    }

    /// <summary>
    /// Returns 0 both for a missing link and for a link whose value is 0, so callers cannot tell
    /// the two apart.
    /// </summary>
    public float GetOutputValue(int linkId)
    {
        return OutputLinks?.FirstOrDefault(o => o.OutputLinkID == linkId)?.CurrentValue ?? 0;
    }

    /// <summary>
    /// Method is to return value as a string instead of a float.
    /// Some values will show as a string like %
    /// </summary>
    /// <param name="link"></param>
    /// <returns></returns>
    protected virtual string GetLinkValueAsString(OutPutLink link)
    {
        if (link == null) return "N/A";
        // Two decimals with the current culture's separator, so 3.14159 shows as "3.14".
        return link.CurrentValue.ToString("F2");
    }

    public string GetOutputValueAsString(int outputLinkId)
    {
        var link = OutputLinks?.FirstOrDefault(o => o.OutputLinkID == outputLinkId);
        return GetLinkValueAsString(link);
    }

    public string GetOutputValueAsString(string outputLinkName)
    {
        // Matches the link name without regard to case.
        var link = OutputLinks?.FirstOrDefault(o => o.OutputLinkName.Equals(outputLinkName, StringComparison.OrdinalIgnoreCase));
        return GetLinkValueAsString(link);
    }

    private bool IsNameDuplicate(string name)
    {
        return Core.PDMApplicationCoordinator.Instance.Repository.GetAll().Any(obj => obj != this && obj.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Round-trips through System.Text.Json using the runtime type so derived members survive;
    /// fields are included, but JsonIgnore members such as Changed and OutputLinks are not carried
    /// into the copy. T is only the cast target.
    /// </summary>
    public T DeepClone<T>() where T : PDMobjBaseClass
    {
        var options = new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = false,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            ReferenceHandler = ReferenceHandler.IgnoreCycles
        };

        // Serialize using runtime type instead of T
        string jsonString = JsonSerializer.Serialize(this, this.GetType(), options);
        return (T)JsonSerializer.Deserialize(jsonString, this.GetType(), options);
    }

    /// <summary>
    /// Matches a public instance TriggerSource property by property name or Description text, the
    /// two forms BuildRawInputLinks uses as labels.
    /// </summary>
    public void SetTriggerSource(string inputLinkName, TriggerSource newTriggerSource)
    {
        // Assume an input link holds a reference to its corresponding TriggerSource property
        var property = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(p => p.PropertyType == typeof(TriggerSource) &&
                                 (p.Name == inputLinkName ||
                                  p.GetCustomAttribute<DescriptionAttribute>()?.Description == inputLinkName));

        if (property != null)
        {
            property.SetValue(this, newTriggerSource);

            // This lookup only feeds the log message; the assignment above has already happened
            // whether or not the source exists.
            var sourceObject = Core.PDMApplicationCoordinator.Instance.Repository.GetById(newTriggerSource.SourceObjectID);
            if (sourceObject != null)
            {
                var outputLink = sourceObject.OutputLinks?.FirstOrDefault(link => link.OutputLinkID == newTriggerSource.OutputLinkID);
                if (outputLink != null)
                {
                    AppLogger.LogInformation($"🔗 TriggerSource Updated: {Name}.{property.Name} is now triggered by {sourceObject.Name}.{outputLink.OutputLinkName}");
                }
            }
            else
            {
                AppLogger.LogInformation($"❌ Error: Source object with ID {newTriggerSource.SourceObjectID} not found.");
            }

            // Force `getInputLinks()` to be recalculated
            InvalidateInputLinkCache();
            // The cache is cleared before the change event, so listeners reading getInputLinks see
            // the new source.
            OnPropertyChanged(property.Name);

            // Redraws only when an open form named frmVisualDesigner is a MainForm; otherwise
            // nothing is refreshed.
            var form = Application.OpenForms["frmVisualDesigner"] as MainForm;
            if (form != null)
            {
                AppLogger.LogInformation("🔄 Calling InferConnections() from SetTriggerSource()...");
                form.RefreshDisplay();
            }
        }
        else
        {
            AppLogger.LogInformation($"❌ Error: No matching TriggerSource property for inputLinkName '{inputLinkName}' in {Name}");
        }
    }


    #region 🔄 Firmware Serialization Methods
    /// <summary>
    /// Writes the common 44-byte header: handler index 1, ObjectID, X, Y, OwnerTab, ObjectType,
    /// then Name and GroupName each zero-padded to 17 bytes. DeserializeFromFirmwareBinary reads
    /// the same order, so both must change together.
    /// </summary>
    public virtual void SerializeToFirmwareBinary(BinaryWriter writer)
    {
        writer.Write((byte)1);                         // handler_index
        writer.Write((ushort)ObjectID);                // 2B
        // The cast truncates the float toward zero: X 12.7 is written as 12.
        writer.Write((short)X);                        // 2B
        writer.Write((short)Y);                        // 2B
        writer.Write((ushort)OwnerTab);                // 2B
        writer.Write((byte)ObjectType);  // 1B

        byte[] fixedNameBytes = new byte[MaximumNameLen];
        // ASCII encoding turns non-ASCII characters into '?'. A 17-byte name fills the field with
        // no trailing zero.
        byte[] nameBytes = Encoding.ASCII.GetBytes(Name);
        Array.Copy(nameBytes, fixedNameBytes, Math.Min(nameBytes.Length, MaximumNameLen));
        writer.Write(fixedNameBytes);                  // 17B

        byte[] fixedGroupNameBytes = new byte[MaximumNameLen];
        byte[] groupNameBytes = Encoding.ASCII.GetBytes(GroupName);
        Array.Copy(groupNameBytes, fixedGroupNameBytes, Math.Min(groupNameBytes.Length, MaximumNameLen));
        writer.Write(fixedGroupNameBytes);             // 17B
    }

    public virtual void PartiallySerializeToFirmwareBinary(BinaryWriter writer, SerializeDataType dataType)
    {
        switch (dataType)
        {
            case SerializeDataType.ConfigData:
                SerializeConfigToFirmwareBinary(writer);
                break;
            case SerializeDataType.TriggerSources:
                SerializeTriggersToFirmwareBinary(writer);
                break;
            default:
                // Only ConfigData and TriggerSources have writers here.
                throw new ArgumentException($"Unsupported SerializeDataType: {dataType}");
        }
    }


    public abstract void SerializeConfigToFirmwareBinary(BinaryWriter writer);

    /// <summary>
    /// Writes a 1‑byte count (number of supported trigger indices) followed by
    /// one 2‑byte FW link/index for each supported TriggerSource in order.
    /// Uses the same TriggerIndex ↔ FW index ordering as below.
    /// </summary>
    public virtual void SerializeTriggersToFirmwareBinary(BinaryWriter writer)
    {
        // 1) Get the exact, supported indices for this object:
        List<Enum> validInputs = GetSupportedTriggerIndices();

        // 2) Write the number of inputs:
        writer.Write((byte)validInputs.Count);

        // 3) Write each TriggerSource (or 0 if missing),
        //    in the *exact same order* that GetSupportedTriggerIndices() returned:
        foreach (var idx in validInputs)
        {
            // Unmapped indices write 0, so the word count still matches the count byte written
            // above.
            TriggerSource trig = GetTriggerSourceByIndex(idx);
            if (trig != null)
            {
                writer.Write((ushort)LinkidToFW(trig.SourceObjectID, trig.OutputLinkID));
            }
            else
            {
                writer.Write((ushort)0);
            }
        }
    }



    public virtual void DeserializeFromFirmwareBinary(BinaryReader reader)
    {
        // Reads the header in SerializeToFirmwareBinary's order; values go through the property
        // setters, so each change raises PropertyChanged, sets Changed and applies name clamping.
        reader.ReadByte(); // handler_index
        ObjectID = reader.ReadUInt16();
        X = reader.ReadInt16();
        Y = reader.ReadInt16();
        OwnerTab = reader.ReadUInt16();
        // The type byte is discarded because the runtime type of this instance already fixes it.
        reader.ReadByte(); // ObjectType

        byte[] nameBytes = reader.ReadBytes(MaximumNameLen);
        // Zero padding is trimmed off.
        Name = Encoding.ASCII.GetString(nameBytes).TrimEnd('\0');

        byte[] groupBytes = reader.ReadBytes(MaximumNameLen);
        GroupName = Encoding.ASCII.GetString(groupBytes).TrimEnd('\0');
    }
    #endregion

    /// <summary>
    /// The derived type must have a constructor taking the version as an int, which builds output
    /// links for that version. Every other writable property, including those with non-public
    /// setters, is then copied; reference-typed values such as TriggerSource objects end up shared
    /// between the old and new object.
    /// </summary>
    public T ConvertToVersion<T>(int newVersion) where T : PDMobjBaseClass
    {
        // Create a new instance of the same derived type with the new version
        T newObject = (T)Activator.CreateInstance(this.GetType(), newVersion);

        // Copy all relevant properties, excluding ObjectVersion and OutputLinks
        foreach (var prop in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            // Copying ObjectVersion would overwrite the new version, and copying OutputLinks would
            // replace the list built for it.
            if (prop.Name == "ObjectVersion" || prop.Name == "OutputLinks")
                continue;

            if (prop.CanWrite)
            {
                var value = prop.GetValue(this);
                prop.SetValue(newObject, value);
            }
        }

        return newObject;
    }

    /// <summary>
    /// One usage of this object's TriggerSource as an input on another object.
    /// Used by GetReferencingObjectsWithInputs to drive the Parent→Child binding
    /// dialog's "Used by" pane so it can render real-name + port-label rows.
    /// </summary>
    public sealed class TriggerUsageInfo
    {
        public PDMobjBaseClass ConsumerObject { get; init; }
        public InputLink InputLink { get; init; }

        /// <summary>
        /// Each helper falls back to 0 or an empty string when its object is null.
        /// </summary>
        public int          ConsumerOwnerTab => ConsumerObject?.OwnerTab ?? 0;
        public string       ConsumerName     => ConsumerObject?.Name ?? string.Empty;
        public string       InputLabel       => InputLink?.InputLinkName ?? string.Empty;
    }

    /// <summary>
    /// Default returned by GetOutputStatesEnumType; derived classes can supply their own enum.
    /// </summary>
    public enum OutputStates
    {
        Value = 0,
    }
}
}
