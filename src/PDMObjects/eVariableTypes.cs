/*
 * Variable kinds with explicit values: constant is zero, transfer function is one and linear is
 * two.
 */
namespace EVLAZA.PDMObjects
{
    public enum eVariableTypes
    {
        Constant = 0,
        TransferFunction = 1,
        Linear = 2
    }
}
