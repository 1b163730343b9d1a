/*
 * Comparison operators, numbered implicitly from zero in the order listed.
 */
namespace EVLAZA.UI.VisualElements
{
    public enum ComparisonType
    {
        GT,
        LT,
        EQ,
        NEQ,
        GTE,
        LTE,
    }
}
