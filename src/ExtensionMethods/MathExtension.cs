using System;

namespace EVLAZA
{
    /// <summary>
    /// Math.Clamp as .NET Core has it, for net48 which lacks it. Declared in the root namespace so
    /// every EVLAZA file sees it without a using line.
    /// </summary>
    public static class MathExtension
    {
        extension(Math)
        {
            public static int Clamp(int value, int min, int max)
            {
                if (min > max)
                    throw new ArgumentException($"'{min}' cannot be greater than {max}.");
                if (value < min)
                    return min;
                else if (value > max)
                    return max;
                return value;
            }

            public static float Clamp(float value, float min, float max)
            {
                if (min > max)
                    throw new ArgumentException($"'{min}' cannot be greater than {max}.");
                if (value < min)
                    return min;
                else if (value > max)
                    return max;
                return value;
            }

            public static double Clamp(double value, double min, double max)
            {
                if (min > max)
                    throw new ArgumentException($"'{min}' cannot be greater than {max}.");
                if (value < min)
                    return min;
                else if (value > max)
                    return max;
                return value;
            }
        }
    }
}
