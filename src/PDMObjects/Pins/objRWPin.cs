/*
 * Describes one connector pin with current limit, labels and type, shown by ToString as connector
 * plus pin number.
 */
namespace EVLAZA.PDMObjects.Pins
{
	public class objRWPin
	{
        // Configurable Parameters
        public string ConnectorName { get; set; } = "A";
        public float MaxCurrent { get; set; } = 25;
        public string MENaming { get; set; }
        public string UserTitle { get; set; }
        public string UserDescription { get; set; }
        public bool isAvailOn16Channel { get; set; } = true;
        public int PinNumber { get; set; }
        public PDMPinsType pinType { get; set; }
        public bool isBraked { get; set; }
        public override string ToString()
		{
			// Connector "A" with pin 12 gives "A12".
			return ConnectorName + PinNumber.ToString();
		}
		
	}
}
