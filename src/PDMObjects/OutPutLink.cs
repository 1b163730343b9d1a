using EVLAZA.Core;
using System.Linq;
using System.Text.Json.Serialization;

namespace EVLAZA.PDMObjects
{
    public class OutPutLink
    {
        public int OutputLinkID = 0;
        public string OutputLinkName = "BASE";

        /// <summary>
        /// Cached global value for this output link's current value.
        /// </summary>
        [JsonIgnore]
        public float CurrentValue { get; set; } = 0f;
    }

    public class InputLink
    {
        // Reference to the source object's global ID and its specific output link
        public TriggerSource triggerSource;

        // Optional name for the input link (for UI display or debugging)
        public string InputLinkName = "BASE";
    }

    /// <summary>
    /// A reference to another object's output, identified by object id and output link id; the
    /// resolved link is cached and looked up again whenever either id changes.
    /// </summary>
    public class TriggerSource
    {
        // Backing fields for properties. Instantiated here should suffice.

        private int _sourceObjectID = 0;
        private int _outputLinkID = 0;
        private OutPutLink _sourceOutputLink = null;

        // Properties with explicit getter/setter for sourceOutputLink that updates it when SourceObjectID or OutputLinkID are changed.

        public int SourceObjectID
        {
            get => _sourceObjectID;
            set
            {
                if (_sourceObjectID != value)
                {
                    _sourceObjectID = value;
                    UpdateSourceOutputLink();
                }
            }
        }
        public int OutputLinkID
        {
            get => _outputLinkID;
            set
            {
                if (_outputLinkID != value)
                {
                    _outputLinkID = value;
                    UpdateSourceOutputLink();
                }
            }
        }
        public OutPutLink sourceOutputLink
        {
            get => _sourceOutputLink;
            private set => _sourceOutputLink = value;
        }

        // Constructors
        public TriggerSource(int sourceObjectID, int outputLinkID)
        {
            _sourceObjectID = sourceObjectID;
            _outputLinkID = outputLinkID;
            UpdateSourceOutputLink();
        }

        /// <summary>
        /// 0 and 0 is the unset state that objVariable.IsValueSourceBroken treats as no source.
        /// </summary>
        public TriggerSource() : this(0, 0) { }

        /// <summary>
        /// Refresh is needed after objects are added to or removed from the repository, because the
        /// cache is only updated when an id changes.
        /// </summary>
        public void Refresh()
        {
            UpdateSourceOutputLink();
        }

        /// <summary>
        /// Dynamically find the OutPutLink on the source object based on SourceObjectID and OutputLinkID.
        /// Needs a link by ID because the UI PropertyGrid rehydrates this object from firmware-style data, not the original object graph.
        /// </summary>
        private void UpdateSourceOutputLink()
        {
            var repo = PDMApplicationCoordinator.Instance?.Repository;
            if (repo == null)
            {
                // With no repository there is nothing to resolve, so GetValue returns 0.
                _sourceOutputLink = null;
                return;
            }

            // When the id lookup finds nothing, a linear search over all objects is tried as a
            // fallback.
            var sourceObject = repo.GetById(_sourceObjectID)
                               ?? repo.GetAll().FirstOrDefault(o => o.ObjectID == _sourceObjectID);

            sourceOutputLink = sourceObject?.OutputLinks?.FirstOrDefault(link => link.OutputLinkID == _outputLinkID);
        }




        public override string ToString() => $"SourceObjectID: {SourceObjectID}, OutputLinkID: {OutputLinkID}";

        /// <summary>
        /// Get the current value of the linked output (used in input resolution).
        /// It is the live value of the other object before being streamed to the firmware.
        /// </summary>
        /// <returns>The CurrentValue representing what the upstream object is outputting</returns>
        public float GetValue()
        {
            // An unresolved link reads as 0, so a missing source cannot be told apart from a real
            // zero value. The link is looked up again on each read: a loaded design sets its
            // sources before their objects are in the repository (or while the replaced design's
            // objects still are), which would leave the cache empty or stale.
            UpdateSourceOutputLink();
            if (sourceOutputLink != null)
                return sourceOutputLink.CurrentValue;
            return 0f;
        }


        public string GetSourceName()
        {
            var sourceObject = PDMApplicationCoordinator.Instance.Repository.GetAll().FirstOrDefault(obj => obj.ObjectID == this.SourceObjectID);
            return sourceObject?.Name ?? "Unknown Source";
        }
        public string GetLinkName()
        {
            var sourceObject = PDMApplicationCoordinator.Instance.Repository.GetAll().FirstOrDefault(obj => obj.ObjectID == this.SourceObjectID);
            var outputLink = sourceObject?.OutputLinks?.FirstOrDefault(link => link.OutputLinkID == this.OutputLinkID);
            return outputLink?.OutputLinkName ?? "Unknown Link";
        }
    }
}
