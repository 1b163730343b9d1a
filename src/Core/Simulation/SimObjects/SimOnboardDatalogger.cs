/*
 * Reports datalogger status on each tick. The first log group whose start condition is nonzero is
 * treated as active, and its logging time is accumulated. Status values are written alongside the
 * host's local time and date. The active group index and its duration persist between ticks in a
 * DataloggerState from the tick context.
 */
using System;
using EVLAZA.PDMObjects;
using System.Collections.Generic;
using System.Linq;

namespace EVLAZA.Core.Simulation.SimObjects
{
    /// <summary>
    /// Faithful C# port of firmware <c>CPDMObjectOnboardDatalogger</c>.
    /// </summary>
    internal sealed class SimOnboardDatalogger : SimulationObjectBehavior<objOnboardDatalogger>
    {
        private const float SDCardReady = 1f;
        private const float SDCardLogging = 2f;

        public override PDMObjectType ObjectType => PDMObjectType.OnboardDatalogger;

        /// <summary>
        /// Lists each group's condition source so those objects are evaluated first. Groups without
        /// a condition, and a condition that points at this logger itself, are left out, and
        /// duplicates are removed.
        /// </summary>
        public override IEnumerable<int> GetDependencies(PDMobjBaseClass obj, IReadOnlyDictionary<int, PDMobjBaseClass> objectsById)
        {
            if (obj is not objOnboardDatalogger dl)
                return Enumerable.Empty<int>();
            return dl.OnBoardLogging.Groups
                .Select(group => group.LogOnCondition?.SourceObjectID ?? 0)
                .Where(id => id != 0 && id != obj.ObjectID)
                .Distinct();
        }

        protected override void Evaluate(objOnboardDatalogger obj, SimulationTickContext context)
        {
            var state = context.GetState<DataloggerState>(obj);

            int activeIdx = -1;
            var groups = obj.OnBoardLogging.Groups;
            // Groups are checked in list order and the first with a nonzero condition wins, so a
            // later group cannot log while an earlier one is active.
            for (int i = 0; i < groups.Count; i++)
            {
                var src = groups[i].LogOnCondition;
                if (src != null && src.SourceObjectID != 0 && FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(src)))
                {
                    activeIdx = i;
                    break;
                }
            }

            if (activeIdx >= 0)
            {
                // Switching to a different group restarts the duration, and losing all conditions
                // resets it to zero.
                if (state.ActiveGroupIndex != activeIdx)
                {
                    state.ActiveGroupIndex = activeIdx;
                    state.LogDurationS = 0f;
                }
                state.LogDurationS += context.DeltaMs / 1000f;
            }
            else
            {
                state.ActiveGroupIndex = -1;
                state.LogDurationS = 0f;
            }

            var now = DateTime.Now;
            bool logging = state.ActiveGroupIndex >= 0;
            // The group index is reported one-based so that 0 can mean not logging.
            obj.UpdateRealTimeValue(0, logging ? state.ActiveGroupIndex + 1 : 0f);
            obj.UpdateRealTimeValue(2, state.LogDurationS);
            obj.UpdateRealTimeValue(1, 0f); // FileSize — not emulated
            // Seconds since local midnight from the host clock, independent of simulated time; for
            // example, 13:05:09 gives 47109.
            obj.UpdateRealTimeValue(3, now.Hour * 3600f + now.Minute * 60f + now.Second);
            // The date is packed as decimal digits: day*10000 + month*100 + the year modulo 100.
            obj.UpdateRealTimeValue(4, now.Day * 10000f + now.Month * 100f + now.Year % 100);
            obj.UpdateRealTimeValue(5, logging ? SDCardLogging : SDCardReady);
        }

        private sealed class DataloggerState
        {
            public float LogDurationS;
            public int ActiveGroupIndex = -1;
        }
    }
}
