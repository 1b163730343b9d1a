/*
 * Simulates a wiper module one tick at a time. Trigger inputs are read and edge-detected, and a
 * selectable-mode button is folded into the same speed and wash requests. A per-object state
 * machine then picks the next operating state and a requested motor power. ApplyPowerState walks
 * the actual power one step per tick toward that request and writes the slow, fast and park
 * outputs, unless PWM fast mode has already written duty cycles. All memory between ticks lives in
 * a WiperState taken from the tick context. Real-time value 0 carries the state, values 1 to 3 the
 * slow, fast and park outputs, and value 4 the washer.
 */
using System;
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects
{
    /// <summary>
    /// Faithful C# port of firmware <c>CPDMObjectModuleWiper</c>.
    /// </summary>
    internal sealed class SimModuleWiper : SimulationObjectBehavior<objModuleWiper>
    {
        /// <summary>
        /// Upper bound on a sweep or park search. SingleSwipe, ParkSeek, IntermittentWipe and
        /// PostWashWipe fall back to Off when their timer reaches it before the park sensor ends
        /// the sweep.
        /// </summary>
        private const float MaxParkTimeS = 15f;
        /// <summary>
        /// A selectable-mode button held this long counts as a long press; releasing it earlier
        /// counts as a short press.
        /// </summary>
        private const float LongPressThresholdS = 1f;

        public override PDMObjectType ObjectType => PDMObjectType.ModuleWiper;

        protected override void Evaluate(objModuleWiper obj, SimulationTickContext context)
        {
            var state = context.GetState<WiperState>(obj);
            float deltaS = context.DeltaMs / 1000f;
            // Advanced before any transition, so a state entered with the timer reset to zero
            // first sees one tick of delta on the following evaluation.
            state.StateTimerS += deltaS;

            // Every trigger is reduced to on/off here; only the speed sensor, rain sensor and
            // intermittent scalar are read as numbers, in the helpers below.
            bool fast = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.FastModeTriggerSource));
            bool slow = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.SlowModeTriggerSource));
            bool intermittent = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.IntermittentModeTriggerSource));
            bool parkPos = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.ParkPositionSensorTriggerSource));
            bool singleTrig = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.SingleSwipeTriggerSource));
            bool washTrig = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.WashWipeTriggerSource));
            bool selSwitch = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.SelectableModeTriggerSource));

            // --- Selectable mode button (SM_PORT) state machine ---
            bool selWasLow = state.SelMode == 0;
            // selWasLow is captured before this handling. A long press that drops High or
            // Intermittent to Low therefore does not also count as a long press made while Low.
            if (selSwitch)
            {
                state.SelButtonPressTimeS += deltaS;
                // Fires once per hold, because SelPressHandled stays true until release, so
                // holding past one second does not repeat the action.
                if (!state.SelPressHandled && state.SelButtonPressTimeS >= LongPressThresholdS)
                {
                    state.SelPressHandled = true;
                    if (state.SelMode != 0)
                        state.SelMode = 0; // Long press drops speed to Low
                }
            }
            // Falling edge of the button. A release before the long-press threshold advances
            // SelMode 0→1→2→0; a release after it only clears the press tracking.
            if (!selSwitch && state.SelButtonLast)
            {
                if (!state.SelPressHandled)
                    state.SelMode = (state.SelMode + 1) % 3; // Short press cycles Low→High→Intermittent
                state.SelButtonPressTimeS = 0f;
                state.SelPressHandled = false;
            }
            state.SelButtonLast = selSwitch;

            bool selHigh = state.SelMode == 1;
            bool selInter = state.SelMode == 2;
            // True only on the tick a long press is recognised while the mode was Low. It is
            // merged into washRising, so a long press at Low starts a wash-wipe.
            bool selLowPulse = state.SelPressHandled && !state.PrevSelPressHandled && selWasLow;
            state.PrevSelPressHandled = state.SelPressHandled;

            // --- Combine triggers (TIN_STATE_MSG conversion → same as switch) ---
            bool speedFast = fast || selHigh;
            // SelMode 0 adds no request, so slow running comes only from its own trigger.
            bool speedSlow = slow;
            bool interm = intermittent || selInter;
            // Single swipe and wash react only to rising edges, so a held trigger starts one cycle
            // rather than one per tick.
            bool swipeRising = singleTrig && !state.PrevSingleSwipe;
            bool washRising = (washTrig && !state.PrevWashWipe) || selLowPulse;
            state.PrevSingleSwipe = singleTrig;
            state.PrevWashWipe = washTrig;
            // Saved so that ParkSeek and Brake, which do not read interm directly, can choose
            // IntermittentWait once the blade is parked.
            state.IntermittentActive = interm;

            // PWM-controlled fast mode outputs a duty cycle instead of an analog power state.
            bool pwmFast = obj.FastModeControlType == WiperHighSpeedType.HighbyPWM;
            // Stays Idle unless the running case asks for power. Transitions change state.State,
            // but desiredPower follows the state at entry, so a new state's power begins on the
            // next tick.
            PowerState desiredPower = PowerState.Idle;
            float washerPctLive = 0f;
            // Records which case runs this tick; it is used after the switch to decide whether PWM
            // outputs written inside the switch must be kept.
            var stateAtEntry = state.State;

            switch (state.State)
            {
                // Off never reads the timer, and every exit from Off resets it. Requests are taken
                // in priority order: wash, single swipe, fast, slow, intermittent.
                case objModuleWiper.OutputStates.Off:
                    if (washRising)
                    {
                        state.State = objModuleWiper.OutputStates.Washer;
                        state.StateTimerS = 0f;
                        // Loads the number of drip wipes to run after washing; PostWashWipe counts
                        // it down and PostWashWait can zero it.
                        state.DripWipeRemaining = (int)obj.PostWashWipeCount;
                    }
                    else if (swipeRising)
                    {
                        state.State = objModuleWiper.OutputStates.SingleSwipe;
                        state.StateTimerS = 0f;
                        // ParkCleared starts false, so a sweep begun at the park position does not
                        // end until the sensor has first left park.
                        state.ParkCleared = false;
                    }
                    else if (speedFast)
                    {
                        state.State = objModuleWiper.OutputStates.RunningFast;
                        state.StateTimerS = 0f;
                    }
                    else if (speedSlow)
                    {
                        state.State = objModuleWiper.OutputStates.RunningSlow;
                        state.StateTimerS = 0f;
                    }
                    else if (interm)
                    {
                        state.State = objModuleWiper.OutputStates.IntermittentWipe;
                        state.StateTimerS = 0f;
                        state.ParkCleared = false;
                    }
                    break;

                case objModuleWiper.OutputStates.RunningFast:
                    // With PWM fast mode the duty is written straight to output 2, and the power
                    // sequencer is skipped for this tick.
                    if (!pwmFast)
                        desiredPower = PowerState.HighSpeed;
                    else
                        SetOutputs(obj, 0f, obj.FastModeDriveDuty / 100f, 0f);
                    if (washRising)
                    {
                        state.State = objModuleWiper.OutputStates.Washer;
                        state.StateTimerS = 0f;
                        state.DripWipeRemaining = (int)obj.PostWashWipeCount;
                    }
                    else if (!speedFast)
                    {
                        // When the fast request drops, the order is slow, then intermittent, then
                        // a park search if RunTillPark is set; otherwise the wiper stops wherever
                        // the blade is.
                        if (speedSlow)
                        {
                            state.State = objModuleWiper.OutputStates.RunningSlow;
                            state.StateTimerS = 0f;
                        }
                        else if (interm)
                        {
                            state.State = objModuleWiper.OutputStates.IntermittentWipe;
                            state.StateTimerS = 0f;
                            state.ParkCleared = false;
                        }
                        else if (obj.RunTillPark)
                        {
                            state.State = objModuleWiper.OutputStates.ParkSeek;
                            state.StateTimerS = 0f;
                        }
                        else
                        {
                            state.State = objModuleWiper.OutputStates.Off;
                        }
                    }
                    break;

                case objModuleWiper.OutputStates.RunningSlow:
                    // In PWM mode, slow running writes its own duty to the same output 2 that fast
                    // mode uses and leaves output 1 at zero.
                    if (!pwmFast)
                    {
                        // Slow running is raised to high speed when vehicle speed or rain reaches
                        // its configured threshold.
                        desiredPower = ShouldUseFastSpeed(obj, context) ? PowerState.HighSpeed : PowerState.LowSpeed;
                    }
                    else
                        SetOutputs(obj, 0f, obj.SlowModeDriveDuty / 100f, 0f);
                    if (washRising)
                    {
                        state.State = objModuleWiper.OutputStates.Washer;
                        state.StateTimerS = 0f;
                        state.DripWipeRemaining = (int)obj.PostWashWipeCount;
                    }
                    else if (speedFast)
                    {
                        state.State = objModuleWiper.OutputStates.RunningFast;
                        state.StateTimerS = 0f;
                    }
                    else if (!speedSlow)
                    {
                        // Unlike RunningFast, dropping the slow request never falls back to
                        // intermittent; it parks or stops.
                        if (obj.RunTillPark)
                        {
                            state.State = objModuleWiper.OutputStates.ParkSeek;
                            state.StateTimerS = 0f;
                        }
                        else
                        {
                            state.State = objModuleWiper.OutputStates.Off;
                        }
                    }
                    break;

                case objModuleWiper.OutputStates.SingleSwipe:
                    // A single swipe runs at high speed whatever the vehicle-speed and rain
                    // sensors read.
                    desiredPower = PowerState.HighSpeed;
                    if (!parkPos)
                        state.ParkCleared = true;
                    // Completes when the park sensor turns on again after having cleared, which
                    // means one full sweep has run.
                    if (parkPos && state.ParkCleared)
                    {
                        if (obj.RunTillPark)
                        {
                            state.State = objModuleWiper.OutputStates.ParkSeek;
                            state.StateTimerS = 0f;
                        }
                        else
                        {
                            state.State = objModuleWiper.OutputStates.Off;
                        }
                    }
                    else if (state.StateTimerS >= MaxParkTimeS)
                    {
                        // No park was seen within MaxParkTimeS, so the motor stops instead of
                        // searching on.
                        state.State = objModuleWiper.OutputStates.Off;
                        state.StateTimerS = 0f;
                    }
                    break;

                case objModuleWiper.OutputStates.ParkSeek:
                    // The park search runs at low speed and is interrupted by a new fast or slow
                    // request; wash and single-swipe edges are not checked here.
                    desiredPower = PowerState.LowSpeed;
                    if (speedFast)
                    {
                        state.State = objModuleWiper.OutputStates.RunningFast;
                        state.StateTimerS = 0f;
                    }
                    else if (speedSlow)
                    {
                        state.State = objModuleWiper.OutputStates.RunningSlow;
                        state.StateTimerS = 0f;
                    }
                    else if (parkPos)
                    {
                        // Once parked, the follow-up order is: brake if enabled, then resume the
                        // intermittent pause, then any remaining drip wipes, and otherwise Off.
                        if (obj.Braking)
                        {
                            state.State = objModuleWiper.OutputStates.Brake;
                            state.StateTimerS = 0f;
                        }
                        else if (state.IntermittentActive)
                        {
                            state.State = objModuleWiper.OutputStates.IntermittentWait;
                            state.StateTimerS = 0f;
                        }
                        else if (state.DripWipeRemaining > 0)
                        {
                            state.State = objModuleWiper.OutputStates.PostWashWait;
                            state.StateTimerS = 0f;
                        }
                        else
                        {
                            state.State = objModuleWiper.OutputStates.Off;
                        }
                    }
                    else if (state.StateTimerS >= MaxParkTimeS)
                    {
                        state.State = objModuleWiper.OutputStates.Off;
                        state.StateTimerS = 0f;
                    }
                    break;

                case objModuleWiper.OutputStates.Brake:
                    // BrakingStartDelay is in milliseconds. For example, 200 ms requests Brake
                    // from 0.2 s to 0.3 s of the timer before moving on; before 0.2 s the request
                    // stays Idle.
                    float brakingDelayS = obj.BrakingStartDelay / 1000f;
                    if (speedFast)
                    {
                        state.State = objModuleWiper.OutputStates.RunningFast;
                        state.StateTimerS = 0f;
                    }
                    else if (speedSlow)
                    {
                        state.State = objModuleWiper.OutputStates.RunningSlow;
                        state.StateTimerS = 0f;
                    }
                    else if (state.StateTimerS >= brakingDelayS)
                    {
                        desiredPower = PowerState.Brake;
                        // The brake request is held for 0.1 s. Since ApplyPowerState passes
                        // through Idle, with a zero delay an arrival from LowSpeed reaches Brake
                        // only on the second tick of that window.
                        if (state.StateTimerS >= brakingDelayS + 0.1f)
                        {
                            if (state.IntermittentActive)
                            {
                                state.State = objModuleWiper.OutputStates.IntermittentWait;
                                state.StateTimerS = 0f;
                            }
                            else if (state.DripWipeRemaining > 0)
                            {
                                state.State = objModuleWiper.OutputStates.PostWashWait;
                                state.StateTimerS = 0f;
                            }
                            else
                            {
                                state.State = objModuleWiper.OutputStates.Off;
                            }
                        }
                    }
                    break;

                case objModuleWiper.OutputStates.Washer:
                    // A fast, slow or intermittent request cancels washing at once; a further wash
                    // edge does not restart it.
                    if (speedFast)
                    {
                        state.State = objModuleWiper.OutputStates.RunningFast;
                        state.StateTimerS = 0f;
                    }
                    else if (speedSlow)
                    {
                        state.State = objModuleWiper.OutputStates.RunningSlow;
                        state.StateTimerS = 0f;
                    }
                    else if (interm)
                    {
                        state.State = objModuleWiper.OutputStates.IntermittentWipe;
                        state.StateTimerS = 0f;
                        state.ParkCleared = false;
                    }
                    else
                    {
                        // WashWipeTimeWashers and WashWipeTimeWipers are compared straight with
                        // the seconds timer. The washer runs for the first and high-speed wiping
                        // for the second. The state ends at the wiper time even if the washer time
                        // is longer.
                        washerPctLive = state.StateTimerS < obj.WashWipeTimeWashers ? 1f : 0f;
                        if (state.StateTimerS < obj.WashWipeTimeWipers)
                        {
                            desiredPower = PowerState.HighSpeed;
                        }
                        if (state.StateTimerS >= obj.WashWipeTimeWipers)
                        {
                            // With RunTillPark the drip wipes still happen, because ParkSeek
                            // checks DripWipeRemaining after parking.
                            if (obj.RunTillPark)
                            {
                                state.State = objModuleWiper.OutputStates.ParkSeek;
                                state.StateTimerS = 0f;
                            }
                            else if (state.DripWipeRemaining > 0)
                            {
                                state.State = objModuleWiper.OutputStates.PostWashWait;
                                state.StateTimerS = 0f;
                            }
                            else
                            {
                                state.State = objModuleWiper.OutputStates.Off;
                            }
                        }
                    }
                    break;

                case objModuleWiper.OutputStates.IntermittentWipe:
                    // Each intermittent sweep picks its speed the same way slow running does, from
                    // the vehicle-speed and rain thresholds.
                    desiredPower = ShouldUseFastSpeed(obj, context) ? PowerState.HighSpeed : PowerState.LowSpeed;
                    if (!parkPos)
                        state.ParkCleared = true;
                    if (washRising)
                    {
                        state.State = objModuleWiper.OutputStates.Washer;
                        state.StateTimerS = 0f;
                        state.DripWipeRemaining = (int)obj.PostWashWipeCount;
                    }
                    else if (speedFast)
                    {
                        state.State = objModuleWiper.OutputStates.RunningFast;
                        state.StateTimerS = 0f;
                    }
                    else if (speedSlow)
                    {
                        state.State = objModuleWiper.OutputStates.RunningSlow;
                        state.StateTimerS = 0f;
                    }
                    else if (!interm)
                    {
                        if (obj.RunTillPark)
                        {
                            state.State = objModuleWiper.OutputStates.ParkSeek;
                            state.StateTimerS = 0f;
                        }
                        else
                        {
                            state.State = objModuleWiper.OutputStates.Off;
                        }
                    }
                    else if (parkPos && state.ParkCleared)
                    {
                        // After one sweep, RunTillPark parks first; ParkSeek, possibly via Brake,
                        // then continues to IntermittentWait because IntermittentActive is set.
                        // Otherwise the pause starts directly.
                        if (obj.RunTillPark)
                        {
                            state.State = objModuleWiper.OutputStates.ParkSeek;
                            state.StateTimerS = 0f;
                        }
                        else
                        {
                            state.State = objModuleWiper.OutputStates.IntermittentWait;
                            state.StateTimerS = 0f;
                        }
                    }
                    else if (state.StateTimerS >= MaxParkTimeS)
                    {
                        state.State = objModuleWiper.OutputStates.Off;
                        state.StateTimerS = 0f;
                    }
                    break;

                // The pause between intermittent sweeps requests no motor power.
                case objModuleWiper.OutputStates.IntermittentWait:
                    if (washRising)
                    {
                        state.State = objModuleWiper.OutputStates.Washer;
                        state.StateTimerS = 0f;
                        state.DripWipeRemaining = (int)obj.PostWashWipeCount;
                    }
                    else if (speedFast)
                    {
                        state.State = objModuleWiper.OutputStates.RunningFast;
                        state.StateTimerS = 0f;
                    }
                    else if (speedSlow)
                    {
                        state.State = objModuleWiper.OutputStates.RunningSlow;
                        state.StateTimerS = 0f;
                    }
                    else if (!interm)
                    {
                        state.State = objModuleWiper.OutputStates.Off;
                    }
                    else if (state.StateTimerS >= CalculateIntermittentDelay(obj, context))
                    {
                        // The delay is recomputed on every tick, so moving the scalar shortens or
                        // lengthens the pause already under way.
                        state.State = objModuleWiper.OutputStates.IntermittentWipe;
                        state.StateTimerS = 0f;
                        state.ParkCleared = false;
                    }
                    break;

                case objModuleWiper.OutputStates.PostWashWait:
                    // Any speed request abandons the remaining drip wipes by zeroing
                    // DripWipeRemaining.
                    if (speedFast)
                    {
                        state.State = objModuleWiper.OutputStates.RunningFast;
                        state.StateTimerS = 0f;
                        state.DripWipeRemaining = 0;
                    }
                    else if (speedSlow)
                    {
                        state.State = objModuleWiper.OutputStates.RunningSlow;
                        state.StateTimerS = 0f;
                        state.DripWipeRemaining = 0;
                    }
                    else if (interm)
                    {
                        state.State = objModuleWiper.OutputStates.IntermittentWipe;
                        state.StateTimerS = 0f;
                        state.ParkCleared = false;
                        state.DripWipeRemaining = 0;
                    }
                    else if (state.StateTimerS >= obj.PostWashWipedelayS)
                    {
                        // PostWashWipedelayS is compared directly with the seconds timer.
                        state.State = objModuleWiper.OutputStates.PostWashWipe;
                        state.StateTimerS = 0f;
                        state.ParkCleared = false;
                    }
                    break;

                case objModuleWiper.OutputStates.PostWashWipe:
                    desiredPower = PowerState.LowSpeed;
                    if (!parkPos)
                        state.ParkCleared = true;
                    if (parkPos && state.ParkCleared)
                    {
                        // Decremented once per finished sweep. Example with PostWashWipeCount 2
                        // and RunTillPark off: Washer → PostWashWait → PostWashWipe (1 left) →
                        // PostWashWait → PostWashWipe (0 left) → Off. A count of 0 sends Washer
                        // straight to Off.
                        state.DripWipeRemaining--;
                        if (obj.RunTillPark)
                        {
                            state.State = objModuleWiper.OutputStates.ParkSeek;
                            state.StateTimerS = 0f;
                        }
                        else if (state.DripWipeRemaining > 0)
                        {
                            state.State = objModuleWiper.OutputStates.PostWashWait;
                            state.StateTimerS = 0f;
                        }
                        else
                        {
                            state.State = objModuleWiper.OutputStates.Off;
                        }
                    }
                    else if (state.StateTimerS >= MaxParkTimeS)
                    {
                        state.State = objModuleWiper.OutputStates.Off;
                        state.StateTimerS = 0f;
                    }
                    break;
            }

            // Reports the state after this tick's transition, which can be one tick ahead of the
            // power outputs.
            obj.UpdateRealTimeValue(0, (int)state.State);
            // When fast mode uses PWM, the running states already wrote the outputs in the switch,
            // so the sequencer must not overwrite them.
            if (!pwmFast || (stateAtEntry != objModuleWiper.OutputStates.RunningFast && stateAtEntry != objModuleWiper.OutputStates.RunningSlow))
                ApplyPowerState(obj, state, desiredPower);
            // Nonzero only while in Washer and still within the washer time.
            obj.UpdateRealTimeValue(4, washerPctLive);
        }

        private static bool ShouldUseFastSpeed(objModuleWiper obj, SimulationTickContext context)
        {
            // A threshold of zero or below disables its check, and either sensor at or above a
            // positive threshold selects high speed. Example: VSSForHigh 80 with a reading of 80
            // returns true.
            if (obj.VSSForHigh > 0f && context.ReadTriggerValue(obj.VehicleSpeedSensorSource) >= obj.VSSForHigh)
                return true;
            if (obj.RainVolumeForFast > 0f && context.ReadTriggerValue(obj.RainSensorSource) >= obj.RainVolumeForFast)
                return true;
            return false;
        }

        private static float CalculateIntermittentDelay(objModuleWiper obj, SimulationTickContext context)
        {
            float scalar = context.ReadTriggerValue(obj.IntermittentScalarTriggerSource);
            // The scalar is clamped to 0–1, so the delay runs from the full IntermittentDelayTime
            // down to zero. Example: a delay of 10 and a scalar of 0.25 give 7.5; a scalar of 1 or
            // more gives 0, so the next sweep starts on the following tick.
            scalar = Math.Max(0f, Math.Min(1f, scalar));
            return obj.IntermittentDelayTime * (1f - scalar);
        }

        /// <summary>
        /// Applies the requested power state through the secondary_power_state
        /// state machine — see firmware <c>ApplyPowerState</c>.
        /// </summary>
        private static void ApplyPowerState(objModuleWiper obj, WiperState state, PowerState desired)
        {
            // Actual power moves at most one step per tick. HighSpeed drops to LowSpeed, LowSpeed
            // goes to HighSpeed or Idle, and Brake goes to Idle; only from Idle is the request
            // taken directly. Example: HighSpeed to Brake takes three ticks, via LowSpeed and
            // Idle.
            if (state.ActualPowerState != desired)
            {
                state.ActualPowerState = state.ActualPowerState switch
                {
                    PowerState.HighSpeed => PowerState.LowSpeed,
                    PowerState.LowSpeed => desired == PowerState.HighSpeed
                        ? PowerState.HighSpeed
                        : PowerState.Idle,
                    PowerState.Idle => desired,
                    PowerState.Brake => PowerState.Idle,
                    _ => desired,
                };
            }

            bool slow = false, fast = false, park = false;
            // HighSpeed energises both the slow and fast outputs, Brake energises only the park
            // output, and Idle leaves all three at zero.
            switch (state.ActualPowerState)
            {
                case PowerState.LowSpeed:
                    slow = true;
                    break;
                case PowerState.HighSpeed:
                    slow = true;
                    fast = true;
                    break;
                case PowerState.Brake:
                    park = true;
                    break;
            }
            SetOutputs(obj, slow ? 1f : 0f, fast ? 1f : 0f, park ? 1f : 0f);
        }

        /// <summary>
        /// Outputs 1, 2 and 3 are written together, so no value from an earlier state is left
        /// behind.
        /// </summary>
        private static void SetOutputs(objModuleWiper obj, float slow, float fast, float park)
        {
            obj.UpdateRealTimeValue(1, slow);
            obj.UpdateRealTimeValue(2, fast);
            obj.UpdateRealTimeValue(3, park);
        }

        /// <summary>
        /// Memory kept between ticks for one wiper object. Field defaults give Off, Idle, and
        /// zeroed counters and flags.
        /// </summary>
        private sealed class WiperState
        {
            public objModuleWiper.OutputStates State = objModuleWiper.OutputStates.Off;
            public float StateTimerS;
            /// <summary>
            /// Drip wipes still to run after the current wash. Only Washer entries load it;
            /// PostWashWipe decrements it and PostWashWait can zero it.
            /// </summary>
            public int DripWipeRemaining;
            public bool PrevSingleSwipe;
            public bool PrevWashWipe;
            public bool IntermittentActive;
            /// <summary>
            /// Set once the park sensor reads off during a sweep, so a later on reading marks that
            /// sweep as finished.
            /// </summary>
            public bool ParkCleared;
            /// <summary>
            /// Power that actually drives the outputs; it lags the requested power while
            /// ApplyPowerState steps toward it.
            /// </summary>
            public PowerState ActualPowerState = PowerState.Idle;

            // Selectable mode button
            public int SelMode;
            public bool SelButtonLast;
            /// <summary>
            /// How long the button has been held; it is cleared on release, so long-press timing
            /// starts fresh with each press.
            /// </summary>
            public float SelButtonPressTimeS;
            public bool SelPressHandled;
            /// <summary>
            /// Previous value of SelPressHandled, used to turn the long-press flag into a one-tick
            /// pulse.
            /// </summary>
            public bool PrevSelPressHandled;
        }

        /// <summary>
        /// Requested or actual motor drive; ApplyPowerState controls how the actual value moves
        /// between these.
        /// </summary>
        private enum PowerState
        {
            Idle,
            LowSpeed,
            HighSpeed,
            Brake,
        }
    }
}
