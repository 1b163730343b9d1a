/*
 * Runs the simulation engine over the repository's objects on a 50 ms WinForms timer, and only
 * while the application coordinator is in the offline state. Start, Stop, Reset and StepOnce share
 * the Enabled flag, the timer and the last tick time. Each step measures the real time since the
 * previous step, passes it to the engine, then raises SimulationTicked. Injected CAN frames and
 * other stimuli go into the stimulus store, and a change there steps the engine at once while
 * enabled. The static registry below maps each object type to its simulation behavior.
 */
using System.Windows.Forms;
using EVLAZA.Core.StateMachine;
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation;

public sealed class PDMSimulationService : IDisposable
{
    private readonly System.Windows.Forms.Timer _timer;
    private readonly SimulationEngine _engine;
    private readonly PDMObjectRepository _repository;
    /// <summary>
    /// Time of the previous step. StepOnce, Start and Reset all rewrite it, so the next elapsed
    /// span is measured from the latest of these.
    /// </summary>
    private DateTime _lastTickUtc = DateTime.UtcNow;

    public PDMSimulationService(PDMObjectRepository repository)
    {
        _repository = repository;
        Stimuli = new SimulationStimulusStore();
        Environment = new SimulationEnvironment();
        // The engine receives the same store and environment objects that the Stimuli and
        // Environment properties expose.
        _engine = new SimulationEngine(repository, Stimuli, Environment);
        // A WinForms timer raises Tick on the UI thread, so timer steps run there alongside UI
        // event handlers.
        _timer = new System.Windows.Forms.Timer { Interval = 50 };
        _timer.Tick += Timer_Tick;
        // While enabled, a changed stimulus steps the engine at once instead of waiting up to 50
        // ms for the next tick. While stopped, the change waits for the next step.
        Stimuli.StimulusChanged += (_, _) =>
        {
            if (Enabled)
            {
                StepOnce();
            }
        };
    }

    /// <summary>
    /// True between Start and Stop. Unlike IsRunning, it decides whether Reset, the timer and
    /// stimulus changes take a step.
    /// </summary>
    public bool Enabled { get; private set; }
    public bool IsRunning => _timer.Enabled;
    public SimulationStimulusStore Stimuli { get; }
    public SimulationEnvironment Environment { get; }

    public event EventHandler? SimulationStarted;
    public event EventHandler? SimulationStopped;
    public event EventHandler? SimulationTicked;
    public event EventHandler? SimulationReset;


    public void Start()
    {
        // The simulation runs only when working offline. In any other state Start does nothing and
        // raises no event.
        if (PDMApplicationCoordinator.Instance.CurrentState != WorkingOfflineState.Instance)
            return;

        // A second Start while already running returns early, so SimulationStarted is not raised
        // again.
        if (Enabled && _timer.Enabled)
            return;

        Enabled = true;
        // Resetting the clock here keeps the pause before this Start out of the first elapsed
        // span.
        _lastTickUtc = DateTime.UtcNow;
        _timer.Start();
        SimulationStarted?.Invoke(this, EventArgs.Empty);
        // An immediate step gives subscribers fresh values without waiting 50 ms for the first
        // tick.
        StepOnce();
    }

    public void Stop()
    {
        // Returns early when already stopped, so SimulationStopped is raised only by a real stop.
        if (!Enabled && !_timer.Enabled)
            return;

        _timer.Stop();
        Enabled = false;
        SimulationStopped?.Invoke(this, EventArgs.Empty);
    }

    public void Reset()
    {
        // Engine and stimuli are cleared before the event, so SimulationReset handlers see the
        // cleared state. If enabled, one step then recomputes from it.
        _engine.Reset();
        Stimuli.Reset();
        _lastTickUtc = DateTime.UtcNow;
        SimulationReset?.Invoke(this, EventArgs.Empty);
        if (Enabled)
        {
            StepOnce();
        }
    }
    public void StepOnce()
    {
        // Leaving the offline state halts the simulation at the next step, whether the timer, a
        // stimulus change or a direct call asked for it.
        if (PDMApplicationCoordinator.Instance.CurrentState != WorkingOfflineState.Instance)
        {
            Stop();
            return;
        }

        var now = DateTime.UtcNow;
        var elapsed = now - _lastTickUtc;
        _lastTickUtc = now;

        // First tick may include startup or pause-resume time, so keep it at the base interval.
        // A step taken by hand while the timer is stopped is one tick of the base interval too.
        if (!_timer.Enabled || elapsed.TotalMilliseconds <= 0 || elapsed.TotalMilliseconds > 1000)
        {
            // Example: a 120 ms gap while running passes 120 ms. A 3 s gap, or a clock that went
            // backwards, passes 50 ms instead.
            elapsed = TimeSpan.FromMilliseconds(_timer.Interval);
        }

        // The engine advances by elapsed before SimulationTicked is raised, so handlers run after
        // the tick.
        _engine.Tick(elapsed);
        SimulationTicked?.Invoke(this, EventArgs.Empty);
    }
    /// <summary>
    /// Copies the frame to every CAN input message that matches bus, ID and extended flag, and to
    /// every PO CAN controller whose bus and base address match. It returns how many matched; on
    /// 0, nothing changes.
    /// </summary>
    public int InjectCANFrame(CANBus bus, int canId, bool isExtended, IReadOnlyList<byte> data)
    {
        // The cast to the common base class lets input messages and PO controllers share one list.
        // ToList fixes the set, so the loop and the returned count agree. PO controllers match on
        // bus and base address only, without the extended flag.
        var matchingMessages = _repository.GetObjectsOfType<objCANInputMessage>()
            .Where(message => message.CANBus == bus &&
                              message.CANID == canId &&
                              message.IsExtended == isExtended)
            .Cast<PDMobjBaseClass>()
            .Concat(_repository.GetObjectsOfType<objCANPOTriggering>()
                .Where(controller => controller.CANBus == bus && controller.BaseAddress == canId))
            .ToList();

        foreach (var message in matchingMessages)
        {
            // Both kinds are written through the same frame setter, keyed by ObjectID.
            Stimuli.SetCANInputMessageFrame(message.ObjectID, data);
        }

        return matchingMessages.Count;
    }
    /// <summary>
    /// These static wrappers let callers ask about support without a service instance. Both defer
    /// to the engine.
    /// </summary>
    public static bool IsSupportedObject(PDMObjectType objectType) =>
        SimulationEngine.IsSupportedObject(objectType);

    public static string GetUnsupportedReason(PDMObjectType objectType) =>
        SimulationEngine.GetUnsupportedReason(objectType);

    private void Timer_Tick(object? sender, EventArgs e)
    {
        // Ticks that arrive while disabled are dropped.
        if (!Enabled)
            return;

        StepOnce();
    }

    public void Dispose()
    {
        // Only the timer is released. The engine, repository and stimulus store are left as they
        // are.
        _timer.Stop();
        _timer.Tick -= Timer_Tick;
        _timer.Dispose();
    }
}


    /// <summary>
    /// Holds one behavior instance per supported type. It is created once with the class and
    /// returned on every lookup of that type.
    /// </summary>
    internal static class SimulationBehaviorRegistry
    {
    private static readonly IReadOnlyDictionary<PDMObjectType, ISimulationObjectBehavior> Behaviors =
        new Dictionary<PDMObjectType, ISimulationObjectBehavior>
        {
                [PDMObjectType.AnalogInput] = new SimObjects.SimAnalogInput(),
                [PDMObjectType.DigitalInput] = new SimObjects.SimDigitalInput(),
                [PDMObjectType.FreqInput] = new SimObjects.SimFreqInput(),
                [PDMObjectType.PowerOutput] = new SimObjects.SimPowerOutput(),
                [PDMObjectType.Variable] = new SimObjects.SimVariable(),
                [PDMObjectType.CANInputMessage] = new SimObjects.SimCANInputMessage(),
                [PDMObjectType.CANInputVariable] = new SimObjects.SimCANInputVariable(),
                [PDMObjectType.CANKeyPad] = new SimObjects.SimCANKeyPad(),
                [PDMObjectType.CANKeyPadButton] = new SimObjects.SimCANKeyPadButton(),
                [PDMObjectType.SystemStats] = new SimObjects.SimSystemStats(),
                [PDMObjectType.Connector] = new SimObjects.SimConnector(),
                [PDMObjectType.TransferFunction1D] = new SimObjects.SimTransferFunction1D(),
                [PDMObjectType.Denumerator] = new SimObjects.SimDenumerator(),
                [PDMObjectType.Multiplexer] = new SimObjects.SimMultiplexer(),
                [PDMObjectType.Constant] = new SimObjects.SimConstant(),
                [PDMObjectType.MathsBlock] = new SimObjects.SimMathsBlock(),
                [PDMObjectType.LogicBlock] = new SimObjects.SimLogicBlock(),
                [PDMObjectType.LevelSwitch] = new SimObjects.SimLevelSwitch(),
                [PDMObjectType.Hysteresis] = new SimObjects.SimHysteresis(),
                [PDMObjectType.Delay] = new SimObjects.SimDelay(),
                [PDMObjectType.Timer] = new SimObjects.SimTimer(),
                [PDMObjectType.Counter] = new SimObjects.SimCounter(),
                [PDMObjectType.ToggleLatch] = new SimObjects.SimToggleLatch(),
                [PDMObjectType.ModuleBlinker] = new SimObjects.SimModuleBlinker(),
                [PDMObjectType.ModuleWiper] = new SimObjects.SimModuleWiper(),
                [PDMObjectType.ModuleLighting] = new SimObjects.SimModuleLighting(),
                [PDMObjectType.PidRegulator] = new SimObjects.SimPidRegulator(),
                [PDMObjectType.BiDirMotor] = new SimObjects.SimBiDirMotor(),
                [PDMObjectType.CANOutputMessage] = new SimObjects.SimCANOutputMessage(),
                [PDMObjectType.CANOutputVariable] = new SimObjects.SimCANOutputVariable(),
                [PDMObjectType.CANPOTriggering] = new SimObjects.SimCANPOTriggering(),
                [PDMObjectType.StatusReporting] = new SimObjects.SimStatusReporting(),
                [PDMObjectType.OnboardDatalogger] = new SimObjects.SimOnboardDatalogger()
        };

    public static ISimulationObjectBehavior GetBehavior(PDMObjectType objectType)
    {
        if (Behaviors.TryGetValue(objectType, out var behavior))
        {
            return behavior;
        }

        // A type missing from the map gets a new unsupported behavior on each call, not a cached
        // one. IsSupported and GetUnsupportedReason below take their answers from it.
        return new UnsupportedSimulationObjectBehavior(objectType);
    }

    public static bool IsSupported(PDMObjectType objectType) =>
        GetBehavior(objectType).IsSupported;

    public static string GetUnsupportedReason(PDMObjectType objectType) =>
        GetBehavior(objectType).UnsupportedReason;
    }
