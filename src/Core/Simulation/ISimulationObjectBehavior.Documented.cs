/*
 * Defines how one simulation object type is handled. It states whether that type is supported and
 * why not, lists the object ids an object depends on using a lookup by id, resets its runtime
 * state, and evaluates it on each tick.
 */
using EVLAZA.PDMObjects;
using System.Collections.Generic;

namespace EVLAZA.Core.Simulation
{
        internal interface ISimulationObjectBehavior
        {
            PDMObjectType ObjectType { get; }
            bool IsSupported { get; }
            string UnsupportedReason { get; }

            IEnumerable<int> GetDependencies(PDMobjBaseClass obj, IReadOnlyDictionary<int, PDMobjBaseClass> objectsById);

            void Reset(PDMobjBaseClass obj, SimulationRuntimeStateStore runtime);

            void Evaluate(PDMobjBaseClass obj, SimulationTickContext context);
        }
}
