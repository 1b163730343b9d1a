/*
 * KeyPress handlers that block unwanted characters in text boxes by setting Handled. Control
 * characters such as Backspace pass every handler.
 */
using System.Windows.Forms;

namespace EVLAZA.UI.Helpers;

public static class TextBoxInputValidator
{
    public static void IntegerOnly_KeyPress(object sender, KeyPressEventArgs e)
    {
        if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '-')
            e.Handled = true;
        // A minus is kept only when the caret is at position 0 and the text holds no minus yet.
        // For example, with the caret at 0 in "12", the key gives "-12".
        if (sender is TextBox textBox && e.KeyChar == '-')
            if (textBox.SelectionStart != 0 || textBox.Text.Contains("-"))
                e.Handled = true;
    }

    public static void FloatOnly_KeyPress(object sender, KeyPressEventArgs e)
    {
        if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '.' && e.KeyChar != '-')
            e.Handled = true;
        if (sender is TextBox textBox)
        {
            // Allows at most one decimal point; the minus rule below matches the integer handler.
            if (e.KeyChar == '.' && textBox.Text.Contains("."))
                e.Handled = true;
            if (e.KeyChar == '-')
                if (textBox.SelectionStart != 0 || textBox.Text.Contains("-"))
                    e.Handled = true;
        }
    }

    public static void AlphanumericOnly_KeyPress(object sender, KeyPressEventArgs e)
    {
        if (!char.IsControl(e.KeyChar) && !char.IsLetterOrDigit(e.KeyChar))
            e.Handled = true;
    }

    public static void HexadecimalOnly_KeyPress(object sender, KeyPressEventArgs e)
    {
        // Allows digits and the letters A to F in either case.
        if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            if (e.KeyChar < 'A' || e.KeyChar > 'F')
                if (e.KeyChar < 'a' || e.KeyChar > 'f')
                    e.Handled = true;
    }
}
