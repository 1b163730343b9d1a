/*
 * Passes one trigger input through the object's transfer function each tick and publishes the
 * result.
 */
namespace EVLAZA.Core.Simulation.SimObjects
{
    internal sealed class SimTransferFunction1D : SimulationObjectBehavior<PDMObjects.objTransferFunction1D>
    {
        public override PDMObjects.PDMObjectType ObjectType => PDMObjects.PDMObjectType.TransferFunction1D;

        protected override void Evaluate(PDMObjects.objTransferFunction1D obj, SimulationTickContext context)
        {
            float input = context.ReadTriggerValue(obj.Input);
            // NaN or infinite input bypasses the evaluator and gives 0.
            float output = !float.IsNaN(input) && !float.IsInfinity(input)
                ? SimulationExpressionEvaluator.EvaluateTransferFunction(obj.TransferFunction, input)
                : 0f;
            // The result is stored on the object and also published in real-time slot 0.
            obj.OutputValue = output;
            obj.UpdateRealTimeValue(0, output);
        }
    }
}
