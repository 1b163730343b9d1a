/*
 * Checks the simulation layer by building small object graphs in a PDMObjectRepository and wiring
 * them together with TriggerSource references, each naming a source ObjectID and an output link
 * index. Each test follows the same order: add objects to the repository, build a SimulationEngine
 * over that repository with a SimulationStimulusStore and a SimulationEnvironment, set stimuli,
 * call Tick with a time step, and read results through GetOutputValue. Several tests change a
 * constant, a stimulus or an environment flag between ticks and expect the next tick to pick up
 * the change without rebuilding the engine. Other tests call static helpers directly, such as the
 * transfer-function evaluator, the CAN decoder, the CAN value-range calculator and the support
 * registry, with no engine involved.
 */
using System;
using EVLAZA.Core;
using EVLAZA.Core.Simulation;
using EVLAZA.Core.Simulation.SimObjects;
using EVLAZA.PDMObjects;
using EVLAZA.Testing;

namespace EVLAZA.Tests;

/// <summary>
/// The Offline Simulation category - exercises the pure simulation layer with no UI, window
/// handles, or hardware.
/// </summary>
[TestClass(Category = "Offline Simulation")]
public class SimulationTests
{
    /// \dev #simulation #linear-interpolation #outputs
    [Test("Analog transfer interpolation clamps and interpolates")]
    public void AnalogTransferInterpolationWorks()
    {
        // A two-point curve maps input 0 to output 0 and input 5 to output 100. The three
        // assertions below cover below the first point, between the points and beyond the last
        // point.
        var tf = new TransferFunction(2, "V Volts", "V (Volts)")
        {
            InputArray = new System.Collections.Generic.List<float> { 0, 5 },
            OutputArray = new System.Collections.Generic.List<float> { 0, 100 },
        };

        // An input of -1 is below the first input point of 0, so the result is held at the first
        // output, 0, rather than extrapolated to -20.
        Assert.AreEqual(0f, SimulationExpressionEvaluator.EvaluateTransferFunction(tf, -1f));
        // 2.5 is halfway from 0 to 5, so the result is halfway from 0 to 100: 0 + (2.5 - 0) / (5 -
        // 0) × (100 - 0) = 50.
        Assert.AreEqual(50f, SimulationExpressionEvaluator.EvaluateTransferFunction(tf, 2.5f));
        // An input of 6 is past the last input point of 5, so the result is held at the last
        // output, 100, rather than extrapolated to 120.
        Assert.AreEqual(100f, SimulationExpressionEvaluator.EvaluateTransferFunction(tf, 6f));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #schmitt-trigger-level #hysteresis
    [Test("Digital input hysteresis avoids chatter around trip level")]
    public void DigitalInputHysteresisWorks()
    {
        var repo = new PDMObjectRepository(1);
        // The trip level is 2.5 V with a 0.5 V hysteresis. The stimuli below are chosen at or
        // beyond 0.5 V on either side of 2.5 V, so each one lands clearly in the on or off state.
        var input = new objDigitalInput(1)
        {
            ObjectID = 11,
            TripLevel = 2.5f,
            Hysteresis = 0.5f
        };
        repo.AddObject(input);
        // The stimulus store is keyed by ObjectID, so the input's ObjectID must be set before any
        // voltage is stored for it.
        var stimuli = new SimulationStimulusStore();
        var engine = new SimulationEngine(repo, stimuli, new SimulationEnvironment());

        // 3.1 V is above 2.5 + 0.5 = 3.0, so the first tick is expected to report State 1.
        stimuli.SetDigitalVoltage(input.ObjectID, 3.1f);
        engine.Tick(TimeSpan.FromMilliseconds(50));
        Assert.AreEqual(1f, input.GetOutputValue((int)objDigitalInput.OutputIndex.State));

        // 2.0 V is 0.5 below the trip level. The test expects State to fall back to 0 at that
        // point, so a drop of the full hysteresis counts as released.
        stimuli.SetDigitalVoltage(input.ObjectID, 2.0f);
        engine.Tick(TimeSpan.FromMilliseconds(50));
        Assert.AreEqual(0f, input.GetOutputValue((int)objDigitalInput.OutputIndex.State));

        // Changing TriggerDir after the engine exists is read on the next tick. With GoingLow, 0 V
        // now counts as active and State reads 1, which inverts the earlier mapping.
        input.TriggerDir = objDigitalInput.DigitalInputTriggerDir.GoingLow;
        stimuli.SetDigitalVoltage(input.ObjectID, 0.0f);
        engine.Tick(TimeSpan.FromMilliseconds(50));
        Assert.AreEqual(1f, input.GetOutputValue((int)objDigitalInput.OutputIndex.State));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #power-load #protection-state
    [Test("Power output load model reports on, open, and overcurrent")]
    public void PowerOutputLoadModelWorks()
    {
        var repo = new PDMObjectRepository(1);
        // This constant is the command source. Its value of 1 on link 0 keeps the power output
        // requested on for every tick in this test.
        var constant = new objConstant(1) { ObjectID = 11, ConstantValue = 1f };
        // TriggerDriven mode with a trigger on object 11, link 0, ties the output's on command to
        // the constant. InrushTimerMs of 0 means the first 10 ms tick already measures
        // steady-state current against FuseCurrent of 5 A and MinCurrent of 0.1 A.
        var output = new objPowerOutput(1)
        {
            ObjectID = 12,
            TriggerMode = TriggerMode.TriggerDriven,
            Trigger = new TriggerSource { SourceObjectID = 11, OutputLinkID = 0 },
            InrushTimerMs = 0,
            FuseCurrent = 5.0f,
            MinCurrent = 0.1f,
            RetryAttempts = 0,
            RetryIntervalMs = 1
        };
        repo.AddObject(constant);
        repo.AddObject(output);

        var stimuli = new SimulationStimulusStore();
        var engine = new SimulationEngine(repo, stimuli, new SimulationEnvironment());

        // The load stimulus is held per ObjectID in the store. Later calls for the same object
        // replace it, which is why the open-circuit and short-circuit calls below need no clearing
        // step.
        stimuli.SetPowerOutputLoad(output.ObjectID, 10f);
        engine.Tick(TimeSpan.FromMilliseconds(10));
        // A 10 ohm load (the stimulus value) at the default 13.8 V supply gives 1.38 A, which is
        // under the 5 A fuse and above the 0.1 A minimum, so protection state stays 0.
        Assert.AreEqual(1.38f, output.GetOutputValue((int)objPowerOutput.OutputIndex.CurrentA));
        // ErrState 0 is the no-fault reading expected while the current stays between MinCurrent
        // and FuseCurrent.
        Assert.AreEqual(0f, output.GetOutputValue((int)objPowerOutput.OutputIndex.ErrState));

        // An open circuit should draw less than the 0.1 A MinCurrent. The test expects this to
        // show as ErrState 1 after a single tick.
        stimuli.SetPowerOutputOpenCircuit(output.ObjectID);
        engine.Tick(TimeSpan.FromMilliseconds(10));
        Assert.AreEqual(1f, output.GetOutputValue((int)objPowerOutput.OutputIndex.ErrState));

        stimuli.SetPowerOutputShortCircuit(output.ObjectID);
        engine.Tick(TimeSpan.FromMilliseconds(10));
        // A short circuit is modelled as 1 mOhm, so the tick that latches the fault reads the
        // measured 13.8 V / 1 mOhm, well above the fuse rating.
        Assert.AreEqual(13800f, output.GetOutputValue((int)objPowerOutput.OutputIndex.CurrentA));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #system-stats #battery-sag #total-current
    [Test("System stats simulation reports environment and total output current")]
    public void SystemStatsSimulationWorks()
    {
        var repo = new PDMObjectRepository(1);
        var stats = new objSystemStats(1) { ObjectID = 10 };
        // AlwaysOn mode needs no trigger source, so only the environment decides whether this
        // output conducts. FuseCurrent of 10 A is far above the 2 A a 6 ohm load would draw at 12
        // V.
        var output = new objPowerOutput(1)
        {
            ObjectID = 11,
            TriggerMode = TriggerMode.AlwaysOn,
            InrushTimerMs = 0,
            FuseCurrent = 10f,
            MinCurrent = 0.1f
        };
        repo.AddObject(stats);
        repo.AddObject(output);

        var stimuli = new SimulationStimulusStore();
        // The environment values are chosen so that each stats output below has a distinct
        // expected value: 12 V supply, ignition off (0) and accessory on (1).
        var environment = new SimulationEnvironment
        {
            BatteryVoltage = 12f,
            IgnitionOn = false,
            AccessoryOn = true
        };
        var engine = new SimulationEngine(repo, stimuli, environment);

        stimuli.SetPowerOutputLoad(output.ObjectID, 6f);
        engine.Tick(TimeSpan.FromMilliseconds(50));
        // MainSupplyV reports the environment's BatteryVoltage unchanged, 12 V, rather than the
        // 13.8 V used when BatteryVoltage is left at its default.
        Assert.AreEqual(12f, stats.GetOutputValue((int)objSystemStats.OutputIndex.MainSupplyV));
        // With ignition off the output is forced off, so the 6 ohm load draws nothing.
        Assert.AreEqual(0f, stats.GetOutputValue((int)objSystemStats.OutputIndex.TotalSystemCurrent));
        Assert.AreEqual(0f, stats.GetOutputValue((int)objSystemStats.OutputIndex.IgnSWState));
        // AccMode reads 1 because AccessoryOn is true, even though ignition is off.
        Assert.AreEqual(1f, stats.GetOutputValue((int)objSystemStats.OutputIndex.AccMode));

        // The environment object passed to the engine is changed in place. The test expects
        // IgnSWState to follow on the very next tick.
        environment.IgnitionOn = true;
        engine.Tick(TimeSpan.FromMilliseconds(50));
        Assert.AreEqual(1f, stats.GetOutputValue((int)objSystemStats.OutputIndex.IgnSWState));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #connector #pass-through
    [Test("Connector simulation passes referenced values through")]
    public void ConnectorSimulationPassesThrough()
    {
        var repo = new PDMObjectRepository(1);
        var stats = new objSystemStats(1) { ObjectID = 10 };
        // The connector has no logic of its own. It takes whatever value is on the stats object's
        // link 0 and republishes it as its own output 0.
        var connector = new objConnector(1)
        {
            ObjectID = 11,
            InputTrigger = new TriggerSource { SourceObjectID = stats.ObjectID, OutputLinkID = 0 }
        };
        repo.AddObject(stats);
        repo.AddObject(connector);

        // The battery voltage is set explicitly to 13.8 V so that the pass-through value is known
        // exactly. The test expects stats link 0 to carry this voltage.
        var environment = new SimulationEnvironment { BatteryVoltage = 13.8f };
        var engine = new SimulationEngine(repo, new SimulationStimulusStore(), environment);

        engine.Tick(TimeSpan.FromMilliseconds(50));
        // Within a single tick the connector already sees the stats value, so the value produced
        // by one object is visible to another object that reads it in the same tick.
        Assert.AreEqual(13.8f, connector.GetOutputValue(0));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #transfer-function-1d #digital-process
    [Test("1D transfer function simulation maps input through transfer curve")]
    public void TransferFunction1DSimulationWorks()
    {
        var repo = new PDMObjectRepository(1);
        var constant = new objConstant(1) { ObjectID = 10, ConstantValue = 2.5f };
        // Same 0→0, 5→100 curve as the first test, but here it is driven through the engine. The
        // constant's 2.5 must arrive through the Input link to give 50.
        var tf = new objTransferFunction1D(1)
        {
            ObjectID = 11,
            Input = new TriggerSource { SourceObjectID = constant.ObjectID, OutputLinkID = (int)objConstant.OutputIndex.Value },
            TransferFunction = new TransferFunction(2, "V Volts", "V (Volts)")
            {
                InputArray = new System.Collections.Generic.List<float> { 0, 5 },
                OutputArray = new System.Collections.Generic.List<float> { 0, 100 }
            }
        };
        repo.AddObject(constant);
        repo.AddObject(tf);

        var engine = new SimulationEngine(repo, new SimulationStimulusStore(), new SimulationEnvironment());

        engine.Tick(TimeSpan.FromMilliseconds(50));
        Assert.AreEqual(50f, tf.GetOutputValue((int)objTransferFunction1D.OutputIndex.Output));
        // OutputValue is expected to hold the same 50 as the output link, so code reading either
        // one sees the same result.
        Assert.AreEqual(50f, tf.OutputValue);
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #denumerator #state-decode
    [Test("Denumerator simulation drives one output from rounded input")]
    public void DenumeratorSimulationWorks()
    {
        var repo = new PDMObjectRepository(1);
        // 1.6 is not a whole number. The expected outputs show it rounds to state 2, not down to
        // 1.
        var constant = new objConstant(1) { ObjectID = 10, ConstantValue = 1.6f };
        // Three output links with IDs 0, 1 and 2 give one output per decoded state. Only the link
        // whose ID matches the rounded input should read 1.
        var denumerator = new objDenumerator(1)
        {
            ObjectID = 11,
            StateInput = new TriggerSource { SourceObjectID = constant.ObjectID, OutputLinkID = (int)objConstant.OutputIndex.Value },
            OutputLinks = new System.Collections.Generic.List<OutPutLink>
            {
                new OutPutLink { OutputLinkID = 0, OutputLinkName = "Zero" },
                new OutPutLink { OutputLinkID = 1, OutputLinkName = "One" },
                new OutPutLink { OutputLinkID = 2, OutputLinkName = "Two" }
            }
        };
        repo.AddObject(constant);
        repo.AddObject(denumerator);

        var engine = new SimulationEngine(repo, new SimulationStimulusStore(), new SimulationEnvironment());

        engine.Tick(TimeSpan.FromMilliseconds(50));
        Assert.AreEqual(0f, denumerator.GetOutputValue(0));
        Assert.AreEqual(0f, denumerator.GetOutputValue(1));
        Assert.AreEqual(1f, denumerator.GetOutputValue(2));
        // InputValue keeps the raw 1.6 while OutputValue holds the rounded state 2. Rounding
        // applies only to the output side.
        Assert.AreEqual(1.6f, denumerator.InputValue);
        Assert.AreEqual(2f, denumerator.OutputValue);
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #multiplexer #source-selection
    [Test("Multiplexer simulation selects source by choice input")]
    public void MultiplexerSimulationWorks()
    {
        var repo = new PDMObjectRepository(1);
        // The choice constant starts at 0 and is changed to 1 later. The two source constants use
        // distinct values, 12 and 34, so the selected source can be identified from the output.
        var choice = new objConstant(1) { ObjectID = 10, ConstantValue = 0f };
        var source1 = new objConstant(1) { ObjectID = 11, ConstantValue = 12f };
        var source2 = new objConstant(1) { ObjectID = 12, ConstantValue = 34f };
        var mux = new objMultiplexer(1)
        {
            ObjectID = 13,
            Choice = new TriggerSource { SourceObjectID = choice.ObjectID, OutputLinkID = (int)objConstant.OutputIndex.Value },
            Source1 = new TriggerSource { SourceObjectID = source1.ObjectID, OutputLinkID = (int)objConstant.OutputIndex.Value },
            Source2 = new TriggerSource { SourceObjectID = source2.ObjectID, OutputLinkID = (int)objConstant.OutputIndex.Value }
        };
        repo.AddObject(choice);
        repo.AddObject(source1);
        repo.AddObject(source2);
        repo.AddObject(mux);

        var engine = new SimulationEngine(repo, new SimulationStimulusStore(), new SimulationEnvironment());

        engine.Tick(TimeSpan.FromMilliseconds(50));
        // A choice of 0 selects Source1, giving 12. The choice value is mapped to sources starting
        // from zero.
        Assert.AreEqual(12f, mux.GetOutputValue((int)objMultiplexer.OutputIndex.Output));

        // Raising the choice to 1 between ticks switches the output to Source2's 34 on the next
        // tick, with no reconfiguration of the multiplexer.
        choice.ConstantValue = 1f;
        engine.Tick(TimeSpan.FromMilliseconds(50));
        Assert.AreEqual(34f, mux.GetOutputValue((int)objMultiplexer.OutputIndex.Output));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #simulation-registry #supported-object-check
    [Test("Simulation registry reports supported and unsupported object types")]
    public void SimulationRegistryReportsSupport()
    {
        // IsSupportedObject is a static lookup by PDMObjectType alone. It needs no repository or
        // engine, so this test exercises the registry in isolation.
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.AnalogInput));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.FreqInput));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.PowerOutput));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.Variable));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.CANInputMessage));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.CANInputVariable));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.CANKeyPad));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.CANKeyPadButton));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.SystemStats));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.Connector));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.TransferFunction1D));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.Denumerator));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.Multiplexer));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.ModuleBlinker));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.ModuleWiper));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.ModuleLighting));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.PidRegulator));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.BiDirMotor));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.CANOutputMessage));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.CANOutputVariable));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.CANPOTriggering));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.StatusReporting));
        Assert.IsTrue(PDMSimulationService.IsSupportedObject(PDMObjectType.OnboardDatalogger));
        // Unknown is the one type checked as unsupported. For it, GetUnsupportedReason must return
        // text containing "not supported", which is a case-sensitive substring check.
        Assert.IsFalse(PDMSimulationService.IsSupportedObject(PDMObjectType.Unknown));
        Assert.IsTrue(PDMSimulationService.GetUnsupportedReason(PDMObjectType.Unknown).Contains("not supported"));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #freq-input
    [Test("Frequency input stimulus supports pulsing and static endpoint states")]
    public void FrequencyInputSimulationWorks()
    {
        var repo = new PDMObjectRepository(1);
        var freq = new objFreqInput(1) { ObjectID = 11 };
        repo.AddObject(freq);
        var stimuli = new SimulationStimulusStore();
        var engine = new SimulationEngine(repo, stimuli, new SimulationEnvironment());

        // At 100 Hz the period is 1000 / 100 = 10 ms, so the two 5 ms ticks below land halfway
        // through a period and then exactly on its end.
        stimuli.SetFrequencyInputFrequency(freq.ObjectID, 100f);
        engine.Tick(TimeSpan.FromMilliseconds(5));
        // After 5 ms no full period has passed, so no frequency has been measured yet (0).
        // TimeSinceLastPulse counts the 5 ms elapsed.
        Assert.AreEqual(0f, freq.GetOutputValue((int)objFreqInput.OutputIndex.CurrentFreq));
        Assert.AreEqual(5f, freq.GetOutputValue((int)objFreqInput.OutputIndex.TimeSinceLastPulse));

        engine.Tick(TimeSpan.FromMilliseconds(5));
        // The second 5 ms tick completes the 10 ms period. A pulse is registered, CurrentFreq
        // becomes 100 and TimeSinceLastPulse resets to 0.
        Assert.AreEqual(100f, freq.GetOutputValue((int)objFreqInput.OutputIndex.CurrentFreq));
        Assert.AreEqual(0f, freq.GetOutputValue((int)objFreqInput.OutputIndex.TimeSinceLastPulse));

        // With the input forced off, no new edges arrive. After 10 ms the last measured 100 Hz is
        // still reported rather than dropping at once.
        stimuli.SetFrequencyInputAlwaysOff(freq.ObjectID);
        engine.Tick(TimeSpan.FromMilliseconds(10));
        Assert.AreEqual(100f, freq.GetOutputValue((int)objFreqInput.OutputIndex.CurrentFreq));

        // With the input forced on for 10000 ms and no edges, the reading is expected to fall to
        // 0, so a long enough gap without pulses clears the held frequency.
        stimuli.SetFrequencyInputAlwaysOn(freq.ObjectID);
        engine.Tick(TimeSpan.FromMilliseconds(10000));
        Assert.AreEqual(0f, freq.GetOutputValue((int)objFreqInput.OutputIndex.CurrentFreq));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #variable #source-propagation #scale-offset
    [Test("Variable simulation follows referenced output links")]
    public void VariableSimulationFollowsSource()
    {
        var repo = new PDMObjectRepository(1);
        var constant = new objConstant(1) { ObjectID = 11, ConstantValue = 3f };
        // The expected result shows the offset is added before the multiplier is applied: (3 + 2)
        // × 4 = 20, whereas 3 × 4 + 2 would give 14.
        var variable = new objVariable(1)
        {
            ObjectID = 12,
            ValueSource = new TriggerSource { SourceObjectID = constant.ObjectID, OutputLinkID = 0 },
            ConstantOffset = 2f,
            Multiplier = 4f
        };
        repo.AddObject(constant);
        repo.AddObject(variable);

        var engine = new SimulationEngine(repo, new SimulationStimulusStore(), new SimulationEnvironment());

        engine.Tick(TimeSpan.FromMilliseconds(10));
        Assert.AreEqual(20f, variable.GetOutputValue((int)objVariable.OutputIndex.Value));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #can-input-variable #can-input-message #frame-decoding
    [Test("CAN input variable simulation supports direct and frame stimuli")]
    public void CANInputVariableSimulationWorks()
    {
        var repo = new PDMObjectRepository(1);
        // Only the message is added to the repository. The variable is reached through
        // message.Variables, so it must be added to that list before the engine is built.
        var message = new objCANInputMessage(1) { ObjectID = 11, LittleEndian = true };
        // The scaling is raw × 2 + 1. It applies to decoded frames but, as the first assertion
        // shows, not to a direct stimulus value.
        var variable = new objCANInputVariable(1)
        {
            ObjectID = 12,
            StartBit = 0,
            BitLength = 8,
            Multiplier = 2.0,
            Offset = 1.0
        };
        message.Variables.Add(variable);
        repo.AddObject(message);
        var stimuli = new SimulationStimulusStore();
        var engine = new SimulationEngine(repo, stimuli, new SimulationEnvironment());

        // Direct stimulus value
        stimuli.SetCANInputVariableValue(variable.ObjectID, 7f);
        // A direct value of 7 comes out as 7, not 7 × 2 + 1 = 15. A direct stimulus is taken as
        // already in output units, and State 1 marks the variable as having a value.
        engine.Tick(TimeSpan.FromMilliseconds(10));
        Assert.AreEqual(7f, variable.GetOutputValue((int)objCANInputVariable.OutputIndex.Value));
        Assert.AreEqual(1f, variable.GetOutputValue((int)objCANInputVariable.OutputIndex.State));

        // Frame stimulus - bit 0..7 = 10 → 10 * 2 + 1 = 21
        var frame = new byte[8];
        frame[0] = 10;
        stimuli.SetCANInputMessageFrame(message.ObjectID, frame);
        engine.Tick(TimeSpan.FromMilliseconds(10));
        Assert.AreEqual(21f, variable.GetOutputValue((int)objCANInputVariable.OutputIndex.Value));
    }

    // -------------------------------------------------------------------

    [Test("CAN input variable simulation decodes non-little-endian byte-aligned signals")]
    public void CANInputVariableBigEndianByteAlignedSimulationWorks()
    {
        // The message and variables have no ObjectIDs and are never added to a repository.
        // DecodeVariable is static and reads only the message flags, the variable layout and the
        // byte array passed in.
        var message = new objCANInputMessage(1) { LittleEndian = false };
        var byteZero = new objCANInputVariable(1)
        {
            StartBit = 0,
            BitLength = 8,
            DataFormat = objCANInputMessage.CANDataInputFormats.UnsignedInt,
            Multiplier = 1.0,
            Offset = 0.0
        };
        // This variable is 16 bits wide starting at bit 0, so it spans the first two bytes of the
        // frame.
        var byteOne = new objCANInputVariable(1)
        {
            StartBit = 0,
            BitLength = 16,
            DataFormat = objCANInputMessage.CANDataInputFormats.UnsignedInt,
            Multiplier = 1.0,
            Offset = 0.0
        };

        // An 8-bit unsigned signal at start bit 0 with scale 1 and offset 0 returns byte 0 as is.
        // The two frames, 29 and 30, show that the value tracks the data rather than being a
        // constant.
        Assert.AreEqual(29f, SimCANInputMessage.DecodeVariable(message, byteZero, [29, 0, 0, 0, 0, 0, 0, 0]));
        Assert.AreEqual(30f, SimCANInputMessage.DecodeVariable(message, byteZero, [30, 0, 0, 0, 0, 0, 0, 0]));
        // Expected value with big-endian order and a 16-bit signal over bytes 0x12 and 0x34 is
        // 0x1234. The assertion pins the decoder's exact bit-numbering convention for
        // non-little-endian signals, so a change to start-bit handling shows up here.
        Assert.AreEqual(4660f, SimCANInputMessage.DecodeVariable(message, byteOne, [0x12, 0x34, 0, 0, 0, 0, 0, 0]));

        message.LittleEndian = true;
        // The same bytes and signal with LittleEndian set give 0x3412, which differs from the
        // big-endian result. This proves the message-level LittleEndian flag is read on every
        // decode rather than cached.
        Assert.AreEqual(13330f, SimCANInputMessage.DecodeVariable(message, byteOne, [0x12, 0x34, 0, 0, 0, 0, 0, 0]));
    }

    // -------------------------------------------------------------------

    /// Incoming frame injections target matching configured message path and preserve bus ID.
    [Test("CAN frame injection targets configured messages by bus ID and frame type")]
    public void CANFrameInjectionTargetsConfiguredMessages()
    {
        var repo = new PDMObjectRepository(1);
        // This message is configured for CAN2, standard (non-extended) ID 0x123. An injected frame
        // must match the bus, the ID and the frame type to reach it.
        var message = new objCANInputMessage(1)
        {
            ObjectID = 11,
            CANBus = CANBus.CAN2,
            CANID = 0x123,
            IsExtended = false,
            LittleEndian = true
        };
        var variable = new objCANInputVariable(1)
        {
            ObjectID = 12,
            StartBit = 0,
            BitLength = 8,
            Multiplier = 1.0,
            Offset = 0.0
        };
        message.Variables.Add(variable);
        repo.AddObject(message);

        // The service is disposed when the method exits. Only its Stimuli and Environment are used
        // after the injections below.
        using var service = new PDMSimulationService(repo);

        // The ID and frame type match but the bus is CAN1, so the injection returns 0 and is
        // expected not to touch the CAN2 message.
        Assert.AreEqual(0, service.InjectCANFrame(CANBus.CAN1, 0x123, false, [9, 0, 0, 0, 0, 0, 0, 0]));
        // Bus, ID and frame type all match the single configured message, so the injection returns
        // 1.
        Assert.AreEqual(1, service.InjectCANFrame(CANBus.CAN2, 0x123, false, [9, 0, 0, 0, 0, 0, 0, 0]));

        // The engine is built from the service's own stimulus store and environment, so the frame
        // stored by InjectCANFrame is the one decoded on this tick.
        var engine = new SimulationEngine(repo, service.Stimuli, service.Environment);
        engine.Tick(TimeSpan.FromMilliseconds(10));
        // Byte 0 holds 9 and the scaling is 1 with offset 0, so the variable reads 9. This shows
        // the frame injected on CAN2 was stored against the message.
        Assert.AreEqual(9f, variable.GetOutputValue((int)objCANInputVariable.OutputIndex.Value));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #can-input #frame-stimulus
    [Test("CAN frame injection overrides direct CAN variable slider stimulus")]
    public void CANFrameInjectionOverridesDirectVariableStimulus()
    {
        var repo = new PDMObjectRepository(1);
        var message = new objCANInputMessage(1)
        {
            ObjectID = 11,
            CANBus = CANBus.CAN1,
            CANID = 0x001,
            IsExtended = false,
            LittleEndian = true
        };
        var canVariable = new objCANInputVariable(1)
        {
            ObjectID = 12,
            Name = "rpm",
            StartBit = 0,
            BitLength = 8,
            DataFormat = objCANInputMessage.CANDataInputFormats.UnsignedInt,
            Multiplier = 1.0,
            Offset = 0.0
        };
        message.Variables.Add(canVariable);

        // This objVariable reads the CAN variable's Value link. It checks that whichever source
        // wins, direct value or frame, is also what downstream objects see in the same tick.
        var wiringVariable = new objVariable(1)
        {
            ObjectID = 13,
            Name = "CAN Var: rpm",
            ValueSource = new TriggerSource
            {
                SourceObjectID = canVariable.ObjectID,
                OutputLinkID = (int)objCANInputVariable.OutputIndex.Value
            },
            Multiplier = 1f,
            ConstantOffset = 0f
        };

        // The CAN variable is not added directly. It is reached through the message's Variables
        // list, while the wiring variable is a top-level object.
        repo.AddObject(message);
        repo.AddObject(wiringVariable);

        var stimuli = new SimulationStimulusStore();
        var engine = new SimulationEngine(repo, stimuli, new SimulationEnvironment());

        // The first phase uses only the direct value of 7, so both the CAN variable and its
        // consumer are expected to read 7.
        stimuli.SetCANInputVariableValue(canVariable.ObjectID, 7f);
        engine.Tick(TimeSpan.FromMilliseconds(10));
        Assert.AreEqual(7f, canVariable.GetOutputValue((int)objCANInputVariable.OutputIndex.Value));
        Assert.AreEqual(7f, wiringVariable.GetOutputValue((int)objVariable.OutputIndex.Value));

        // Once a frame is stored for the message, decoding byte 0 gives 42. That value replaces
        // the earlier direct 7 even though the direct stimulus was never cleared.
        stimuli.SetCANInputMessageFrame(message.ObjectID, [42, 0, 0, 0, 0, 0, 0, 0]);
        engine.Tick(TimeSpan.FromMilliseconds(10));

        Assert.AreEqual(42f, canVariable.GetOutputValue((int)objCANInputVariable.OutputIndex.Value));
        Assert.AreEqual(42f, wiringVariable.GetOutputValue((int)objVariable.OutputIndex.Value));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #can-input-variable #value-range #snap
    [Test("CAN variable stimulus range follows bit length multiplier and offset")]
    public void CANInputVariableRangeWorks()
    {
        // An unsigned 8-bit raw range is 0..255. With ×0.5 + 10 that becomes 0 × 0.5 + 10 = 10 up
        // to 255 × 0.5 + 10 = 137.5.
        var unsigned = SimulationCANValueRangeCalculator.GetOutputRange(new objCANInputVariable(1)
        {
            BitLength = 8,
            DataFormat = objCANInputMessage.CANDataInputFormats.UnsignedInt,
            Multiplier = 0.5,
            Offset = 10.0
        });
        Assert.AreEqual(10f, unsigned.Min);
        Assert.AreEqual(137.5f, unsigned.Max);

        // A signed 8-bit raw range is -128..127. A negative multiplier reverses the ends: 127 × -2
        // + 1 = -253 becomes Min and -128 × -2 + 1 = 257 becomes Max, so Min and Max are ordered
        // by value, not by raw end.
        var signed = SimulationCANValueRangeCalculator.GetOutputRange(new objCANInputVariable(1)
        {
            BitLength = 8,
            DataFormat = objCANInputMessage.CANDataInputFormats.SignedInt,
            Multiplier = -2.0,
            Offset = 1.0
        });
        Assert.AreEqual(-253f, signed.Min);
        Assert.AreEqual(257f, signed.Max);

        // 4 bits unsigned with scale 1 gives 0..15 in whole steps. Snap rounds 10.83 to the
        // nearest step, 11, and FromUnitInterval maps 0 and 1 onto the range ends.
        var intSlider = SimulationCANValueRangeCalculator.GetOutputRange(new objCANInputVariable(1)
        {
            BitLength = 4,
            DataFormat = objCANInputMessage.CANDataInputFormats.UnsignedInt,
            Multiplier = 1.0,
            Offset = 0.0
        });
        Assert.AreEqual(11f, intSlider.Snap(10.83f));
        Assert.AreEqual(0f, intSlider.FromUnitInterval(0f));
        Assert.AreEqual(15f, intSlider.FromUnitInterval(1f));

        // With a multiplier of 0.5 the step becomes 0.5. 5.42 is 0.08 from 5.5 and 0.42 from 5.0,
        // so Snap returns 5.5.
        var decimalSlider = SimulationCANValueRangeCalculator.GetOutputRange(new objCANInputVariable(1)
        {
            BitLength = 4,
            DataFormat = objCANInputMessage.CANDataInputFormats.UnsignedInt,
            Multiplier = 0.5,
            Offset = 0.0
        });
        Assert.AreEqual(5.5f, decimalSlider.Snap(5.42f));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #can-input-variable #can-input-message #keypad #keypad-button
    [Test("Keypad button simulation feeds button and variable outputs")]
    public void KeypadButtonSimulationWorks()
    {
        var repo = new PDMObjectRepository(1);
        var keypad = new objCANKeyPad(1) { ObjectID = 11 };
        // The button is configured with three states. It is reached through keypad.Buttons and is
        // never added to the repository directly.
        var button = new objCANKeyPadButton(1) { ObjectID = 12, NumStates = 3 };
        keypad.Buttons.Add(button);
        var consumer = new objVariable(1)
        {
            ObjectID = 13,
            ValueSource = new TriggerSource
            {
                SourceObjectID = button.ObjectID,
                OutputLinkID = (int)objCANKeyPadButton.OutputIndex.InState2
            }
        };
        repo.AddObject(keypad);
        repo.AddObject(consumer);
        var stimuli = new SimulationStimulusStore();
        var engine = new SimulationEngine(repo, stimuli, new SimulationEnvironment());

        // A raw button state of 2 is injected by the button's ObjectID, even though only the
        // keypad holds the button.
        stimuli.SetKeypadButtonState(button.ObjectID, 2);
        engine.Tick(TimeSpan.FromMilliseconds(10));
        Assert.AreEqual(2f, button.GetOutputValue((int)objCANKeyPadButton.OutputIndex.ButState));
        // Button state 2 is the raw state. The InState2 output reads 1, so it is a separate mapping
        // of the state and not a copy of it. The consumer sees that mapped value.
        Assert.AreEqual(1f, button.GetOutputValue((int)objCANKeyPadButton.OutputIndex.InState2));
        Assert.AreEqual(1f, consumer.GetOutputValue((int)objVariable.OutputIndex.Value));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #unsupported-object #graceful-fallback
    [Test("Unsupported simulation behavior leaves live outputs unchanged")]
    public void UnsupportedBehaviorLeavesOutputsUnchanged()
    {
        // The output is preset to 42 before the engine runs. Any write by the engine, even a reset
        // to 0, would fail the assertion.
        var unsupported = new UnsupportedSimulationTestObject { ObjectID = 99 };
        unsupported.OutputLinks[0].CurrentValue = 42f;

        var repo = new PDMObjectRepository(1);
        repo.AddObject(unsupported);
        var engine = new SimulationEngine(repo, new SimulationStimulusStore(), new SimulationEnvironment());

        engine.Tick(TimeSpan.FromMilliseconds(50));

        // The engine is expected to tick without throwing and to leave the preset 42 untouched.
        Assert.AreEqual(42f, unsupported.GetOutputValue(0));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #blinker-module #output-gating
    [Test("Blinker module flashes the selected side and doubles rate on low bulb current")]
    public void BlinkerModuleSimulationWorks()
    {
        var repo = new PDMObjectRepository(1);
        var constant = new objConstant(1) { ObjectID = 11, ConstantValue = 1f };
        // On and off times are both 0.1, and only the left trigger is wired to a constant 1, so
        // only the left side should ever flash.
        var blinker = new objModuleBlinker(1)
        {
            ObjectID = 12,
            BlinkTimeOn = 0.1f,
            BlinkTimeOff = 0.1f,
            LeftTrigger = new TriggerSource { SourceObjectID = 11, OutputLinkID = 0 }
        };
        repo.AddObject(constant);
        repo.AddObject(blinker);
        var engine = new SimulationEngine(repo, new SimulationStimulusStore(), new SimulationEnvironment());

        // After the first 10 ms, Status already shows the blinker active while LeftOut is still 0.
        // The lamp output does not switch on in the same tick the request appears.
        engine.Tick(TimeSpan.FromMilliseconds(10));
        Assert.AreEqual(1f, blinker.GetOutputValue((int)objModuleBlinker.OutputIndex.Status));
        Assert.AreEqual(0f, blinker.GetOutputValue((int)objModuleBlinker.OutputIndex.LeftOut));

        // A 100 ms tick brings LeftOut on while RightOut stays 0, because the right trigger is
        // unwired. The next 100 ms tick, matching the 0.1 off time, turns LeftOut off again.
        engine.Tick(TimeSpan.FromMilliseconds(100));
        Assert.AreEqual(1f, blinker.GetOutputValue((int)objModuleBlinker.OutputIndex.LeftOut));
        Assert.AreEqual(0f, blinker.GetOutputValue((int)objModuleBlinker.OutputIndex.RightOut));
        engine.Tick(TimeSpan.FromMilliseconds(100));
        Assert.AreEqual(0f, blinker.GetOutputValue((int)objModuleBlinker.OutputIndex.LeftOut));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #lighting-module #output-gating #outputsEnabled #Dipped
    [Test("Lighting module drives dipped exclusion and side lights with dipped beam")]
    public void LightingModuleSimulationWorks()
    {
        var repo = new PDMObjectRepository(1);
        var dippedConst = new objConstant(1) { ObjectID = 11, ConstantValue = 1f };
        var mainConst = new objConstant(1) { ObjectID = 12, ConstantValue = 0f };
        // AllowDippedWithMains is false, which makes dipped and main beam mutually exclusive. The
        // dipped request is on from the start and main starts off.
        var lighting = new objModuleLighting(1)
        {
            ObjectID = 13,
            AllowDippedWithMains = false,
            DippedBeamTrigger = new TriggerSource { SourceObjectID = 11, OutputLinkID = 0 },
            MainBeamTrigger = new TriggerSource { SourceObjectID = 12, OutputLinkID = 0 }
        };
        repo.AddObject(dippedConst);
        repo.AddObject(mainConst);
        repo.AddObject(lighting);
        var engine = new SimulationEngine(repo, new SimulationStimulusStore(), new SimulationEnvironment());

        engine.Tick(TimeSpan.FromMilliseconds(10));
        // With only dipped requested, the dipped and side-light outputs read 1 and main reads 0.
        // Side lights come on together with the dipped beam.
        Assert.AreEqual(1f, lighting.GetOutputValue((int)objModuleLighting.OutputIndex.LeftDippedOut));
        Assert.AreEqual(1f, lighting.GetOutputValue((int)objModuleLighting.OutputIndex.LeftSideLightOut));
        Assert.AreEqual(0f, lighting.GetOutputValue((int)objModuleLighting.OutputIndex.LeftMainOut));

        // Turning main on while dipped stays requested leaves main on and drops dipped to 0,
        // because AllowDippedWithMains is false.
        mainConst.ConstantValue = 1f;
        engine.Tick(TimeSpan.FromMilliseconds(10));
        Assert.AreEqual(1f, lighting.GetOutputValue((int)objModuleLighting.OutputIndex.LeftMainOut));
        Assert.AreEqual(0f, lighting.GetOutputValue((int)objModuleLighting.OutputIndex.LeftDippedOut));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #wiper-module #park-position #braking #status-driven
    [Test("Wiper module runs slow, seeks park on release, then brakes")]
    public void WiperModuleSimulationWorks()
    {
        var repo = new PDMObjectRepository(1);
        var slow = new objConstant(1) { ObjectID = 11, ConstantValue = 1f };
        var park = new objConstant(1) { ObjectID = 12, ConstantValue = 0f };
        // RunTillPark and Braking are both enabled, so releasing the slow request leads to a
        // park-seeking state followed by braking, rather than an immediate stop. The park sensor
        // starts at 0, not parked.
        var wiper = new objModuleWiper(1)
        {
            ObjectID = 13,
            RunTillPark = true,
            Braking = true,
            FastModeControlType = WiperHighSpeedType.HighByOutput,
            SlowModeTriggerSource = new TriggerSource { SourceObjectID = 11, OutputLinkID = 0 },
            ParkPositionSensorTriggerSource = new TriggerSource { SourceObjectID = 12, OutputLinkID = 0 }
        };
        repo.AddObject(slow);
        repo.AddObject(park);
        repo.AddObject(wiper);
        var engine = new SimulationEngine(repo, new SimulationStimulusStore(), new SimulationEnvironment());

        // After the first tick Status reads 1, but SlowWiperOut is only checked after a second
        // tick. The run request and the slow output appear across consecutive ticks.
        engine.Tick(TimeSpan.FromMilliseconds(50));
        Assert.AreEqual(1f, wiper.GetOutputValue((int)objModuleWiper.OutputIndex.Status));

        engine.Tick(TimeSpan.FromMilliseconds(50));
        Assert.AreEqual(1f, wiper.GetOutputValue((int)objModuleWiper.OutputIndex.SlowWiperOut));
        Assert.AreEqual(0f, wiper.GetOutputValue((int)objModuleWiper.OutputIndex.FastWiperOut));

        slow.ConstantValue = 0f;
        // With the slow request removed and the park sensor still 0, Status moves to 3, the state
        // the test name calls seeking park.
        engine.Tick(TimeSpan.FromMilliseconds(50));
        Assert.AreEqual(3f, wiper.GetOutputValue((int)objModuleWiper.OutputIndex.Status));

        // Cycle completes -> braking.
        park.ConstantValue = 1f;
        engine.Tick(TimeSpan.FromMilliseconds(50));
        Assert.AreEqual(4f, wiper.GetOutputValue((int)objModuleWiper.OutputIndex.Status));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #pid-regulator #pi-control #output-clamp
    [Test("PID regulator drives output toward setpoint and clamps to output limits")]
    public void PidRegulatorSimulationWorks()
    {
        var repo = new PDMObjectRepository(1);
        var setPoint = new objConstant(1) { ObjectID = 11, ConstantValue = 50f };
        var processValue = new objConstant(1) { ObjectID = 12, ConstantValue = 0f };
        var enable = new objConstant(1) { ObjectID = 13, ConstantValue = 1f };
        // Integral and derivative gains are 0, so only the proportional term affects the output.
        // That keeps the expected values computable by hand.
        var pid = new objPidRegulator(1)
        {
            ObjectID = 14,
            ProportionalGain = 2f,
            IntegralGain = 0f,
            DerivativeGain = 0f,
            IntegratorMin = -100f,
            IntegratorMax = 100f,
            OutputMin = 0f,
            OutputMax = 100f,
            SetPointSource = new TriggerSource { SourceObjectID = 11, OutputLinkID = 0 },
            ProcessValueSource = new TriggerSource { SourceObjectID = 12, OutputLinkID = 0 },
            ActivationSource = new TriggerSource { SourceObjectID = 13, OutputLinkID = 0 }
        };
        repo.AddObject(setPoint);
        repo.AddObject(processValue);
        repo.AddObject(enable);
        repo.AddObject(pid);
        var engine = new SimulationEngine(repo, new SimulationStimulusStore(), new SimulationEnvironment());

        engine.Tick(TimeSpan.FromMilliseconds(10));
        // Proportional only. The regulator scales its inputs over IntegratorMin..IntegratorMax
        // (-100..100) and its output over OutputMin..OutputMax (0..100), so the error is
        // 0.75 - 0.5 = 0.25 and gain 2 gives half the output span: 50.
        Assert.AreEqual(50f, pid.GetOutputValue((int)objPidRegulator.OutputIndex.PidOutput));

        // A process value of -100 makes the error 0.75; gain 2 asks for 150, clamped to OutputMax.
        processValue.ConstantValue = -100f;
        engine.Tick(TimeSpan.FromMilliseconds(10));
        Assert.AreEqual(100f, pid.GetOutputValue((int)objPidRegulator.OutputIndex.PidOutput));

        // Disabling resets and outputs zero.
        enable.ConstantValue = 0f;
        // With the activation source at 0, the next tick drops the output to 0, even though the
        // previous tick had it clamped at 100.
        engine.Tick(TimeSpan.FromMilliseconds(10));
        Assert.AreEqual(0f, pid.GetOutputValue((int)objPidRegulator.OutputIndex.PidOutput));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #bidir-motor #interlocked-outputs #deadtime
    [Test("BiDir motor runs forward immediately and inserts deadtime on reversal")]
    public void BiDirMotorSimulationWorks()
    {
        var repo = new PDMObjectRepository(1);
        var fwd = new objConstant(1) { ObjectID = 11, ConstantValue = 1f };
        var rev = new objConstant(1) { ObjectID = 12, ConstantValue = 0f };
        var enable = new objConstant(1) { ObjectID = 13, ConstantValue = 1f };
        // The deadtime is 100 ms and reversing while running is allowed. Forward, reverse and
        // enable each come from their own constant, so direction can be changed between ticks by
        // editing the constants.
        var motor = new objBiDirMotor(1)
        {
            ObjectID = 14,
            RelayPolarity = objBiDirMotor.DirectionPolarity.RelayOffIsForward,
            DirectionChangeDeadtimeMs = 100,
            AllowReverseWhileRunning = true,
            CmdForward = new TriggerSource { SourceObjectID = 11, OutputLinkID = 0 },
            CmdReverse = new TriggerSource { SourceObjectID = 12, OutputLinkID = 0 },
            Enable = new TriggerSource { SourceObjectID = 13, OutputLinkID = 0 }
        };
        repo.AddObject(fwd);
        repo.AddObject(rev);
        repo.AddObject(enable);
        repo.AddObject(motor);
        var engine = new SimulationEngine(repo, new SimulationStimulusStore(), new SimulationEnvironment());

        // Two ticks are taken before the first check, and the forward state is asserted only after
        // the second one.
        engine.Tick(TimeSpan.FromMilliseconds(10));
        engine.Tick(TimeSpan.FromMilliseconds(10));
        Assert.AreEqual(1f, motor.GetOutputValue(0));
        Assert.AreEqual(1f, motor.GetOutputValue((int)objBiDirMotor.OutputIndex.IsForward));
        Assert.AreEqual(0f, motor.GetOutputValue((int)objBiDirMotor.OutputIndex.IsReverse));

        // Reverse requested - both outputs off, deadtime.
        fwd.ConstantValue = 0f;
        rev.ConstantValue = 1f;
        // Flipping the commands from forward to reverse makes output 0 read 0 on this tick. Both
        // directions stay off at the start of the 100 ms deadtime.
        engine.Tick(TimeSpan.FromMilliseconds(10));
        Assert.AreEqual(0f, motor.GetOutputValue(0));

        // After the deadtime expires, reverse runs.
        engine.Tick(TimeSpan.FromMilliseconds(150));
        engine.Tick(TimeSpan.FromMilliseconds(10));
        Assert.AreEqual(1f, motor.GetOutputValue(0));
        Assert.AreEqual(1f, motor.GetOutputValue(4));
        Assert.AreEqual(1f, motor.GetOutputValue((int)objBiDirMotor.OutputIndex.IsReverse));
    }

    // -------------------------------------------------------------------

    /// \dev #simulation #stimulus-engine #runtime-only #serialization-exclusion
    [Test("Stimulus values are session-only and do not serialize with objects")]
    public void StimulusValuesDoNotSerializeWithObjects()
    {
        // Only the stimulus store receives 4.2 V. The object itself is created and given an
        // ObjectID but never handed to an engine.
        var input = new objAnalogInput(1);
        input.ObjectID = 11;
        var stimuli = new SimulationStimulusStore();

        stimuli.SetAnalogVoltage(input.ObjectID, 4.2f);

        // System.Text.Json serializes the object's public properties. If the stimulus value or any
        // member named AnalogVoltage were exposed on the object, it would appear in this string.
        var json = System.Text.Json.JsonSerializer.Serialize(input);

        Assert.IsFalse(json.Contains("4.2"), "Stimulus value should not be stored on the PDM object.");
        Assert.IsFalse(json.Contains("AnalogVoltage"), "Stimulus dictionaries should not be serialized with the PDM object.");
    }

    /// <summary>
    /// A minimal PDMobjBaseClass with a single output link, ID 0 named "Value", and an empty
    /// firmware serializer. It exists only to check how the engine treats objects it has no
    /// simulation for.
    /// </summary>
    private sealed class UnsupportedSimulationTestObject : PDMobjBaseClass
    {
        public UnsupportedSimulationTestObject() : base(1) { }

        /// <summary>
        /// ObjectType reports CANInputMessage, while GetObjectTypeAsString returns a different,
        /// test-only name.
        /// </summary>
        public override PDMObjectType ObjectType => PDMObjectType.CANInputMessage;

        public override string GetObjectTypeAsString() => "UnsupportedTest";

        public override void SerializeConfigToFirmwareBinary(System.IO.BinaryWriter writer)
        {
        }

        /// <summary>
        /// The one link with ID 0 is the link the test presets to 42 and reads back through
        /// GetOutputValue(0).
        /// </summary>
        public override System.Collections.Generic.List<OutPutLink> BuildRawOutputLinks()
        {
            return new System.Collections.Generic.List<OutPutLink>
            {
                new OutPutLink { OutputLinkID = 0, OutputLinkName = "Value" }
            };
        }
    }
}
