/*
 * Logic gate kinds, numbered implicitly from zero in the order listed.
 */
namespace EVLAZA.UI.VisualElements
{
    public enum GateType
    {
        AND,
        OR,
        XOR,
        NOT,
        NAND,
        NOR,
    }
}
