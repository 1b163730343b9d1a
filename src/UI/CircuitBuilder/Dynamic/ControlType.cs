/*
 * Kinds of dynamically built circuit-builder control. System.Text.Json writes and reads them as
 * member names rather than numbers.
 */
using System.Text.Json.Serialization;

namespace EVLAZA.UI.CircuitBuilder.Dynamic
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ControlType
    {
        Label,
        TextBox,
        NumberInput,
        ComboBoxEnum,
        RadioButton,
        PinSelector,
        CheckBox
    }
}
