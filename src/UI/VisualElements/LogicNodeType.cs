/*
 * Node kinds in a logic graph: inputs, outputs, gates, comparisons and constants.
 */
namespace EVLAZA.UI.VisualElements
{
    public enum LogicNodeType
    {
        Input,
        Output,
        Gate,
        Comparison,
        Constant,
    }
}
