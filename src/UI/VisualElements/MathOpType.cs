/*
 * Arithmetic operations, numbered implicitly from zero in the order listed, from Add to Modulus.
 */
namespace EVLAZA.UI.VisualElements
{
    public enum MathOpType
    {
        Add,
        Subtract,
        Multiply,
        Divide,
        Power,
        Modulus
    }
}
