/*
 * A CAN input variable's simulated value, and whether it was received.
 */
namespace EVLAZA.Core.Simulation;

public readonly record struct SimulationCANInputVariableStimulus(float Value, bool Received);
