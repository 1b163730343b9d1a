/*
 * Shows a small modal text-input dialog built in code and returns the typed text, or null when it
 * is cancelled or closed.
 */
using System.Windows.Forms;

namespace EVLAZA.HelperClasses
{
    public static class GeneralDialogs
    {
        public static string ShowInputDialog(string title, string prompt)
        {
            var promptForm = new Form()
            {
                Width = 300,
                Height = 150,
                Text = title
            };

            var promptLabel = new Label() { Left = 10, Top = 10, Text = prompt, Width = 250 };
            var inputBox = new TextBox() { Left = 10, Top = 35, Width = 260 };
            // The DialogResult set on each button becomes the form's result when it is clicked,
            // and ShowDialog returns that value.
            var okButton = new Button() { Text = "OK", Left = 160, Width = 50, Top = 65, DialogResult = DialogResult.OK };
            var cancelButton = new Button() { Text = "Cancel", Left = 220, Width = 50, Top = 65, DialogResult = DialogResult.Cancel };

            okButton.Click += (sender, e) => { promptForm.Close(); };
            cancelButton.Click += (sender, e) => { promptForm.Close(); };

            promptForm.Controls.Add(promptLabel);
            promptForm.Controls.Add(inputBox);
            promptForm.Controls.Add(okButton);
            promptForm.Controls.Add(cancelButton);

            // These let Enter confirm and Escape cancel without clicking.
            promptForm.AcceptButton = okButton;
            promptForm.CancelButton = cancelButton;

            // Any result other than OK, including closing the window from its title bar, yields
            // null rather than an empty string.
            return promptForm.ShowDialog() == DialogResult.OK ? inputBox.Text : null;
        }
    }
}
