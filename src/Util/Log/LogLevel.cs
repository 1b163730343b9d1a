/*
 * Severity levels with distinct power-of-two values, so bitwise combinations of them never
 * collide.
 */
namespace EVLAZA.Util.Log;

public enum LogLevel
{
    Critical = 1,

    Error = 2,

    Warning = 4,

    Info = 8,

    Verbose = 16
}
