/*
 * Shows a small modal dialog that asks for one line of text and returns it trimmed. Show builds a
 * PromptForm, runs it modally (owned by owner when one is given) and reads InputText only when the
 * result is OK. The OK path runs the optional validator first. A non-blank error string keeps the
 * dialog open and displays the message; null or blank accepts the input.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EVLAZA.HelperClasses
{
    public static class TextPromptDialog
    {
        public static bool Show(IWin32Window owner, string title, string prompt, out string value, string initialValue = "",
            Func<string, string> validator = null, bool password = false)
        {
            using var form = new PromptForm(title, prompt, initialValue, validator, password);
            var result = owner != null ? form.ShowDialog(owner) : form.ShowDialog();

            if (result == DialogResult.OK)
            {
                // InputText trims the text, so the value returned is the same text that was passed
                // to the validator.
                value = form.InputText;
                return true;
            }

            // On Cancel or close, value is set to an empty string, since the out parameter must be
            // assigned on every path.
            value = string.Empty;
            return false;
        }

        private sealed class PromptForm : Form
        {
            private readonly Label lblPrompt;
            private readonly TextBox txtInput;
            private readonly Label lblError;
            private readonly Button btnOk;
            private readonly Button btnCancel;
            /// <summary>
            /// Optional. It receives the trimmed input and returns an error message, or null or
            /// blank to accept it.
            /// </summary>
            private readonly Func<string, string> validator;

            public string InputText => txtInput.Text.Trim();

            public PromptForm(string title, string prompt, string initialValue, Func<string, string> validator, bool password)
            {
                this.validator = validator;
                Text = title;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                StartPosition = FormStartPosition.CenterParent;
                MinimizeBox = false;
                MaximizeBox = false;
                ShowInTaskbar = false;
                // The controls below use absolute positions sized to this fixed client area. The
                // fields run from 12 to 12+390 = 402, and the Cancel button ends at 327+75 = 402.
                ClientSize = new Size(420, 165);
                Font = SystemFonts.MessageBoxFont;

                lblPrompt = new Label
                {
                    Left = 12,
                    Top = 12,
                    Width = 390,
                    Height = 36,
                    Text = prompt
                };

                txtInput = new TextBox
                {
                    Left = 12,
                    Top = 52,
                    Width = 390,
                    Text = initialValue ?? string.Empty,
                    UseSystemPasswordChar = password
                };

                lblError = new Label
                {
                    Left = 12,
                    Top = 80,
                    Width = 390,
                    Height = 30,
                    ForeColor = Color.Firebrick,
                    Text = string.Empty
                };

                // DialogResult None keeps a click on OK, or Enter through AcceptButton, from
                // closing the form by itself, so BtnOk_Click can refuse invalid input.
                btnOk = new Button
                {
                    Text = "OK",
                    Left = 246,
                    Top = 122,
                    Width = 75,
                    DialogResult = DialogResult.None
                };
                btnOk.Click += BtnOk_Click;

                btnCancel = new Button
                {
                    Text = "Cancel",
                    Left = 327,
                    Top = 122,
                    Width = 75,
                    DialogResult = DialogResult.Cancel
                };

                txtInput.KeyDown += TxtInput_KeyDown;

                Controls.Add(lblPrompt);
                Controls.Add(txtInput);
                Controls.Add(lblError);
                Controls.Add(btnOk);
                Controls.Add(btnCancel);

                AcceptButton = btnOk;
                // CancelButton maps Escape to btnCancel, whose DialogResult of Cancel closes the
                // form with no validation.
                CancelButton = btnCancel;
            }

            private void TxtInput_KeyDown(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter)
                {
                    // Suppressing the key press stops the text box from also handling Enter; the
                    // same validation path as the OK button then runs.
                    e.SuppressKeyPress = true;
                    BtnOk_Click(sender, EventArgs.Empty);
                }
            }

            private void BtnOk_Click(object sender, EventArgs e)
            {
                string candidate = txtInput.Text.Trim();
                if (validator != null)
                {
                    string error = validator(candidate);
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        // The error stays shown and the input is selected so the user can retype.
                        // DialogResult stays None, so the form remains open.
                        lblError.Text = error;
                        txtInput.Focus();
                        txtInput.SelectAll();
                        return;
                    }
                }

                // Show checks for this OK result after ShowDialog returns.
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
