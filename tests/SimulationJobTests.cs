/*
 * Tests the PDM simulation at two levels. SimulationJobTests saves a seven-object design to a
 * temporary JSON file and loads it into the shared PDMApplicationCoordinator singleton. It then
 * drives that coordinator's SimulationService with Start, StepOnce, Reset, InjectCANFrame and its
 * Stimuli, and reads block outputs back from the coordinator's Repository by ID. Every test
 * reloads the design into the same singleton, so the xUnit collection attribute keeps these tests
 * from running in parallel with others in that collection. SimulationBehaviourRuleTests builds a
 * private repository, stimulus store and SimulationEngine in a Rig and ticks it with chosen
 * durations. These tests check per-block timing rules, expression evaluation, stimulus clamping
 * and change events, and CAN field decoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EVLAZA.Core;
using EVLAZA.Core.Simulation;
using EVLAZA.PDMObjects;
using EVLAZA.UI.Forms;
using Xunit;

namespace EVLAZA.Tests.Xunit
{
    /// <summary>
    /// PDM > Simulation Mode, Step Simulation Once, Reset Simulation and the CAN message injector,
    /// through the application coordinator's PDMSimulationService as MainForm's handlers call it,
    /// on a design loaded through the coordinator as File > Load Design does.
    /// </summary>
    [Collection("PDMApplicationCoordinator")]
    public class SimulationJobTests
    {
        /// <summary>
        /// Passed both to every object constructor and to SaveToJsonFile, so the saved file and its
        /// objects carry the same version.
        /// </summary>
        private const int Version = 2;
        /// <summary>
        /// Every TriggerSource in LoadDesign points at one of these IDs through SourceObjectID, so
        /// changing an ID means changing the references to it as well.
        /// </summary>
        private const int SwitchId = 100, GateId = 101, LampId = 102, TimerId = 103, CounterId = 104, MessageId = 105, RpmId = 106, ControllerId = 107;

        /// <summary>
        /// Wiring: the switch feeds the gate's $SW variable, and the gate triggers the lamp. The
        /// switch also starts the timer and steps the counter. The CAN message holds the RPM
        /// variable, and the PO CAN controller stands alone. The temporary file is deleted in the
        /// finally block even when an assert fails. The returned coordinator is the singleton, so
        /// loading replaces whatever design an earlier test left in it.
        /// </summary>
        private static PDMApplicationCoordinator LoadDesign()
        {
            var sw = new objDigitalInput(Version) { ObjectID = SwitchId, Name = "Switch", TripLevel = 2.5f, Hysteresis = 0.2f };
            // The expression names the variable as $SW, while SetVariableMapping on the next line
            // binds it under the bare name SW.
            var gate = new objLogicBlock(Version) { ObjectID = GateId, Name = "Gate", Expression = "$SW AND TRUE" };
            gate.SetVariableMapping("SW", new TriggerSource { SourceObjectID = SwitchId, OutputLinkID = 0 });
            // TriggerDriven makes the lamp follow the gate's output 0 through its Trigger source;
            // InrushTimerMs is 0.
            var lamp = new objPowerOutput(Version)
            {
                ObjectID = LampId, Name = "Lamp", TriggerMode = TriggerMode.TriggerDriven,
                Trigger = new TriggerSource { SourceObjectID = GateId, OutputLinkID = 0 }, FuseCurrent = 5f, MinCurrent = 0.1f, InrushTimerMs = 0
            };
            // The 60000 ms limit is far beyond the few 50 ms steps any test takes, so the timer
            // never reaches it here.
            var timer = new objTimer(Version)
            {
                ObjectID = TimerId, Name = "Timer", Mode = objTimer.TimerMode.CountUp, ResetTimeMs = 60000,
                StartTriggerSource = new TriggerSource { SourceObjectID = SwitchId, OutputLinkID = 0 }
            };
            // ResetTimeValue 3 is the count the tests read after a reset; one rising edge of the
            // switch makes it 4. ResetWhenValue 100 is never reached here.
            var counter = new objCounter(Version)
            {
                ObjectID = CounterId, Name = "Counter", ResetValue = 3, ResetWhenValue = 100,
                StepUpTriggerSource = new TriggerSource { SourceObjectID = SwitchId, OutputLinkID = 0 }
            };
            // The RPM variable below covers bits 0 to 15 in little-endian order with multiplier 1
            // and offset 0, so the injected bytes E8 03 read as 0x03E8 = 1000.
            var message = new objCANInputMessage(Version) { ObjectID = MessageId, Name = "Engine", CANBus = CANBus.CAN1, CANID = 0x123, LittleEndian = true };
            message.Variables.Add(new objCANInputVariable(Version)
            {
                ObjectID = RpmId, Name = "RPM", StartBit = 0, BitLength = 16, Multiplier = 1.0, Offset = 0.0,
                DataFormat = objCANInputMessage.CANDataInputFormats.UnsignedInt
            });

            // Frames addressed to BaseAddress 0x300 reach this controller; the injector test
            // expects a frame at 0x301 to be turned away.
            var controller = new objCANPOTriggering(Version) { ObjectID = ControllerId, Name = "PO CAN", CANBus = CANBus.CAN1, BaseAddress = 0x300, EnabledOutputsMask = 0x7 };

            // The "N" format gives 32 hex digits with no dashes, so each call gets its own file
            // and concurrent runs don't collide.
            string path = Path.Combine(Path.GetTempPath(), "simjob-" + Guid.NewGuid().ToString("N") + ".pdmproj");
            try
            {
                // The RPM variable is saved inside the message's Variables, not as a separate
                // top-level object.
                Assert.True(new PDMSerializationService().SaveToJsonFile(path, new PDMobjBaseClass[] { sw, gate, lamp, timer, counter, message, controller }, Version));
                var coordinator = PDMApplicationCoordinator.Instance;
                // Once loading succeeds, the coordinator's Repository holds new instances read
                // from the file. The tests therefore read outputs through Out by ID, not through
                // the local objects built above.
                Assert.True(coordinator.LoadConfiguration(path));
                return coordinator;
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Looks the block up by ID in the coordinator's current repository and returns one of its
        /// output links as a float.
        /// </summary>
        private static float Out(PDMApplicationCoordinator c, int id, int link) => c.Repository.GetById(id).GetOutputValue(link);

        [Fact]
        public void SimulationModeOutputFollowsTheInput()
        {
            var c = LoadDesign();
            var sim = c.SimulationService;
            try
            {
                // Start switches the service into simulation mode; Stop in the finally block
                // switches it back, so the singleton isn't left running for the next test.
                sim.Start();
                Assert.True(sim.Enabled);
                // Before any stimulus, the switch is at 0 V, so the gate is false and the lamp is
                // Off.
                Assert.Equal((float)objPowerOutput.OutputStates.Off, Out(c, LampId, (int)objPowerOutput.OutputIndex.State));

                // The digital input's SIM HIGH button: a stimulus change steps the running
                // simulation at once; the input's filter crosses the trip level on the next tick.
                sim.Stimuli.SetDigitalVoltage(SwitchId, 5f);
                // A single step is enough for the switch, gate and lamp to all update.
                sim.StepOnce();
                Assert.Equal(1f, Out(c, GateId, 0));
                Assert.Equal((float)objPowerOutput.OutputStates.On, Out(c, LampId, (int)objPowerOutput.OutputIndex.State));
                // Checked to 3 decimal places; the current comes from the simulated load on the
                // lamp while it is On.
                Assert.Equal(1.38f, Out(c, LampId, (int)objPowerOutput.OutputIndex.CurrentA), 3);
                // What the lamp node shows at its Trigger socket, on a design loaded from file.
                Assert.Equal(1f, ((objPowerOutput)c.Repository.GetById(LampId)).Trigger.GetValue());

                // Dropping the switch to 0 V and stepping once turns the lamp Off again in the
                // same step.
                sim.Stimuli.SetDigitalVoltage(SwitchId, 0f);
                sim.StepOnce();
                Assert.Equal((float)objPowerOutput.OutputStates.Off, Out(c, LampId, (int)objPowerOutput.OutputIndex.State));
            }
            finally
            {
                sim.Stop();
            }
            // Checked after the finally block, so it confirms Stop cleared Enabled.
            Assert.False(sim.Enabled);
        }

        [Fact]
        public void StepOnceAdvancesTheTimerOneTick()
        {
            var c = LoadDesign();
            var sim = c.SimulationService;
            // The service is never started here, so every StepOnce below is a manual step on a
            // stopped simulation.
            sim.Stimuli.SetDigitalVoltage(SwitchId, 5f);
            sim.StepOnce();
            // Read after the step that raised the switch, because the timer's start edge falls on
            // that step.
            float before = Out(c, TimerId, (int)objTimer.OutputIndex.CurrentTimeMs);
            Assert.Equal(1f, Out(c, TimerId, (int)objTimer.OutputIndex.isRunning));

            // Steps by hand while stopped are one 50 ms tick each, however quickly they follow.
            sim.StepOnce();
            sim.StepOnce();
            // Two further steps at 50 ms each add 100 ms; the tolerance is 3 decimal places.
            Assert.Equal(before + 100f, Out(c, TimerId, (int)objTimer.OutputIndex.CurrentTimeMs), 3);
        }

        [Fact]
        public void ResetReturnsTheStartValues()
        {
            var c = LoadDesign();
            var sim = c.SimulationService;
            sim.Stimuli.SetDigitalVoltage(SwitchId, 5f);
            sim.StepOnce();
            sim.StepOnce();
            // 4 = ResetValue 3 plus one rising edge. On the second step the switch is held high,
            // so the counter does not count again.
            Assert.Equal(4f, Out(c, CounterId, 0));
            // 100 ms matches two 50 ms steps with the timer running in both.
            Assert.Equal(100f, Out(c, TimerId, (int)objTimer.OutputIndex.CurrentTimeMs), 3);

            sim.Reset();
            // Outputs are cleared at once; the next step starts every block over from its start
            // value with the stimuli cleared (the switch back at 0 V).
            Assert.Equal(0f, Out(c, LampId, (int)objPowerOutput.OutputIndex.CurrentA));
            // With the switch back at 0 V there is no edge. The counter therefore stays at its
            // ResetValue of 3, the timer has neither time nor a running flag, and the lamp is Off.
            sim.StepOnce();
            Assert.Equal(3f, Out(c, CounterId, 0));
            Assert.Equal(0f, Out(c, TimerId, (int)objTimer.OutputIndex.CurrentTimeMs));
            Assert.Equal(0f, Out(c, TimerId, (int)objTimer.OutputIndex.isRunning));
            Assert.Equal((float)objPowerOutput.OutputStates.Off, Out(c, LampId, (int)objPowerOutput.OutputIndex.State));
        }

        [Fact]
        public void InjectedCANFrameReachesItsInput()
        {
            var c = LoadDesign();
            var sim = c.SimulationService;
            try
            {
                // The service is started so injected frames are processed at once, with no
                // StepOnce in between.
                sim.Start();
                // The injector's Inject Frame: bus, ID and frame type must all match.
                Assert.Equal(0, sim.InjectCANFrame(CANBus.CAN1, 0x124, false, new byte[] { 0xE8, 0x03 }));
                Assert.Equal(1, sim.InjectCANFrame(CANBus.CAN1, 0x123, false, new byte[] { 0xE8, 0x03 }));
                // E8 03 decodes to 1000 as traced at the message definition, and State 1 marks the
                // variable as received.
                Assert.Equal(1000f, Out(c, RpmId, (int)objCANInputVariable.OutputIndex.Value));
                Assert.Equal(1f, Out(c, RpmId, (int)objCANInputVariable.OutputIndex.State));

                // Stop Frame, then Set Value on the variable: the value is used once no frame comes.
                sim.Stimuli.SetCANInputMessageMissing(MessageId);
                sim.Stimuli.SetCANInputVariableValue(RpmId, 2500f);
                Assert.Equal(2500f, Out(c, RpmId, (int)objCANInputVariable.OutputIndex.Value));

                // Set Not Received: the variable falls back and reports not received.
                sim.Stimuli.SetCANInputVariableMissing(RpmId);
                Assert.Equal(0f, Out(c, RpmId, (int)objCANInputVariable.OutputIndex.State));
            }
            finally
            {
                sim.Stop();
            }
        }

        [Fact]
        public void InjectorFrameAtAPOCANControllersAddressReachesIt()
        {
            var c = LoadDesign();
            c.SimulationService.Start();
            // The form is built on the coordinator and disposed at the end of the method by the
            // using declaration.
            using var injector = new CANSimulationInjectorForm(c);
            // Reads the form's private controls by reflection, so renaming txtCanId, txtData,
            // btnInject or lblStatus makes GetField return null and the test throw.
            T Field<T>(string name) => (T)typeof(CANSimulationInjectorForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(injector);
            try
            {
                // The form is shown so its controls exist and are visible; Button.PerformClick
                // raises Click only when the button can be selected.
                injector.Show();
                // Each case is a frame, the expected LiveBitmask and the status check. An 8-byte
                // frame at 0x300 gives 5. A one-byte frame 02 at 0x300 gives 2. A frame at 0x301
                // is refused and leaves the mask at 2.
                foreach (var (id, data, mask) in new[] { ("300", "05 00 00 00 00 00 00 00", 5f), ("300", "02", 2f), ("301", "07", 2f) })
                {
                    Field<TextBox>("txtCanId").Text = id;
                    Field<TextBox>("txtData").Text = data;
                    Field<Button>("btnInject").PerformClick();
                    // The status text starts with "Frame injected" only for the two frames at
                    // 0x300.
                    Assert.Equal(id == "300", Field<Label>("lblStatus").Text.StartsWith("Frame injected"));
                    // The controller's outputs are read only after a simulation step following the
                    // injection.
                    c.SimulationService.StepOnce();
                    Assert.Equal(mask, Out(c, ControllerId, (int)objCANPOTriggering.OutputIndex.LiveBitmask));
                }
                // Both accepted frames leave the controller reporting a valid stream.
                Assert.Equal(1f, Out(c, ControllerId, (int)objCANPOTriggering.OutputIndex.StreamValid));
            }
            finally
            {
                c.SimulationService.Stop();
            }
        }
    }

    /// <summary>
    /// The rules the Sim* behaviours rest on that the built-in SimulationTests don't hold, run
    /// through SimulationEngine over a repository of their own.
    /// </summary>
    public class SimulationBehaviourRuleTests
    {
        /// <summary>
        /// Holds one repository, stimulus store and engine per test, so no state leaks between
        /// tests or into the coordinator singleton.
        /// </summary>
        private sealed class Rig
        {
            public readonly PDMObjectRepository Repo = new PDMObjectRepository(1);
            public readonly SimulationStimulusStore Stimuli = new SimulationStimulusStore();
            public readonly SimulationEngine Engine;
            public Rig()
            {
                // The objects' outputs come from the firmware ranges, registered at start-up.
                Capability.Initialise(typeof(PDMobjBaseClass).Assembly);
                // The engine reads blocks from Repo and external inputs from Stimuli, with a fresh
                // SimulationEnvironment.
                Engine = new SimulationEngine(Repo, Stimuli, new SimulationEnvironment());
            }
            /// <summary>
            /// Returns the same instance it adds, so tests read outputs from the object the engine
            /// updates.
            /// </summary>
            public T Add<T>(T obj) where T : PDMobjBaseClass { Repo.AddObject(obj); return obj; }
            /// <summary>
            /// The default 50 ms matches the tick length the StepOnce tests rely on; some tests
            /// pass 60 ms to land past a limit.
            /// </summary>
            public void Tick(float ms = 50f) => Engine.Tick(TimeSpan.FromMilliseconds(ms));
        }

        /// <summary>
        /// Output link 0 unless another is given.
        /// </summary>
        private static TriggerSource From(PDMobjBaseClass obj, int link = 0) => new TriggerSource { SourceObjectID = obj.ObjectID, OutputLinkID = link };

        [Fact]
        public void TimerActsOnEdgesAndItsMode()
        {
            var rig = new Rig();
            // Neither constant sets ConstantValue, and the first tick shows the timers not
            // running, so both start low.
            var start = rig.Add(new objConstant(1) { ObjectID = 11 });
            var stop = rig.Add(new objConstant(1) { ObjectID = 12 });
            var up = rig.Add(new objTimer(1) { ObjectID = 13, Mode = objTimer.TimerMode.CountUp, ResetTimeMs = 100, StartTriggerSource = From(start), StopTriggerSource = From(stop) });
            var loop = rig.Add(new objTimer(1) { ObjectID = 14, Mode = objTimer.TimerMode.CountUpLooping, ResetTimeMs = 100, StartTriggerSource = From(start) });
            var down = rig.Add(new objTimer(1) { ObjectID = 15, Mode = objTimer.TimerMode.CountDown, ResetTimeMs = 100, StartTriggerSource = From(start) });
            float Ms(objTimer t) => t.GetOutputValue((int)objTimer.OutputIndex.CurrentTimeMs);

            // Start is low on this tick, so the count-up timer reads 0 and the count-down timer
            // reads its full 100 ms.
            rig.Tick();
            Assert.Equal(0f, Ms(up));
            Assert.Equal(100f, Ms(down));           // count-down starts full

            start.ConstantValue = 1f;
            // The rising edge starts all three timers, and each counts this tick's 60 ms: up reads
            // 60 and down reads 100 - 60 = 40.
            rig.Tick(60f);
            Assert.Equal(60f, Ms(up));
            Assert.Equal(40f, Ms(down));
            // A further 60 ms would reach 120 ms. Count-up clamps at 100 and stops, looping reads
            // 0 rather than 20, and count-down reaches 0.
            rig.Tick(60f);
            // Count-up stops at its limit and counts one run; looping wraps to 0 without carry.
            Assert.Equal(100f, Ms(up));
            Assert.Equal(0f, up.GetOutputValue((int)objTimer.OutputIndex.isRunning));
            Assert.Equal(1f, up.GetOutputValue((int)objTimer.OutputIndex.ElapsedCount));
            Assert.Equal(0f, Ms(loop));
            Assert.Equal(1f, loop.GetOutputValue((int)objTimer.OutputIndex.ElapsedCount));
            Assert.Equal(0f, Ms(down));

            // A start held high does not start it again; only a new rising edge does, and a stop
            // rising in the same tick wins.
            rig.Tick();
            Assert.Equal(0f, up.GetOutputValue((int)objTimer.OutputIndex.isRunning));
            // Start goes low for one tick, so the next high is a rising edge. Stop is raised in
            // that same tick, and the timer stays stopped.
            start.ConstantValue = 0f;
            rig.Tick();
            start.ConstantValue = 1f;
            stop.ConstantValue = 1f;
            rig.Tick();
            Assert.Equal(0f, up.GetOutputValue((int)objTimer.OutputIndex.isRunning));
        }

        [Fact]
        public void CounterCountsEdgesResetWinsAndWrapsAtResetWhen()
        {
            var rig = new Rig();
            var upIn = rig.Add(new objConstant(1) { ObjectID = 11 });
            var resetIn = rig.Add(new objConstant(1) { ObjectID = 12 });
            // Counts start at ResetValue 1. Reaching ResetWhenValue 3 sends the count back to 1,
            // and a high reset input also returns it to 1.
            var counter = rig.Add(new objCounter(1) { ObjectID = 13, ResetValue = 1, ResetWhenValue = 3, StepUpTriggerSource = From(upIn), ResetTriggerSource = From(resetIn) });
            float Count() => counter.GetOutputValue(0);

            // The step input is low on the first tick, so the count is the start value.
            rig.Tick();
            Assert.Equal(1f, Count());
            upIn.ConstantValue = 1f;
            rig.Tick();
            rig.Tick();                              // held high: no second count
            Assert.Equal(2f, Count());
            // Up goes low and then high again for a new edge: 2 becomes 3, which equals
            // ResetWhenValue and wraps to 1.
            upIn.ConstantValue = 0f; rig.Tick();
            upIn.ConstantValue = 1f; rig.Tick();     // reaches ResetWhenValue 3: back to 1
            Assert.Equal(1f, Count());

            upIn.ConstantValue = 0f; rig.Tick();
            // The edge steps the count from 1 to 2, then the reset, which is also high, brings it
            // back to 1.
            upIn.ConstantValue = 1f; resetIn.ConstantValue = 1f; rig.Tick();
            Assert.Equal(1f, Count());               // reset applied after the step
        }

        [Fact]
        public void DigitalInputTypesAndFilter()
        {
            var rig = new Rig();
            var toggle = rig.Add(new objDigitalInput(1) { ObjectID = 11, TripLevel = 2.5f, Hysteresis = 0f, Type = objDigitalInput.DigitalType.Toggle });
            var inc = rig.Add(new objDigitalInput(1) { ObjectID = 12, TripLevel = 2.5f, Hysteresis = 0f, Type = objDigitalInput.DigitalType.Incrementer, incResetVal = 2 });
            var filtered = rig.Add(new objDigitalInput(1) { ObjectID = 13, TripLevel = 2.5f, Hysteresis = 0f });
            // FilterLevel is set after construction and applies only to the third input; the
            // toggle and incrementer are not filtered this way.
            filtered.FilterLevel = 5f;
            // The fastest filter (alpha 0.5) needs two 50 ms ticks to cross the trip level.
            void Press(float volts) { foreach (var id in new[] { 11, 12 }) rig.Stimuli.SetDigitalVoltage(id, volts); for (int i = 0; i < 3; i++) rig.Tick(); }

            // A tick with no stimulus first, so every input starts from a known low state.
            rig.Tick();
            // Toggle: the first press gives 1, the release holds 1, and the second press gives 0.
            // Incrementer: 1 after the first press, then 2 after the second, which wraps to 0 at
            // incResetVal 2.
            Press(5f);
            Assert.Equal(1f, toggle.GetOutputValue(0));
            Assert.Equal(1f, inc.GetOutputValue(0));
            Press(0f);
            Assert.Equal(1f, toggle.GetOutputValue(0));   // a toggle holds through the release
            Press(5f);
            Assert.Equal(0f, toggle.GetOutputValue(0));
            Assert.Equal(0f, inc.GetOutputValue(0));      // the incrementer wraps at incResetVal

            // Filter level 5 is alpha 0.3: the first sample seeds the filter at 0 V, then 5 V
            // moves it to 1.5 V, still under the trip level.
            rig.Stimuli.SetDigitalVoltage(13, 5f);
            rig.Tick();
            // 0 + 0.3 × (5 − 0) = 1.5 V, checked to 3 decimal places; this is still below the 2.5
            // V trip level, so State stays 0.
            Assert.Equal(1.5f, filtered.GetOutputValue((int)objDigitalInput.OutputIndex.Voltage), 3);
            Assert.Equal(0f, filtered.GetOutputValue((int)objDigitalInput.OutputIndex.State));
        }

        [Fact]
        public void FrequencyInputReadsPulsesFasterThanTheTickAndFiltersTooFastOnes()
        {
            var rig = new Rig();
            var wheel = rig.Add(new objFreqInput(1) { ObjectID = 11 });
            var slow = rig.Add(new objFreqInput(1) { ObjectID = 12 });
            // Filter level 0 takes every pulse.
            wheel.FilterLevel = 0f;
            slow.FilterLevel = 20f;                            // pulses closer than 10 ms are ignored
            // 250 Hz is a 4 ms period and 200 Hz a 5 ms period, both shorter than the 50 ms tick.
            rig.Stimuli.SetFrequencyInputFrequency(11, 250f);
            rig.Stimuli.SetFrequencyInputFrequency(12, 200f);

            // Four 50 ms ticks, 200 ms in all, before the readings are checked to one decimal
            // place.
            for (int i = 0; i < 4; i++) rig.Tick();
            Assert.Equal(250f, wheel.GetOutputValue((int)objFreqInput.OutputIndex.CurrentFreq), 1);
            // 5 ms pulses: every other one is taken, so it reads 100 Hz.
            Assert.Equal(100f, slow.GetOutputValue((int)objFreqInput.OutputIndex.CurrentFreq), 1);
        }

        [Fact]
        public void LogicAndMathsExpressions()
        {
            var a = new TriggerSource { SourceObjectID = 1, OutputLinkID = 0 };
            var b = new TriggerSource { SourceObjectID = 2, OutputLinkID = 0 };
            var map = new Dictionary<string, TriggerSource> { ["A"] = a, ["B"] = b };
            var values = new Dictionary<int, float> { [1] = 3f, [2] = 0.4f };
            // Ignores the link and returns the value stored for the source ID: A is 3 and B is
            // 0.4.
            Func<int, int, float> read = (id, link) => values[id];

            // $A > 2 is true; $B at 0.4 counts as false, so NOT $B is true and the AND gives 1.
            Assert.Equal(1f, SimulationExpressionEvaluator.EvaluateLogicExpression("($A > 2) AND NOT $B", map, read));
            Assert.Equal(0f, SimulationExpressionEvaluator.EvaluateLogicExpression("($A > 2) AND $B", map, read));   // 0.4 is false
            Assert.Equal(1f, SimulationExpressionEvaluator.EvaluateLogicExpression("$A == 3.00005", map, read));    // == has a tolerance
            Assert.Equal(0f, SimulationExpressionEvaluator.EvaluateLogicExpression("$A AND (", map, read));         // no parse: 0

            // Multiplication binds first: 2 + 3 × 0.4 + 2.2 = 2 + 1.2 + 2.2 = 5.4, checked to 4
            // decimal places.
            Assert.Equal(5.4f, SimulationExpressionEvaluator.EvaluateMathExpression("2 + $A * $B + 2.2", map, read), 4);
            // Division by zero yields 0, not infinity.
            Assert.Equal(0f, SimulationExpressionEvaluator.EvaluateMathExpression("$A / 0", map, read));
        }

        /// <summary>A PWM wiper drives its duty while running and lets go of it once it is off.</summary>
        [Fact]
        public void PwmWiperStopsDrivingWhenSwitchedOff()
        {
            var rig = new Rig();
            var slow = rig.Add(new objConstant(1) { ObjectID = 11, ConstantValue = 1f });
            // RunTillPark is off, so the wiper stops as soon as its slow trigger goes low.
            // HighbyPWM drives speed through FastWiperOut as a duty.
            var wiper = rig.Add(new objModuleWiper(1)
            {
                ObjectID = 12, RunTillPark = false, FastModeControlType = WiperHighSpeedType.HighbyPWM, SlowModeDriveDuty = 40f,
                SlowModeTriggerSource = From(slow)
            });
            float Fast() => wiper.GetOutputValue((int)objModuleWiper.OutputIndex.FastWiperOut);

            // After two ticks with the slow trigger high, FastWiperOut carries the 40 % slow duty
            // as 0.4.
            rig.Tick();
            rig.Tick();
            Assert.Equal(0.4f, Fast(), 3);
            // Two ticks after the trigger drops, Status is 0 and FastWiperOut is no longer driven.
            slow.ConstantValue = 0f;
            rig.Tick();
            rig.Tick();
            Assert.Equal(0f, wiper.GetOutputValue((int)objModuleWiper.OutputIndex.Status));
            Assert.Equal(0f, Fast());
        }

        /// <summary>The derivative acts on the process value against its rise, per second of tick.</summary>
        [Fact]
        public void PidDerivativeDampsARisingProcessValue()
        {
            var rig = new Rig();
            var sp = rig.Add(new objConstant(1) { ObjectID = 11, ConstantValue = 60f });
            var pv = rig.Add(new objConstant(1) { ObjectID = 12, ConstantValue = 20f });
            var on = rig.Add(new objConstant(1) { ObjectID = 13 });
            // Proportional-only apart from the derivative term: IntegralGain is 0, and the output
            // is limited to 0 to 100.
            var pid = rig.Add(new objPidRegulator(1)
            {
                ObjectID = 14, ProportionalGain = 1f, IntegralGain = 0f, DerivativeGain = 0.05f,
                IntegratorMin = 0f, IntegratorMax = 100f, OutputMin = 0f, OutputMax = 100f,
                SetPointSource = From(sp), ProcessValueSource = From(pv), ActivationSource = From(on)
            });

            // Activation is low on the first tick; the regulator is switched on for the second.
            rig.Tick();
            on.ConstantValue = 1f;
            // Error 60 − 20 = 40 with gain 1 gives 40.
            rig.Tick();
            Assert.Equal(40f, pid.CurrentOutput, 3);
            // Error 0.3 less 0.05 s⁻¹ / 0.05 s × 0.1 rise: 0.2 of the span.
            pv.ConstantValue = 30f;
            // The process value rises by 10 (0.1 of the span) in one 50 ms tick, and the
            // derivative term lowers the output from 30 to 20.
            rig.Tick();
            Assert.Equal(20f, pid.CurrentOutput, 3);
        }

        [Fact]
        public void DelayHysteresisAndToggleLatchTiming()
        {
            var rig = new Rig();
            var input = rig.Add(new objConstant(1) { ObjectID = 11 });
            var set = rig.Add(new objConstant(1) { ObjectID = 12 });
            // The delay passes its input through 100 ms later, as an analogue value and not only
            // as on or off.
            var delay = rig.Add(new objDelay(1) { ObjectID = 13, DelayTimeMs = 100, Trigger = From(input) });
            // Turns on once the input stays at or above 0.5 for 50 ms, and holds until it falls to
            // 0.2 or below.
            var hyst = rig.Add(new objHysteresis(1) { ObjectID = 14, RisingThreshold = 0.5f, FallingThreshold = 0.2f, RisingDelayMs = 50, Input = From(input) });
            // A rising edge on Pulse toggles the latch, while a held Set input keeps it at 1.
            var latch = rig.Add(new objToggleLatch(1) { ObjectID = 15, Pulse = From(input), Set = From(set) });

            input.ConstantValue = 1f;                 // high from the first tick: no latch edge
            rig.Tick();
            Assert.Equal(0f, latch.GetOutputValue(0));
            Assert.Equal(0f, delay.GetOutputValue(0));
            Assert.Equal(0f, hyst.GetOutputValue(0)); // the first qualifying tick only arms the delay
            // The second tick completes the hysteresis block's 50 ms rising delay and the delay
            // block's 100 ms.
            rig.Tick();
            Assert.Equal(1f, hyst.GetOutputValue(0));
            Assert.Equal(1f, delay.GetOutputValue(0)); // 100 ms after the change

            input.ConstantValue = 0.3f;               // between the thresholds: hysteresis holds
            rig.Tick();
            Assert.Equal(1f, hyst.GetOutputValue(0));
            Assert.Equal(1f, delay.GetOutputValue(0));
            // Two ticks, 100 ms, after the input changed to 0.3, the delay outputs 0.3, checked to
            // 4 decimal places.
            rig.Tick();
            Assert.Equal(0.3f, delay.GetOutputValue(0), 4);

            // Input low and then high gives the latch its first rising edge, so it toggles from 0
            // to 1.
            input.ConstantValue = 0f; rig.Tick();
            input.ConstantValue = 1f; rig.Tick();
            Assert.Equal(1f, latch.GetOutputValue(0)); // a rising edge toggles
            set.ConstantValue = 1f;
            // Another edge would toggle the latch back to 0, but Set is now high, so it stays at
            // 1.
            input.ConstantValue = 0f; rig.Tick();
            input.ConstantValue = 1f; rig.Tick();
            Assert.Equal(1f, latch.GetOutputValue(0)); // set held outranks the pulse
        }

        [Fact]
        public void EngineOrdersByDependencyAndResetStartsOver()
        {
            var rig = new Rig();
            // The consumer comes first in the repository, yet reads this tick's value.
            var source = new objConstant(1) { ObjectID = 12, ConstantValue = 5f };
            // ValueSource × Multiplier + ConstantOffset: 5 × 2 + 0 = 10.
            var consumer = rig.Add(new objVariable(1) { ObjectID = 11, Multiplier = 2f, ConstantOffset = 0f, ValueSource = From(source) });
            rig.Add(source);
            // Unlike the latch, the counter treats an input already high on the first tick as a
            // rising edge: 7 + 1 = 8.
            var counter = rig.Add(new objCounter(1) { ObjectID = 13, ResetValue = 7, ResetWhenValue = 100, StepUpTriggerSource = From(source) });

            rig.Tick();
            Assert.Equal(10f, consumer.GetOutputValue(0));
            Assert.Equal(8f, counter.GetOutputValue(0));

            // Engine.Reset clears the outputs immediately, before any tick.
            rig.Engine.Reset();
            Assert.Equal(0f, consumer.GetOutputValue(0));
            Assert.Equal(0f, counter.GetOutputValue(0));
            rig.Tick();
            // State starts over: the held-high input is a fresh rising edge again.
            Assert.Equal(8f, counter.GetOutputValue(0));
        }

        [Fact]
        public void StimulusStoreKeepsValuesInRangeAndSignalsOnlyChanges()
        {
            var store = new SimulationStimulusStore();
            int changes = 0;
            // Counts StimulusChanged events, which the store raises only when a stored value
            // actually changes.
            store.StimulusChanged += (_, _) => changes++;

            // 7.2 V is clamped to 5 V, so the next call stores the same value and raises no event.
            store.SetDigitalVoltage(1, 7.2f);
            store.SetDigitalVoltage(1, 5f);            // same stored value: no event
            Assert.Equal(5f, store.GetDigitalVoltage(1));
            store.SetFrequencyInputFrequency(2, 900f);
            // 900 Hz is clamped to MaxFrequencyInputHz.
            Assert.Equal(SimulationStimulusStore.MaxFrequencyInputHz, store.GetFrequencyInputStimulus(2).FrequencyHz);
            // A 2-byte frame is padded to 8 bytes, so the zero-padded 8-byte frame that follows is
            // identical and raises no event.
            store.SetCANInputMessageFrame(3, new byte[] { 1, 2 });
            store.SetCANInputMessageFrame(3, new byte[] { 1, 2, 0, 0, 0, 0, 0, 0 });   // same padded frame
            Assert.Equal(8, store.GetCANInputMessageStimulus(3).Data.Length);
            // A NaN load is stored as 10.
            store.SetPowerOutputLoad(4, float.NaN);
            Assert.Equal(10f, store.GetPowerOutputLoad(4));
            // Setting state 2 and then cycling with 2 brings the button back to state 0; each call
            // raises one event.
            store.SetKeypadButtonState(5, 2);
            store.CycleKeypadButtonState(5, 2);
            Assert.Equal(0, store.GetKeypadButtonStimulus(5).State);
            Assert.Equal(6, changes);                 // digital, frequency, frame, load, keypad set, keypad cycle

            // Reset raises a single event, returns the voltage to 0 and marks the message as not
            // received.
            store.Reset();
            Assert.Equal(7, changes);
            Assert.Equal(0f, store.GetDigitalVoltage(1));
            Assert.False(store.GetCANInputMessageStimulus(3).Received);
        }

        [Fact]
        public void CANFramesDecodeSignedBoolAndFloatFields()
        {
            var rig = new Rig();
            var message = new objCANInputMessage(1) { ObjectID = 11, LittleEndian = true };
            // 8-bit two's complement scaled by 0.5 and offset by 10.
            var signed = new objCANInputVariable(1) { ObjectID = 12, StartBit = 0, BitLength = 8, Multiplier = 0.5, Offset = 10, DataFormat = objCANInputMessage.CANDataInputFormats.SignedInt };
            // Bit 9 is bit 1 of byte 1.
            var flag = new objCANInputVariable(1) { ObjectID = 13, StartBit = 9, BitLength = 1, Multiplier = 1, Offset = 0, DataFormat = objCANInputMessage.CANDataInputFormats.Bool };
            // Bits 32 to 63 are bytes 4 to 7, read as an IEEE-754 single.
            var real = new objCANInputVariable(1) { ObjectID = 14, StartBit = 32, BitLength = 32, Multiplier = 1, Offset = 0, DataFormat = objCANInputMessage.CANDataInputFormats.Float };
            message.Variables.Add(signed);
            message.Variables.Add(flag);
            message.Variables.Add(real);
            rig.Add(message);

            var data = new byte[8];
            data[0] = 0xFE;                            // -2 → -2 * 0.5 + 10 = 9
            data[1] = 0x02;                            // bit 9
            // BitConverter writes in the machine's byte order, which matches the message's
            // LittleEndian layout on a little-endian machine.
            BitConverter.GetBytes(12.5f).CopyTo(data, 4);
            // The frame goes straight into the stimulus store, and one tick decodes all three
            // fields.
            rig.Stimuli.SetCANInputMessageFrame(11, data);
            rig.Tick();

            Assert.Equal(9f, signed.GetOutputValue((int)objCANInputVariable.OutputIndex.Value));
            Assert.Equal(1f, flag.GetOutputValue((int)objCANInputVariable.OutputIndex.Value));
            Assert.Equal(12.5f, real.GetOutputValue((int)objCANInputVariable.OutputIndex.Value));
        }
    }
}
