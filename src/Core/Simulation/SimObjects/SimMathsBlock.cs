/*
 * Evaluates the maths expression, resolving its variable mappings through other objects' current
 * outputs, and publishes the result in slot 0.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimMathsBlock : SimulationObjectBehavior<objMathsBlock>
{
    public override PDMObjectType ObjectType => PDMObjectType.MathsBlock;

    protected override void Evaluate(objMathsBlock obj, SimulationTickContext context)
    {
        var result = SimulationExpressionEvaluator.EvaluateMathExpression(
            obj.Expression,
            obj.VariableMappings,
            context.ReadOutputValue);

        obj.UpdateRealTimeValue(0, result);
    }
}
