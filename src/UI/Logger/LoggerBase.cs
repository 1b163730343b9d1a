/*
 * Keeps a logger's data: event args for adding a source object's output link to a named group, a
 * group record of channel names, and an abstract channel that stores timestamped samples in a
 * fixed-size circular buffer. AddData writes at head, moves head on modulo capacity, raises count
 * until the buffer is full, widens the running min/max, and only then calls the subclass hook
 * OnNewData. DataPoints wraps the same buffer in a view that reads the channel's live fields, so
 * it shows later writes without copying. ChannelGroup holds channel objects rather than names.
 */
using EVLAZA.PDMObjects;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace EVLAZA.UI.Logger
{


    /// <summary>
    /// Immutable carrier: the three values are set once in the constructor and exposed read-only.
    /// </summary>
    public class LoggerAddRequestEventArgs : EventArgs
    {
        public PDMobjBaseClass SourceObject { get; }
        public string OutputLinkName { get; }
        public string GroupName { get; }

        public LoggerAddRequestEventArgs(PDMobjBaseClass obj, string outputLinkName, String groupName)
        {
            SourceObject = obj;
            OutputLinkName = outputLinkName;
            GroupName = groupName;
        }
    }





    /// <summary>
    /// Holds channel names as plain strings, unlike ChannelGroup, which holds channel objects;
    /// Channels starts empty, never null.
    /// </summary>
    public class GroupData
    {
        public string GroupName { get; set; }
        public List<string> Channels { get; set; }


        public GroupData(string groupName){

            GroupName = groupName;
            Channels = new List<string>();

        }
    }
    public abstract class LoggerChannel
    {
        public string ChannelName { get; set; }

        // Must be assigned by UI input
        public string UnitName { get; set; }    // "V", "A", etc.

        public float MinValue { get; set; }

        // Optional (still fine for calculation)
        public float MaxValue { get; set; } = 100f;

        /// <summary>
        /// Seeded with the extreme float values so the first AddData sets both to that sample;
        /// until then AutoMin is greater than AutoMax.
        /// </summary>
        private float observedMin = float.MaxValue;
        private float observedMax = float.MinValue;

        public Color NormalColor { get; set; } = Color.LimeGreen;
        public Color StaleColor { get; set; } = Color.Gray;

        public TimeSpan StaleTimeout { get; set; } = TimeSpan.FromSeconds(2);

        // Control autoscaling
        public bool UseAutoScale { get; set; } = true;


        public PDMobjBaseClass SourceObject { get; set; }
        public OutPutLink SourceLink { get; set; }


        // Circular buffer storage we call it dataPoints
        private readonly (DateTime time, float value)[] dataPoints;
        /// <summary>
        /// head is the next slot to write; count is the number of valid samples and stops growing
        /// at capacity.
        /// </summary>
        private int head = 0;
        private int count = 0;
        private readonly int capacity;

        /// <summary>
        /// Capacity must be positive because every index is taken modulo capacity, and zero would
        /// make that a division by zero.
        /// </summary>
        protected LoggerChannel(int bufferCapacity)
        {
            if (bufferCapacity <= 0)
                throw new ArgumentException("Buffer capacity must be positive.");

            capacity = bufferCapacity;
            dataPoints = new (DateTime, float)[capacity];
        }

        // Expose only valid points in order (oldest -> newest)
        public IReadOnlyList<(DateTime time, float value)> DataPoints => new CircularBufferView(this);

        /// <summary>
        /// With capacity 3, four adds leave head at 1 and count at 3, so slot 1 holds the oldest
        /// sample and slot 0 the newest.
        /// </summary>
        public void AddData(DateTime time, float value)
        {
            dataPoints[head] = (time, value);
            head = (head + 1) % capacity;
            if (count < capacity)
                count++; // buffer not full yet

            // Track auto min/max
            observedMin = Math.Min(observedMin, value);
            observedMax = Math.Max(observedMax, value);

            // The hook runs after the buffer and range are updated, so a subclass sees the new
            // sample already stored.
            OnNewData(time, value);
        }

        protected abstract void OnNewData(DateTime time, float value);

        public bool DisableStaleCheck { get; set; } = false;

        /// <summary>
        /// Stale when the channel is empty, or when the newest sample is older than StaleTimeout;
        /// that sample sits one slot behind head, so with capacity 3 and head 0 it is slot 2.
        /// </summary>
        public bool IsStale(DateTime now)
        {
            if (DisableStaleCheck)
                return false;
            // Base class does the FIFO stale check
            return count == 0 || (now - dataPoints[(head - 1 + capacity) % capacity].time > StaleTimeout);
        }

        // Effective range for plotting
        public float AutoMin => observedMin;
        public float AutoMax => observedMax;

        // IReadOnlyList implementation walks buffer in chronological order
        private class CircularBufferView : IReadOnlyList<(DateTime time, float value)>
        {
            private readonly LoggerChannel channel;

            public CircularBufferView(LoggerChannel channel)
            {
                this.channel = channel;
            }

            public int Count => channel.count;

            /// <summary>
            /// Maps a chronological index to a buffer slot; index 0 is the oldest sample still
            /// held.
            /// </summary>
            public (DateTime time, float value) this[int index]
            {
                get
                {
                    if (index < 0 || index >= Count)
                        throw new ArgumentOutOfRangeException(nameof(index));

                    // With capacity 3, head 1 and count 3, start is (1 - 3 + 3) % 3 = 1, so index
                    // 2 maps to slot (1 + 2) % 3 = 0. Adding capacity keeps the value non-negative
                    // before the modulo.
                    int start = (channel.head - channel.count + channel.capacity) % channel.capacity;
                    int pos = (start + index) % channel.capacity;
                    return channel.dataPoints[pos];
                }
            }

            /// <summary>
            /// Reads Count on each step, so a sample added during enumeration can extend the loop.
            /// </summary>
            public IEnumerator<(DateTime time, float value)> GetEnumerator()
            {
                for (int i = 0; i < Count; i++)
                    yield return this[i];
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
                => GetEnumerator();
        }

    }

    /// <summary>
    /// ToString returns Name, so the group shows by name wherever it is shown as text.
    /// </summary>
    public class ChannelGroup
    {
        public string Name { get; set; }
        public List<LoggerChannel> Channels { get; } = new List<LoggerChannel>();

        public ChannelGroup(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Concrete channel that only buffers and tracks the range; its hook does nothing.
    /// </summary>
    public class SimpleLoggerChannel : LoggerChannel
    {
        public SimpleLoggerChannel(int bufferCapacity) : base(bufferCapacity) { }

        protected override void OnNewData(DateTime time, float value)
        {
            // No extra calculations needed by default
        }
    }

}
