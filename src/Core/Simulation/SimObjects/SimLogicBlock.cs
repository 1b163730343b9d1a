/*
 * Evaluates the logic expression, resolving its variable mappings through other objects' current
 * outputs, and publishes the result in slot 0.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimLogicBlock : SimulationObjectBehavior<objLogicBlock>
{
    public override PDMObjectType ObjectType => PDMObjectType.LogicBlock;

    protected override void Evaluate(objLogicBlock obj, SimulationTickContext context)
    {
        var result = SimulationExpressionEvaluator.EvaluateLogicExpression(
            obj.Expression,
            obj.VariableMappings,
            context.ReadOutputValue);

        obj.UpdateRealTimeValue(0, result);
    }
}
