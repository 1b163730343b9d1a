
/*
 * Keeps one process-wide list of connector pins, each holding its connector letter, pin number,
 * type, names, current rating and flags. CreateApex24PinSet clears the list, adds the pins of both
 * connectors through AddPin and then sorts them. SetPins instead replaces the list with a supplied
 * set. Lookups filter by pin type or parse a connector-plus-number name such as "A12". A separate
 * set of connector-plus-number strings records used pins; AddPin and SetPins fill it, and
 * AddUsedPin and RemoveUsedPin change it directly.
 */
namespace EVLAZA.PDMObjects.Pins
{
    public class PinsController
    {
        /// <summary>
        /// Created eagerly, and the private constructor makes Instance the only way to reach it.
        /// </summary>
        private static readonly PinsController _instance = new PinsController();
        /// <summary>
        /// This is the one list every lookup in this class reads, and it is public, unlike the
        /// read-only view returned by GetPins.
        /// </summary>
        public List<objRWPin> pins;
        /// <summary>
        /// Keys are the connector followed by the number with no separator, so connector "B" and
        /// pin 12 give "B12". Repeated adds of the same key leave one entry.
        /// </summary>
        private HashSet<string> usedPins = new HashSet<string>();

        private PinsController()
        {
            pins = new List<objRWPin>();
        }

        public static PinsController Instance => _instance;

        // Methods to get pins based on criteria
        public List<objRWPin> GetPinsByType(PDMPinsType? pinType)
        {
            // A null filter returns the live list itself, not a copy, so changes made through it
            // alter the controller's pins.
            if (pinType == null)
            {
                return pins;
            }
            else
            {
                // A typed filter builds a new list on each call.
                return pins.Where(pin => pin.pinType == pinType).ToList();
            }
        }

        // Method to get a pin by name
        public objRWPin GetPinbyConnectionPinName(string pinName)
        {
            // Extract the connector name and pin number from the pin name
            if (string.IsNullOrEmpty(pinName) || pinName.Length < 2)
            {
                return null;
            }

            // The first character is the connector and the rest must parse as an integer. "B34"
            // gives connector "B" and pin 34, while "B" alone fails the length check and "BX"
            // fails the parse. Only single-character connector names can be matched this way.
            string connector = pinName.Substring(0, 1);
            if (!int.TryParse(pinName.Substring(1), out int pinNumber))
            {
                return null;
            }

            // Find the pin that matches the connector name and pin number
            return pins.FirstOrDefault(pin => pin.ConnectorName == connector && pin.PinNumber == pinNumber);
        }

        // These methods add and remove used pins to set the used pins for connections where connections are validated to stop multiple connections being applied to an output it should only really be needed for pwrout pins
        public void AddUsedPin(int pinNumber, string connector)
        {
            // The key is built the same way as in RemoveUsedPin, so both calls must receive the
            // same connector text to refer to one entry.
            usedPins.Add($"{connector}{pinNumber}");
        }

        public void RemoveUsedPin(int pinNumber, string connector)
        {
            // Removing a key that is not present does nothing.
            usedPins.Remove($"{connector}{pinNumber}");
        }


        // Rebuilds the full pin set for the 24 channel unit
        public void CreateApex24PinSet()
        {
            // Clearing first means a repeated call rebuilds the list rather than appending to it.
            pins.Clear();

            // Connector A - Use Enums

            // Power Outputs - Individual Logic
            AddPin(1, "A", "PowerOut 22 (15A)", "PowerOut 22 (15A)", "15A Power Output Channel", PDMPinsType.PowerOutput, 15.0f);

            // Omitted optional arguments take AddPin's defaults: not braked, and available on the
            // 16-channel unit.
            AddPin(2, "A", "PowerOut 21 (15A)", "PowerOut 21 (15A)", "15A Power Output Channel", PDMPinsType.PowerOutput, 15.0f);

            // Non-functional pins are still added with type Unknown, so the list covers every
            // physical pin and GetPinsByType can filter them out.
            AddPin(3, "A", "NC", "NC", "Not Connected", PDMPinsType.Unknown);

            AddPin(4, "A", "PowerOut 20 (7A)", "PowerOut 20 (7A)", "7A Power Output Channel", PDMPinsType.PowerOutput, 7.0f);

            // A5 is the only pin in this set passed isBraked as true.
            AddPin(5, "A", "PowerOut 19 (7A-B)", "PowerOut 19 (7A-B)", "7A Braked Power Output Channel", PDMPinsType.PowerOutput, 7.0f, true);

            AddPin(6, "A", "PowerOut 18 (15A)", "PowerOut 18 (15A)", "15A Power Output Channel", PDMPinsType.PowerOutput, 15.0f);

            AddPin(7, "A", "PowerOut 17 (15A)", "PowerOut 17 (15A)", "15A Power Output Channel", PDMPinsType.PowerOutput, 15.0f);

            AddPin(8, "A", "PowerOut 23 (15A)", "PowerOut 23 (15A)", "15A Power Output Channel", PDMPinsType.PowerOutput, 15.0f);

            // Analog Inputs
            AddPin(9, "A", "Input 3", "Input 3", "Input 3", PDMPinsType.AnalogInput);
            AddPin(10, "A", "Input 9", "Input 9", "Input 9", PDMPinsType.AnalogInput);
            AddPin(11, "A", "Input 2", "Input 2", "Input 2", PDMPinsType.AnalogInput);
            AddPin(12, "A", "Input 1", "Input 1", "Input 1", PDMPinsType.AnalogInput);

            // More Power Outputs
            AddPin(13, "A", "PowerOut 16 (15A)", "PowerOut 16 (15A)", "15A Power Output Channel", PDMPinsType.PowerOutput, 15.0f);
            AddPin(14, "A", "Input 10", "Input 10", "Input 10", PDMPinsType.AnalogInput);

            // More Analog Inputs
            AddPin(15, "A", "Input 4", "Input 4", "Input 4", PDMPinsType.AnalogInput);
            AddPin(16, "A", "Input 5", "Input 5", "Input 5", PDMPinsType.AnalogInput);
            AddPin(17, "A", "Input 7", "Input 7", "Input 7", PDMPinsType.AnalogInput);
            AddPin(18, "A", "Input 8", "Input 8", "Input 8", PDMPinsType.AnalogInput);

            // More Power Outputs
            AddPin(19, "A", "PowerOut 15 (15A)", "PowerOut 15 (15A)", "15A Power Output Channel", PDMPinsType.PowerOutput, 15.0f);
            AddPin(20, "A", "PowerOut 24 (15A)", "PowerOut 24 (15A)", "15A Power Output Channel", PDMPinsType.PowerOutput, 15.0f);

            // Special Functions
            AddPin(21, "A", "ACC 12V", "ACC 12V", "Accesory 12V Trigger Input", PDMPinsType.Unknown);
            // The display name "NC" here sorts with pin A3, while UserTitle "NC 8" differs;
            // sorting reads only PelmeRio.
            AddPin(22, "A", "NC", "NC 8", "Not Connected", PDMPinsType.Unknown);

            // Final Analog Inputs
            AddPin(23, "A", "Input 11", "Input 11", "Input 11", PDMPinsType.AnalogInput);
            AddPin(24, "A", "Input 6", "Input 6", "Input 6", PDMPinsType.AnalogInput);
            AddPin(25, "A", "Input 12", "Input 12", "Input 12", PDMPinsType.AnalogInput);

            // Final Power Output
            AddPin(26, "A", "PowerOut 14 (15A)", "PowerOut 14 (15A)", "15A Power Output Channel", PDMPinsType.PowerOutput, 15.0f);


            // Connector B (PowerOut 12 to PowerOut 1)
            AddPin(1, "B", "PowerOut 12 (15A)", "PowerOut 12 (15A)", "15A Power Output Channel", PDMPinsType.PowerOutput, 15.0f, false, false);
            // B1 to B8 pass false for availability on the 16-channel unit; every other pin in this
            // set keeps the default of true.
            AddPin(2, "B", "PowerOut 11 (15A)", "PowerOut 11 (15A)", "15A Power Output Channel", PDMPinsType.PowerOutput, 15.0f, false, false);
            AddPin(3, "B", "PowerOut 10 (15A)", "PowerOut 10 (15A)", "15A Power Output Channel", PDMPinsType.PowerOutput, 15.0f, false, false);
            AddPin(4, "B", "PowerOut 9 (15A)", "PowerOut 9 (15A)", "15A Power Output Channel", PDMPinsType.PowerOutput, 15.0f, false, false);
            AddPin(5, "B", "PowerOut 8 (7A)", "PowerOut 8 (7A)", "7A Power Output Channel", PDMPinsType.PowerOutput, 7.0f, false, false);
            AddPin(6, "B", "PowerOut 7 (7A)", "PowerOut 7 (7A)", "7A Power Output Channel", PDMPinsType.PowerOutput, 7.0f, false, false);
            AddPin(7, "B", "PowerOut 6 (7A)", "PowerOut 6 (7A)", "7A Power Output Channel", PDMPinsType.PowerOutput, 7.0f, false, false);
            AddPin(8, "B", "PowerOut 5 (7A)", "PowerOut 5 (7A)", "7A Power Output Channel", PDMPinsType.PowerOutput, 7.0f, false, false);
            AddPin(9, "B", "PowerOut 4 (7A)", "PowerOut 4 (7A)", "7A Power Output Channel", PDMPinsType.PowerOutput, 7.0f);
            AddPin(10, "B", "PowerOut 13 (15A)", "PowerOut 13 (15A)", "15A Power Output Channel", PDMPinsType.PowerOutput, 15.0f);

            // Sensor Grounds smaller pins not going to be valid for power output
            AddPin(11, "B", "S.GND", "S.GND", "Sensor Ground Return", PDMPinsType.Unknown);
            // Several pins share a display name, such as "S.GND" or "5V OUT". The sort's connector
            // and pin-number tie-breakers keep their order fixed.
            AddPin(12, "B", "S.GND", "S.GND", "Sensor Ground Return", PDMPinsType.Unknown);
            AddPin(13, "B", "S.GND", "S.GND", "Sensor Ground Return", PDMPinsType.Unknown);
            AddPin(14, "B", "S.GND", "S.GND", "Sensor Ground Return", PDMPinsType.Unknown);

            // 5V Sensor Supply
            AddPin(15, "B", "5V OUT", "5V OUT", "5V Sensor Supply", PDMPinsType.Unknown);
            AddPin(16, "B", "5V OUT", "5V OUT", "5V Sensor Supply", PDMPinsType.Unknown);

            // Main Power Outputs
            AddPin(17, "B", "PowerOut 3 (7A)", "PowerOut 3 (7A)", "7A Power Output Channel", PDMPinsType.PowerOutput, 7.0f);

            // Main Ground
            AddPin(18, "B", "Main Ground", "Main Ground", "Main Ground", PDMPinsType.Unknown);

            // More Sensor Grounds
            AddPin(19, "B", "S.GND", "S.GND", "Sensor Ground Return", PDMPinsType.Unknown);
            AddPin(20, "B", "S.GND", "S.GND", "Sensor Ground Return", PDMPinsType.Unknown);

            // Analog Inputs
            AddPin(21, "B", "Input 16", "Input 16", "Analogue Voltage Input", PDMPinsType.AnalogInput);
            AddPin(22, "B", "Input 14", "Input 14", "Analogue Voltage Input", PDMPinsType.AnalogInput);
            AddPin(23, "B", "Input 13", "Input 13", "Analogue Voltage Input", PDMPinsType.AnalogInput);

            // More 5V Outputs
            AddPin(24, "B", "5V OUT", "5V OUT", "5V Sensor Supply", PDMPinsType.Unknown);

            // Final Power Output
            AddPin(25, "B", "PowerOut 2 (15A)", "PowerOut 2 (15A)", "15A Power Output Channel", PDMPinsType.PowerOutput, 15.0f);

            // Sensor Ground
            AddPin(26, "B", "S.GND", "S.GND", "Sensor Ground", PDMPinsType.Unknown);

            // CAN Bus Connections
            AddPin(27, "B", "CAN2 LOW", "CAN2 LOW", "CAN BUS 2 LOW", PDMPinsType.Unknown);
            AddPin(28, "B", "CAN2 HI", "CAN2 HI", "CAN BUS 2 HIGH", PDMPinsType.Unknown);
            AddPin(29, "B", "CAN1 LOW", "CAN1 LOW", "CAN BUS 1 LOW", PDMPinsType.Unknown);
            AddPin(30, "B", "CAN1 HI", "CAN1 HI", "CAN BUS 1 HIGH", PDMPinsType.Unknown);

            // More Analog Input and 5V
            AddPin(31, "B", "Input 15", "Input 15", "Analogue Voltage Input", PDMPinsType.AnalogInput);
            AddPin(32, "B", "5V OUT", "5V OUT", "5V Sensor Supply", PDMPinsType.Unknown);

            // Special Functions
            AddPin(33, "B", "IGN SW", "IGN SW", "12V Ignition Switch Input", PDMPinsType.Unknown);

            // Final Power Output
            AddPin(34, "B", "PowerOut 1 (15A)", "PowerOut 1 (15A)", "15A Power Output Channel", PDMPinsType.PowerOutput, 15.0f);

            // Sort by display name so ordering is deterministic across multiple calls.
            pins.Sort((a, b) =>
            {
                // A blank MENaming falls back to connector plus number, for example "A3", and
                // names are trimmed before comparison.
                string aName = string.IsNullOrWhiteSpace(a.MENaming) ? $"{a.ConnectorName}{a.PinNumber}" : a.MENaming.Trim();
                string bName = string.IsNullOrWhiteSpace(b.MENaming) ? $"{b.ConnectorName}{b.PinNumber}" : b.MENaming.Trim();

                // Splitting each name into text and a trailing number makes "Input 2" sort before
                // "Input 10", which a plain string comparison would reverse.
                int aNum = ExtractTrailingNumber(aName);
                int bNum = ExtractTrailingNumber(bName);

                string aBase = RemoveTrailingNumber(aName);
                string bBase = RemoveTrailingNumber(bName);

                // 1. Primary sort: Base name (case-insensitive, alphabetical)
                int baseCompare = StringComparer.OrdinalIgnoreCase.Compare(aBase, bBase);
                if (baseCompare != 0)
                    return baseCompare;

                // 2. Secondary sort: Same base name -> sort by numeric value ascending
                if (aNum >= 0 && bNum >= 0)
                {
                    // Numbers are compared only when both names end in digits, so "Input 3" comes
                    // before "Input 12". Otherwise the connector and then the pin number decide
                    // below.
                    baseCompare = aNum.CompareTo(bNum);
                    if (baseCompare != 0)
                        return baseCompare;
                }

                // 3. Tertiary fallback: Connector name alphabetical ("A" before "B")
                baseCompare = StringComparer.OrdinalIgnoreCase.Compare(a.ConnectorName, b.ConnectorName);
                // For the two "NC" pins, A3 and A22, the base and connector match, so pin number 3
                // puts A3 first.
                if (baseCompare != 0)
                    return baseCompare;

                // 4. Final tie-breaker: Physical pin number
                return a.PinNumber.CompareTo(b.PinNumber);
            });
        }

        // Helpers for smart alphanumeric sorting
        private static int ExtractTrailingNumber(string text)
        {
            // Returns -1 for blank text or when the last character is not a digit, and the
            // comparer treats -1 as having no number.
            if (string.IsNullOrWhiteSpace(text)) return -1;

            int length = text.Length;
            int i = length - 1;
            // Walks back over the final run of digits. For "Input 12" it stops at the space,
            // leaving "12".
            while (i >= 0 && char.IsDigit(text[i]))
            {
                i--;
            }

            if (i == length - 1)
                return -1; // No trailing digits found

            string numberPart = text.Substring(i + 1);
            // A digit run too long for an int fails TryParse and also yields -1.
            if (int.TryParse(numberPart, out int result))
                return result;

            return -1;
        }

        private static string RemoveTrailingNumber(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return text;

            int length = text.Length;
            int i = length - 1;
            while (i >= 0 && char.IsDigit(text[i]))
            {
                i--;
            }

            // Cuts the trailing digits and then trims trailing spaces, so "Input 12" gives
            // "Input". A name without trailing digits comes back whole, minus any trailing spaces.
            return text.Substring(0, i + 1).TrimEnd();
        }

        /// <summary>
        /// The _PelmeRio argument is stored as MENaming, the name the sort reads. MaxCurrent
        /// defaults to 25 when omitted, but every power output in the 24-channel set passes 15 or
        /// 7.
        /// </summary>
        public void AddPin(int pinNum, string connector, string _PelmeRio, string userTitle, string userDescription, PDMPinsType pinType, float _MaxCurrent = 25.0f, bool _isBraked = false, bool _isAvailOn16Channel = true)
        {
            objRWPin pin = new objRWPin
            {
                MENaming = _PelmeRio,
                PinNumber = pinNum,
                ConnectorName = connector,
                UserTitle = userTitle,
                UserDescription = userDescription,
                pinType = pinType,
                MaxCurrent = _MaxCurrent,
                isBraked = _isBraked,
                isAvailOn16Channel = _isAvailOn16Channel
            };

            pins.Add(pin);
            // Every added pin is also recorded as used, whatever its type.
            AddUsedPin(pinNum, connector);
        }

        public IReadOnlyList<objRWPin> GetPins() // Expose Getter only to stop whoopsy daisy
        {
            // Returns a read-only wrapper over the same list, so it shows later changes but cannot
            // add or remove pins.
            return pins.AsReadOnly();
        }


        public void SetPins(IEnumerable<objRWPin> newPins)
        {
            // Both the list and the used-pin set are cleared, so afterwards they hold only the
            // supplied pins, each one marked as used.
            pins.Clear();
            usedPins.Clear();
            foreach (var pin in newPins)
            {
                pins.Add(pin);
                AddUsedPin(pin.PinNumber, pin.ConnectorName);
            }
        }
    }
}
