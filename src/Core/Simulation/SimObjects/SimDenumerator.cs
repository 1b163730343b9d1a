/*
 * Rounds the state input and raises the output link at that index to 1, setting all other links to
 * 0. It also stores the input and the chosen index on the object.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimDenumerator : SimulationObjectBehavior<objDenumerator>
{
    public override PDMObjectType ObjectType => PDMObjectType.Denumerator;

    protected override void Evaluate(objDenumerator obj, SimulationTickContext context)
    {
        var input = context.ReadTriggerValue(obj.StateInput);
        var selectedIndex = SelectOutputIndex(obj.OutputLinks, input);

        obj.InputValue = input;
        obj.OutputValue = selectedIndex;
        if (obj.OutputLinks is null)
        {
            return;
        }

        for (var i = 0; i < obj.OutputLinks.Count; i++)
        {
            var link = obj.OutputLinks[i];
            obj.UpdateRealTimeValue(link.OutputLinkID, i == selectedIndex ? 1f : 0f);
        }
    }

    /// <summary>
    /// Returns -1 when there are no links or the rounded input is above the last index, and in that
    /// case every link is written 0. Example: with 3 links, a rounded value of 5 gives -1, and a
    /// rounded value of -2 is clamped to 0.
    /// </summary>
    private static int SelectOutputIndex(IReadOnlyList<OutPutLink>? links, float input)
    {
        if (links is null || links.Count == 0)
        {
            return -1;
        }

        var rounded = FirmwareSimulationHelpers.RoundLikeFirmware(input);
        if (rounded > links.Count - 1)
        {
            return -1;
        }

        return Math.Max(0, rounded);
    }
}
