/*
 * Simulates an analog input by smoothing the stimulus voltage with an exponential moving average.
 * The filtered voltage is published in slot 0, and its transfer function result in slot 1.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimAnalogInput : SimulationObjectBehavior<objAnalogInput>
{
    public override PDMObjectType ObjectType => PDMObjectType.AnalogInput;

    protected override void Evaluate(objAnalogInput obj, SimulationTickContext context)
    {
        float inputVolts = context.Stimuli.GetAnalogVoltage(obj.ObjectID);
        var state = context.GetState<AnalogInputState>(obj);
        // The first sample seeds the filter, so it does not ramp up from 0.
        if (!state.FilterInitialised)
        {
            state.FilteredVoltage = inputVolts;
            state.FilterInitialised = true;
        }
        else
        {
            float alpha = FirmwareSimulationHelpers.ComputeWiredInputEmaAlpha(obj.FilterLevel);
            // For example, alpha 0.5 with a previous value of 2 V and an input of 4 V gives 3 V.
            state.FilteredVoltage = alpha * inputVolts + (1f - alpha) * state.FilteredVoltage;
        }

        obj.UpdateRealTimeValue(0, state.FilteredVoltage);
        obj.UpdateRealTimeValue(1, SimulationExpressionEvaluator.EvaluateTransferFunction(
            obj.TransferFunction,
            state.FilteredVoltage));
    }

    private sealed class AnalogInputState
    {
        public bool FilterInitialised;
        public float FilteredVoltage;
    }
}
