/*
 * Fluent builder for a text-input dialog, where ShowDialog ends the chain with a string-typed
 * result.
 */
using System.Windows.Forms;

namespace EVLAZA.UI.Forms.MessageBoxes;

public interface IInputBoxBuilder
{
    IInputBoxBuilder SetText(string text);

    IInputBoxBuilder SetTitle(string caption);

    IInputBoxBuilder SetInput(string content);

    ControlMessageBoxResult<string> ShowDialog();
}
