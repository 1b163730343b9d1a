/*
 * Exercises the static TutorialValidation checks for the basic tutorial by building digital
 * inputs, an AND logic block and a power output in memory and asserting each verdict. The
 * connection tests look up an output link ID by name on the source object, then store a
 * TriggerSource that pairs the source ObjectID with that link ID. This means the checks run
 * against the link IDs the objects really expose. The simulation test pairs a
 * SimulationStimulusStore holding input voltages with a real-time value set directly on the
 * output.
 */
using EVLAZA.Core.Simulation;
using EVLAZA.PDMObjects;
using EVLAZA.Testing;
using EVLAZA.UI.Tutorial;

namespace EVLAZA.Tests;

[TestClass("", Category = "Basic Tutorial")]
public class TutorialValidationTests
{
    [Test("Digital Input is complete only after a pin is selected")]
    public void CompletedDigitalInputRequiresSelectedPin()
    {
        // The same object is checked twice, first with pin "0" and then with "A1", so the pin is
        // the only thing that differs between the false and true assertions.
        var input = new objDigitalInput(1) { SourcePin = "0" };

        Assert.IsFalse(TutorialValidation.IsCompletedDigitalInput(input));

        input.SourcePin = "A1";
        Assert.IsTrue(TutorialValidation.IsCompletedDigitalInput(input));
    }

    [Test("AND gate validation detects the basic tutorial expression and variables")]
    public void BasicAndGateRequiresExpressionAndVariables()
    {
        // Both variables map to default TriggerSource instances, so this check passes on the
        // expression text and variable names alone, with nothing wired.
        var logicBlock = new objLogicBlock(1, "($A AND $B)", new Dictionary<string, TriggerSource>
        {
            ["A"] = new TriggerSource(),
            ["B"] = new TriggerSource()
        });

        Assert.IsTrue(TutorialValidation.IsBasicAndGate(logicBlock));
    }

    [Test("Power Output is complete only after pin and trigger defaults are valid")]
    public void PowerOutputRequiresPinAndTriggerDrivenOnOffMode()
    {
        // All three properties named in the test title are set together: pin A1, TriggerDriven
        // mode and OnOff type.
        var powerOutput = new objPowerOutput(1)
        {
            OutputPin = "A1",
            TriggerMode = TriggerMode.TriggerDriven,
            PWMType = PowerOutputType.OnOff
        };

        Assert.IsTrue(TutorialValidation.IsValidPowerOutput(powerOutput));
    }

    [Test("Logic input validation follows trigger source IDs")]
    public void LogicInputConnectionValidationUsesTriggerSource()
    {
        var input = new objDigitalInput(1)
        {
            ObjectID = 101,
            SourcePin = "A1"
        };
        var logicBlock = new objLogicBlock(1, "($A AND $B)", new Dictionary<string, TriggerSource>
        {
            ["A"] = new TriggerSource(),
            ["B"] = new TriggerSource()
        })
        {
            ObjectID = 102
        };
        // First throws if the input exposes no link named "State", so a renamed link fails here
        // rather than in the assertion.
        var outputLinkId = input.OutputLinks.First(link => link.OutputLinkName == "State").OutputLinkID;

        // Only A is wired. B keeps its default TriggerSource, which gives the negative case
        // checked next.
        logicBlock.SetVariableMapping("A", new TriggerSource(input.ObjectID, outputLinkId));

        Assert.IsTrue(TutorialValidation.IsLogicInputConnected(logicBlock, "A", input, "State"));
        Assert.IsFalse(TutorialValidation.IsLogicInputConnected(logicBlock, "B", input, "State"));
    }

    [Test("Power Output trigger validation follows AND gate output")]
    public void PowerOutputConnectionValidationUsesTriggerSource()
    {
        var logicBlock = new objLogicBlock(1, "($A AND $B)", new Dictionary<string, TriggerSource>
        {
            ["A"] = new TriggerSource(),
            ["B"] = new TriggerSource()
        })
        {
            ObjectID = 201
        };
        var powerOutput = new objPowerOutput(1)
        {
            ObjectID = 202,
            OutputPin = "A1",
            TriggerMode = TriggerMode.TriggerDriven,
            PWMType = PowerOutputType.OnOff
        };
        var outputLinkId = logicBlock.OutputLinks.First(link => link.OutputLinkName == "Output").OutputLinkID;

        // The trigger pairs ObjectID 201 with the block's "Output" link ID, the same pair
        // IsPowerOutputConnected is expected to match.
        powerOutput.Trigger = new TriggerSource(logicBlock.ObjectID, outputLinkId);

        Assert.IsTrue(TutorialValidation.IsPowerOutputConnected(powerOutput, logicBlock, "Output"));
    }

    [Test("Simulation success requires both inputs high and the output active")]
    public void SimulationSuccessRequiresHighInputsAndOutputOn()
    {
        var stimuli = new SimulationStimulusStore();
        var digitalA = new objDigitalInput(1) { ObjectID = 301, SourcePin = "A1" };
        var digitalB = new objDigitalInput(1) { ObjectID = 302, SourcePin = "A2" };
        var powerOutput = new objPowerOutput(1) { ObjectID = 303, OutputPin = "A3" };

        // Voltages go into the stimulus store keyed by ObjectID, not onto the input objects
        // themselves.
        stimuli.SetDigitalVoltage(digitalA.ObjectID, 5.0f);
        stimuli.SetDigitalVoltage(digitalB.ObjectID, 5.0f);
        // The output's value is set directly rather than derived from the inputs, so only the
        // success condition is tested, not the logic evaluation.
        powerOutput.UpdateRealTimeValue(1, 3.0f);

        Assert.IsTrue(TutorialValidation.IsSimulationSucceeded(stimuli, digitalA, digitalB, powerOutput));
    }
}
