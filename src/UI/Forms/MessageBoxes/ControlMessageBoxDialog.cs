/*
 * Offers blocking and non-blocking message boxes, in both the standard and the FlexibleMessageBox
 * style, plus save and open file dialogs, all routed through the single Control given at
 * construction. The Show methods run the box through InvokeIfRequired and return the choice the
 * lambda captured. The Display methods hand the box to InvokeAsync and return nothing. The
 * convenience methods only fix the buttons and icon and then forward to the general method of
 * their group.
 */
using JR.Utils.GUI.Forms;

using EVLAZA.ExtensionMethods.UI;
using EVLAZA.UI.Views.MessageBoxes;

using System;
using System.Windows.Forms;

namespace EVLAZA.UI.Forms.MessageBoxes;

public class ControlMessageBoxDialog(Control control) : IExtendedMessageBoxDialog
{
    /// <summary>
    /// A null control throws at construction, so every later call can rely on Control being set.
    /// </summary>
    private Control Control { get; set; } = control ?? throw new ArgumentNullException("Control is null");

    public DialogResult ShowMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        // Starts as No and is overwritten by the lambda through this captured local once the box
        // has been shown.
        DialogResult result = DialogResult.No;
        Control.InvokeIfRequired(() => { result = MessageBox.Show(text, title, buttons, icon); });
        return result;
    }

    public DialogResult ShowQuestion(string text, string title, bool cancelable = false)
    {
        // Setting cancelable adds a Cancel button to Yes and No; the warning and stop variants
        // below work the same way.
        return ShowMessageBox(text, title, cancelable ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo, MessageBoxIcon.Question);
    }

    public DialogResult ShowQuestionWithWarning(string text, string title, bool cancelable = false)
    {
        return ShowMessageBox(text, title, cancelable ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
    }

    public DialogResult ShowQuestionWithStop(string text, string title, bool cancelable = false)
    {
        return ShowMessageBox(text, title, cancelable ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo, MessageBoxIcon.Stop);
    }

    public DialogResult ShowError(string text, string title)
    {
        return ShowMessageBox(text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public DialogResult ShowInformation(string text, string title)
    {
        return ShowMessageBox(text, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public void DisplayMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        // The box's result is discarded, so callers get no choice back from any Display method.
        Control.InvokeAsync(() => { MessageBox.Show(text, title, buttons, icon); });
    }

    public void DisplayQuestion(string text, string title)
    {
        DisplayMessageBox(text, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
    }

    public void DisplayError(string text, string title)
    {
        DisplayMessageBox(text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public void DisplayInformation(string text, string title)
    {
        DisplayMessageBox(text, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public DialogResult FlexibleBoxShowMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        DialogResult result = DialogResult.No;
        // Follows the same pattern as ShowMessageBox, but uses FlexibleMessageBox.Show.
        Control.InvokeIfRequired(() => { result = FlexibleMessageBox.Show(text, title, buttons, icon); });
        return result;
    }

    public DialogResult FlexibleBoxShowInformation(string text, string title)
    {
        return FlexibleBoxShowMessageBox(text, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public DialogResult FlexibleBoxShowWarning(string text, string title)
    {
        return FlexibleBoxShowMessageBox(text, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    public void FlexibleBoxDisplayMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        Control.InvokeAsync(() => { FlexibleMessageBox.Show(text, title, buttons, icon); });
    }

    public void FlexibleBoxDisplayInformation(string text, string title)
    {
        FlexibleBoxDisplayMessageBox(text, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public void FlexibleBoxDisplayWarning(string text, string title)
    {
        FlexibleBoxDisplayMessageBox(text, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    public string SaveFileDialog()
    {
        // Passes an empty filter and index 0, and the next overload adds an empty path, so no
        // initial directory is set.
        return SaveFileDialog("", 0);
    }

    public string SaveFileDialog(string filter, int filterIndex)
    {
        return SaveFileDialog(string.Empty, filter, filterIndex);
    }

    public string SaveFileDialog(string path, string filter, int filterIndex)
    {
        // Stays null when the user cancels, so a null return means no file was chosen.
        string filePath = null;

        Control.InvokeIfRequired(() =>
        {
            // RestoreDirectory puts the process's current directory back after the dialog closes.
            SaveFileDialog sfd = new SaveFileDialog
            {
                Filter = filter,
                FilterIndex = filterIndex,
                RestoreDirectory = true
            };

            // An empty path leaves the dialog's own starting folder in place.
            if (!string.IsNullOrEmpty(path))
            {
                sfd.InitialDirectory = path;
            }

            if (sfd.ShowDialog() == DialogResult.OK)
            {
                filePath = sfd.FileName;
            }
        });

        return filePath;
    }

    public string OpenFileDialog()
    {
        return OpenFileDialog("", 0);
    }

    public string OpenFileDialog(string filter, int filterIndex)
    {
        string filePath = null;

        Control.InvokeIfRequired(() =>
        {
            // Unlike the save dialog, this sets neither an initial directory nor RestoreDirectory;
            // it also returns null on cancel.
            OpenFileDialog ofd = new OpenFileDialog
            {
                Filter = filter,
                FilterIndex = filterIndex
            };

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                filePath = ofd.FileName;
            }
        });

        return filePath;
    }
}
