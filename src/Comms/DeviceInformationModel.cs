/*
 * Holds identifying details for one connected device (product, model, definition version, firmware
 * version, UUID, port) plus malloc and uTasker memory figures. The parameterless constructor
 * leaves every field null or zero, the integer constructor fills the placeholder defaults, and the
 * string constructor takes values such as those read from a device. ToString renders the identity
 * fields one per line.
 */
using System;

namespace EVLAZA.Comms
{
    public class DeviceInformationModel
    {
        public const string DefaultProductName = "APEX-PDM";
        public const string DefaultModelName = "APEX";
        public const string DefaultFWVersion = "1.0";
        public const string DefaultUUID = "NOTFETCHED";
        public string Port { get; private set; }
        public string ProductName { get; set; }
        public string ModelName { get; set; }
        public int Version { get; set; }
        public string FWVersion { get; set; }
        public string UUID { get; set; }
        public uint TotalMallocMemory { get; set; }
        public uint TotalUtaskerMemory { get; set; }
        public uint PercUsedMallocMemory { get; set; }
        public uint PercUsedUtaskerMemory { get; set; }
        public DeviceInformationModel() 
        {
        }

        /// <summary>
        /// Fills the placeholder constants so a model exists before real values are fetched; Port
        /// stays null because it has no public setter.
        /// </summary>
        public DeviceInformationModel(int ObjectVersion)
        {
            ProductName = DefaultProductName;
            ModelName = DefaultModelName;
            FWVersion = DefaultFWVersion;
            UUID = DefaultUUID;
            Version = ObjectVersion;
        }

        public DeviceInformationModel(string product, string model, string version, string fwVersion, string _UUID, string port = "")
        {
            ProductName = product;
            ModelName = model;
            // Int32.Parse throws FormatException for non-numeric text and ArgumentNullException
            // for null, so the version string must hold a plain integer such as "3".
            Version = Int32.Parse(version);
            FWVersion = fwVersion;
            UUID = _UUID;
            Port = port;
        }

        public override string ToString()
        {
            // String concatenation treats null as empty, so unset fields, such as Port from the
            // integer constructor, print as "Port: ".
            return "Product: " + ProductName + Environment.NewLine +
                   "Model: " + ModelName + Environment.NewLine +
                   "DEF Version: " + Version + Environment.NewLine +
                   "FW Version: " + FWVersion + Environment.NewLine +
                   "UUID: " + UUID + Environment.NewLine +
                   "Port: " + Port;
        }
    }
}
