/*
 * Builds a modal message form that shows either a caller-supplied control or a text label beside
 * an optional system icon, with an optional checkbox and a subset of the Ok, Yes, No and Cancel
 * buttons. Both content constructors chain to the title constructor, which runs the designer setup
 * and then hides the unused icon column, checkbox row and buttons. Only after that is the content
 * control placed in cell (1, 0). Each button click sets DialogResult and closes the form.
 * IsCheckBoxSelected keeps the checkbox state for the caller to read after ShowDialog returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EVLAZA.UI.Forms.MessageBoxes;

public partial class ControlMessageBox : Form
{
    /// <summary>
    /// Starts false and is flipped by the click handler wired in the constructor, once per click on
    /// the checkbox.
    /// </summary>
    public bool IsCheckBoxSelected { get; set; }

    public CheckBox CheckBox
    {
        get { return checkBox; }
        set { checkBox = value; }
    }

    public Control Content { get; set; }

    /// <summary>
    /// The chained constructor runs first, so a null content still builds the whole form before the
    /// ArgumentNullException is thrown.
    /// </summary>
    public ControlMessageBox(Control content, string title, MessageBoxButtons buttons, MessageBoxIcon icon, bool showCheckBox) : this(title, buttons, icon, showCheckBox)
    {
        if (content != null)
        {
            Content = content;
            tableLayoutPanelContent.Controls.Add(Content, 1, 0);
        }
        else
        {
            throw new ArgumentNullException("Content", "Content control cannot be null.");
        }
    }

    /// <summary>
    /// Wraps the text in an auto-sized Label that fills column 1 of the first row, next to the icon
    /// cell.
    /// </summary>
    public ControlMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon, bool showCheckBox) : this(title, buttons, icon, showCheckBox)
    {
        Content = new Label
        {
            Text = text,
            TextAlign = ContentAlignment.MiddleLeft,
            AutoSize = true,
            Dock = DockStyle.Fill,
            Margin = new Padding(5, 5, 5, 5),
            Padding = new Padding(3, 3, 3, 3)
        };
        tableLayoutPanelContent.Controls.Add(Content, 1, 0);
    }

    public ControlMessageBox(string title, MessageBoxButtons buttons, MessageBoxIcon icon, bool showCheckBox)
    {
        InitializeComponent();
        CheckBox.Click += (sender, e) => { IsCheckBoxSelected = !IsCheckBoxSelected; };
        Text = title;
        DialogResult = DialogResult.Cancel;

        Icon icon1 = GetSystemIcon(icon);
        if (icon1 != null)
        {
            labelImage.Text = string.Empty;
            labelImage.Width = icon1.Width;
            labelImage.Height = icon1.Height;
            labelImage.Image = icon1.ToBitmap();
            labelImage.ImageAlign = ContentAlignment.TopCenter;
        }
        else
        {
            // With no icon, the first column's absolute 56-pixel width drops to 0, so the content
            // starts at the left edge.
            tableLayoutPanelContent.ColumnStyles[0].Width = 0f;
        }

        if (!showCheckBox)
        {
            CheckBox.Visible = false;
            // Collapses the second row, where the checkbox spans both columns.
            tableLayoutPanelContent.RowStyles[1].Height = 0;
        }

        // The button panel flows right to left starting from Cancel, so the hidden buttons leave
        // the visible ones packed at the right. Button sets not matched here, such as
        // AbortRetryIgnore, keep all four buttons visible.
        if (buttons == MessageBoxButtons.OK)
        {
            buttonYes.Visible = false;
            buttonNo.Visible = false;
            buttonCancel.Visible = false;
        }
        else if (buttons == MessageBoxButtons.OKCancel)
        {
            buttonYes.Visible = false;
            buttonNo.Visible = false;
        }
        else if (buttons == MessageBoxButtons.YesNo)
        {
            buttonOk.Visible = false;
            buttonCancel.Visible = false;
        }
        else if (buttons == MessageBoxButtons.YesNoCancel)
        {
            buttonOk.Visible = false;
        }

        buttonOk.Click += (sender, e) => { OnButtonOk(); };
        buttonYes.Click += (sender, e) => { OnButtonYes(); };
        buttonNo.Click += (sender, e) => { OnButtonNo(); };
        buttonCancel.Click += (sender, e) => { OnButtonCancel(); };
    }

    /// <summary>
    /// Sets the value the caller's ShowDialog returns, then closes the form; the other three button
    /// methods follow the same pattern.
    /// </summary>
    public void OnButtonOk()
    {
        DialogResult = DialogResult.OK;
        CloseForm();
    }

    public void OnButtonYes()
    {
        DialogResult = DialogResult.Yes;
        CloseForm();
    }

    public void OnButtonNo()
    {
        DialogResult = DialogResult.No;
        CloseForm();
    }

    public void OnButtonCancel()
    {
        DialogResult = DialogResult.Cancel;
        CloseForm();
    }

    private void CloseForm()
    {
        // Runs Close on the thread that owns the form's handle when the call comes from another
        // thread, and runs it directly otherwise.
        MethodInvoker method = () => { Close(); };
        if (InvokeRequired)
            Invoke(method);
        else
            method();
    }

    /// <summary>
    /// MessageBoxIcon.Hand, Stop and Error share one enum value, as do Asterisk and Information,
    /// and Exclamation and Warning. The first matching check therefore decides: Hand gives
    /// SystemIcons.Error, Information gives SystemIcons.Asterisk and Warning gives
    /// SystemIcons.Exclamation. None and any value outside the enum give null, which collapses the
    /// icon column.
    /// </summary>
    public static Icon GetSystemIcon(MessageBoxIcon icon)
    {
        if (icon == MessageBoxIcon.Asterisk)
            return SystemIcons.Asterisk;
        if (icon == MessageBoxIcon.Error)
            return SystemIcons.Error;
        if (icon == MessageBoxIcon.Exclamation)
            return SystemIcons.Exclamation;
        if (icon == MessageBoxIcon.Hand)
            return SystemIcons.Hand;
        if (icon == MessageBoxIcon.Information)
            return SystemIcons.Information;
        if (icon == MessageBoxIcon.None)
            return null;
        if (icon == MessageBoxIcon.Question)
            return SystemIcons.Question;
        if (icon == MessageBoxIcon.Stop)
            return SystemIcons.Error;
        if (icon == MessageBoxIcon.Warning)
            return SystemIcons.Warning;

        return null;
    }

    private void ControlMessageBox_Load(object sender, EventArgs e)
    {
        // Gives keyboard focus to the content control when the form first loads.
        Content.Select();
    }
}
