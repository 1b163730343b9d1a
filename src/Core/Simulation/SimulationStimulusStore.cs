/*
 * Holds the user-set inputs of the simulation per object ID: analog and digital voltages,
 * frequency input modes, CAN variable values and frames, keypad button states and power output
 * loads. Getters return a default when nothing was set, and setters clamp or normalise the value.
 * StimulusChanged is raised only when a stored value actually changes, or on Reset.
 */
namespace EVLAZA.Core.Simulation;

public sealed class SimulationStimulusStore
{
    public const float MaxFrequencyInputHz = 500f;

    private readonly Dictionary<int, float> _analogVoltages = new();
    private readonly Dictionary<int, float> _digitalVoltages = new();
    private readonly Dictionary<int, SimulationFrequencyInputStimulus> _frequencyInputs = new();
    private readonly Dictionary<int, SimulationCANInputVariableStimulus> _canInputVariables = new();
    private readonly Dictionary<int, SimulationCANFrameStimulus> _canInputMessages = new();
    private readonly Dictionary<int, SimulationKeypadButtonStimulus> _keypadButtons = new();
    private readonly Dictionary<int, float> _powerOutputLoads = new();

    public event EventHandler? StimulusChanged;

    public float GetAnalogVoltage(int objectId)
    {
        // An unset input reads as 0 V.
        return _analogVoltages.TryGetValue(objectId, out var volts) ? volts : 0f;
    }

    public float GetDigitalVoltage(int objectId)
    {
        return _digitalVoltages.TryGetValue(objectId, out var volts) ? volts : 0f;
    }

    public SimulationFrequencyInputStimulus GetFrequencyInputStimulus(int objectId)
    {
        // An unset frequency input reads as always off at 0 Hz.
        return _frequencyInputs.TryGetValue(objectId, out var stimulus)
            ? stimulus
            : new SimulationFrequencyInputStimulus(SimulationFrequencyInputStimulusMode.AlwaysOff, 0);
    }

    public SimulationCANInputVariableStimulus GetCANInputVariableStimulus(int objectId)
    {
        // An unset CAN variable reads as value 0, in the same form SetCANInputVariableValue would
        // store, not as missing.
        return _canInputVariables.TryGetValue(objectId, out var stimulus)
            ? stimulus
            : new SimulationCANInputVariableStimulus(0, true);
    }

    public SimulationCANFrameStimulus GetCANInputMessageStimulus(int objectId)
    {
        // An unset CAN message reads as missing.
        return _canInputMessages.TryGetValue(objectId, out var stimulus)
            ? stimulus
            : SimulationCANFrameStimulus.Missing;
    }

    public SimulationKeypadButtonStimulus GetKeypadButtonStimulus(int objectId)
    {
        return _keypadButtons.TryGetValue(objectId, out var stimulus)
            ? stimulus
            : new SimulationKeypadButtonStimulus(0);
    }

    public float GetPowerOutputLoad(int objectId)
    {
        // An unset output defaults to a 10 ohm load rather than an open circuit.
        return _powerOutputLoads.TryGetValue(objectId, out var load) ? load : 10f;
    }

    public void SetAnalogVoltage(int objectId, float volts)
    {
        // Voltages are clamped to 0..5 V, so 7 V is stored as 5 V.
        SetValue(_analogVoltages, objectId, Clamp(volts, 0f, 5f));
    }

    public void SetDigitalVoltage(int objectId, float volts)
    {
        SetValue(_digitalVoltages, objectId, Clamp(volts, 0f, 5f));
    }

    public void SetFrequencyInputFrequency(int objectId, float frequencyHz)
    {
        // NaN and infinities become 0 Hz first, because Clamp alone would pass NaN through. Finite
        // values are then capped, so 750 Hz is stored as 500 Hz.
        if (float.IsNaN(frequencyHz) || float.IsInfinity(frequencyHz))
            frequencyHz = 0f;

        SetFrequencyInputStimulus(objectId, new SimulationFrequencyInputStimulus(
            SimulationFrequencyInputStimulusMode.Pulsing,
            Clamp(frequencyHz, 0f, MaxFrequencyInputHz)));
    }

    public void SetFrequencyInputAlwaysOff(int objectId)
    {
        SetFrequencyInputStimulus(objectId, new SimulationFrequencyInputStimulus(
            SimulationFrequencyInputStimulusMode.AlwaysOff,
            0f));
    }

    public void SetFrequencyInputAlwaysOn(int objectId)
    {
        SetFrequencyInputStimulus(objectId, new SimulationFrequencyInputStimulus(
            SimulationFrequencyInputStimulusMode.AlwaysOn,
            0f));
    }

    public void SetCANInputVariableValue(int objectId, float value)
    {
        SetCANInputVariableStimulus(objectId, new SimulationCANInputVariableStimulus(value, true));
    }

    public void SetCANInputVariableMissing(int objectId)
    {
        SetCANInputVariableStimulus(objectId, new SimulationCANInputVariableStimulus(0f, false));
    }

    public void SetCANInputMessageFrame(int objectId, IReadOnlyList<byte> data)
    {
        // The frame is always copied into 8 bytes. Shorter data is zero-padded, longer data is
        // truncated, and null data gives eight zero bytes still marked as received.
        var bytes = new byte[8];
        int count = Math.Min(bytes.Length, data?.Count ?? 0);
        for (int i = 0; i < count; i++)
            bytes[i] = data![i];

        SetCANInputMessageStimulus(objectId, new SimulationCANFrameStimulus(bytes, true));
    }

    public void SetCANInputMessageMissing(int objectId)
    {
        SetCANInputMessageStimulus(objectId, SimulationCANFrameStimulus.Missing);
    }

    public void SetKeypadButtonState(int objectId, int state)
    {
        // Button states are clamped to 0..4.
        SetKeypadButtonStimulus(objectId, new SimulationKeypadButtonStimulus(Math.Max(0, Math.Min(4, state))));
    }

    public void CycleKeypadButtonState(int objectId, int maxState)
    {
        // Steps to the next state and wraps to 0 past the clamped maximum. With maxState 2 the
        // sequence is 0, 1, 2, 0, and a current state above the maximum also wraps to 0.
        int clampedMax = Math.Max(0, Math.Min(4, maxState));
        var current = GetKeypadButtonStimulus(objectId).State;
        int next = current + 1;
        if (next > clampedMax)
            next = 0;

        SetKeypadButtonState(objectId, next);
    }

    public void SetPowerOutputLoad(int objectId, float ohms)
    {
        // NaN falls back to the 10 ohm default, and positive infinity is kept as an open circuit.
        // Negative values, including negative infinity, become 0, a short.
        if (float.IsNaN(ohms))
            ohms = 10f;

        if (!float.IsPositiveInfinity(ohms))
            ohms = Math.Max(0f, ohms);

        SetValue(_powerOutputLoads, objectId, ohms);
    }

    public void SetPowerOutputOpenCircuit(int objectId)
    {
        SetPowerOutputLoad(objectId, float.PositiveInfinity);
    }

    public void SetPowerOutputShortCircuit(int objectId)
    {
        SetPowerOutputLoad(objectId, 0f);
    }

    public void Reset()
    {
        _analogVoltages.Clear();
        _digitalVoltages.Clear();
        _frequencyInputs.Clear();
        _canInputVariables.Clear();
        _canInputMessages.Clear();
        _keypadButtons.Clear();
        _powerOutputLoads.Clear();
        // Raised even when nothing was stored, so listeners always refresh after a reset.
        StimulusChanged?.Invoke(this, EventArgs.Empty);
    }

    private void SetValue(Dictionary<int, float> values, int objectId, float value)
    {
        // Changes smaller than 0.0001 count as no change and raise no event.
        if (values.TryGetValue(objectId, out var existing) && Math.Abs(existing - value) < 0.0001f)
            return;

        values[objectId] = value;
        StimulusChanged?.Invoke(this, EventArgs.Empty);
    }

    private void SetFrequencyInputStimulus(int objectId, SimulationFrequencyInputStimulus stimulus)
    {
        // Frequency stimuli are record structs, so equality compares mode and frequency by value.
        if (_frequencyInputs.TryGetValue(objectId, out var existing) && existing.Equals(stimulus))
            return;

        _frequencyInputs[objectId] = stimulus;
        StimulusChanged?.Invoke(this, EventArgs.Empty);
    }

    private void SetCANInputVariableStimulus(int objectId, SimulationCANInputVariableStimulus stimulus)
    {
        if (_canInputVariables.TryGetValue(objectId, out var existing) && existing.Equals(stimulus))
            return;

        _canInputVariables[objectId] = stimulus;
        StimulusChanged?.Invoke(this, EventArgs.Empty);
    }

    private void SetCANInputMessageStimulus(int objectId, SimulationCANFrameStimulus stimulus)
    {
        // Frame bytes are compared element by element, so a new array with the same contents
        // counts as unchanged.
        if (_canInputMessages.TryGetValue(objectId, out var existing)
            && existing.Received == stimulus.Received
            && Enumerable.SequenceEqual(existing.Data, stimulus.Data))
        {
            return;
        }

        _canInputMessages[objectId] = stimulus;
        StimulusChanged?.Invoke(this, EventArgs.Empty);
    }

    private void SetKeypadButtonStimulus(int objectId, SimulationKeypadButtonStimulus stimulus)
    {
        if (_keypadButtons.TryGetValue(objectId, out var existing) && existing.Equals(stimulus))
            return;

        _keypadButtons[objectId] = stimulus;
        StimulusChanged?.Invoke(this, EventArgs.Empty);
    }

    private static float Clamp(float value, float min, float max)
    {
        return Math.Max(min, Math.Min(max, value));
    }
}
