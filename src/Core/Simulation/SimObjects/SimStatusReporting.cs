/*
 * Gathers per-channel telemetry into one status object. Each power output and analog input is
 * mapped to a numbered channel through its pin's naming, and its live values are copied into fixed
 * slot ranges: power output currents fill slots 0–23, their output states 24–47, and analog
 * voltages 48–63. Channels with no mapped object report 0. All power outputs and analog inputs are
 * declared as dependencies of this object.
 */
using System.Text.RegularExpressions;
using EVLAZA.Core.Simulation;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimStatusReporting : SimulationObjectBehavior<objStatusReporting>
{
    private const int POChannelCount = 24;
    private const int AnalogChannelCount = 16;
    private const int POStatusOffset = 24;
    private const int AnalogVoltageOffset = 48;
    private static readonly Regex PowerOutChannelRegex = new("PowerOut\\s+(\\d+)", RegexOptions.Compiled);
    private static readonly Regex InputChannelRegex = new("Input\\s+(\\d+)", RegexOptions.Compiled);

    public override PDMObjectType ObjectType => PDMObjectType.StatusReporting;

    public override IEnumerable<int> GetDependencies(PDMobjBaseClass obj, IReadOnlyDictionary<int, PDMobjBaseClass> objectsById)
    {
        return objectsById.Values
            .Where(candidate => candidate.ObjectID != obj.ObjectID
                                && candidate.ObjectType is PDMObjectType.PowerOutput or PDMObjectType.AnalogInput)
            .Select(candidate => candidate.ObjectID);
    }

    protected override void Evaluate(objStatusReporting obj, SimulationTickContext context)
    {
        var poCurrents = new float[POChannelCount];
        var poStatuses = new float[POChannelCount];
        var analogVoltages = new float[AnalogChannelCount];

        foreach (var output in context.Repository.GetObjectsOfType<objPowerOutput>())
        {
            var channel = ResolveChannel(output.OutputPin, PowerOutChannelRegex, POChannelCount);
            // If two objects resolve to the same channel, the one enumerated later overwrites the
            // earlier one.
            if (channel > 0)
            {
                poCurrents[channel - 1] = output.GetOutputValue(0);
                poStatuses[channel - 1] = output.GetOutputValue(1);
            }
        }

        foreach (var input in context.Repository.GetObjectsOfType<objAnalogInput>())
        {
            var channel = ResolveChannel(input.GetFormattedSourcePin(), InputChannelRegex, AnalogChannelCount);
            if (channel > 0)
            {
                analogVoltages[channel - 1] = input.GetOutputValue(0);
            }
        }

        for (var index = 0; index < POChannelCount; index++)
        {
            obj.UpdateRealTimeValue(index, poCurrents[index]);
            obj.UpdateRealTimeValue(POStatusOffset + index, poStatuses[index]);
        }

        for (var index = 0; index < AnalogChannelCount; index++)
        {
            obj.UpdateRealTimeValue(AnalogVoltageOffset + index, analogVoltages[index]);
        }
    }

    private static int ResolveChannel(string? connectorPinName, Regex channelRegex, int maxChannel)
    {
        // Returns a 1-based channel, or 0 when the pin name is blank or "0", the pin or its naming
        // is not found, no number follows the prefix, or the number is outside 1..maxChannel.
        // Example: a naming containing "PowerOut 7" yields 7, which is written at array index 6.
        if (string.IsNullOrWhiteSpace(connectorPinName) || connectorPinName == "0")
        {
            return 0;
        }

        var pin = PinsController.Instance.GetPinbyConnectionPinName(connectorPinName);
        if (pin?.MENaming is null)
        {
            return 0;
        }

        var match = channelRegex.Match(pin.MENaming);
        if (!match.Success || !int.TryParse(match.Groups[1].Value, out var channel))
        {
            return 0;
        }

        return channel >= 1 && channel <= maxChannel ? channel : 0;
    }
}
