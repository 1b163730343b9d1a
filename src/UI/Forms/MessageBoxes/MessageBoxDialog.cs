using EVLAZA.UI.Dispatcher;

using System;
using System.Windows.Forms;

namespace EVLAZA.UI.Forms.MessageBoxes;

/// <summary>
/// Message boxes shown on the UI thread through a TaskDispatcher, so a view's controller may call
/// them from any thread. Each Show* waits for the user and returns the button pressed.
/// </summary>
public class MessageBoxDialog(TaskDispatcher taskDispatcher)
{
    private TaskDispatcher TaskDispatcher { get; set; } = taskDispatcher ?? throw new ArgumentNullException("TaskDispatcher is null");

    private DialogResult ShowMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        return TaskDispatcher.ExecuteAction(() => MessageBox.Show(text, title, buttons, icon));
    }

    public DialogResult ShowQuestion(string text, string title, bool cancelable = false)
    {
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
}
