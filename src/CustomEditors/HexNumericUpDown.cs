using System;
using System.Windows.Forms;

namespace EVLAZA.CustomEditors
{
    public class HexNumericUpDown : NumericUpDown
    {
        public HexNumericUpDown()
        {
            // Built-in hex display is off because UpdateEditText writes the 0x-prefixed text
            // itself.
            this.Hexadecimal = false;
            this.TextAlign = HorizontalAlignment.Left;
        }

        protected override void UpdateEditText()
        {
            // Format the text as a hexadecimal string
            this.Text = $"0x{(int)this.Value:X2}";
        }

        protected override void ValidateEditText()
        {
            // Parse user input (assumed to be in hexadecimal format)
            if (Int32.TryParse(
                Text.Replace("0x",""),
                System.Globalization.NumberStyles.HexNumber,
                System.Globalization.CultureInfo.InvariantCulture,
                out int hexValue))
            {
                // Validate hex within range
                Value = Math.Max(Minimum, Math.Min(Maximum, hexValue));
            }
            else
            {
                // Text that is not valid hex goes to the base handling.
                base.ValidateEditText();
            }
        }
    }
}
