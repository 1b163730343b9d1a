/*
 * Simulates the system statistics object. It sums the live currents of all power outputs, clears
 * their faults on a rising edge of the reset trigger, and models three internal temperatures that
 * lag toward a current-dependent target. It then publishes supply, current, temperature, state and
 * environment values. SystemStatsState keeps the temperatures and the previous reset-trigger level
 * between ticks, and the system state is chosen by a fixed priority over supply voltage,
 * temperature and the power outputs' published error and output states.
 */
using EVLAZA.Core.Simulation;
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimSystemStats : SimulationObjectBehavior<objSystemStats>
{
    private sealed class SystemStatsState
    {
        public float InternalTemp1;
        public float InternalTemp2;
        public float InternalTemp3;
        public bool PreviousResetFaults;
    }

    public override PDMObjectType ObjectType => PDMObjectType.SystemStats;

    public override IEnumerable<int> GetDependencies(PDMobjBaseClass obj, IReadOnlyDictionary<int, PDMobjBaseClass> objectsById)
    {
        return objectsById.Values
            .Where(candidate => candidate.ObjectType == PDMObjectType.PowerOutput && candidate.ObjectID != obj.ObjectID)
            .Select(candidate => candidate.ObjectID);
    }

    protected override void Evaluate(objSystemStats obj, SimulationTickContext context)
    {
        var state = context.GetState<SystemStatsState>(obj);
        var totalCurrent = CalculateTotalCurrent(context.Repository);
        var resetFaults = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.ResetFaultTrigger));

        // Only the rising edge resets, so holding the trigger high clears faults once.
        if (resetFaults && !state.PreviousResetFaults)
        {
            ResetPowerOutputLiveFaults(context.Repository, context.Runtime);
        }

        state.PreviousResetFaults = resetFaults;

        // Temperatures are 0 in a new state, so the first tick seeds them at 30, 31 and 32.
        if (state.InternalTemp1 <= 0f)
        {
            state.InternalTemp1 = 30f;
            state.InternalTemp2 = 31f;
            state.InternalTemp3 = 32f;
        }

        // Example: 50 A in total gives a target of 39 °C for the first sensor, and 40.5 and 42 for
        // the other two.
        var ambient = 30f + totalCurrent * 0.18f;
        state.InternalTemp1 = Approach(state.InternalTemp1, ambient, context.DeltaMs, 0.0015f);
        state.InternalTemp2 = Approach(state.InternalTemp2, ambient + 1.5f, context.DeltaMs, 0.0012f);
        state.InternalTemp3 = Approach(state.InternalTemp3, ambient + 3f, context.DeltaMs, 0.001f);

        obj.UpdateRealTimeValue(0, context.Environment.BatteryVoltage);
        obj.UpdateRealTimeValue(1, context.Environment.BatteryVoltage > 6f ? 5f : 0f);
        obj.UpdateRealTimeValue(2, totalCurrent);
        obj.UpdateRealTimeValue(3, (int)GetSystemState(context.Repository, context.Environment, state));
        obj.UpdateRealTimeValue(4, state.InternalTemp1);
        obj.UpdateRealTimeValue(5, state.InternalTemp2);
        obj.UpdateRealTimeValue(6, state.InternalTemp3);
        obj.UpdateRealTimeValue(7, context.CpuLoadPercent);
        obj.UpdateRealTimeValue(8, 1f);
        obj.UpdateRealTimeValue(9, 1f);
        obj.UpdateRealTimeValue(10, context.Environment.IgnitionOn ? 1f : 0f);
        obj.UpdateRealTimeValue(11, context.Environment.AccessoryOn ? 1f : 0f);
    }

    /// <summary>
    /// Negative currents count as 0 in the sum.
    /// </summary>
    private static float CalculateTotalCurrent(PDMObjectRepository repository)
        => repository.GetObjectsOfType<objPowerOutput>().Sum(output => Math.Max(0f, output.GetOutputValue(0)));

    private static objSystemStats.OutputStates GetSystemState(
        PDMObjectRepository repository,
        SimulationEnvironment environment,
        SystemStatsState state)
    {
        // Checks run in priority order and the first match wins, so an over-voltage hides
        // over-temperature and output faults.
        if (environment.BatteryVoltage < 6f)
        {
            return objSystemStats.OutputStates.MainSupplyOff;
        }

        if (environment.BatteryVoltage > 20f)
        {
            return objSystemStats.OutputStates.OverVoltage;
        }

        if (state.InternalTemp1 > 100f || state.InternalTemp2 > 100f || state.InternalTemp3 > 85f)
        {
            return objSystemStats.OutputStates.OverTemp;
        }

        var overCurrentCount = repository.GetObjectsOfType<objPowerOutput>()
            .Count(output => (int)output.GetOutputValue(2) == (int)objPowerOutput.ErrorStates.Overcurrent);

        if (overCurrentCount > 0)
        {
            return objSystemStats.OutputStates.OverCurrent;
        }

        // Any non-Normal error counts as tripped, including Undercurrent and ForcedOff, and so
        // does an output in Fault or OvercurrentRetryTimeout.
        var faultCount = repository.GetObjectsOfType<objPowerOutput>().Count(output =>
        {
            var output1 = (objPowerOutput.OutputStates)(int)output.GetOutputValue(1);
            return (int)output.GetOutputValue(2) != (int)objPowerOutput.ErrorStates.Normal
                   || output1 == objPowerOutput.OutputStates.Fault
                   || output1 == objPowerOutput.OutputStates.OvercurrentRetryTimeout;
        });

        return faultCount switch
        {
            0 => objSystemStats.OutputStates.OK,
            1 => objSystemStats.OutputStates.OneTripped,
            _ => objSystemStats.OutputStates.MoreThanOneTripped
        };
    }

    private static void ResetPowerOutputLiveFaults(PDMObjectRepository repository, SimulationRuntimeStateStore runtime)
    {
        foreach (var output in repository.GetObjectsOfType<objPowerOutput>())
        {
            // Clears the retry and latch fields, then overwrites the published error and retry
            // slots so the cleared values show before the output's next evaluation.
            SimPowerOutput.ResetRuntimeState(output, runtime);

            output.UpdateRealTimeValue(2, (float)objPowerOutput.ErrorStates.Normal);
            output.UpdateRealTimeValue(4, 0f);
        }
    }

    private static float Approach(float current, float target, float deltaMs, float ratePerMs)
    {
        // Each tick closes a fraction deltaMs × rate of the gap, capped at the whole gap. Example:
        // 100 ms at 0.0015 per ms closes 15 % of the gap, and ticks of about 667 ms or more jump
        // to the target.
        return current + (target - current) * Math.Min(1f, deltaMs * ratePerMs);
    }
}
