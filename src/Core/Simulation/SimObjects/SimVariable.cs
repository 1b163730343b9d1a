/*
 * Computes a variable's output each tick from an optional source value, a constant offset and a
 * multiplier.
 */
namespace EVLAZA.Core.Simulation.SimObjects
{
    internal sealed class SimVariable : SimulationObjectBehavior<PDMObjects.objVariable>
    {
        public override PDMObjects.PDMObjectType ObjectType => PDMObjects.PDMObjectType.Variable;

        protected override void Evaluate(PDMObjects.objVariable obj, SimulationTickContext context)
        {
            // With no source, or a SourceObjectID of 0, the source value is 0, so the output
            // becomes ConstantOffset times Multiplier.
            float sourceValue = obj.ValueSource != null && obj.ValueSource.SourceObjectID != 0
                ? context.ReadTriggerValue(obj.ValueSource)
                : 0f;

            // The offset is added before multiplying: source 2, offset 3 and multiplier 4 give (2
            // + 3) * 4 = 20.
            float output = (sourceValue + obj.ConstantOffset) * obj.Multiplier;
            obj.UpdateRealTimeValue(0, output);
        }
    }
}
