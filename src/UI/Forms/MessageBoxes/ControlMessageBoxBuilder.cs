/*
 * Collects message-box settings through chained setters, each returning the builder. It then turns
 * them into a ControlMessageBox and can either only build it or also show it modally and pack the
 * outcome into a ControlMessageBoxResult.
 */
using System.Windows.Forms;

namespace EVLAZA.UI.Forms.MessageBoxes;

public class ControlMessageBoxBuilder<T> : IControlMessageBoxBuilder<T>
{
    private string Text { get; set; }
    private string Title { get; set; }
    private Control Content { get; set; }
    private MessageBoxButtons Buttons { get; set; }
    private MessageBoxIcon Icon { get; set; }
    private bool ShowCheckBox { get; set; }

    /// <summary>
    /// Defaults are empty text and title, an Ok button only and no icon. Content stays null and
    /// ShowCheckBox stays false until they are set.
    /// </summary>
    public ControlMessageBoxBuilder()
    {
        Text = "";
        Title = "";
        Buttons = MessageBoxButtons.OK;
        Icon = MessageBoxIcon.None;
    }

    public IControlMessageBoxBuilder<T> SetTitle(string title)
    {
        Title = title;
        return this;
    }

    public IControlMessageBoxBuilder<T> SetButtons(MessageBoxButtons buttons)
    {
        Buttons = buttons;
        return this;
    }

    public IControlMessageBoxBuilder<T> SetContent(Control content)
    {
        Content = content;
        return this;
    }

    public IControlMessageBoxBuilder<T> SetIcon(MessageBoxIcon icon)
    {
        Icon = icon;
        return this;
    }

    public IControlMessageBoxBuilder<T> SetShowCheckBox(bool showCheckBox)
    {
        ShowCheckBox = showCheckBox;
        return this;
    }

    public IControlMessageBoxBuilder<T> SetText(string text)
    {
        Text = text;
        return this;
    }

    public virtual ControlMessageBox ControlMessageBox()
    {
        // A set Content wins over Text, so Text is used only while Content is null.
        return Content != null ? new ControlMessageBox(Content, Title, Buttons, Icon, ShowCheckBox) : new ControlMessageBox(Text, Title, Buttons, Icon, ShowCheckBox);
    }

    public virtual ControlMessageBoxResult<T> ShowDialog()
    {
        ControlMessageBox messageBox = ControlMessageBox();
        // The checkbox state is read after ShowDialog returns. Result is always default(T) here,
        // and derived classes can override this virtual method to supply a value.
        return new ControlMessageBoxResult<T>(messageBox.ShowDialog(), messageBox.IsCheckBoxSelected, default);
    }
}
