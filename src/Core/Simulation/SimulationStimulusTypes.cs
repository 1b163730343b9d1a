/*
 * Immutable stimulus values with value equality, used by the stimulus store.
 */
namespace EVLAZA.Core.Simulation;

public readonly record struct SimulationFrequencyInputStimulus(
    SimulationFrequencyInputStimulusMode Mode,
    float FrequencyHz);

public readonly record struct SimulationKeypadButtonStimulus(int State);
