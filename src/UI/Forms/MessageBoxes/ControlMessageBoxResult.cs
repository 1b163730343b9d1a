/*
 * Holds what a shown message box produced: the button result, the checkbox state and a typed
 * value. All three are set once through the constructor.
 */
using System.Windows.Forms;

namespace EVLAZA.UI.Forms.MessageBoxes;

public class ControlMessageBoxResult<T>
{
    public DialogResult DialogResult { get; private set; }
    public bool IsCheckBoxSelected { get; private set; }
    public T Result { get; private set; }

    public ControlMessageBoxResult(DialogResult dialogResult, bool isCheckBoxSelected, T result)
    {
        DialogResult = dialogResult;
        IsCheckBoxSelected = isCheckBoxSelected;
        Result = result;
    }
}
