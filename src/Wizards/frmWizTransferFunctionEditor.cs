/*
 * Edits a table of input-to-output points on a deep copy of the caller's TransferFunction, showing
 * the copy both as a graph in pictureBox1 and as a two-column grid. The constructor makes the copy
 * and the graph; Load builds the grid from the copy and only then hooks its events. Key commands,
 * the interpolation menu, cell edits, the sensor database and the thermistor generator all write
 * into editableTransferFunction's InputArray and OutputArray, then redraw the picture box. A
 * mouse-up on the graph rebuilds the grid from the model. Only Finish copies units and lists back
 * onto the caller's object; Cancel leaves it untouched.
 */
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.UI.Helpers;
using EVLAZA.UI.WizardsGeneral;
using EVLAZA.UI.WizardsGeneral.SensorRepositoryUI;
using LANBERA.hardwarefile;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EVLAZA.Wizards
{
    public partial class frmWizTransferFunctionEditor : Form
    {
        /// <summary>
        /// The caller's object (or a fresh 16-point one). It is written only by ApplyChanges on
        /// Finish, so cancelling leaves it unchanged.
        /// </summary>
        private EVLAZA.PDMObjects.TransferFunction originalTransferFunction;
        /// <summary>
        /// Deep clone that every edit path, the grid and the graph work on; row i of the grid
        /// mirrors index i of its InputArray and OutputArray.
        /// </summary>
        private EVLAZA.PDMObjects.TransferFunction editableTransferFunction;
        /// <summary>
        /// Draws and drag-edits editableTransferFunction; replaced when a sensor is loaded from the
        /// database.
        /// </summary>
        private VisualisorTransferFunctionGraph graph;
        /// <summary>
        /// Built in InitializeContextMenu and assigned to the grid.
        /// </summary>
        private ContextMenuStrip contextMenuStrip;

        /// <summary>
        /// Picks the easing curve that ApplyInterpolation applies to the fraction t.
        /// </summary>
        private enum InterpolationType
        {
            Linear,
            Logarithmic,
            Exponential,
            SmoothStep
        }

        /// <summary>
        /// Null until Finish runs, then the same object as originalTransferFunction.
        /// </summary>
        public EVLAZA.PDMObjects.TransferFunction FinalResult { get; private set; }

        /// <summary>
        /// lockedXAxis is passed straight to the graph; a null tfrFuncData yields a new 16-point
        /// function with units "X" and "Y".
        /// </summary>
        public frmWizTransferFunctionEditor(EVLAZA.PDMObjects.TransferFunction tfrFuncData, bool lockedXAxis = true)
        {
            // Must run first, because it creates pictureBox1, which the graph needs.
            InitializeComponent();

            if (tfrFuncData == null)
            {
                originalTransferFunction = new EVLAZA.PDMObjects.TransferFunction(16, "X", "Y");
                editableTransferFunction = originalTransferFunction.DeepClone();
            }
            else
            {
                originalTransferFunction = tfrFuncData;
                editableTransferFunction = tfrFuncData.DeepClone();
            }
            // The graph is given the clone, not the original, so dragging points never touches the
            // caller's data before Finish.
            graph = new VisualisorTransferFunctionGraph(pictureBox1, editableTransferFunction, lockedXAxis, false);

            // InitializeComponent already hooked pictureBox1_MouseUp, and handlers run in
            // subscription order, so the grid is rebuilt before graph.HandleMouseUp runs.
            pictureBox1.MouseDown += (s, e) => graph.HandleMouseDown(e);
            pictureBox1.MouseMove += (s, e) => graph.HandleMouseMove(e);
            pictureBox1.MouseUp += (s, e) => graph.HandleMouseUp(e);
        }
        private void frmWizTransferFunctionEditor_Load(object sender, EventArgs e)
        {
            // Lines up Help, Finish and Cancel along the right edge, scaled by the current DPI
            // against the design-time AutoScaleDimensions.
            EVLAZA.UI.WizardsGeneral.WizardLayoutHelper.PlaceRightRow(this, this.CurrentAutoScaleDimensions, this.AutoScaleDimensions, 8, 5, 6, new Control[] { btnHelp, btnFinish, btnCancel });

            dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dataGridView.RowHeadersVisible = false;
            // ApplyTable1dStyleToGrid later overwrites this with EditProgrammatically.
            dataGridView.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToResizeColumns = false;
            dataGridView.AllowUserToResizeRows = false;
            dataGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dataGridView.ReadOnly = false;
            dataGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dataGridView.CurrentCell = null;
            dataGridView.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            dataGridView.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;

            // Column 0 holds inputs and column 1 holds outputs; every handler below relies on
            // these indexes.
            dataGridView.Columns.Add("Input", "Input");
            dataGridView.Columns.Add("Output", "Output");
            // Filled before CellValueChanged and CellValidating are hooked, so the initial rows do
            // not run those handlers.
            PopulateGrid();

            dataGridView.CellValueChanged += DataGridView_CellValueChanged;
            dataGridView.CellValidating += DataGridView_CellValidating;
            dataGridView.CellDoubleClick += dataGridView_CellDoubleClick;
            dataGridView.EditingControlShowing += dataGridView_EditingControlShowing;

            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            // The unit boxes show the model's units; they are copied back only in btnFinish_Click.
            txtInputUnit.Text = editableTransferFunction.InputUnit;
            txtOutputUnit.Text = editableTransferFunction.OutputUnit;

            InitializeContextMenu();
            // Runs last so that its EditMode and selection settings win over the ones set above.
            ApplyTable1dStyleToGrid();
        }
        private void ApplyTable1dStyleToGrid()
        {

            dataGridView.BackgroundColor = System.Drawing.Color.FromArgb(51, 51, 55);
            dataGridView.DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(51, 51, 55);
            dataGridView.DefaultCellStyle.ForeColor = System.Drawing.Color.White;
            dataGridView.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.FromArgb(0, 122, 204);
            dataGridView.DefaultCellStyle.SelectionForeColor = System.Drawing.Color.White;
            // With programmatic editing, typing does not open a cell editor. Cells are edited by
            // double-click (dataGridView_CellDoubleClick) or changed by the key commands in
            // dataGridView_KeyDown_1.
            dataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;

            dataGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dataGridView.StandardTab = true;
            // Multi-selection lets one command act on many cells and lets interpolation take a
            // range of rows.
            dataGridView.MultiSelect = true;

            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToResizeColumns = false;
            dataGridView.AllowUserToResizeRows = false;
            dataGridView.RowHeadersVisible = false;
            dataGridView.ColumnHeadersVisible = true;


            // Guarded because Rows[0] would throw on an empty table.
            if (dataGridView.Rows.Count > 0 && dataGridView.Columns.Count > 0)
            {
                dataGridView.CurrentCell = dataGridView.Rows[0].Cells[0];
            }


            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                col.SortMode = DataGridViewColumnSortMode.NotSortable;


                col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            }
            dataGridView.Focus();



        }


        private string PromptSingleValue()
        {
            // Interaction.InputBox returns an empty string on Cancel, which float.TryParse in the
            // caller rejects.
            return Interaction.InputBox("Enter new value:", "Set Value", "0");
        }



        /// <summary>
        /// Nudges every selected numeric cell: Q and W step by 0.03, A and S by 0.003. For example,
        /// 1.2 with W gives 1.23, and with A gives 1.197. Cells that do not parse as float are
        /// skipped. The caller raises NotifyChanged and redraws.
        /// </summary>
        private void AdjustSelectedCellsByKeys(Keys key)
        {
            float nudgeStep = 0.03f;


            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                if (cell.RowIndex < 0 || cell.ColumnIndex < 0)
                    continue;

                if (float.TryParse(cell.Value?.ToString(), out float val))
                {
                    float newVal = val;

                    switch (key)
                    {
                        case Keys.Q:
                            newVal -= nudgeStep;
                            break;
                        case Keys.W:
                            newVal += nudgeStep;
                            break;
                        case Keys.A:
                            newVal -= nudgeStep / 10f;
                            break;
                        case Keys.S:
                            newVal += nudgeStep / 10f;
                            break;
                    }

                    // Rounding to three places removes float drift, so 1.2f + 0.03f shows as 1.23
                    // and not as a long tail of digits.
                    float finalVal = (float)Math.Round(newVal, 3);
                    cell.Value = finalVal;

                    // Update backing model
                    editableTransferFunction.InputArray[cell.RowIndex] = cell.ColumnIndex == 0 ? finalVal : editableTransferFunction.InputArray[cell.RowIndex];
                    // Only the array of the cell's own column changes; the other array is written
                    // back with its current value.
                    editableTransferFunction.OutputArray[cell.RowIndex] = cell.ColumnIndex == 1 ? finalVal : editableTransferFunction.OutputArray[cell.RowIndex];

                }
            }
        }

        /// <summary>
        /// Returns null when the box is blank, cancelled or not accepted by StringMaths, so callers
        /// only need a null check.
        /// </summary>
        private StringMaths PromptFormula()
        {
            string formula = Interaction.InputBox("Enter formula (e.g. +10, -5%, =100):", "Apply Formula", "+1");
            if (!string.IsNullOrWhiteSpace(formula))
            {
                StringMaths op = new StringMaths(formula);
                if (!op.Valid)
                {
                    return null;

                }
                else
                    return op;
            }
            return null;
        }

        /// <summary>
        /// The grid shows the result rounded to three decimals, while the model keeps the unrounded
        /// float.
        /// </summary>
        private void ApplyFormulaToSelection(StringMaths formula)
        {
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                if (cell.RowIndex < 0 || cell.ColumnIndex < 0) continue;

                if (float.TryParse(cell.Value?.ToString(), out float val))
                {
                    float newVal = formula.ApplyOp(val);
                    cell.Value = newVal.ToString("0.000");

                    if (cell.ColumnIndex == 0)
                        editableTransferFunction.InputArray[cell.RowIndex] = newVal;
                    else
                        editableTransferFunction.OutputArray[cell.RowIndex] = newVal;

                }
            }


        }


        /// <summary>
        /// Writes the same value into every selected cell of either column. The cell gets the text
        /// with three decimals and the model gets the float.
        /// </summary>
        private void ApplySingleValueToSelection(float value)
        {
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                if (cell.RowIndex < 0 || cell.ColumnIndex < 0) continue;
                cell.Value = value.ToString("0.000");

                if (cell.ColumnIndex == 0)
                    editableTransferFunction.InputArray[cell.RowIndex] = value;
                else
                    editableTransferFunction.OutputArray[cell.RowIndex] = value;


            }

        }


        /// <summary>
        /// Returns true only for the four listed types; a column with no ValueType gives false.
        /// </summary>
        private bool IsNumericColumn(DataGridViewColumn column)
        {
            return column.ValueType == typeof(decimal) ||
                   column.ValueType == typeof(float) ||
                   column.ValueType == typeof(double) ||
                   column.ValueType == typeof(int);
        }

        /// <summary>
        /// The grid can show the same editing TextBox again, so each handler is removed before it
        /// is added, which keeps one subscription per handler.
        /// </summary>
        private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (dataGridView.CurrentCell.ColumnIndex > -1)
            {
                if (e.Control is TextBox textBox)
                {
                    textBox.KeyDown -= EditingTextBox_KeyDown;
                    textBox.KeyDown += EditingTextBox_KeyDown;
                    textBox.KeyPress -= NumericTextBox_KeyPress;
                    textBox.KeyPress += NumericTextBox_KeyPress;
                }
            }
        }

        /// <summary>
        /// While a cell is being edited, the TextBox receives the keys. Forwarding all but the
        /// text editing keys lets the remaining commands act on the selected cells.
        /// </summary>
        private void EditingTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Forward to main handler
            if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Return || e.KeyCode == Keys.OemPeriod)
                return;
            // The sender here is the TextBox, but the grid handler acts only on SelectedCells. Q,
            // W, A and S never reach the text, because NumericTextBox_KeyPress blocks letters, so
            // they act as nudges even while a cell is being edited.
            dataGridView_KeyDown_1(sender, e);
        }

        /// <summary>
        /// Lets through control characters, digits and a single '.'. '-' is blocked too, so
        /// negative values cannot be typed and must come from nudges, formulas or the value prompt.
        /// </summary>
        private void NumericTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '.')
                e.Handled = true;

            // Only allow one '.' in the textbox
            TextBox textBox = sender as TextBox;
            if (e.KeyChar == '.' && textBox != null && textBox.Text.Contains("."))
                e.Handled = true;
        }
        /// <summary>
        /// Opens the editor with its text selected; this is needed because EditMode is
        /// EditProgrammatically.
        /// </summary>
        private void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                dataGridView.CurrentCell = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                dataGridView.BeginEdit(selectAll: true);
            }
        }


        /// <summary>
        /// Builds its own menu for the grid; the designer's contextMenuStrip1 is not the one shown
        /// here.
        /// </summary>
        private void InitializeContextMenu()
        {
            contextMenuStrip = new ContextMenuStrip();

            var linearItem = new ToolStripMenuItem("Interpolate Between Selected Rows (Linear)");
            linearItem.Click += (s, e) => InterpolateSelectedRows(InterpolationType.Linear);
            contextMenuStrip.Items.Add(linearItem);

            var methodMenu = new ToolStripMenuItem("Interpolate Using...");
            contextMenuStrip.Items.Add(methodMenu);

            var logItem = new ToolStripMenuItem("Logarithmic");
            logItem.Click += (s, e) => InterpolateSelectedRows(InterpolationType.Logarithmic);
            methodMenu.DropDownItems.Add(logItem);

            var expItem = new ToolStripMenuItem("Exponential");
            expItem.Click += (s, e) => InterpolateSelectedRows(InterpolationType.Exponential);
            methodMenu.DropDownItems.Add(expItem);

            var smoothItem = new ToolStripMenuItem("Smoothstep (ease in/out)");
            smoothItem.Click += (s, e) => InterpolateSelectedRows(InterpolationType.SmoothStep);
            methodMenu.DropDownItems.Add(smoothItem);

            dataGridView.ContextMenuStrip = contextMenuStrip;
        }

        /// <summary>
        /// The first and last selected rows are the endpoints, and every row strictly between them
        /// is overwritten, selected or not. For example, selecting rows 2 and 6 gives steps = 4, so
        /// rows 3, 4 and 5 get t = 0.25, 0.5 and 0.75. Each selected column (0 or 1) is handled on
        /// its own.
        /// </summary>
        private void InterpolateSelectedRows(InterpolationType method)
        {
            var selectedCells = dataGridView.SelectedCells.Cast<DataGridViewCell>().ToList();
            // Distinct row indexes, sorted, so a cell selected in both columns counts once and
            // First and Last are the row range.
            var rows = selectedCells.Select(c => c.RowIndex).Distinct().OrderBy(i => i).ToList();
            var columns = selectedCells.Select(c => c.ColumnIndex).Distinct().ToList();

            if (rows.Count < 2)
            {
                MessageBox.Show("Please select at least two rows in a column to interpolate.", "Interpolation", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            bool inputSelected = columns.Contains(0);
            bool outputSelected = columns.Contains(1);

            if (!inputSelected && !outputSelected)
            {
                MessageBox.Show("Please select cells in the Input and/or Output columns to interpolate.", "Interpolation", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            int startRow = rows.First();
            int endRow = rows.Last();
            int steps = endRow - startRow;

            // Interpolate selected column(s)
            if (inputSelected)
            {
                float start = editableTransferFunction.InputArray[startRow];
                float end = editableTransferFunction.InputArray[endRow];
                for (int i = startRow + 1; i < endRow; i++)
                {
                    // The cast to float keeps the division from being integer division, which
                    // would make t zero for every inner row.
                    float t = (float)(i - startRow) / steps;
                    float interpolated = ApplyInterpolation(start, end, t, method);
                    editableTransferFunction.InputArray[i] = interpolated;
                    dataGridView.Rows[i].Cells[0].Value = interpolated.ToString("0.000");
                }
            }

            if (outputSelected)
            {
                float start = editableTransferFunction.OutputArray[startRow];
                float end = editableTransferFunction.OutputArray[endRow];
                for (int i = startRow + 1; i < endRow; i++)
                {
                    float t = (float)(i - startRow) / steps;
                    float interpolated = ApplyInterpolation(start, end, t, method);
                    editableTransferFunction.OutputArray[i] = interpolated;
                    dataGridView.Rows[i].Cells[1].Value = interpolated.ToString("0.000");
                }
            }

            editableTransferFunction.NotifyChanged();
            pictureBox1.Invalidate();
        }


        /// <summary>
        /// Each curve maps t = 0 to 0 and t = 1 to 1, so the endpoint values stay unchanged. For
        /// example, with start 10, end 20 and t = 0.5, Linear gives 15.
        /// </summary>
        private float ApplyInterpolation(float start, float end, float t, InterpolationType type)
        {
            switch (type)
            {
                case InterpolationType.Linear:
                    return start + t * (end - start);
                case InterpolationType.Logarithmic:
                    // log10(1 + 9t) at t = 0.5 is log10(5.5), about 0.740, so values rise fast
                    // near the start.
                    t = (float)Math.Log10(1 + 9 * t); // log10(1) = 0, log10(10) = 1
                    return start + t * (end - start);
                case InterpolationType.Exponential:
                    // 2^t - 1 at t = 0.5 is about 0.414, so values change slowly near the start.
                    t = (float)((Math.Pow(2, t) - 1) / (2 - 1)); // (2^t - 1) / 1
                    return start + t * (end - start);
                case InterpolationType.SmoothStep:
                    // 3t² - 2t³ gives 0.15625 at t = 0.25 and 0.5 at t = 0.5, so the curve is flat
                    // at both ends.
                    t = t * t * (3 - 2 * t);
                    return start + t * (end - start);
                default:
                    return start + t * (end - start);
            }
        }

        private void DataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Empty text and header rows are let through. Otherwise a value that is not a float
            // cancels validation, which keeps the editor open until it is fixed.
            if (e.RowIndex >= 0 && !string.IsNullOrEmpty(e.FormattedValue?.ToString()))
            {
                if (!float.TryParse(e.FormattedValue.ToString(), out float newValue))
                {
                    e.Cancel = true;
                    dataGridView.Rows[e.RowIndex].ErrorText = "Value must be numeric.";
                    MessageBox.Show("Please enter a numeric value.", "Invalid Input", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    dataGridView.Rows[e.RowIndex].ErrorText = string.Empty;
                }
            }
        }

        /// <summary>
        /// Rebuilds all rows, one for each InputArray entry, storing raw floats. OutputArray must
        /// have at least as many entries, or the index throws.
        /// </summary>
        private void PopulateGrid()
        {
            dataGridView.Rows.Clear();
            for (int i = 0; i < editableTransferFunction.InputArray.Count; i++)
            {
                dataGridView.Rows.Add(editableTransferFunction.InputArray[i], editableTransferFunction.OutputArray[i]);
            }
        }

        /// <summary>
        /// Updates the existing rows in place, formatted to three decimals. It needs the grid to
        /// already have one row per model entry.
        /// </summary>
        private void RefreshGridFromModel()
        {
            for (int i = 0; i < editableTransferFunction.InputArray.Count; i++)
            {
                dataGridView.Rows[i].Cells[0].Value = editableTransferFunction.InputArray[i].ToString("0.000");
                dataGridView.Rows[i].Cells[1].Value = editableTransferFunction.OutputArray[i].ToString("0.000");
            }

        }

        /// <summary>
        /// Re-reads both cells of the changed row and writes both into the model. If either cell
        /// does not parse, the model and the picture stay unchanged.
        /// </summary>
        private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 &&
                float.TryParse(dataGridView.Rows[e.RowIndex].Cells[0].Value?.ToString(), out float inVal) &&
                float.TryParse(dataGridView.Rows[e.RowIndex].Cells[1].Value?.ToString(), out float outVal))
            {
                editableTransferFunction.InputArray[e.RowIndex] = inVal;
                editableTransferFunction.OutputArray[e.RowIndex] = outVal;
                pictureBox1.Invalidate();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Only the clone was edited, so the caller's object is unchanged and FinalResult stays
            // null.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // The unit boxes are read only here, so typed units are lost if the dialog is
            // cancelled.
            editableTransferFunction.InputUnit = txtInputUnit.Text;
            editableTransferFunction.OutputUnit = txtOutputUnit.Text;
            editableTransferFunction.NotifyChanged();
            // Writes into the caller's own object, so anyone holding a reference to it sees the
            // new table once Finish completes.
            ApplyChanges(editableTransferFunction, originalTransferFunction);
            FinalResult = originalTransferFunction;
            DialogResult = DialogResult.OK;
            Close();
        }
        /// <summary>
        /// Copies the lists with new List, so the target does not share list instances with the
        /// source and later edits to the clone do not reach it.
        /// </summary>
        private void ApplyChanges(EVLAZA.PDMObjects.TransferFunction source, EVLAZA.PDMObjects.TransferFunction target)
        {
            target.InputUnit = source.InputUnit;
            target.OutputUnit = source.OutputUnit;
            target.InputArray = new List<float>(source.InputArray);
            target.OutputArray = new List<float>(source.OutputArray);
            target.NotifyChanged();
        }

        private void dataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        /// <summary>
        /// Key commands on the selected cells: Q, W, A and S nudge values; '+' or '.' prompt for a
        /// formula; Backspace or Enter prompt for one value. Only a real change marks the key
        /// handled and notifies and redraws, so other keys keep their default grid behaviour.
        /// </summary>
        private void dataGridView_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (dataGridView.SelectedCells.Count == 0) return;

            bool dataChanged = false;
            float newValue = 0;

            switch (e.KeyCode)
            {
                case Keys.Q:
                case Keys.W:
                case Keys.A:
                case Keys.S:
                    AdjustSelectedCellsByKeys(e.KeyCode);
                    dataChanged = true;
                    break;

                case Keys.Oemplus:
                case Keys.OemPeriod:
                    // A null result (blank, cancelled or invalid formula) changes nothing.
                    StringMaths formula = PromptFormula();
                    if (formula != null)
                    {
                        ApplyFormulaToSelection(formula);
                        dataChanged = true;
                    }
                    break;

                case Keys.Back:
                case Keys.Return:
                    string input = PromptSingleValue();
                    if (float.TryParse(input, out newValue))
                    {
                        ApplySingleValueToSelection(newValue);
                        dataChanged = true;
                    }
                    break;
            }

            if (dataChanged)
            {
                editableTransferFunction.NotifyChanged();
                pictureBox1.Invalidate();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rebuilding the grid here keeps it in step with points dragged on the graph.
        /// </summary>
        private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            PopulateGrid();
        }
        private void btnSelectfromDbase_Click(object sender, EventArgs e)
        {
            using (var frm = new UI.WizardsGeneral.SensorRepositoryUI.frmSensorRepoManager(true))
            {
                if (frm.ShowDialog(this) == DialogResult.OK && frm.SelectedSensor != null)
                {

                    EVLAZA.PDMObjects.SensorDefinition sensor = frm.SelectedSensor;

                    // ToList copies the sensor's arrays, so later edits do not change the sensor
                    // definition.
                    editableTransferFunction.InputArray = sensor.TransferFunction.InputArray.ToList();
                    editableTransferFunction.OutputArray = sensor.TransferFunction.OutputArray.ToList();
                    editableTransferFunction.InputUnit = sensor.TransferFunction.InputUnit;
                    editableTransferFunction.OutputUnit = sensor.TransferFunction.OutputUnit;

                    // The new graph always locks the X axis, whatever lockedXAxis was given to the
                    // constructor.
                    graph = new VisualisorTransferFunctionGraph(pictureBox1, editableTransferFunction, true, false);
                    // These lambdas read the graph field when they run, so they reach the graph
                    // that was just created.
                    pictureBox1.MouseDown += (s, me) => graph.HandleMouseDown(me);
                    pictureBox1.MouseMove += (s, me) => graph.HandleMouseMove(me);
                    pictureBox1.MouseUp += (s, me) => graph.HandleMouseUp(me);

                    txtInputUnit.Text = editableTransferFunction.InputUnit;
                    txtOutputUnit.Text = editableTransferFunction.OutputUnit;

                    pictureBox1.Invalidate();

                    PopulateGrid();
                }
            }
        }

        private void btnThermistor_Click(object sender, EventArgs e)
        {
            using (var frm = new frmThermistorCalculator())
            {

                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    txtInputUnit.Text = "V";
                    txtOutputUnit.Text = "°C";

                    editableTransferFunction.InputUnit = "V";
                    editableTransferFunction.OutputUnit = "°C";

                    // Generate transfer function from 0 to 5V with 16 points
                    int steps = 16;
                    // The lists are cleared in place, so the table always ends up with exactly 16
                    // points, whatever it held before.
                    editableTransferFunction.InputArray.Clear();
                    editableTransferFunction.OutputArray.Clear();


                    double vRef = 5.0;
                    double rPullup = 2700.0;

                    for (int i = 0; i < steps; i++)
                    {
                        // Steps are 5/15 V apart (about 0.333 V); the first and last points are
                        // then clamped to 0.01 V and 4.99 V, which keeps the divider formula below
                        // from dividing by zero.
                        double vInput = (5.0 / (steps - 1)) * i;
                        if (vInput >= 4.99) vInput = 4.99;
                        if (vInput <= .01) vInput = .01;
                        // Voltage divider (assuming thermistor is low side)
                        double r = (vInput * rPullup) / (vRef - vInput);

                        // Temperature in Kelvin then convert to Celsius
                        double temp = (frm.CalculateSteinhartHartTemp(r) - 273.15);
                        // Temperature is clamped to the range -100 to 250 °C. Resistances below 10
                        // ohms or above 1,000,000 ohms go straight to the hot or cold limit, so
                        // both clamped end points land on 250 and -100.
                        if (temp < -100) temp = -100;
                        if (temp > 250) temp = +250;
                        if (r < 10) temp = +250;
                        if (r > 1000000) temp = -100;


                        editableTransferFunction.InputArray.Add((float)vInput);
                        editableTransferFunction.OutputArray.Add((float)temp);
                    }

                    // The grid is rebuilt here because the row values came from new lists written
                    // outside any cell edit.
                    PopulateGrid();
                    editableTransferFunction.NotifyChanged();
                    pictureBox1.Invalidate();
                }
            }
        }

        private void btnAutoScale_Click(object sender, EventArgs e)
        {
            graph.Rescale();            
        }

   
        private void btnHelp_Click(object sender, EventArgs e)
        {
            CHMLauncher.OpenHelpByID(this, 29);
        }
    }
}
