/*
 * Wraps file pickers and message boxes in an interface, so callers never create WinForms dialogs
 * themselves. The Show and question methods return the user's DialogResult, while the Display
 * methods return nothing.
 */
using System.Windows.Forms;

namespace EVLAZA.UI.Views.MessageBoxes
{
    public interface IMessageBoxDialog
    {
        /// <summary>
        /// The file dialogs return the chosen path as a string, and the overloads add a filter, a
        /// filter index and a starting path.
        /// </summary>
        string SaveFileDialog();
        string SaveFileDialog(string filter, int filterIndex);
        string SaveFileDialog(string path, string filter, int filterIndex);
        string OpenFileDialog();
        string OpenFileDialog(string filter, int filterIndex);
        DialogResult ShowMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon);
        /// <summary>
        /// Because cancelable defaults to false, a caller must pass true to get the cancelable form
        /// of the question.
        /// </summary>
        DialogResult ShowQuestion(string text, string title, bool cancelable = false);
        DialogResult ShowQuestionWithWarning(string text, string title, bool cancelable = false);
        DialogResult ShowQuestionWithStop(string text, string title, bool cancelable = false);
        DialogResult ShowError(string text, string title);
        DialogResult ShowInformation(string text, string title);
        void DisplayMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon);
        void DisplayQuestion(string text, string title);
        void DisplayError(string text, string title);
        void DisplayInformation(string text, string title);
    }
}
