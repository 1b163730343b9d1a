namespace EVLAZA.UI.CircuitBuilder
{
    using EVLAZA.Core;
    using EVLAZA.PDMObjects;

    /// <summary>
    /// The objects the circuit builders add, each set up and added to the system the way
    /// frmCBAnalogSwitch adds its own.
    /// </summary>
    internal static class CBCircuitParts
    {
        /// <summary>
        /// A link to output <paramref name="outputLinkID"/> of an object already in the system.
        /// </summary>
        public static TriggerSource Link(PDMobjBaseClass source, int outputLinkID)
        {
            return new TriggerSource
            {
                SourceObjectID = source.ObjectID,
                OutputLinkID = outputLinkID
            };
        }

        /// <summary>
        /// A switch on a wired input. A switch to ground pulls a pulled-up input low; a switch to
        /// +12V drives a pulled-down input high. Its output 0 (State) is the switch state.
        /// </summary>
        public static objDigitalInput AddSwitchInput(string name, string pin, bool wiredToGround,
            objDigitalInput.DigitalType type, float x, float y, string groupName)
        {
            var input = new objDigitalInput(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                Name = name,
                X = x,
                Y = y,
                GroupName = groupName,
                SourcePin = pin,
                Type = type,
                Pullup = wiredToGround ? PullupMode.PullUp : PullupMode.PullDown,
                TriggerDir = wiredToGround
                    ? objDigitalInput.DigitalInputTriggerDir.GoingLow
                    : objDigitalInput.DigitalInputTriggerDir.GoingHigh
            };

            PDMApplicationCoordinator.Instance.AddObjectToSystem(input);
            return input;
        }

        /// <summary>
        /// A power output on <paramref name="pin"/> switched by <paramref name="trigger"/>, with the
        /// builders' safe defaults for minimum and inrush current. <paramref name="configure"/>
        /// sets anything else before the output is added, so it goes to the PDM complete.
        /// </summary>
        public static objPowerOutput AddPowerOutput(string name, string pin, TriggerSource trigger,
            float fuseCurrent, float x, float y, string groupName, System.Action<objPowerOutput> configure = null)
        {
            var po = new objPowerOutput(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                Name = name,
                X = x,
                Y = y,
                GroupName = groupName,
                OutputPin = pin,
                Trigger = trigger,
                FuseCurrent = fuseCurrent,
                MinCurrent = 0.5f, // Safe default
                InrushLimit = 50f,
                InrushTimerMs = 500
            };
            configure?.Invoke(po);

            PDMApplicationCoordinator.Instance.AddObjectToSystem(po);
            return po;
        }
    }
}
