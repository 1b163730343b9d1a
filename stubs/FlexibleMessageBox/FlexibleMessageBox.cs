// Stand-in for JR.Utils.GUI.Forms.FlexibleMessageBox (a resizable message box): hands each call on
// to the standard MessageBox.
using System.Windows.Forms;

namespace JR.Utils.GUI.Forms
{
    public static class FlexibleMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
