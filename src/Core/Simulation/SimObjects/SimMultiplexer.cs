/*
 * Passes Source1 or Source2 through to real-time value 0 on each tick, chosen by the rounded
 * Choice input.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects
{
    /// <summary>
    /// Faithful C# port of firmware <c>CPDMObjectMultiplexer</c>.
    /// </summary>
    internal sealed class SimMultiplexer : SimulationObjectBehavior<objMultiplexer>
    {
        public override PDMObjectType ObjectType => PDMObjectType.Multiplexer;

        protected override void Evaluate(objMultiplexer obj, SimulationTickContext context)
        {
            float choice = context.ReadTriggerValue(obj.Choice);
            // A NaN or infinite choice falls back to Source1; any nonzero rounded value, negative
            // ones included, selects Source2.
            int sel = !float.IsNaN(choice) && !float.IsInfinity(choice) ? FirmwareSimulationHelpers.RoundLikeFirmware(choice) : 0;

            float output = sel == 0
                ? context.ReadTriggerValue(obj.Source1)
                : context.ReadTriggerValue(obj.Source2);

            obj.UpdateRealTimeValue(0, output);
        }
    }
}
