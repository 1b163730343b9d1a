using EVLAZA.Core;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.UI.VisualElements;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace EVLAZA
{
	public partial class frmWizLogicBlock : Form
	{
		/// <summary>
		/// This stays null unless Save succeeds.
		/// </summary>
		public PDMObjects.objLogicBlock CreatedLogicBlock { get; private set; }

		private Dictionary<string, PDMObjects.TriggerSource> createdVariables = new Dictionary<string, PDMObjects.TriggerSource>();

		private string currentTypedVariable = "";

		private PDMObjects.objLogicBlock _existingLogicBlock;
		private VisualisorLogicEditor _visualEditor;
		private bool _isUpdating = false;

		public frmWizLogicBlock(PDMObjects.objLogicBlock existingLogicBlock = null)
		{
			InitializeComponent();

			_existingLogicBlock = existingLogicBlock;

			if (_existingLogicBlock != null)
			{
				txtExpression.Text = _existingLogicBlock.Expression;
				// A separate dictionary, so added variables reach the block's mappings only when
				// Save succeeds.
				createdVariables = _existingLogicBlock.VariableMappings.ToDictionary(kv => kv.Key, kv => kv.Value);
				listVariables.Items.AddRange(createdVariables.Keys.ToArray());
				this.Text = "Edit Logic Block";

				AppLogger.LogInformation(
					$"LogicBlock wizard opened for edit: '{_existingLogicBlock.Name}' " +
					$"Expression='{_existingLogicBlock.Expression}' Vars=[{string.Join(",", createdVariables.Keys)}]");
			}
			else
			{
				this.Text = "Create Logic Block";
			}

			lstAutocomplete.Visible = false;
			lstAutocomplete.Width = 200;
			lstAutocomplete.Height = 100;
			lstAutocomplete.IntegralHeight = true;
			lstAutocomplete.ScrollAlwaysVisible = true;
			lstAutocomplete.SelectionMode = SelectionMode.One;
		}

		private void frmVDLogicBlockWizard_Load(object sender, EventArgs e)
		{
			// LayoutCanvas uses the same 12, 11 and 6, so change them together.
			UI.WizardsGeneral.WizardLayoutHelper.PlaceRightRow(this, CurrentAutoScaleDimensions, AutoScaleDimensions, 12, 11, 6, btnHelp, btnEvaulateLogicalExpression, btnSave, button2);
			LayoutCanvas();

			Resize += (s, args) => LayoutCanvas();

			var vars = createdVariables.Keys.ToList();
			if (picLogicEditor != null)
			{
				_visualEditor = new VisualisorLogicEditor(picLogicEditor, vars);
				_visualEditor.GraphChanged += VisualEditor_GraphChanged;

				if (!string.IsNullOrWhiteSpace(txtExpression.Text))
				{
					_isUpdating = true;
					// Parse errors in a stored expression are swallowed so the dialog still opens;
					// the guard keeps the first load from rewriting the text.
					try { _visualEditor.LoadLogicString(txtExpression.Text); } catch { }
					_isUpdating = false;
				}
			}
		}

		/// <summary>
		/// Sizes the visual logic editor to fill the remaining dialog space above the bottom button row and
		/// stretches the variable list down to the bottom edge of the editor.
		/// </summary>
		private void LayoutCanvas()
		{
			float k = DeviceDpi / 96f;
			int margin = (int)Math.Round(12 * k);
			int bottomRowHeight = 0;
			foreach (var c in new Control[] { btnHelp, btnEvaulateLogicalExpression, btnSave, button2 })
				bottomRowHeight = Math.Max(bottomRowHeight, c.Height);
			// The space kept under the editor is the bottom margin, the tallest button and a gap.
			// At 96 DPI with a 569 px client and 41 px buttons: 569 - 11 - 41 - 6 = 511, which is
			// the editor's designed bottom (12 + 499).
			int bottomRowTop = ClientSize.Height - (int)Math.Round(11 * k) - bottomRowHeight - (int)Math.Round(6 * k);

			// Neither the editor nor the variable list shrinks below a DPI-scaled floor, even when
			// the dialog is very short.
			int newWidth = Math.Max((int)Math.Round(200 * k), ClientSize.Width - margin - picLogicEditor.Left);
			int newHeight = Math.Max((int)Math.Round(200 * k), bottomRowTop - picLogicEditor.Top);
			picLogicEditor.Size = new System.Drawing.Size(newWidth, newHeight);
			listVariables.Height = Math.Max((int)Math.Round(50 * k), picLogicEditor.Bottom - listVariables.Top);
		}

		private void VisualEditor_GraphChanged(object? sender, EventArgs e)
		{
			// The graph and the text box each rewrite the other, and _isUpdating breaks the loop:
			// the graph sets the text, which would reload the graph, which would raise
			// GraphChanged again.
			if (_isUpdating) return;
			_isUpdating = true;
			try
			{
				var newExp = _visualEditor.GetLogicString();
				if (txtExpression.Text != newExp)
					AppLogger.LogInformation($"LogicBlock expression rewritten from graph: '{txtExpression.Text}' -> '{newExp}'");
				// This raises TextChanged, which then only updates the Save button because
				// _isUpdating is still set.
				txtExpression.Text = newExp;
			}
			finally
			{
				_isUpdating = false;
			}
		}

		private void txtExpression_TextChanged(object sender, EventArgs e)
		{
			// Save tracks the text before the guard, so it stays right even when the text was
			// rewritten from the graph.
			btnSave.Enabled = !string.IsNullOrEmpty(txtExpression.Text);

			if (_isUpdating) return;
			if (_visualEditor == null) return;

			_isUpdating = true;
			try
			{
				_visualEditor.LoadLogicString(txtExpression.Text);
			}
			catch
			{
				// Ignore parse errors while the user is typing
			}
			finally
			{
				_isUpdating = false;
			}
		}

		private void btnAddVariable_Click(object sender, EventArgs e)
		{
			string variableName;
			bool isDuplicate;

			// Loop until the variable name is unique and valid
			do
			{
				// Prompt for variable name
				string? variableNameInput = Interaction.InputBox("Enter a new variable name:", "Add Variable", "", Left + Width / 2, Top + Height / 2);

				// Handle if the user cancels the input box
				if (string.IsNullOrEmpty(variableNameInput)) return;

				variableName = variableNameInput.Trim();

				// Validate that the name is unique and not empty
				isDuplicate = createdVariables.ContainsKey(variableName);

				if (string.IsNullOrWhiteSpace(variableName))
				{
					MessageBox.Show("Variable name cannot be empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else if (isDuplicate)
				{
					MessageBox.Show("Variable name must be unique.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			} while (string.IsNullOrWhiteSpace(variableName) || isDuplicate);  // Keep looping if invalid or duplicate

			// Add the new variable to the dictionary
			createdVariables[variableName] = new PDMObjects.TriggerSource();

			// Add the variable to the list for display in the UI
			listVariables.Items.Add(variableName);

			if (_visualEditor != null)
			{
				// The variable list changes, so the graph is rebuilt from the unchanged text; the
				// guard keeps that rebuild from writing back to the text box.
				string currentText = txtExpression.Text;
				_isUpdating = true;
				try
				{
					_visualEditor.RefreshVariables(createdVariables.Keys.ToList());
					_visualEditor.LoadLogicString(currentText);
				}
				finally
				{
					_isUpdating = false;
				}
			}
		}


		// Method to return the created variables
		public Dictionary<string, PDMObjects.TriggerSource> GetCreatedVariables()
		{
			// The live dictionary is returned, not a copy.
			return createdVariables;
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			string expression = txtExpression.Text;

			if (_existingLogicBlock != null)
			{
				// The expression is checked before anything is written, so a rejected save leaves
				// the existing block unchanged.
				var parsed = EVLAZA.HelperClasses.LogicExpressionParser.Parse(expression, createdVariables);
				if (!parsed.Success)
				{
					AppLogger.LogInformation(
						$"LogicBlock edit save rejected for '{_existingLogicBlock.Name}': " +
						$"Expression='{expression}' Error='{parsed.ErrorMessage}'");
					MessageBox.Show("Error: " + parsed.ErrorMessage, "Parsing Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				_existingLogicBlock.Expression = expression;
				// Clearing first makes the block's mappings match createdVariables exactly, with
				// no leftover keys.
				_existingLogicBlock.ClearVariableMappings();
				foreach (var kvp in createdVariables)
					_existingLogicBlock.SetVariableMapping(kvp.Key, kvp.Value);
				_existingLogicBlock.ParsedExpressionJson = _existingLogicBlock.ParseExpression(expression);

				AppLogger.LogInformation(
					$"LogicBlock edit saved: '{_existingLogicBlock.Name}' " +
					$"Expression='{expression}' Vars=[{string.Join(",", createdVariables.Keys)}]");

				CreatedLogicBlock = _existingLogicBlock;
			}
			else
			{
				// The name must be non-blank, contain only letters, digits and spaces, and match
				// no repository object's name regardless of case.
				if (!TextPromptDialog.Show(this, "Set Logic Block Name", "Enter a name for the new Logic Block:", out string logicBlockName, "", input =>
				{
					if (string.IsNullOrWhiteSpace(input))
						return "Name cannot be empty.";
					if (input.Any(c => !char.IsLetterOrDigit(c) && c != ' '))
						return "Name can only contain letters, numbers, and spaces.";
					if (Core.PDMApplicationCoordinator.Instance.Repository.GetAll().Any(obj => obj.Name.Equals(input, StringComparison.OrdinalIgnoreCase)))
						return "This name is already in use.";
					return null;
				}, false))
				{
					return;
				}

				// Create a new logic block with the expression and variables
				var logicBlock = new PDMObjects.objLogicBlock(Core.PDMApplicationCoordinator.Instance.GetNewObjectVersion(), expression, createdVariables)
				{
					Name = logicBlockName
				};

				// The expression is parsed after naming, so a parse error drops the typed name and
				// nothing is added to the system.
				if (logicBlock.ParsedExpressionJson.StartsWith("Error:"))
				{
					MessageBox.Show(logicBlock.ParsedExpressionJson, "Parsing Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				// The block is added to the system only after parsing succeeds.
				Core.PDMApplicationCoordinator.Instance.AddObjectToSystem(logicBlock);
				CreatedLogicBlock = logicBlock;
			}

			DialogResult = DialogResult.OK;
			Close();
		}


		private void btnParse_Click(object sender, EventArgs e)
		{
			string expression = txtExpression.Text;

			// Create a temporary logic block to parse the expression
			PDMObjects.objLogicBlock tempblock = new PDMObjects.objLogicBlock(Core.PDMApplicationCoordinator.Instance.GetNewObjectVersion(), expression, createdVariables);

			// Check if parsing failed or returned an error
			if (tempblock.ParsedExpressionJson.StartsWith("Error:"))
			{
				MessageBox.Show(tempblock.ParsedExpressionJson, "Parsing Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				txtParsedJson.Text = ""; // Clear previous output
				return;
			}

			// Display parsed JSON output
			txtParsedJson.Text = tempblock.ParsedExpressionJson;
		}

		private void txtExpression_KeyDown(object sender, KeyEventArgs e)
		{
			if (lstAutocomplete.Visible)
			{
				// Up and down require focus on the list, enter is allowed to insert on textbox focus.
				switch (e.KeyCode)
				{
					case Keys.Down:
						// Wraps at both ends; with no selection (-1), Down selects the first item.
						if (lstAutocomplete.SelectedIndex < lstAutocomplete.Items.Count - 1)
							lstAutocomplete.SelectedIndex++;
						else
							lstAutocomplete.SelectedIndex = 0;  // Loop back to the first item
						lstAutocomplete.Focus();  // Switch focus to the autocomplete list
						e.Handled = true;
						break;

					case Keys.Up:
						if (lstAutocomplete.SelectedIndex > 0)
							lstAutocomplete.SelectedIndex--;
						else
							lstAutocomplete.SelectedIndex = lstAutocomplete.Items.Count - 1;  // Loop to last item
						lstAutocomplete.Focus();  // Switch focus to the autocomplete list
						e.Handled = true;
						break;

					case Keys.Enter:
						if (lstAutocomplete.SelectedItem != null)
						{
							InsertVariableFromAutocomplete(lstAutocomplete.SelectedItem.ToString()); // Insert selected variable
							e.Handled = true;
						}
						break;

					case Keys.Escape:
						lstAutocomplete.Visible = false;
						txtExpression.Focus();  // Return focus to the text box on escape
						e.Handled = true;
						break;
				}
			}
		}

		// Handle KeyUp event to update autocomplete based on input
		private void txtExpression_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				lstAutocomplete.Visible = false;  // Hide the autocomplete on escape
				return;
			}

			int selectionStart = txtExpression.SelectionStart;
			string text = txtExpression.Text;

			// Avoid potential issues when the selectionStart is at the beginning
			if (selectionStart == 0 || selectionStart > text.Length) return;

			// Find the last "$" to detect a variable start, search backwards from the current selection start
			int dollarIndex = text.LastIndexOf('$', selectionStart - 1);

			if (dollarIndex == -1)
			{
				lstAutocomplete.Visible = false;  // Hide the autocomplete if no "$" found
				return;
			}

			// Get the variable substring from "$" to the cursor position
			string partialVariable = text.Substring(dollarIndex + 1, selectionStart - dollarIndex - 1);
			currentTypedVariable = partialVariable;  // Store the currently typed variable

			// Find all variables starting with the partial variable
			var suggestedVariables = createdVariables.Keys
				.Where(v => v.StartsWith(partialVariable, StringComparison.OrdinalIgnoreCase))
				.ToList();

			// If there are matches, display them in the autocomplete
			if (suggestedVariables.Count > 0)
			{
                lstAutocomplete.Items.Clear();
                lstAutocomplete.Items.AddRange(suggestedVariables.ToArray());

                var position = txtExpression.GetPositionFromCharIndex(dollarIndex);  // Position at the "$" symbol
                // The list is placed 20 px below the line of the '$'.
                lstAutocomplete.Location = new System.Drawing.Point(txtExpression.Left + position.X, txtExpression.Top + position.Y + 20);
				lstAutocomplete.Visible = true;
				lstAutocomplete.BringToFront();
			}
			else
			{
				lstAutocomplete.Visible = false;
			}
		}

		// Method to insert the selected variable from the autocomplete into the textbox
		private void InsertVariableFromAutocomplete(string variable)
		{
			int selectionStart = txtExpression.SelectionStart;
			string text = txtExpression.Text;

			// Find the last "$" to detect a variable start
			int dollarIndex = selectionStart > 0 ? text.LastIndexOf('$', selectionStart - 1) : -1;
			if (dollarIndex != -1)
			{
				// Insert the selected variable
				txtExpression.Text = text.Substring(0, dollarIndex + 1) + variable + text.Substring(selectionStart);
				// Setting Text above reloads the graph through TextChanged.
				txtExpression.SelectionStart = dollarIndex + variable.Length + 1;  // Set the cursor position after the variable
			}

			lstAutocomplete.Visible = false;
			txtExpression.Focus();
		}

		private void lstAutocomplete_Leave(object sender, EventArgs e)
		{
			// Only hides when focus left both the text box and the list, so moving between them
			// keeps it open.
			if (!txtExpression.Focused && !lstAutocomplete.Focused)
			{
				lstAutocomplete.Visible = false;
			}
		}

		private void lstAutocomplete_Click(object sender, EventArgs e)
		{
			if (lstAutocomplete.SelectedItem != null)
			{
				InsertVariableFromAutocomplete(lstAutocomplete.SelectedItem.ToString());
			}
		}

		private void lstAutocomplete_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter && lstAutocomplete.SelectedItem != null)
			{
				InsertVariableFromAutocomplete(lstAutocomplete.SelectedItem.ToString());  // Insert selected variable on Enter
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Escape)
			{
				lstAutocomplete.Visible = false;
				txtExpression.Focus();  // Return to text box
				e.Handled = true;
			}
		}

		private void btnEvaulateLogicalExpression_Click(object sender, EventArgs e)
		{
			LogicExpressionTester.TestEvaluator(txtExpression.Text, createdVariables);  //For testing "enter text -  evaluate output result) without needing to run a fast loop
		}

		private void button2_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			CHMLauncher.OpenHelpByID(this, 30);
		}
	}
}
