using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.UI.NodeVisualSystem.NodeObjects;

namespace EVLAZA.UI.NodeVisualSystem
{
    /// <summary>
    /// Provides methods to create specialized node visual instances for different PDM objects.
    /// </summary>
    /// <remarks>Unknown or unrecognised object types are logged and skipped —
    /// the caller receives <c>null</c> and must not add that object to the UI.
    /// </remarks>
    public static class NodeVisualFactory
    {
        /// <summary>Creates a NodeVisual for the given <paramref name="obj"/>.
        /// Returns <c>null</c> and logs a message when the <see cref="PDMObjectType"/> is not
        /// supported, allowing the caller to skip rendering safely.
        /// </summary>
        public static NodeVisualBase? Create(PDMobjBaseClass obj)
        {
            // Every supported type must be listed here. Any type left out falls through to the
            // default arm and is never drawn on the canvas.
            return obj.ObjectType switch
            {

                PDMObjectType.AnalogInput => new NodeVisualAnalogInput(obj),
                PDMObjectType.PowerOutput => new NodeVisualPowerOutput(obj),
                PDMObjectType.Variable => new NodeVisualVariable(obj),
                PDMObjectType.DigitalInput => new NodeVisualDigitalInput(obj),
                PDMObjectType.Timer => new NodeVisualTimer(obj),
                PDMObjectType.Constant => new NodeVisualConstant(obj),
                PDMObjectType.CANOutputMessage => new NodeVisualCANOutput(obj),
                PDMObjectType.LogicBlock => new NodeVisualLogicBlock(obj),
                PDMObjectType.MathsBlock => new NodeVisualMathsBlock(obj),
                PDMObjectType.ModuleWiper => new NodeVisualWiper(obj),
                PDMObjectType.ModuleBlinker => new NodeVisualBlinker(obj),
                PDMObjectType.Counter => new NodeVisualCounter(obj),
                PDMObjectType.TransferFunction1D => new NodeVisual1DTransferFunction(obj),
                PDMObjectType.SystemStats => new NodeVisualSystemStats(obj),
                PDMObjectType.CANInputVariable => new NodeVisualCANInput(obj),
                PDMObjectType.ModuleLighting => new NodeVisualLightingModule(obj),
                PDMObjectType.Denumerator => new NodeVisualDenumerator(obj),
                PDMObjectType.Hysteresis => new NodeVisualHysteresis(obj),
                PDMObjectType.Multiplexer => new NodeVisualMultiplexer(obj),
                PDMObjectType.LevelSwitch => new NodeVisualLevelSwitch(obj),
                PDMObjectType.FreqInput => new NodeVisualFreqInput(obj),
                PDMObjectType.PidRegulator => new NodeVisualPidRegulator(obj),
                PDMObjectType.Connector => new NodeVisualConnector(obj),
                PDMObjectType.ToggleLatch => new NodeVisualToggleLatch(obj),
                PDMObjectType.BiDirMotor => new NodeVisualBiDirMotor(obj),
                PDMObjectType.OnboardDatalogger => new NodeVisualOnboardDatalogger(obj),
                PDMObjectType.Delay => new NodeVisualDelay(obj),
                PDMObjectType.CANPOTriggering => new NodeVisualCANPOTriggering(obj),

                _ => LogUnsupportedAndSkip(obj)
            };
        }

        /// <summary>
        /// Logs a message for an unsupported <paramref name="obj"/> type and returns <c>null</c>
        /// so the caller can skip the object gracefully without throwing.
        /// </summary>
        private static NodeVisualBase? LogUnsupportedAndSkip(PDMobjBaseClass obj)
        {
            // The ID and name are logged along with the type so the skipped object can be found in
            // the configuration.
            AppLogger.LogInformation(
                $"⚠️ No visual representation for PDMObjectType.{obj.ObjectType} " +
                $"(ID={obj.ObjectID}, Name='{obj.Name}') — skipping on canvas.");
            // A null result is a signal to the caller. Callers must check for it before adding the
            // visual.
            return null;
        }
    }
}
