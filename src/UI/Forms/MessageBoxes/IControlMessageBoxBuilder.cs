/*
 * Fluent builder for a message box that can host any WinForms control. Each setter returns the
 * builder so calls can be chained, and the chain ends by taking the ControlMessageBox or by
 * showing it for a result typed by T.
 */
using System.Windows.Forms;

namespace EVLAZA.UI.Forms.MessageBoxes
{
    public interface IControlMessageBoxBuilder<T>
    {
        IControlMessageBoxBuilder<T> SetText(string text);

        IControlMessageBoxBuilder<T> SetTitle(string title);

        IControlMessageBoxBuilder<T> SetContent(Control content);

        IControlMessageBoxBuilder<T> SetButtons(MessageBoxButtons buttons);

        IControlMessageBoxBuilder<T> SetIcon(MessageBoxIcon icon);

        IControlMessageBoxBuilder<T> SetShowCheckBox(bool showCheckBox);

        ControlMessageBox ControlMessageBox();

        ControlMessageBoxResult<T> ShowDialog();
    }
}
