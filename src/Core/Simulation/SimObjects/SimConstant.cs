/*
 * Publishes the configured ConstantValue in slot 0 on every tick.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimConstant : SimulationObjectBehavior<objConstant>
{
    public override PDMObjectType ObjectType => PDMObjectType.Constant;

    protected override void Evaluate(objConstant obj, SimulationTickContext context)
    {
        obj.UpdateRealTimeValue(0, obj.ConstantValue);
    }
}
