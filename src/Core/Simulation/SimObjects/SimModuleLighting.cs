/*
 * Simulates a lighting module that turns several triggers and a single multi-function button into
 * lamp, fog and pass outputs each tick. A short press, acted on at release, steps the light level
 * up. A press held past one second steps it down once while still held. The resulting level is
 * ORed with the dedicated side, dipped and main triggers. A pass feature then works in one of
 * three modes, steady while held, flashing while held, or a fixed number of flashes per press. Its
 * result can take over the values written to indices 5 and 6 and relax the rule that cuts dipped
 * beams under main beam. Button, flash and edge-detection state persists per object through the
 * tick context.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimModuleLighting : SimulationObjectBehavior<objModuleLighting>
{
    private const float LongPressThresholdS = 1f;

    public override PDMObjectType ObjectType => PDMObjectType.ModuleLighting;

    protected override void Evaluate(objModuleLighting obj, SimulationTickContext context)
    {
        var state = context.GetState<LightingState>(obj);
        // All timing in this class is in seconds, so the tick delta is converted once here.
        float dtS = context.DeltaMs / 1000f;

        bool singleButtonTrigger = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.SingleButtonTrigger));
        bool sideTrigger = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.SideLights));
        bool dippedTrigger = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.DippedBeamTrigger));
        bool mainsTrigger = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.MainBeamTrigger));
        bool passTrigger = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.PassTrigger));
        bool rearFogTrigger = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.RearFogTrigger));
        bool frontFogTrigger = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.FrontFogTrigger));

        // Holding the button accumulates press time. At the first tick past the threshold the
        // long-press action fires once, and PressHandled stops it from repeating and suppresses
        // the short-press action at release.
        if (singleButtonTrigger)
        {
            state.PressTimeS += dtS;
            if (!state.PressHandled && state.PressTimeS >= LongPressThresholdS)
            {
                state.PressHandled = true;
                state.LightState = state.LightState switch
                {
                    LightState.AllOff => LightState.SidelightsOnly,
                    LightState.SidelightsOnly => LightState.AllOff,
                    LightState.DippedBeams => LightState.SidelightsOnly,
                    LightState.MainBeams => LightState.DippedBeams,
                    _ => state.LightState
                };
            }
        }

        // The falling edge, button released after being held last tick, applies the short-press
        // step only if no long press already fired. Either way it clears the press tracking for
        // the next press.
        if (!singleButtonTrigger && state.ButtonLast)
        {
            if (!state.PressHandled)
            {
                state.LightState = state.LightState switch
                {
                    LightState.AllOff => LightState.SidelightsOnly,
                    LightState.SidelightsOnly => LightState.DippedBeams,
                    LightState.DippedBeams => LightState.MainBeams,
                    LightState.MainBeams => LightState.DippedBeams,
                    _ => state.LightState
                };
            }

            state.PressTimeS = 0f;
            state.PressHandled = false;
        }

        // Recorded after both checks so the next tick can detect the release edge.
        state.ButtonLast = singleButtonTrigger;

        // These comparisons rely on the enum values rising from AllOff to MainBeams, so each
        // higher level also includes the lower lamps.
        bool buttonSideLights = state.LightState >= LightState.SidelightsOnly;
        bool buttonDippedLights = state.LightState >= LightState.DippedBeams;
        bool buttonMainLights = state.LightState == LightState.MainBeams;

        bool sideLightOn = sideTrigger || buttonSideLights;
        bool dippedLightOn = dippedTrigger || buttonDippedLights;
        bool mainLightOn = mainsTrigger || buttonMainLights;

        bool passLightOn = false;
        switch (obj.PassMode)
        {
            case objModuleLighting.LightingPassMode.OnWhileTriggered:
                passLightOn = passTrigger;
                break;

            // Toggles every full PassFlashInterval and keeps the timer remainder so drift does not
            // build up. It starts off, so the first flash appears one interval after the trigger.
            // Releasing resets to off.
            case objModuleLighting.LightingPassMode.FlashWhileTriggered:
            {
                if (passTrigger)
                {
                    state.FlashTimerS += dtS;
                    if (state.FlashTimerS >= obj.PassFlashInterval)
                    {
                        state.FlashTimerS -= obj.PassFlashInterval;
                        state.FlashState = !state.FlashState;
                    }

                    passLightOn = state.FlashState;
                }
                else
                {
                    state.FlashTimerS = 0f;
                    state.FlashState = false;
                    passLightOn = false;
                }

                break;
            }

            // A rising edge loads PassFlashCount and starts lit, and a held trigger does not
            // restart the sequence. Each phase lasts half the interval, and the count drops at the
            // end of each off phase. With count 2 and interval 1 s the pattern is 0.5 s on, 0.5 s
            // off, 0.5 s on, 0.5 s off, then the counter reaches 0 and flashing stops. A count of
            // 0 gives no flash.
            case objModuleLighting.LightingPassMode.FlashFixedCount:
            {
                if (passTrigger && !state.PassTriggerLast)
                {
                    state.FlashCounter = obj.PassFlashCount;
                    state.FlashTimerS = 0f;
                    state.FlashState = true;
                }

                if (state.FlashCounter > 0)
                {
                    state.FlashTimerS += dtS;
                    float phaseDurationS = obj.PassFlashInterval / 2f;
                    if (state.FlashState)
                    {
                        if (state.FlashTimerS >= phaseDurationS)
                        {
                            state.FlashTimerS -= phaseDurationS;
                            state.FlashState = false;
                        }
                    }
                    else if (state.FlashTimerS >= phaseDurationS)
                    {
                        state.FlashTimerS -= phaseDurationS;
                        state.FlashCounter--;
                        if (state.FlashCounter > 0)
                        {
                            state.FlashState = true;
                        }
                    }

                    passLightOn = state.FlashState;
                }
                else
                {
                    passLightOn = false;
                }

                break;
            }
        }

        // Stored for rising-edge detection in FlashFixedCount mode.
        state.PassTriggerLast = passTrigger;

        // True while a flashing pass pattern is running. During it, the values written to 5 and 6
        // follow the flash alone, so main beam is blanked in the off phases instead of staying
        // lit.
        bool passSideActive = (obj.PassMode == objModuleLighting.LightingPassMode.FlashWhileTriggered && passTrigger) ||
                              (obj.PassMode == objModuleLighting.LightingPassMode.FlashFixedCount && state.FlashCounter > 0);

        bool leftLights = sideLightOn || dippedLightOn;
        bool rightLights = passSideActive ? passLightOn : mainLightOn || passLightOn;

        bool leftDipped;
        if (obj.AllowDippedWithMains)
        {
            leftDipped = dippedLightOn;
        }
        else
        {
            // Without AllowDippedWithMains, dipped beam drops out while main beam is on, unless
            // the pass light is lit or a flash pattern is running.
            leftDipped = dippedLightOn && (!mainLightOn || passLightOn || passSideActive);
        }

        // Front fog needs some other light on. Rear fog needs dipped beam or an active front fog
        // output.
        bool frontFogOut = (sideLightOn || dippedLightOn || mainLightOn) && frontFogTrigger;
        bool rearFogOut = (dippedLightOn || frontFogOut) && rearFogTrigger;

        obj.UpdateRealTimeValue(1, leftLights ? 1f : 0f);
        obj.UpdateRealTimeValue(2, leftLights ? 1f : 0f);

        obj.UpdateRealTimeValue(3, leftDipped ? 1f : 0f);
        obj.UpdateRealTimeValue(4, leftDipped ? 1f : 0f);

        obj.UpdateRealTimeValue(5, rightLights ? 1f : 0f);
        obj.UpdateRealTimeValue(6, rightLights ? 1f : 0f);

        obj.UpdateRealTimeValue(7, frontFogOut ? 1f : 0f);
        obj.UpdateRealTimeValue(8, rearFogOut ? 1f : 0f);

        // Index 0 reports the pass light phase alone.
        obj.UpdateRealTimeValue(0, passLightOn ? 1 : 0);
    }

    private sealed class LightingState
    {
        public LightState LightState;
        public float PressTimeS;
        public bool PressHandled;
        public bool ButtonLast;
        public float FlashTimerS;
        public bool FlashState;
        public int FlashCounter;
        public bool PassTriggerLast;
    }

    /// <summary>
    /// Order matters: the level checks in Evaluate compare these values with &gt;=.
    /// </summary>
    private enum LightState
    {
        AllOff = 0,
        SidelightsOnly = 1,
        DippedBeams = 2,
        MainBeams = 3
    }
}
