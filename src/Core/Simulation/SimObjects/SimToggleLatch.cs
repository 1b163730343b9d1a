/*
 * Simulates a toggle latch: reset forces the output off, set forces it on, and otherwise each
 * rising edge of the pulse trigger flips it. The result is published as 1 or 0.
 */
namespace EVLAZA.Core.Simulation.SimObjects
{
    internal sealed class SimToggleLatch : SimulationObjectBehavior<PDMObjects.objToggleLatch>
    {
        public override PDMObjects.PDMObjectType ObjectType => PDMObjects.PDMObjectType.ToggleLatch;

        private sealed class ToggleLatchState
        {
            public bool Initialised;
            public bool State;
            public bool PrevPulse;
        }

        protected override void Evaluate(PDMObjects.objToggleLatch obj, SimulationTickContext context)
        {
            var state = context.GetState<ToggleLatchState>(obj);
            bool pulse = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.Pulse));
            bool reset = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.Reset));
            bool set = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.Set));

            // Seeds PrevPulse with the current pulse on the first tick, so a pulse that is already
            // high at start does not count as an edge.
            if (!state.Initialised)
            {
                state.PrevPulse = pulse;
                state.Initialised = true;
            }

            // Reset has priority over set, and set over pulse. PrevPulse is still updated below,
            // so a pulse edge that arrives while set or reset is active is consumed without
            // toggling.
            if (reset)
                state.State = false;
            else if (set)
                state.State = true;
            else if (pulse && !state.PrevPulse)
                state.State = !state.State;

            state.PrevPulse = pulse;
            obj.UpdateRealTimeValue(0, state.State ? 1f : 0f);
        }
    }
}
