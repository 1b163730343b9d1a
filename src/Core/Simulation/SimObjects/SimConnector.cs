/*
 * Publishes the value read from the connector's input trigger as its output in slot 0, each tick.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimConnector : SimulationObjectBehavior<objConnector>
{
    public override PDMObjectType ObjectType => PDMObjectType.Connector;

    protected override void Evaluate(objConnector obj, SimulationTickContext context)
    {
        var result = context.ReadTriggerValue(obj.InputTrigger);
        obj.UpdateRealTimeValue(0, result);
    }
}
