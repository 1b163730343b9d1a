/*
 * Holds the data model for a configurable circuit wizard: which PDM objects it creates, the steps
 * and controls the user sees, and how the objects are linked. Conditions and value expressions are
 * stored as strings, and the {Key} placeholder form in the examples matches what
 * WizardLogicEvaluator substitutes from its context dictionary.
 */
using System.Collections.Generic;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;

namespace EVLAZA.UI.CircuitBuilder.Dynamic
{
    /// <summary>
    /// Defines the complete logic and UI for a circuit wizard.
    /// </summary>
    public class CircuitWizardDefinition
    {
        public string Title { get; set; }
        /// <summary>
        /// Lists start empty rather than null, so a definition with no objects, steps or links can
        /// be iterated directly.
        /// </summary>
        public List<WizardObjectDef> Objects { get; set; } = new List<WizardObjectDef>();
        public List<WizardStepDef> Steps { get; set; } = new List<WizardStepDef>();
        public List<WizardLinkDef> Links { get; set; } = new List<WizardLinkDef>();
    }

    public class WizardObjectDef
    {
        public string Key { get; set; }
        public string TypeName { get; set; } // e.g. "objProtectedLowSideOutput"
        public string DefaultName { get; set; } // e.g. "IGN"
        public string EnableCondition { get; set; } // e.g "GND == 1"
        public List<WizardPropertyRule> PropertyRules { get; set; } = new List<WizardPropertyRule>();
    }

    public class WizardPropertyRule
    {
        public string PropertyName { get; set; }
        /// <summary>
        /// Braced names such as {Enabled} are replaced by context values before evaluation; an
        /// empty expression evaluates to true.
        /// </summary>
        public string ValueExpression { get; set; } // e.g. "{Enabled} ? true : false"
        public string Condition { get; set; }
    }

    public class WizardStepDef
    {
        public string Title { get; set; }
        public List<WizardControlDef> Controls { get; set; } = new List<WizardControlDef>();
        public string VisibleCondition { get; set; }
    }

    public class WizardControlDef
    {
        public string Id { get; set; }
        public ControlType Type { get; set; }
        public string Label { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        /// <summary>
        /// Only Width has a default (100); X, Y and the other ints start at 0.
        /// </summary>
        public int Width { get; set; } = 100;
        public string TargetObjectKey { get; set; } // Used for Enabling/Disabling objects
        public string PropertyName { get; set; }
        public string DefaultValue { get; set; }
        /// <summary>
        /// Nullable, so a control can carry no pin type at all.
        /// </summary>
        public PDMPinsType? PinType { get; set; } // Type of pin this control represents
        public string MinCurrentExpression { get; set; } // e.g. "{wizOutCurrent} * 1.2"
        public string VisibleCondition { get; set; }
        public string GroupName { get; set; } // For multi-device pin grouping
    }

    public class WizardLinkDef
    {
        public string SourceObjectKey { get; set; }
        /// <summary>
        /// Defaults to 0, the first index, when it is not set.
        /// </summary>
        public int SourceOutputIndex { get; set; }
        public string TargetObjectKey { get; set; }
        public string TargetProperty { get; set; } // e.g. DrivingInput
        public string Condition { get; set; }
    }
}
