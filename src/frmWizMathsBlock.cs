/*
 * Dialog for creating or editing a maths block from a typed expression and a list of named
 * variables. The expression text box and a visual editor drawn on the picture box mirror each
 * other: text edits load into the editor, graph edits write back to the text, and the shared
 * _isUpdating flag stops each handler from feeding the other in a loop. Typing "$" in the text box
 * opens a list of matching variable names that can be picked with the mouse, arrow keys, Enter or
 * Escape. Saving asks for a name, filters and de-duplicates it against the repository, then parses
 * the expression. A parse error leaves the dialog open, with an edited block restored to its
 * earlier values; success sets CreatedMathsBlock and DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EVLAZA.HelperClasses;

using EVLAZA.PDMObjects;
using EVLAZA.Core;
using System.Data;
using EVLAZA.UI.VisualElements;
using EVLAZA.UI.WizardsGeneral;
using System.Drawing;

namespace EVLAZA
{
    public partial class frmWizMathsBlock : Form
    {
        /// <summary>
        /// holds the created, or edited valid and unique mathsblock
        /// </summary>
        public objMathsBlock CreatedMathsBlock { get; private set; }
        /// <summary>
        /// Keys are the variable names shown in listVariables and offered by autocomplete; each
        /// value is the TriggerSource handed to the block on save. Keys use the default
        /// case-sensitive comparer, so "x" and "X" can both be added.
        /// </summary>
        private Dictionary<string, TriggerSource> createdVariables = new Dictionary<string, TriggerSource>();

        /// <summary>
        /// Set on each key release to the text between the last "$" and the cursor.
        /// </summary>
        string currentTypedVariable = "";
        /// <summary>
        /// Null means create mode; otherwise this block is changed in place on save.
        /// </summary>
        private objMathsBlock _existingMathsBlock;
        private VisualisorMathsEditor _visualEditor;
        /// <summary>
        /// Set while one side is pushing its content into the other, so the change event that push
        /// raises is ignored.
        /// </summary>
        private bool _isUpdating;

        public frmWizMathsBlock(objMathsBlock existingMathsBlock = null)
        {
            InitializeComponent();
            _existingMathsBlock = existingMathsBlock;

            // Setting the expression text here raises TextChanged, but _visualEditor is still
            // null, so only the Save button state is updated. ToDictionary builds a separate
            // dictionary, so added variables reach the block only on save.
            if (_existingMathsBlock != null)
            {
                // We are editing an existing object
                txtExpression.Text = _existingMathsBlock.Expression;
                createdVariables = _existingMathsBlock.VariableMappings.ToDictionary(kv => kv.Key, kv => kv.Value);

                // populate the list
                listVariables.Items.AddRange(createdVariables.Keys.ToArray());
                this.Text = "Edit Maths Block";
            }
            else
            {
                this.Text = "Create Maths Block";
            }

            // Overrides the designer's tiny size for the suggestion list.
            lstAutocomplete.Visible = false;
            lstAutocomplete.Width = 200;
            lstAutocomplete.Height = 100;
            lstAutocomplete.IntegralHeight = true;
            lstAutocomplete.ScrollAlwaysVisible = true;
            lstAutocomplete.SelectionMode = SelectionMode.One;
        }

        private void frmWizMathsBlock_Load(object sender, EventArgs e)
        {
            // The margins 12, 11 and 6 are the same values LayoutCanvas scales, so the canvas ends
            // just above this button row.
            WizardLayoutHelper.PlaceRightRow(this, CurrentAutoScaleDimensions, AutoScaleDimensions, 12, 11, 6,
                btnHelp,
                button1,
                btnSave,
                button2);

            LayoutCanvas();
            // Subscribed after the first layout, so every later resize reflows the canvas and
            // variable list.
            Resize += (s, args) => LayoutCanvas();

            var varList = createdVariables.Keys.ToList();
            if (picMathsEditor != null)
            {
                _visualEditor = new VisualisorMathsEditor(picMathsEditor, varList);
                _visualEditor.GraphChanged += VisualEditor_GraphChanged;

                if (!string.IsNullOrWhiteSpace(txtExpression.Text))
                {
                    // The flag keeps GraphChanged raised during this load from writing back into
                    // the text box; an expression the editor cannot read is ignored and the text
                    // stays as stored.
                    _isUpdating = true;
                    try { _visualEditor.LoadMathString(txtExpression.Text); }
                    catch { }
                    _isUpdating = false;
                }
            }
        }

        /// <summary>
        /// Fills the space right of the variable list down to the button row. At 96 DPI uiScale is
        /// 1 and buttons are 41 high, so bottomReserved is 11+41+6=58; with a 1069x569 client area,
        /// width is 1069-12-256=801 and height is 569-58-12=499, the designer size. Each side has a
        /// floor of 200 scaled pixels.
        /// </summary>
        private void LayoutCanvas()
        {
            float uiScale = DeviceDpi / 96f;
            int wizardRightMargin = (int)Math.Round(12 * uiScale);
            int wizardBottomMargin = (int)Math.Round(11 * uiScale);
            int wizardButtonVMargin = (int)Math.Round(6 * uiScale);

            int maxButtonH = 0;
            foreach (var ctrl in new Control[] { btnHelp, button1, btnSave, button2 })
                maxButtonH = Math.Max(maxButtonH, ctrl.Height);

            int bottomReserved = wizardBottomMargin + maxButtonH + wizardButtonVMargin;
            int availH = ClientSize.Height - bottomReserved;

            int desiredWidth = Math.Max((int)Math.Round(200 * uiScale), ClientSize.Width - wizardRightMargin - picMathsEditor.Left);
            int desiredHeight = Math.Max((int)Math.Round(200 * uiScale), availH - picMathsEditor.Top);
            // The variable list is then stretched to the canvas bottom, never below 50 scaled
            // pixels.
            picMathsEditor.Size = new Size(desiredWidth, desiredHeight);

            // Stretch the variable list down to align with the canvas bottom
            listVariables.Height = Math.Max((int)Math.Round(50 * uiScale), picMathsEditor.Bottom - listVariables.Top);
        }

        /// <summary>
        /// Copies the graph's expression into the text box; the flag stops the resulting
        /// TextChanged from reloading the editor while the user is editing the graph.
        /// </summary>
        private void VisualEditor_GraphChanged(object sender, EventArgs e)
        {
            if (_isUpdating) return;
            _isUpdating = true;
            try
            {
                string exp = _visualEditor.GetMathString();
                txtExpression.Text = exp;
            }
            finally
            {
                _isUpdating = false;
            }
        }

        // Keeps the save button and the visual editor in step with the expression text
        private void txtExpression_TextChanged(object sender, EventArgs e)
        {
            // Any non-empty text enables Save, even whitespace; the expression is only checked
            // when Save runs.
            if (string.IsNullOrEmpty(txtExpression.Text))
            {
                btnSave.Enabled = false;
            }
            else
            {
                btnSave.Enabled = true;
            }

            // Skipped while a sync is in progress and before Load has created the editor.
            if (_isUpdating || _visualEditor == null) return;
            _isUpdating = true;
            try
            {
                // Partly typed expressions often fail to load; the exception is ignored so typing
                // is never interrupted.
                _visualEditor.LoadMathString(txtExpression.Text);
            }
            catch { }
            finally
            {
                _isUpdating = false;
            }
        }

        /// <summary>
        /// Loops until a non-blank, unused name is entered. Cancel or an empty entry returns at
        /// once; "   " is not empty, trims to "", shows the empty-name warning and asks again.
        /// </summary>
        private void btnAddVariable_Click(object sender, EventArgs e)
        {
            string varName;
            bool nameExists;

            // Keep looping until the variable is unique and not empty
            do
            {
                string input = Microsoft.VisualBasic.Interaction.InputBox(
                    "Enter a new variable name:",
                    "Add Variable",
                    "",
                    Left + Width / 2,
                    Top + Height / 2);

                // If the user clicks Cancel, exit the method
                if (string.IsNullOrEmpty(input)) return;

                varName = input.Trim();
                nameExists = createdVariables.ContainsKey(varName);

                // Provide feedback on why it failed
                if (string.IsNullOrWhiteSpace(varName))
                {
                    MessageBox.Show("Variable name cannot be empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else if (nameExists)
                {
                    MessageBox.Show("Variable name must be unique.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            } while (string.IsNullOrWhiteSpace(varName) || nameExists);

            // Add new variable to the dictionary
            createdVariables[varName] = new TriggerSource();

            // Add variable to the variable list
            listVariables.Items.Add(varName);
            
            if (_visualEditor != null)
            {
                // The current text is reloaded after the variable list is refreshed, so the editor
                // can draw it with the new name; the flag prevents a write-back.
                string cur = txtExpression.Text;
                _isUpdating = true;
                try
                {
                    _visualEditor.RefreshVariables(createdVariables.Keys.ToList());
                    _visualEditor.LoadMathString(cur);
                }
                catch { }
                finally
                {
                    _isUpdating = false;
                }
            }
        }

        /// <summary>
        /// Both paths loop on the name prompt until the name is valid and unique; cancelling leaves
        /// the dialog open with nothing changed.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (_existingMathsBlock != null)
            {
                string nm = _existingMathsBlock.Name;
                while (true)
                {
                    // TopMost is dropped so the input box is not hidden behind this form, then set
                    // to true again.
                    this.TopMost = false;
                    string input = Microsoft.VisualBasic.Interaction.InputBox("Enter a name for the Maths Block:", "Set Maths Block Name", nm, Left + Width / 2, Top + Height / 2);
                    this.TopMost = true;
                    // If the user clicks Cancel, leave the dialog open without saving
                    if (string.IsNullOrEmpty(input)) return;
                    nm = input.Trim();
                    // Only letters, digits and spaces survive: " Sum_1! " trims to "Sum_1!" and
                    // filters to "Sum1". The duplicate check ignores case and excludes this block
                    // by reference, so keeping its own name passes.
                    nm = new string(nm.Where(c => char.IsLetterOrDigit(c) || c == ' ').ToArray()).Trim();
                    bool dup = PDMApplicationCoordinator.Instance.Repository.GetAll().Any(obj => obj != _existingMathsBlock && obj.Name.Equals(nm, StringComparison.OrdinalIgnoreCase));
                    bool valid = !string.IsNullOrWhiteSpace(nm);
                    if (!valid) MessageBox.Show("Invalid Name", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    else if (dup) MessageBox.Show("Duplicate Name", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    if (valid && !dup) break;
                }

                // The old state is captured before any change, because parsing runs on the block
                // itself after its fields are overwritten. The mappings are copied into a new
                // dictionary before ClearVariableMappings runs.
                string txt = txtExpression.Text;
                string oldName = _existingMathsBlock.Name;
                string oldExpression = _existingMathsBlock.Expression;
                string oldJson = _existingMathsBlock.ParsedExpressionJson;
                var oldMappings = new Dictionary<string, TriggerSource>(_existingMathsBlock.VariableMappings);
                _existingMathsBlock.Name = nm;
                _existingMathsBlock.Expression = txt;
                _existingMathsBlock.ClearVariableMappings();
                foreach (var kv in createdVariables) _existingMathsBlock.SetVariableMapping(kv.Key, kv.Value);
                _existingMathsBlock.ParsedExpressionJson = _existingMathsBlock.ParseExpression(txt);
                // Failure is detected only by the "Error:" prefix of the returned string.
                if (_existingMathsBlock.ParsedExpressionJson.StartsWith("Error:"))
                {
                    MessageBox.Show(_existingMathsBlock.ParsedExpressionJson, "Parsing Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Every field set above is put back, so a failed save leaves the block exactly
                    // as it was.
                    _existingMathsBlock.Name = oldName;
                    _existingMathsBlock.Expression = oldExpression;
                    _existingMathsBlock.ClearVariableMappings();
                    foreach (var kv in oldMappings) _existingMathsBlock.SetVariableMapping(kv.Key, kv.Value);
                    _existingMathsBlock.ParsedExpressionJson = oldJson;
                    return;
                }
                CreatedMathsBlock = _existingMathsBlock;
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                // Same prompt as the edit path, but the duplicate check has no exclusion, since
                // the new block is not yet in the repository.
                string name;
                while (true)
                {
                    this.TopMost = false;
                    string input = Microsoft.VisualBasic.Interaction.InputBox("Enter a name for the new Maths Block:", "Set Maths Block Name", "", Left + Width / 2, Top + Height / 2);
                    this.TopMost = true;
                    // If the user clicks Cancel, leave the dialog open without saving
                    if (string.IsNullOrEmpty(input)) return;
                    name = input.Trim();
                    name = new string(name.Where(c => char.IsLetterOrDigit(c) || c == ' ').ToArray()).Trim();
                    bool dup = PDMApplicationCoordinator.Instance.Repository.GetAll().Any(obj => obj.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                    bool valid = !string.IsNullOrWhiteSpace(name);
                    if (!valid) MessageBox.Show("Invalid Name", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    else if (dup) MessageBox.Show("Duplicate Name", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    if (valid && !dup) break;
                }

                string txt = txtExpression.Text;
                // The constructor fills ParsedExpressionJson, which is checked right after; the
                // block joins the system only once it parses.
                var newBlock = new objMathsBlock(PDMApplicationCoordinator.Instance.GetNewObjectVersion(), txt, createdVariables) { Name = name };
                if (newBlock.ParsedExpressionJson.StartsWith("Error:"))
                {
                    MessageBox.Show(newBlock.ParsedExpressionJson, "Parsing Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                PDMApplicationCoordinator.Instance.AddObjectToSystem(newBlock);
                CreatedMathsBlock = newBlock;
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        // Helper method to insert the selected variable into the text box
        private void InsertVariableFromAutocomplete(string variable)
        {
            // Replaces the text between the last "$" before the cursor and the cursor. For
            // "$a+$Te" with the cursor at 6, the "$" is at 3; choosing "Temp" gives "$a+$Temp"
            // with the cursor at 3+4+1=8, and text after the cursor is kept.
            int cursorPosition = txtExpression.SelectionStart;
            string currentText = txtExpression.Text;

            // Find the "$" symbol before the cursor position
            int dollarSignIndex = currentText.LastIndexOf('$', cursorPosition - 1);

            if (dollarSignIndex != -1)
            {
                // Replace the partially typed variable with the selected one
                txtExpression.Text = currentText.Substring(0, dollarSignIndex + 1) + variable + currentText.Substring(cursorPosition);
                txtExpression.SelectionStart = dollarSignIndex + variable.Length + 1;
            }

            lstAutocomplete.Visible = false;
            txtExpression.Focus();
        }


        /// <summary>
        /// Nothing is written here; the only changes made in the dialog are to createdVariables, so
        /// an edited block keeps its old values, and CreatedMathsBlock stays null.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Hides the list only when focus has gone to neither the text box nor the list itself.
        /// </summary>
        private void lstAutocomplete_Leave(object sender, EventArgs e)
        {
            // If the mouse clicked somewhere else, hide the list
            if (!txtExpression.Focused && !lstAutocomplete.Focused)
            {
                lstAutocomplete.Visible = false;
            }
        }

        /// <summary>
        /// Arrow keys in the text box move focus here, so Enter and Escape after that are handled
        /// by this method.
        /// </summary>
        private void lstAutocomplete_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && lstAutocomplete.SelectedItem != null)
            {
                InsertVariableFromAutocomplete(lstAutocomplete.SelectedItem.ToString());
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                lstAutocomplete.Visible = false;
                txtExpression.Focus();
                e.Handled = true;
            }
        }

        // When the user clicks an item in the suggestions list, insert it
        private void lstAutocomplete_Click(object sender, EventArgs e)
        {
            if (lstAutocomplete.SelectedItem != null)
            {
                InsertVariableFromAutocomplete(lstAutocomplete.SelectedItem.ToString());
            }
        }

        /// <summary>
        /// Recomputes suggestions on every key release. For "$X+$y" with the cursor at 5, the "$"
        /// is at 3 and the partial name is "y"; right after typing "$" it is empty and every
        /// variable matches. A cursor at 0 returns without changing the list.
        /// </summary>
        private void txtExpression_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                lstAutocomplete.Visible = false;
            }
            else
            {
                int cursorPosition = txtExpression.SelectionStart;
                string text = txtExpression.Text;

                if (cursorPosition == 0 || cursorPosition > text.Length) return;

                int dollarSignIndex = text.LastIndexOf('$', cursorPosition - 1);
                if (dollarSignIndex == -1)
                {
                    lstAutocomplete.Visible = false;
                    return;
                }

                string partialVariable = text.Substring(dollarSignIndex + 1, cursorPosition - dollarSignIndex - 1);
                currentTypedVariable = partialVariable;

                // Get matching variables from createdVariables dictionary
                List<string> matchingVariables = createdVariables
                    .Keys
                    .Where(v => v.StartsWith(partialVariable, StringComparison.OrdinalIgnoreCase))
                    .ToList();

                if (matchingVariables.Count > 0)
                {
                    // Populate ListBox with matching variables
                    lstAutocomplete.Items.Clear();
                    lstAutocomplete.Items.AddRange(matchingVariables.ToArray());

                    // Show ListBox near text input
                    Point pos = txtExpression.GetPositionFromCharIndex(dollarSignIndex);
                    // GetPositionFromCharIndex is relative to the text box, so its offset is added
                    // to form coordinates and the list sits 20 pixels below the "$".
                    lstAutocomplete.Location = new Point(txtExpression.Left + pos.X, txtExpression.Top + pos.Y + 20);

                    lstAutocomplete.Visible = true;
                    lstAutocomplete.BringToFront();
                }
                else
                {
                    lstAutocomplete.Visible = false;
                }
            }
        }

        /// <summary>
        /// Acts only while suggestions are showing. The arrows wrap, and with nothing selected
        /// (index -1) Down picks the first item and Up the last.
        /// </summary>
        private void txtExpression_KeyDown(object sender, KeyEventArgs e)
        {
            if (lstAutocomplete.Visible)
            {
                if (e.KeyCode == Keys.Down)
                {
                    if (lstAutocomplete.SelectedIndex < lstAutocomplete.Items.Count - 1)
                        lstAutocomplete.SelectedIndex++;
                    else
                        lstAutocomplete.SelectedIndex = 0; // Loop to the top

                    // Moving focus to the list routes the following keys to
                    // lstAutocomplete_KeyDown.
                    lstAutocomplete.Focus();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Up)
                {
                    if (lstAutocomplete.SelectedIndex > 0)
                        lstAutocomplete.SelectedIndex--;
                    else
                        lstAutocomplete.SelectedIndex = lstAutocomplete.Items.Count - 1; // Loop to the bottom

                    lstAutocomplete.Focus();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Enter && lstAutocomplete.SelectedItem != null)
                {
                    InsertVariableFromAutocomplete(lstAutocomplete.SelectedItem.ToString());
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    lstAutocomplete.Visible = false;
                    txtExpression.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Runs the current text and variables through the tester; nothing is saved.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            MathsExpressionTester.TestEvaluator(txtExpression.Text, createdVariables);
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            CHMLauncher.OpenHelpByID(this, 33);
        }

    }
}
