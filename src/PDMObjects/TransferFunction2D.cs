using EVLAZA.PDMObjects.Pins;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// Grid of outputs over two input axes, stored row by row with one row per Y entry.
    /// </summary>
    public class TransferFunction2D
    {
        public List<float> InputArrayX { get; set; }
        public List<float> InputArrayY { get; set; }
        public List<float> OutputArray { get; set; }
        public string InputUnitX { get; set; } = "Volts (V)";
        public string InputUnitY { get; set; } = "Volts (V)";
        public string OutputUnit { get; set; } = "Volts (V)";



        public int numberOfEntries = 16;

    
        public TransferFunction2D()
        {
            // Default constructor for deserialization
        }

        /// <summary>
        /// Builds evenly spaced axes from 0 to 5 and fills each output with X plus Y. For example,
        /// 16 entries give a step of 5/15, so the axes run 0, 0.333, 0.667 and on up to 5, and the
        /// largest output is 10.
        /// </summary>
        public TransferFunction2D(int numEntries, string InpUnit = "V Volts", string OutUnit = "V (Volts)")
        {
            // Initialize the lists with default values
            InputArrayX = new List<float>();
            InputArrayY = new List<float>();

            OutputArray = new List<float>();
            InputUnitX = InpUnit;
            InputUnitY = InpUnit;

            OutputUnit = OutUnit;

            numberOfEntries = numEntries;

            // Generate X and Y input values (e.g., steps from 0 to 5 with even distribution)
            for (int i = 0; i < numberOfEntries; i++)
            {
                // numEntries must be at least 2; a value of 1 divides by zero, which for floats
                // produces a non-finite axis value rather than an exception.
                float inputValue = (i) * (5.0f / (numberOfEntries - 1));
                inputValue = (float)Math.Round(inputValue, 3);
                InputArrayX.Add(inputValue);  // Initializing X axis
                InputArrayY.Add(inputValue);  // Initializing Y axis
            }

            // Generate OutputArray as a sum of X and Y input pairs
            for (int y = 0; y < numberOfEntries; y++)
            {
                for (int x = 0; x < numberOfEntries; x++)
                {
                    // OutputArray grows by numberOfEntries for each Y row
                    float outputValue = InputArrayX[x] + InputArrayY[y];  // Sum of X and Y
                    outputValue = (float)Math.Round(outputValue, 3);
                    OutputArray.Add(outputValue);
                }
            }
        }

      
        /// <summary>
        /// Throws when OutputArray is empty, because the first element is read before the loop.
        /// </summary>
        internal float GetMin()
        {// Initialize the minimum value with the first element
            float minValue = OutputArray[0];

            // Iterate through the list and find the minimum value
            for (int i = 1; i < OutputArray.Count; i++)
            {
                if (OutputArray[i] < minValue)
                {
                    minValue = OutputArray[i];
                }
            }

            return minValue;
        }

        internal float GetMax()
        {// Initialize the maximum value with the first element
            float maxValue = OutputArray[0];

            // Iterate through the list and find the maximum value
            for (int i = 1; i < OutputArray.Count; i++)
            {
                if (OutputArray[i] > maxValue)
                {
                    maxValue = OutputArray[i];
                }
            }

            return maxValue;
        }

        /// <summary>
        /// Replaces the outputs with numberOfEntries squared values; the axes are left as they are.
        /// The random offsets make each call produce a different map.
        /// </summary>
        public void FillWithNoiseMap(float scale = 0.1f, float amplitude = 50f)
        {
            Random rng = new Random();
            float offsetX = (float)rng.NextDouble() * 1000; // random offset for X
            float offsetY = (float)rng.NextDouble() * 1000; // random offset for Y

            OutputArray.Clear(); // regenerate fresh noise

            for (int y = 0; y < numberOfEntries; y++)
            {
                for (int x = 0; x < numberOfEntries; x++)
                {
                    float noiseValue = PerlinNoise(
                    x * scale + offsetX,
                    y * scale + offsetY
                ) * amplitude;

                    OutputArray.Add(noiseValue);
                }
            }
        }

        private float PerlinNoise(float x, float y)
        {
            // Approximated using Sine/Cos:
            // (This is not true Perlin, but visually "noise-like" enough for contour plotting.)
            return (float)(Math.Sin(x) * Math.Cos(y));
        }

        /// <summary>
        /// Row-major index: with 16 entries, x = 3 and y = 2 maps to element 35.
        /// </summary>
        internal float GetValue(int x, int y)
        {
            return OutputArray[x + (y * numberOfEntries)];
        }
    }
}
