/*
 * Extends the message-box dialog contract with FlexibleBox variants of the base calls. The Show
 * methods return the user's DialogResult, while the Display methods return nothing.
 */
using System.Windows.Forms;

namespace EVLAZA.UI.Views.MessageBoxes
{
    public interface IExtendedMessageBoxDialog : IMessageBoxDialog
    {
        DialogResult FlexibleBoxShowMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon);
        DialogResult FlexibleBoxShowInformation(string text, string title);
        DialogResult FlexibleBoxShowWarning(string text, string title);
        void FlexibleBoxDisplayMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon);
        void FlexibleBoxDisplayInformation(string text, string title);
        void FlexibleBoxDisplayWarning(string text, string title);
    }
}
