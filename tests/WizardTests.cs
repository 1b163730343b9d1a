using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.Wizards;
using Xunit;
using static EVLAZA.Tests.Xunit.CanvasTests;

namespace EVLAZA.Tests.Xunit
{
    /// <summary>
    /// The object wizards as the canvas opens them (its right-click menu and double-click
    /// handlers), answered from a timer inside their modal loop; the expression parsers and
    /// testers the logic and maths wizards rest on; the transfer function editor's table rules.
    /// </summary>
    [Collection("PDMApplicationCoordinator")]
    public class WizardTests
    {
        private static readonly PointF Spawn = new PointF(240, 180);

        private static T Added<T>() where T : PDMobjBaseClass => Coordinator.Repository.GetAll().OfType<T>().SingleOrDefault();

        [Fact]
        public void ConstantWizardCreatesThenDoubleClickEditsAndCancelKeeps()
        {
            var canvas = NewCanvas();
            AnswerNextModal(f =>
            {
                AllControls(f).OfType<NumericUpDown>().Single().Value = 5.5m;
                Click(f, "Create");
            });
            Call(canvas, "ShowConstantWizard", Spawn, null);
            var constant = Added<objConstant>();
            Assert.Equal(5.5f, constant.ConstantValue);
            Assert.Equal(Spawn, new PointF(constant.X, constant.Y));
            Assert.Contains(canvas.VisualNodes, n => n.nodeObj == constant);

            // Double-click on the node's header opens the same wizard on it.
            var header = new MouseEventArgs(MouseButtons.Left, 2, (int)Spawn.X + 10, (int)Spawn.Y + 5, 0);
            var edit = AnswerNextModal(f =>
            {
                AllControls(f).OfType<NumericUpDown>().Single().Value = 12m;
                Click(f, "Save");
            });
            Call(canvas, "cnVisualDesigner_MouseDoubleClick", canvas, header);
            Assert.Equal("Edit Constant", edit.Caption);
            Assert.Equal(12f, constant.ConstantValue);

            AnswerNextModal(f =>
            {
                AllControls(f).OfType<NumericUpDown>().Single().Value = 99m;
                Click(f, "Cancel");
            });
            Call(canvas, "cnVisualDesigner_MouseDoubleClick", canvas, header);
            Assert.Equal(12f, constant.ConstantValue);
            Assert.Single(Coordinator.Repository.GetAll().OfType<objConstant>());
        }

        /// <summary>The right-click menu's other wizards with their defaults: OK adds one object of the kind at the click.</summary>
        [Theory]
        [InlineData("ShowCounterWizard", typeof(objCounter))]
        [InlineData("ShowDelayWizard", typeof(objDelay))]
        [InlineData("ShowTimerWizard", typeof(objTimer))]
        [InlineData("ShowHysteresisWizard", typeof(objHysteresis))]
        [InlineData("ShowPidWizard", typeof(objPidRegulator))]
        [InlineData("ShowBiDirMotorWizard", typeof(objBiDirMotor))]
        [InlineData("ShowLevelSwitchWizard", typeof(objLevelSwitch))]
        [InlineData("ShowBlinkerWizard", typeof(objModuleBlinker))]
        [InlineData("ShowWiperWizard", typeof(objModuleWiper))]
        [InlineData("ShowLightingWizard", typeof(objModuleLighting))]
        [InlineData("ShowCANPOTriggeringWizard", typeof(objCANPOTriggering))]
        [InlineData("ShowTransferFunctionWizard", typeof(objTransferFunction1D), true)]
        public void WizardOkAddsItsObject(string menuHandler, Type kind, bool asksName = false)
        {
            var canvas = NewCanvas();
            int before = Coordinator.Repository.GetAll().Count();
            var answer = AnswerNextModal(f =>
            {
                // The transfer function is named in a prompt after its editor's OK.
                if (asksName) AnswerNextModal(name => Click(name, "OK"));
                Click(f, "Create", "OK", "Ok", "Finish", "Save", "OK / Save", "Add");
            });
            Call(canvas, menuHandler, Spawn, null);
            Assert.True(answer.Shown);
            Assert.Null(answer.Error);
            var added = Assert.Single(Coordinator.Repository.GetAll().Skip(before));
            Assert.IsType(kind, added);
            Assert.Contains(canvas.VisualNodes, n => n.nodeObj == added);
        }

        /// <summary>The menu's quick adds (no wizard): AND/OR/NOT gates and ADD/SUB/MULTI/DIV blocks with their expressions, the state decoder and the toggle latch.</summary>
        [Fact]
        public void QuickAddsGatesAndMathsBlocks()
        {
            var canvas = NewCanvas();
            Call(canvas, "AddLogicGate", "AND", Spawn);
            Call(canvas, "AddMathBlock", "ADD", Spawn);
            Call(canvas, "ShowStateDecoderAdder", Spawn, null);
            Call(canvas, "ShowToggleLatchWizard", Spawn, null);
            Assert.Equal("TL1", Added<objToggleLatch>().Name);
            Assert.Equal("($A AND $B)", Added<objLogicBlock>().Expression);
            Assert.Equal("$A + $B", Added<objMathsBlock>().Expression);
            Assert.NotNull(Added<objDenumerator>());
            Assert.Equal(3, canvas.VisualNodes.Count(n => n.nodeObj is objLogicBlock || n.nodeObj is objMathsBlock || n.nodeObj is objDenumerator));
        }

        /// <summary>A required field left empty: the wizard's message, then Cancel leaves the design.</summary>
        [Fact]
        public void CounterWithoutNameIsRefused()
        {
            var canvas = NewCanvas();
            int before = Coordinator.Repository.GetAll().Count();
            ModalAnswer message = null;
            AnswerNextModal(f =>
            {
                AllControls(f).OfType<TextBox>().Single(t => t.Name == "txtName" || t.Text == "Counter1").Text = "";
                message = AnswerNextModal(m => m.Close());
                Click(f, "Create");
                Click(f, "Cancel");
            });
            Call(canvas, "ShowCounterWizard", Spawn, null);
            Assert.Equal("Validation Error", message.Caption);
            Assert.Equal(before, Coordinator.Repository.GetAll().Count());
        }

        private static double Logic(string expression, Dictionary<string, double> values)
        {
            var map = values.Keys.ToDictionary(k => k, k => new TriggerSource());
            var parsed = LogicExpressionParser.Parse(expression, map);
            Assert.True(parsed.Success, parsed.ErrorMessage);
            return (double)typeof(LogicExpressionTester).GetMethod("EvaluateLogicTree", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { parsed.ParsedTree, values });
        }

        private static double? Maths(string expression, Dictionary<string, double> values)
        {
            var map = values.Keys.ToDictionary(k => k, k => new TriggerSource());
            var parsed = MathsExpressionParser.Parse(expression, map);
            Assert.True(parsed.Success, parsed.ErrorMessage);
            return (double?)typeof(MathsExpressionTester).GetMethod("EvaluateMathTreeForTest", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { parsed.ParsedTree, values });
        }

        /// <summary>Precedence, NOT, comparisons over arithmetic, and the refused forms.</summary>
        [Fact]
        public void LogicExpressionsParseAndEvaluate()
        {
            var v = new Dictionary<string, double> { ["A"] = 1, ["B"] = 0, ["Speed"] = 30 };
            Assert.Equal(1, Logic("$A OR $B AND $B", v));          // AND binds tighter than OR
            Assert.Equal(0, Logic("($A OR $B) AND $B", v));
            Assert.Equal(1, Logic("not $B and $A", v));             // keywords in any case
            Assert.Equal(1, Logic("$Speed + 5 > 2 * 10", v));       // arithmetic before comparison
            Assert.Equal(1, Logic("$A XOR $B", v));
            Assert.Equal(0, Logic("$A NAND TRUE", v));

            var map = v.Keys.ToDictionary(k => k, k => new TriggerSource());
            Assert.Equal("Mismatched parentheses", LogicExpressionParser.Parse("($A AND $B))", map).ErrorMessage);
            Assert.False(LogicExpressionParser.Parse("$A AND", map).Success);
            Assert.StartsWith("Unexpected token", LogicExpressionParser.Parse("$A AND $Missing", map).ErrorMessage);
        }

        [Fact]
        public void MathsExpressionsParseAndEvaluate()
        {
            var v = new Dictionary<string, double> { ["RPM"] = 3000, ["Temp"] = 90 };
            Assert.Equal(3090, Maths("$RPM + $Temp", v));
            Assert.Equal(3000 - 90 * 2, Maths("$RPM - $Temp * 2", v));
            Assert.Equal((3000 - 90) * 2, Maths("($RPM - $Temp) * 2", v));
            Assert.Equal(5, Maths("10 - 3 - 2", v));                // left to right
            Assert.Null(Maths("$RPM / 0", v));                      // division by zero gives no value

            var map = v.Keys.ToDictionary(k => k, k => new TriggerSource());
            Assert.False(MathsExpressionParser.Parse("($RPM + 1", map).Success);
            Assert.False(MathsExpressionParser.Parse("$RPM + $Oil", map).Success);
        }

        /// <summary>
        /// The 1D table: interpolating between the first and last selected rows rewrites the rows
        /// between; one row is refused; Finish writes the table back to the caller's curve, Cancel
        /// does not.
        /// </summary>
        [Fact]
        public void TransferFunctionTableRules()
        {
            StopModalTimers();
            var curve = new TransferFunction(16, "X", "Y");
            for (int i = 0; i < 16; i++) { curve.InputArray[i] = i; curve.OutputArray[i] = 0; }
            curve.OutputArray[6] = 40;

            using (var editor = new frmWizTransferFunctionEditor(curve))
            {
                editor.Show();
                var grid = AllControls(editor).OfType<DataGridView>().Single();
                grid.ClearSelection();
                grid.Rows[2].Cells[1].Selected = true;
                grid.Rows[6].Cells[1].Selected = true;
                var linear = Enum.Parse(typeof(frmWizTransferFunctionEditor).GetNestedType("InterpolationType", BindingFlags.NonPublic), "Linear");
                Call(editor, "InterpolateSelectedRows", linear);

                grid.ClearSelection();
                grid.Rows[9].Cells[1].Selected = true;
                var refused = AnswerNextModal(m => m.Close());
                Call(editor, "InterpolateSelectedRows", linear);
                Assert.Equal("Interpolation", refused.Caption);

                Assert.Equal(0, curve.OutputArray[4]);              // not yet written back
                Click(editor, "Finish");
                Assert.Equal(DialogResult.OK, editor.DialogResult);
            }
            Assert.Equal(new float[] { 0, 10, 20, 30, 40 }, curve.OutputArray.Skip(2).Take(5));
            Assert.Equal(0, curve.OutputArray[9]);

            using (var editor = new frmWizTransferFunctionEditor(curve))
            {
                editor.Show();
                var grid = AllControls(editor).OfType<DataGridView>().Single();
                grid.Rows[3].Cells[1].Value = "77";
                Click(editor, "Cancel");
            }
            Assert.Equal(10, curve.OutputArray[3]);
        }
    }
}
