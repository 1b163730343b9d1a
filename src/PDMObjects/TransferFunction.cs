/*
 * Holds a lookup table of paired input and output floats with unit labels, and raises
 * PropertyChanged when any part changes so data bindings refresh. A table comes from the default
 * ramp built by the sized constructor, from DeepClone, or from Deserialize, which grows both lists
 * one entry at a time through SetInputAt and SetOutputAt. Serialize writes the layout Deserialize
 * reads: an Int32 count, that many input floats, that many output floats, then each unit as a
 * length byte followed by ASCII bytes. NumberOfEntries is kept apart from the list counts, and
 * Serialize relies on it to index both lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel; // Required for INotifyPropertyChanged
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
using static EVLAZA.PDMObjects.PDMobjBaseClass;

namespace EVLAZA.PDMObjects
{
    [TypeConverter(typeof(TransferFunctionConverter))]
    public class TransferFunction : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string? propName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        // --- Wrapped Fields for Data Binding ---
        private List<float> _inputArray = new List<float>();
        public List<float> InputArray
        {
            get => _inputArray;
            // The list setters compare references, so changing the current list in place raises
            // nothing; SetInputAt and SetOutputAt raise the notification themselves for that case.
            set { if (_inputArray != value) { _inputArray = value; OnPropertyChanged(nameof(InputArray)); } }
        }

        private List<float> _outputArray = new List<float>();
        public List<float> OutputArray
        {
            get => _outputArray;
            set { if (_outputArray != value) { _outputArray = value; OnPropertyChanged(nameof(OutputArray)); } }
        }

        private string _inputUnit = "Volts (V)";
        public string InputUnit
        {
            get => _inputUnit;
            set { if (_inputUnit != value) { _inputUnit = value; OnPropertyChanged(nameof(InputUnit)); } }
        }

        private string _outputUnit = "Volts (V)";
        public string OutputUnit
        {
            get => _outputUnit;
            set { if (_outputUnit != value) { _outputUnit = value; OnPropertyChanged(nameof(OutputUnit)); } }
        }

        /// <summary>
        /// The parameterless constructor keeps this default of 16 while leaving both lists empty,
        /// so the count and the lists can disagree until they are filled.
        /// </summary>
        private int _numberOfEntries = 16;
        public int NumberOfEntries
        {
            get => _numberOfEntries;
            set { if (_numberOfEntries != value) { _numberOfEntries = value; OnPropertyChanged(nameof(NumberOfEntries)); } }
        }

        public TransferFunction() { }

        /// <summary>
        /// Builds a linear ramp from 0 to 5 on the input side and from 0 to 100 on the output side,
        /// rounded to three decimals. With 16 entries the input step is 5/15, so entry 1 is 0.333
        /// and entry 15 is 5, and the output step is 100/15, so entry 1 is 6.667.
        /// </summary>
        public TransferFunction(int numEntries, string inpUnit = "V Volts", string outUnit = "V (Volts)")
        {
            InputArray = new List<float>();
            OutputArray = new List<float>();
            InputUnit = inpUnit;
            OutputUnit = outUnit;
            NumberOfEntries = numEntries;

            for (int i = 0; i < NumberOfEntries; i++)
            {
                float inputVal = (float)Math.Round((i * (5.0f / (NumberOfEntries - 1))), 3);
                float outputVal = (float)Math.Round((i * (100f / (NumberOfEntries - 1))), 3);

                InputArray.Add(inputVal);
                OutputArray.Add(outputVal);
            }
        }

        // Deep Copy implementation
        public TransferFunction DeepClone()
        {
            // The ramp built here is replaced by the copied lists below, so the clone owns
            // separate lists and later edits to either table do not show in the other.
            var clone = new TransferFunction(this.InputArray.Count, this.InputUnit, this.OutputUnit);

            // Re-assign to trigger notifications in the clone as well
            clone.InputArray = new List<float>(this.InputArray);
            clone.OutputArray = new List<float>(this.OutputArray);
            return clone;
        }

        /// <summary>
        /// Pads with zeros up to index + 1 before writing, so setting index 4 on a two-entry list
        /// leaves entries 2 and 3 at 0. NumberOfEntries is not changed here.
        /// </summary>
        public void SetInputAt(int index, float value)
        {
            EnsureSize(InputArray, index + 1);
            InputArray[index] = value;
            OnPropertyChanged(nameof(InputArray));
        }

        public void SetOutputAt(int index, float value)
        {
            EnsureSize(OutputArray, index + 1);
            OutputArray[index] = value;
            OnPropertyChanged(nameof(OutputArray));
        }

        /// <summary>
        /// Raises two notifications: one with an empty name, which binding treats as all properties
        /// changed, and one with the class name.
        /// </summary>
        public void NotifyChanged()
        {
            OnPropertyChanged(string.Empty);       // Across-the-board refresh
            OnPropertyChanged(nameof(TransferFunction)); // Global class refresh
        }

        public static TransferFunction Deserialize(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            if (count < 0)
                throw new InvalidDataException($"Invalid transfer function entry count: {count}");

            // Entries are added as they are read, so memory only grows with data actually present.
            var tf = new TransferFunction();
            tf.NumberOfEntries = count;

            // All inputs come before all outputs in the stream, so the two loops must stay
            // separate and in this order.
            for (int i = 0; i < count; i++) tf.SetInputAt(i, reader.ReadSingle());
            for (int i = 0; i < count; i++) tf.SetOutputAt(i, reader.ReadSingle());

            byte inpLen = reader.ReadByte();
            // A zero length byte gives an empty string, so a unit written as null reads back
            // empty.
            tf.InputUnit = inpLen > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(inpLen)) : string.Empty;

            byte outLen = reader.ReadByte();
            tf.OutputUnit = outLen > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(outLen)) : string.Empty;

            return tf;
        }

        public void Serialize(BinaryWriter writer)
        {
            // NumberOfEntries sets how many values are written, so it must not exceed the count of
            // either list.
            writer.Write(NumberOfEntries);
            for (int i = 0; i < NumberOfEntries; i++) writer.Write(InputArray[i]);
            for (int i = 0; i < NumberOfEntries; i++) writer.Write(OutputArray[i]);

            // Encoding.ASCII gives one byte per character, so the character count equals the
            // number of bytes that follow.
            byte inpLen = (byte)(InputUnit?.Length ?? 0);
            writer.Write(inpLen);
            if (inpLen > 0) writer.Write(Encoding.ASCII.GetBytes(InputUnit!));

            byte outLen = (byte)(OutputUnit?.Length ?? 0);
            writer.Write(outLen);
            if (outLen > 0) writer.Write(Encoding.ASCII.GetBytes(OutputUnit!));
        }

        private void EnsureSize(List<float> list, int size)
        {
            while (list.Count < size) list.Add(0f);
        }

        /// <summary>
        /// Scans OutputArray only, and the list must be non-empty. For outputs [3, -1, 7], GetMin
        /// returns -1 and GetMax returns 7.
        /// </summary>
        internal float GetMin()
        {
            float minVal = OutputArray[0];
            for (int i = 1; i < OutputArray.Count; i++)
            {
                if (OutputArray[i] < minVal)
                    minVal = OutputArray[i];
            }
            return minVal;
        }

        internal float GetMax()
        {
            float maxVal = OutputArray[0];
            for (int i = 1; i < OutputArray.Count; i++)
            {
                if (OutputArray[i] > maxVal)
                    maxVal = OutputArray[i];
            }
            return maxVal;
        }

    }
}
