/*
 * Node kinds in a math graph: inputs, outputs, operations and constants.
 */
namespace EVLAZA.UI.VisualElements
{
    public enum MathNodeType
    {
        Input,
        Output,
        Operation,
        Constant
    }
}
