namespace EVLAZA.Core.Simulation
{
        /// <summary>
        /// Behaviour mode for a FrequencyInput in simulation.
        /// </summary>
        public enum SimulationFrequencyInputStimulusMode
        {
            /// <summary>
            /// Zero makes off the default mode.
            /// </summary>
            AlwaysOff = 0,
            Pulsing,
            AlwaysOn
        }
}
