/*
 * Simulates a PID regulator object once per tick: its configuration is loaded into a per-object
 * PidState on the first tick and re-applied only when a tracked setting changes, then setpoint,
 * process value and activation are read from their trigger sources. Evaluate rescales the
 * controller to the tick's real duration, switches the controller into automatic on the activation
 * rising edge and back to manual on the falling edge, and then calls Compute. Compute works in
 * normalised 0..1 units and maps its result back onto the output limits. An inactive regulator
 * publishes 0, and six live values are published each tick.
 */
using EVLAZA.Core.Simulation;
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimPidRegulator : SimulationObjectBehavior<objPidRegulator>
{
    /// <summary>
    /// Sample time used for the initial tunings. The first tick with a positive delta that differs
    /// from it by more than 0.0001 s rescales the state through SetInterval.
    /// </summary>
    private const float DefaultIntervalSec = 0.01f;

    public override PDMObjectType ObjectType => PDMObjectType.PidRegulator;

    protected override void Evaluate(objPidRegulator obj, SimulationTickContext context)
    {
        var state = context.GetState<PidState>(obj);
        if (!state.Initialised)
        {
            InitialiseFromConfig(obj, state);
            state.Initialised = true;
        }
        else
        {
            // Configuration edits take effect on the next tick without resetting the accumulated
            // error or the previous normalised values.
            ApplyConfigChanges(obj, state);
        }

        var setPoint = context.ReadTriggerValue(obj.SetPointSource);
        var processValue = context.ReadTriggerValue(obj.ProcessValueSource);
        var active = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.ActivationSource));

        // Adaptive sample time – convert ms delta to seconds
        var deltaSec = context.DeltaMs / 1000f;

        // A zero or negative delta keeps the current sample time, so SetInterval never gets a
        // non-positive value from here. Example: DeltaMs 20 gives 0.02 s against the default 0.01
        // s, so the state is rescaled.
        if (deltaSec > 0.0f && Math.Abs(deltaSec - state.TSample) > 0.0001f)
        {
            state.SetInterval(deltaSec);
        }

        // Auto-manual transitions
        if (active && !state.WasActive)
        {
            // Entering automatic runs ResetInternal, which seeds the previous normalised output
            // and process value from the current values and clears the accumulated error.
            state.SetMode(true);
        }
        else if (!active && state.WasActive)
        {
            state.SetMode(false);
        }
        state.WasActive = active;

        // Compute runs even when inactive. In manual mode it only records the inputs and returns
        // the last RealOutput.
        var output = state.Compute(setPoint, processValue);

        // Setting RealOutput to 0 as well makes the manual-mode Compute on later inactive ticks
        // return 0, and ResetInternal starts from 0 at the next activation.
        if (!active)
        {
            output = 0f;
            state.RealOutput = 0f;
        }

        // Publish
        obj.UpdateRealTimeValue(0, output);
        obj.UpdateRealTimeValue(1, setPoint);
        obj.UpdateRealTimeValue(2, processValue);
        // Slot 3 is the error in input units, unlike the normalised error used inside Compute.
        // Slot 4 is the normalised error sum and slot 5 the derivative term.
        obj.UpdateRealTimeValue(3, state.SetPoint - state.ProcessVariable);
        obj.UpdateRealTimeValue(4, state.AccError);
        obj.UpdateRealTimeValue(5, state.DComp);
    }

    private static void InitialiseFromConfig(objPidRegulator obj, PidState state)
    {
        state.CaptureConfig(obj);

        state.Init(
            kp: obj.ProportionalGain,
            ki: obj.IntegralGain,
            kd: obj.DerivativeGain,
            inMin: obj.IntegratorMin,
            inMax: obj.IntegratorMax,
            outMin: obj.OutputMin,
            outMax: obj.OutputMax,
            directControl: obj.Direction == objPidRegulator.ControlDirection.Normal,
            intervalSec: DefaultIntervalSec
        );

        // Init leaves the state in automatic. Switching back to manual here means the switch to
        // automatic, and its ResetInternal, happen on the first activation edge that Evaluate
        // sees.
        state.SetMode(false); // start in manual, transition handled by trigger
    }

    private static void ApplyConfigChanges(objPidRegulator obj, PidState state)
    {
        // CaptureConfig runs even when SetInputLimits or SetOutputLimits rejects a range. The
        // previous limits then stay in force, and the rejected range is not tried again until some
        // tracked setting changes.
        if (!state.ConfigChanged(obj)) return;
        state.CaptureConfig(obj);

        state.SetInputLimits(obj.IntegratorMin, obj.IntegratorMax);
        state.SetOutputLimits(obj.OutputMin, obj.OutputMax);
        state.Kc = obj.ProportionalGain;
        // IntegralGain is stored as Ti, and SetTunings treats it as a reset time: a larger value
        // gives a smaller integral factor.
        state.Ti = obj.IntegralGain;
        state.Td = obj.DerivativeGain;
        // SetTunings reads Kc, Ti and Td, so it must run after they are assigned.
        state.SetTunings(obj.Direction == objPidRegulator.ControlDirection.Normal);
    }

    // PID algorithm with auto/manual support
    private sealed class PidState
    {
        public bool Initialised;
        public bool WasActive;
        public float Kc;
        public float Ti;
        public float Td;
        public bool DirectControl;
        /// <summary>
        /// Derivative contribution to the normalised output from the last automatic Compute, taken
        /// before clamping.
        /// </summary>
        public float DComp;

        public bool InAuto;
        public float TSample;
        public float SetPoint;
        public float ProcessVariable;
        /// <summary>
        /// Previous values are kept in normalised 0..1 units, which is why the limit setters clamp
        /// them into that range.
        /// </summary>
        public float PrevProcessVariable;
        public float ControllerOutput;
        public float PrevControllerOutput;
        /// <summary>
        /// Sum of normalised errors, one per automatic tick. The sample time is folded into TauR,
        /// so this sum is rescaled whenever TauR changes.
        /// </summary>
        public float AccError;
        public float RealOutput;

        public float InMin;
        public float InMax;
        public float InSpan;
        public float OutMin;
        public float OutMax;
        public float OutSpan;

        /// <summary>
        /// Tunings derived for the current sample time: TauR = TSample / Ti and TauD = Td /
        /// TSample.
        /// </summary>
        public float KcInternal;
        public float TauR;
        public float TauD;

        // Tracking last config so we can detect changes
        private float _cfgKp;
        private float _cfgKi;
        private float _cfgKd;
        private float _cfgInMin;
        private float _cfgInMax;
        private float _cfgOutMin;
        private float _cfgOutMax;
        private objPidRegulator.ControlDirection _cfgDirection;

        /// <summary>
        /// Compares exact float values against the last captured ones, so any edit, however small,
        /// counts as a change.
        /// </summary>
        public bool ConfigChanged(objPidRegulator obj)
            => _cfgKp != obj.ProportionalGain
               || _cfgKi != obj.IntegralGain
               || _cfgKd != obj.DerivativeGain
               || _cfgInMin != obj.IntegratorMin
               || _cfgInMax != obj.IntegratorMax
               || _cfgOutMin != obj.OutputMin
               || _cfgOutMax != obj.OutputMax
               || _cfgDirection != obj.Direction;

        public void CaptureConfig(objPidRegulator obj)
        {
            _cfgKp = obj.ProportionalGain;
            _cfgKi = obj.IntegralGain;
            _cfgKd = obj.DerivativeGain;
            _cfgInMin = obj.IntegratorMin;
            _cfgInMax = obj.IntegratorMax;
            _cfgOutMin = obj.OutputMin;
            _cfgOutMax = obj.OutputMax;
            _cfgDirection = obj.Direction;
        }

        public void Init(float kp, float ki, float kd,
                         float inMin, float inMax,
                         float outMin, float outMax,
                         bool directControl, float intervalSec)
        {
            Kc = kp;
            Ti = ki;
            Td = kd;
            InMin = inMin;
            InMax = inMax;
            OutMin = outMin;
            OutMax = outMax;
            DirectControl = directControl;
            InAuto = false;
            SetInputLimits(InMin, InMax);
            SetOutputLimits(OutMin, OutMax);
            TSample = intervalSec;
            SetTunings(DirectControl);

            SetPoint = 0f;
            ProcessVariable = 0f;
            PrevProcessVariable = 0f;
            ControllerOutput = 0f;
            PrevControllerOutput = 0f;
            AccError = 0f;
            RealOutput = 0f;

            SetMode(true);
        }

        public void SetInputLimits(float inMin, float inMax)
        {
            // A range whose minimum is not below its maximum is ignored, and the previous limits
            // and span stay in place.
            if (inMin >= inMax) return;
            if (PrevProcessVariable > 1.0f) PrevProcessVariable = 1.0f;
            else if (PrevProcessVariable < 0.0f) PrevProcessVariable = 0.0f;
            InMin = inMin;
            InMax = inMax;
            InSpan = inMax - inMin;
        }

        public void SetOutputLimits(float outMin, float outMax)
        {
            if (outMin >= outMax) return;
            if (PrevControllerOutput > 1.0f) PrevControllerOutput = 1.0f;
            else if (PrevControllerOutput < 0.0f) PrevControllerOutput = 0.0f;
            OutMin = outMin;
            OutMax = outMax;
            OutSpan = outMax - outMin;
        }

        public void SetTunings(bool directControl)
        {
            DirectControl = directControl;
            var kp = Kc;
            var ki = Ti;
            var kd = Td;

            // Zero proportional gain or a negative time leaves the derived tunings as they were.
            // On the first call these are still their default zeros, so Compute yields a
            // normalised output of 0.
            if (kp == 0.0f || ki < 0.0f || kd < 0.0f) return;

            // Example: Ti 2 with TSample 0.01 gives TauR 0.005. Ti 0 turns the integral term off.
            var tauR = (ki == 0.0f) ? 0.0f : 1.0f / ki * TSample;

            // In automatic, AccError is scaled so that KcInternal × TauR × AccError, the integral
            // contribution, stays the same under the new tunings. With the integral turned off,
            // the sum is cleared.
            if (InAuto)
            {
                if (tauR == 0.0f) AccError = 0.0f;
                else AccError *= (KcInternal * TauR) / (kp * tauR);
            }

            KcInternal = kp;
            TauR = tauR;
            // Example: Td 0.1 with TSample 0.01 gives TauD 10.
            TauD = kd / TSample;
        }

        public void ResetInternal()
        {
            // Seeds the previous normalised values from the present output and process value, so
            // the first automatic Compute takes its derivative from the process value at the
            // switch. A zero span yields 0.
            var outputNorm = (OutSpan != 0) ? ((RealOutput - OutMin) / OutSpan) : 0f;
            PrevControllerOutput = outputNorm;
            PrevProcessVariable = (InSpan != 0) ? ((ProcessVariable - InMin) / InSpan) : 0f;
            AccError = 0f;
        }

        public void SetMode(bool inAuto)
        {
            // Only a manual-to-automatic change resets the state. Repeated calls with the same
            // mode leave the accumulated error untouched.
            if (inAuto && !InAuto) ResetInternal();
            InAuto = inAuto;
        }

        public void SetInterval(float intervalSec)
        {
            if (intervalSec <= 0.0f) return;
            // Keeps TauR × AccError and TauD × TSample constant across the change. Example: going
            // from 0.01 s to 0.02 s doubles TauR, halves AccError and halves TauD.
            TauR *= intervalSec / TSample;
            AccError *= TSample / intervalSec;
            TauD *= TSample / intervalSec;
            TSample = intervalSec;
        }

        public float Compute(float sp, float pv)
        {
            SetPoint = sp;
            ProcessVariable = pv;
            // In manual the inputs are still stored, for the published error and for
            // ResetInternal.
            if (!InAuto) return RealOutput;

            // Example: InMin 0, InMax 100, process value 50 and setpoint 60 give 0.5 and 0.6, so
            // the error is 0.1. Values outside the input range are clamped to 0 or 1.
            var pvNorm = (ProcessVariable - InMin) / InSpan;
            pvNorm = Math.Max(0f, Math.Min(1f, pvNorm));

            var spNorm = (SetPoint - InMin) / InSpan;
            spNorm = Math.Max(0f, Math.Min(1f, spNorm));

            // The check below stops accumulating while the last normalised output is at 1 with
            // positive error, or at 0 with negative error.
            var error = spNorm - pvNorm;

            // Anti-windup
            if (!(PrevControllerOutput >= 1.0f && error > 0.0f))
                if (!(PrevControllerOutput <= 0.0f && error < 0.0f))
                    AccError += error;

            // The derivative acts on the process value rather than on the error, so setpoint steps
            // cause no kick, and its term is subtracted.
            var dPv = pvNorm - PrevProcessVariable;

            // Example with KcInternal 2, error 0.1, TauR 0.005, AccError 4 and no change in
            // process value: 2 × (0.1 + 0.02) = 0.24, which is then clamped to 0..1.
            ControllerOutput = KcInternal * (error + TauR * AccError - TauD * dPv);
            ControllerOutput = Math.Max(0f, Math.Min(1f, ControllerOutput));
            DComp = -KcInternal * TauD * dPv;

            PrevControllerOutput = ControllerOutput;
            PrevProcessVariable = pvNorm;

            // Direct action maps 0..1 onto OutMin..OutMax, reverse action onto OutMax..OutMin.
            // Example: limits 0 and 100 with normalised output 0.25 give 25 direct or 75 reverse.
            RealOutput = DirectControl
                ? ControllerOutput * OutSpan + OutMin
                : OutMax - ControllerOutput * OutSpan;

            return RealOutput;
        }
    }
}
