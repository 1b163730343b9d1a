/*
 * Supply and key-state inputs passed to every tick context; they start at 13.8 with ignition and
 * accessory on.
 */
namespace EVLAZA.Core.Simulation;

public sealed class SimulationEnvironment
{
    public float BatteryVoltage { get; set; } = 13.8f;
    public bool IgnitionOn { get; set; } = true;
    public bool AccessoryOn { get; set; } = true;
}
