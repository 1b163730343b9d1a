/*
 * Checks whether the beginner tutorial's objects are set up as the lesson asks. The checks cover
 * selected pins, a logic block holding the A AND B expression, and a trigger-driven on/off power
 * output. They also check that triggers are wired to the named output link of the right source,
 * and that a simulation has both inputs high with the output on. Null tutorial objects make every
 * check return false.
 */
using System;
using System.Linq;
using EVLAZA.PDMObjects;
using EVLAZA.Core.Simulation;

namespace EVLAZA.UI.Tutorial;

/// <summary>
/// Pure structural and simulation checks used by the beginner tutorial.
/// </summary>
public static class TutorialValidation
{
    /// <summary>
    /// Compared after normalization, so spacing and letter case in the stored expression don't
    /// matter.
    /// </summary>
    public const string BasicAndExpression = "($A AND $B)";

    public static bool IsCompletedDigitalInput(objDigitalInput? input)
    {
        return input is not null && HasSelectedPin(input.SourcePin);
    }

    public static bool IsBasicAndGate(objLogicBlock? logicBlock)
    {
        if (logicBlock is null)
            return false;

        // "( $a and $b )" normalizes to "($AAND$B)" and matches. "$A AND $B" without parentheses
        // does not. Both A and B must also have mapping entries.
        return NormalizeExpression(logicBlock.Expression) == NormalizeExpression(BasicAndExpression) &&
               logicBlock.VariableMappings.ContainsKey("A") &&
               logicBlock.VariableMappings.ContainsKey("B");
    }

    public static bool IsValidPowerOutput(objPowerOutput? powerOutput)
    {
        return powerOutput is not null &&
               HasSelectedPin(powerOutput.OutputPin) &&
               powerOutput.TriggerMode == TriggerMode.TriggerDriven &&
               powerOutput.PWMType == PowerOutputType.OnOff;
    }

    public static bool IsLogicInputConnected(
        objLogicBlock? logicBlock,
        string variableName,
        PDMobjBaseClass? sourceObject,
        string outputLinkName)
    {
        if (logicBlock is null || sourceObject is null)
            return false;

        // A variable with no mapping entry counts as unconnected.
        if (!logicBlock.VariableMappings.TryGetValue(variableName, out var trigger))
            return false;

        return TriggerMatches(trigger, sourceObject, outputLinkName);
    }

    public static bool IsPowerOutputConnected(
        objPowerOutput? powerOutput,
        PDMobjBaseClass? sourceObject,
        string outputLinkName)
    {
        if (powerOutput is null || sourceObject is null)
            return false;

        return TriggerMatches(powerOutput.Trigger, sourceObject, outputLinkName);
    }

    public static bool IsDigitalStimulusHigh(SimulationStimulusStore stimuli, objDigitalInput? input)
    {
        if (input is null)
            return false;

        // High means the stored voltage reaches the input's trip level; exactly equal counts as
        // high.
        return stimuli.GetDigitalVoltage(input.ObjectID) >= input.TripLevel;
    }

    public static bool IsSimulationSucceeded(
        SimulationStimulusStore stimuli,
        objDigitalInput? firstInput,
        objDigitalInput? secondInput,
        objPowerOutput? powerOutput)
    {
        if (powerOutput is null)
            return false;

        // InRushTmr counts as success alongside On, so an output still in its in-rush timer phase
        // passes.
        var state = (objPowerOutput.OutputStates)powerOutput.State;
        return IsDigitalStimulusHigh(stimuli, firstInput) &&
               IsDigitalStimulusHigh(stimuli, secondInput) &&
               state is objPowerOutput.OutputStates.On or objPowerOutput.OutputStates.InRushTmr;
    }

    private static bool TriggerMatches(TriggerSource? trigger, PDMobjBaseClass sourceObject, string outputLinkName)
    {
        if (trigger is null || trigger.SourceObjectID != sourceObject.ObjectID)
            return false;

        // Looks up the source's output link by name, ignoring case, and takes the first match. A
        // null OutputLinks collection yields no link and so false.
        var outputLink = sourceObject.OutputLinks?.FirstOrDefault(link =>
            string.Equals(link.OutputLinkName, outputLinkName, StringComparison.OrdinalIgnoreCase));

        // The trigger must reference both the source object's ID and that particular link's ID.
        return outputLink is not null && trigger.OutputLinkID == outputLink.OutputLinkID;
    }

    private static bool HasSelectedPin(string? pin)
    {
        // A blank pin or the value "0" counts as no pin selected, after surrounding whitespace is
        // trimmed.
        return !string.IsNullOrWhiteSpace(pin) &&
               !string.Equals(pin.Trim(), "0", StringComparison.OrdinalIgnoreCase);
    }

    private static string NormalizeExpression(string? expression)
    {
        // Null becomes an empty string. All whitespace is removed and the rest is upper-cased with
        // invariant culture.
        return new string((expression ?? string.Empty)
            .Where(c => !char.IsWhiteSpace(c))
            .ToArray())
            .ToUpperInvariant();
    }
}
