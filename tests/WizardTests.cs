/*
 * Drives the canvas's private menu and double-click handlers by reflection, and checks the shared
 * repository for the object each one added or changed. A reply is queued with AnswerNextModal
 * before each call that opens a form. An AnswerNextModal call made inside a reply queues the
 * answer for a dialog that form opens in turn. Count or Skip(before) on Coordinator.Repository
 * tells what a step added apart from what the new canvas already holds. Private fields and
 * handlers are reached by name, so renaming one in a form breaks the test that names it. The
 * parser tests parse with LogicExpressionParser or MathsExpressionParser and evaluate through the
 * testers' private static evaluators.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;
using EVLAZA.UI.VisualElements;
using EVLAZA.UI.Wizards;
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
        /// <summary>
        /// The click point passed to every menu handler. New objects are checked to land here, and
        /// header double-clicks are aimed from it: 10 right and 5 down gives (250, 185).
        /// </summary>
        private static readonly PointF Spawn = new PointF(240, 180);

        /// <summary>
        /// Returns the one repository object of type T, or null if there is none. SingleOrDefault
        /// throws when there are two, so this only suits types added at most once. The system stats
        /// object is read this way straight after NewCanvas, so a new canvas is expected to hold
        /// exactly one.
        /// </summary>
        private static T Added<T>() where T : PDMobjBaseClass => Coordinator.Repository.GetAll().OfType<T>().SingleOrDefault();

        /// <summary>
        /// Create, edit and cancel on one constant. Create with 5.5 places it at Spawn, a header
        /// double-click with Save makes it 12, and a double-click with Cancel keeps 12 and adds no
        /// second constant.
        /// </summary>
        [Fact]
        public void ConstantWizardCreatesThenDoubleClickEditsAndCancelKeeps()
        {
            var canvas = NewCanvas();
            // The reply is queued before the handler runs because the wizard is modal: the handler
            // returns only once the reply has closed the form.
            AnswerNextModal(f =>
            {
                // The constant wizard must hold exactly one NumericUpDown; Single throws if the
                // form gains a second one.
                AllControls(f).OfType<NumericUpDown>().Single().Value = 5.5m;
                Click(f, "Create");
            });
            // The handler is private, so it is invoked by name with the click point and a null
            // second argument.
            Call(canvas, "ShowConstantWizard", Spawn, null);
            var constant = Added<objConstant>();
            // The decimal 5.5 ends up in a float property; 5.5 is exact in binary, so the float
            // equality holds.
            Assert.Equal(5.5f, constant.ConstantValue);
            Assert.Equal(Spawn, new PointF(constant.X, constant.Y));
            Assert.Contains(canvas.VisualNodes, n => n.nodeObj == constant);

            // Double-click on the node's header opens the same wizard on it.
            var header = new MouseEventArgs(MouseButtons.Left, 2, (int)Spawn.X + 10, (int)Spawn.Y + 5, 0);
            // Kept so the caption the wizard showed in edit mode can be checked afterwards.
            var edit = AnswerNextModal(f =>
            {
                AllControls(f).OfType<NumericUpDown>().Single().Value = 12m;
                Click(f, "Save");
            });
            // The canvas itself is the sender, as for a real double-click on it.
            Call(canvas, "cnVisualDesigner_MouseDoubleClick", canvas, header);
            Assert.Equal("Edit Constant", edit.Caption);
            Assert.Equal(12f, constant.ConstantValue);

            // 99 is typed and then cancelled, so the constant must keep 12.
            AnswerNextModal(f =>
            {
                AllControls(f).OfType<NumericUpDown>().Single().Value = 99m;
                Click(f, "Cancel");
            });
            Call(canvas, "cnVisualDesigner_MouseDoubleClick", canvas, header);
            Assert.Equal(12f, constant.ConstantValue);
            // The double-clicks must reopen the existing constant and not add a second one.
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
            // Skip(before) later yields only what the handler appended, so the test relies on
            // existing objects coming first in GetAll's order.
            int before = Coordinator.Repository.GetAll().Count();
            var answer = AnswerNextModal(f =>
            {
                // The transfer function is named in a prompt after its editor's OK.
                if (asksName) AnswerNextModal(name => Click(name, "OK"));
                // Several captions are offered because the wizards name their confirm button
                // differently; one reply then serves every row of the theory.
                Click(f, "Create", "OK", "Ok", "Finish", "Save", "OK / Save", "Add");
            });
            Call(canvas, menuHandler, Spawn, null);
            // Shown false would mean no modal form opened at all.
            Assert.True(answer.Shown);
            // The queued reply must complete without an error.
            Assert.Null(answer.Error);
            // Exactly one new object is allowed, so a wizard that also added helper objects would
            // fail here.
            var added = Assert.Single(Coordinator.Repository.GetAll().Skip(before));
            Assert.IsType(kind, added);
            Assert.Contains(canvas.VisualNodes, n => n.nodeObj == added);
        }

        /// <summary>
        /// The wizards' drop-down lists: the item picked reaches the object on Create and again on a
        /// double-click's Save; the keypad wizard's backlight colour and button type too.
        /// </summary>
        [Fact]
        public void DropDownChoicesReachTheObject()
        {
            // Each row gives the handler, the combo's private field name, the object's property,
            // the value picked on Create and a different value picked on Save, so the two stages
            // can be told apart.
            foreach (var (menuHandler, list, property, made, edited) in new (string, string, string, object, object)[]
            {
                ("ShowTimerWizard", "cmbMode", "Mode", objTimer.TimerMode.CountDownLooping, objTimer.TimerMode.CountDown),
                ("ShowPidWizard", "cmbDirection", "Direction", objPidRegulator.ControlDirection.Reverse, objPidRegulator.ControlDirection.Normal),
                ("ShowBiDirMotorWizard", "cmbPolarity", "RelayPolarity", objBiDirMotor.DirectionPolarity.RelayOffIsReverse, objBiDirMotor.DirectionPolarity.RelayOffIsForward),
                ("ShowCANPOTriggeringWizard", "cmbCANBus", "CANBus", CANBus.CAN2, CANBus.CAN1),
                ("ShowCANPOTriggeringWizard", "cmbTimeoutMode", "TimeoutMode", CANPOTimeoutMode.ForceOff, CANPOTimeoutMode.HoldLastState),
            })
            {
                var canvas = NewCanvas();
                int before = Coordinator.Repository.GetAll().Count();
                // SelectedItem is set to an enum value, so the combo's items must be the enum
                // values themselves, not their text.
                AnswerNextModal(f => { Field<ComboBox>(f, list).SelectedItem = made; Click(f, "Create"); });
                Call(canvas, menuHandler, Spawn, null);
                var added = Coordinator.Repository.GetAll().Skip(before).Single();
                // The Save reply is queued now and is used up by the double-click in Header below.
                AnswerNextModal(f => { Field<ComboBox>(f, list).SelectedItem = edited; Click(f, "Save"); });
                // Read before the edit because the edit changes this same object in place.
                object madeValue = added.GetType().GetProperty(property).GetValue(added);
                Header(canvas, added);
                // Both stages are compared as one tuple, so a failure shows both values at once.
                Assert.Equal((made, edited), (madeValue, added.GetType().GetProperty(property).GetValue(added)));
            }

            // Built with a null first argument and a keypad name and shown non-modally, so its
            // private combos can be set directly.
            using var keypadWizard = new frmWizCANKeyPad(null, "DashPad");
            keypadWizard.Show();
            Field<ComboBox>(keypadWizard, "cmbBLColour").SelectedItem = objCANKeyPad.BLColor.Blue;
            Field<ComboBox>(keypadWizard, "cmbButtonType").SelectedItem = objCANKeyPadButton.eCANButtonType.Latching;
            // The button type is read from Buttons[0]. As
            // KeypadButtonsKeepTheirOnStatesAcrossSelection shows, the first button is the
            // selected one when the form opens.
            var keypad = keypadWizard.GetConfiguredKeyPad();
            Assert.Equal((objCANKeyPad.BLColor.Blue, objCANKeyPadButton.eCANButtonType.Latching), (keypad.BacklightColor, keypad.Buttons[0].ButtonType));
        }

        /// <summary>The frequency input wizard shows the input's pull-up mode and a filter level above 10, and Save keeps them.</summary>
        [Fact]
        public void FreqInputWizardKeepsThePullupMode()
        {
            // A FilterLevel of 20 is the above-10 case; Save must leave it at 20.
            var input = new objFreqInput(Coordinator.GetNewObjectVersion()) { SourcePin = "A16", Pullup = PullupMode.PullDown, FilterLevel = 20 };
            // Opened on an existing input, so Save edits that object instead of adding one.
            using var wizard = new UI.WizardsGeneral.frmWizFreqInput(input);
            wizard.Show();
            var list = Field<ComboBox>(wizard, "cmbPullupMode");
            // The combo must show the input's own mode as soon as the form opens.
            Assert.Equal(PullupMode.PullDown, list.SelectedItem);
            list.SelectedItem = PullupMode.NoPullup;
            Click(wizard, "Save");
            Assert.Equal(PullupMode.NoPullup, input.Pullup);
            Assert.Equal(20f, input.FilterLevel);
        }

        /// <summary>A ribbon heading given a font with SetCustomFont paints its text in that font (its height follows the text's).</summary>
        [Fact]
        public void RibbonLabelPaintsInTheFontSetOnIt()
        {
            using var label = new UI.UXNeonRibbonLabel { Text = "Outputs" };
            using var font = new Font(FontFamily.GenericSansSerif, 40f, FontStyle.Regular, GraphicsUnit.Pixel);
            // SetCustomFont is the path under test; assigning Font instead is not checked here.
            label.SetCustomFont(font);
            using var bmp = new Bitmap(label.Width, label.Height);
            using var g = Graphics.FromImage(bmp);
            // OnPaint is protected, so it is invoked through reflection on Control with a bitmap's
            // Graphics, and the height is read after it runs.
            typeof(Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(label, new object[] { new PaintEventArgs(g, label.ClientRectangle) });
            // The expected height is the measured text height plus 8, rounded up: a 46.3-pixel
            // measure gives Ceiling(54.3) = 55.
            Assert.Equal((int)Math.Ceiling(g.MeasureString("Outputs", font).Height + 8), label.Height);
        }

        /// <summary>A new CAN PO trigger takes the name, start bit and bit count typed in its wizard.</summary>
        [Fact]
        public void CanPoTriggerTakesTheTypedNameAndBits()
        {
            var canvas = NewCanvas();
            int before = Coordinator.Repository.GetAll().Count();
            var answer = AnswerNextModal(f =>
            {
                // txtName is read as a field of frmWizCANPOTriggering, so it must stay reachable
                // from this assembly.
                var name = ((frmWizCANPOTriggering)f).txtName;
                // All three inputs must be enabled for a new trigger, or the typed values below
                // could not be entered.
                Assert.True(name.Enabled && Field<NumericUpDown>(f, "numStartBit").Enabled && Field<NumericUpDown>(f, "numBitCount").Enabled);
                name.Text = "Rear PO";
                Field<NumericUpDown>(f, "numStartBit").Value = 8;
                Field<NumericUpDown>(f, "numBitCount").Value = 16;
                Click(f, "Create");
            });
            Call(canvas, "ShowCANPOTriggeringWizard", Spawn, null);
            Assert.Null(answer.Error);
            var added = Assert.IsType<objCANPOTriggering>(Coordinator.Repository.GetAll().Skip(before).Single());
            // Name, start bit and bit count are checked together against the typed "Rear PO", 8
            // and 16.
            Assert.Equal(("Rear PO", 8, 16), (added.Name, added.StartBit, added.BitCount));
        }

        /// <summary>The menu's quick adds (no wizard): AND/OR/NOT gates and ADD/SUB/MULTI/DIV blocks with their expressions, the state decoder and the toggle latch.</summary>
        [Fact]
        public void QuickAddsGatesAndMathsBlocks()
        {
            var canvas = NewCanvas();
            // Logic gates and maths blocks are added from a keyword and a point, with no form.
            Call(canvas, "AddLogicGate", "AND", Spawn);
            Call(canvas, "AddMathBlock", "ADD", Spawn);
            // No reply is queued for these three handlers, so each is expected to add its object
            // without showing a modal form.
            Call(canvas, "ShowStateDecoderAdder", Spawn, null);
            Call(canvas, "ShowToggleLatchWizard", Spawn, null);
            Call(canvas, "ShowMultiplexerWizard", Spawn, null);
            // TL1 is the name the first toggle latch gets on a fresh canvas.
            Assert.Equal("TL1", Added<objToggleLatch>().Name);
            Assert.Contains(canvas.VisualNodes, n => n.nodeObj == Added<objMultiplexer>());
            // A menu AND gate carries a bracketed two-input expression over $A and $B.
            Assert.Equal("($A AND $B)", Added<objLogicBlock>().Expression);
            Assert.Equal("$A + $B", Added<objMathsBlock>().Expression);
            Assert.NotNull(Added<objDenumerator>());
            // Three nodes: the logic block, the maths block and the decoder. The latch and
            // multiplexer are left out of this count.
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
                // The name box is found by its name or by its default text Counter1, then emptied.
                AllControls(f).OfType<TextBox>().Single(t => t.Name == "txtName" || t.Text == "Counter1").Text = "";
                // Queued inside the wizard's reply and before Create, so it answers the validation
                // message that Create opens.
                message = AnswerNextModal(m => m.Close());
                Click(f, "Create");
                // Cancel then closes the wizard so that the handler returns.
                Click(f, "Cancel");
            });
            Call(canvas, "ShowCounterWizard", Spawn, null);
            Assert.Equal("Validation Error", message.Caption);
            // The refused Create must leave the repository count unchanged.
            Assert.Equal(before, Coordinator.Repository.GetAll().Count());
        }

        /// <summary>
        /// Reads a private instance field by name. A wrong name makes GetField return null and the
        /// call throw. Private fields declared on a base class of o's type are not found this way.
        /// </summary>
        private static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        /// <summary>Clicks a pin on the pin selector's connector picture, as the IO wizards' Select Pin opens it.</summary>
        private static void ClickPin(Form selector, string pin)
        {
            // The position comes from the shared connector display, so the click lands where that
            // display draws the pin.
            var at = VisualisorPDMConnectorDisplay.Instance.GetPinPositionOnGraphical(pin);
            // Although picPins_Click is a Click handler, it is given MouseEventArgs, so the
            // handler is expected to take the click position from them.
            Call(selector, "picPins_Click", Field<PictureBox>(selector, "picPins"), new MouseEventArgs(MouseButtons.Left, 1, (int)at.X, (int)at.Y, 0));
        }

        /// <summary>
        /// Walks a tree one level per path entry, matching on text prefix. Each level needs exactly
        /// one match: siblings "System" and "System Data" would make "System" throw. An empty path
        /// returns null.
        /// </summary>
        private static TreeNode Row(TreeView tree, params string[] path)
        {
            var nodes = tree.Nodes;
            TreeNode node = null;
            foreach (var text in path) { node = nodes.Cast<TreeNode>().Single(n => n.Text.StartsWith(text)); nodes = node.Nodes; }
            return node;
        }

        /// <summary>
        /// Double-clicks 10 px right and 5 px down from the object's position, inside its node
        /// header. The int casts truncate, so an object at Spawn is clicked at (250, 185).
        /// </summary>
        private static void Header(cnVisualDesigner canvas, PDMobjBaseClass o) =>
            Call(canvas, "cnVisualDesigner_MouseDoubleClick", canvas, new MouseEventArgs(MouseButtons.Left, 2, (int)o.X + 10, (int)o.Y + 5, 0));

        /// <summary>The IO wizards' Select Pin, a pin clicked in the selector; Select Pin again and Cancel keeps it; then Create.</summary>
        [Theory]
        [InlineData("ShowAnalogWizard", typeof(objAnalogInput), "SourcePin", "A9")]
        [InlineData("ShowDigitalInputWizard", typeof(objDigitalInput), "SourcePin", "A15")]
        [InlineData("ShowFreqInputQuickForm", typeof(objFreqInput), "SourcePin", "A16")]
        [InlineData("ShowPowerOutputWizard", typeof(objPowerOutput), "OutputPin", "B25")]
        public void IoWizardTakesThePinChosenInThePinSelector(string menuHandler, Type kind, string pinProperty, string pin)
        {
            var canvas = NewCanvas();
            // The pin set must exist before the selector opens, or the clicked pin has nothing to
            // match.
            PinsController.Instance.CreateApex24PinSet();
            ModalAnswer refused = null;
            var answer = AnswerNextModal(f =>
            {
                // The first Select Pin opens the selector, and the reply clicks the pin, which is
                // expected to close it with that pin chosen.
                AnswerNextModal(selector => ClickPin(selector, pin));
                Call(f, "btnSelectPin_Click", null, EventArgs.Empty);
                // The second Select Pin is cancelled, and the pin chosen before must survive it.
                AnswerNextModal(selector => Click(selector, "Cancel"));
                Call(f, "btnSelectPin_Click", null, EventArgs.Empty);
                // Queued to catch any message Create might raise; refused.Shown false proves that
                // none appeared.
                refused = AnswerNextModal(m => m.Close());
                Click(f, "Create");
            });
            Call(canvas, menuHandler, Spawn, null);
            Assert.Null(answer.Error);
            // The caption is the failure text, naming the message box if one did appear.
            Assert.False(refused.Shown, refused.Caption);
            // Matched on the exact type, so a subclass of kind would not count.
            var added = Coordinator.Repository.GetAll().Single(o => o.GetType() == kind);
            Assert.Equal(pin, kind.GetProperty(pinProperty).GetValue(added));
            Assert.Contains(canvas.VisualNodes, n => n.nodeObj == added);
        }

        /// <summary>The pin selector refuses a pin another object uses and one rated under the required current; Clear Pin answers OK with no pin.</summary>
        [Fact]
        public void PinSelectorRefusesUsedAndUnderratedPins()
        {
            NewCanvas();
            PinsController.Instance.CreateApex24PinSet();
            // B25 is taken by this output, so clicking it in the selector must be refused as in
            // use.
            Coordinator.AddObjectToSystem(new objPowerOutput(Coordinator.GetNewObjectVersion()) { Name = "Fan", OutputPin = "B25" });
            // A power output selector whose last argument is the required current, 10 here. B7 at
            // 7 A falls short of it and B34 at 15 A meets it.
            using var selector = new frmPinSelector(PDMPinsType.PowerOutput, null, null, false, 10);
            selector.Show();

            // Each message reply is queued just before the click that should raise it.
            var used = AnswerNextModal(m => m.Close());
            ClickPin(selector, "B25");
            var weak = AnswerNextModal(m => m.Close());
            ClickPin(selector, "B7");                                // PowerOut 6, 7 A
            Assert.Equal(("Pin Unavailable", "Insufficient Current"), (used.Caption, weak.Caption));
            // Neither refused click may leave a pin selected.
            Assert.Null(selector.SelectedPin);

            ClickPin(selector, "B34");                               // PowerOut 1, 15 A, free
            // A valid click sets DialogResult to OK, and the pin's connector name and number join
            // to B34.
            Assert.Equal((DialogResult.OK, "B34"), (selector.DialogResult, $"{selector.SelectedPin.ConnectorName}{selector.SelectedPin.PinNumber}"));

            // Opened with B34 as the current pin. Clear Pin must answer OK with SelectedPin null,
            // unlike Cancel.
            using var clearing = new frmPinSelector(PDMPinsType.PowerOutput, "B34");
            clearing.Show();
            Click(clearing, "Clear Pin");
            Assert.Equal((DialogResult.OK, null), (clearing.DialogResult, clearing.SelectedPin));
        }

        /// <summary>
        /// A power output wizard with no pin chosen refuses Create with a message, and Cancel then
        /// leaves no power output behind.
        /// </summary>
        [Fact]
        public void PowerOutputWithoutPinIsRefused()
        {
            var canvas = NewCanvas();
            ModalAnswer message = null;
            AnswerNextModal(f =>
            {
                // Queued inside the wizard's reply so that it answers the message Create raises.
                message = AnswerNextModal(m => m.Close());
                Click(f, "Create");
                Click(f, "Cancel");
            });
            Call(canvas, "ShowPowerOutputWizard", Spawn, null);
            Assert.Equal("Pin Not Selected", message.Caption);
            Assert.Empty(Coordinator.Repository.GetAll().OfType<objPowerOutput>());
        }

        /// <summary>Add Variable picks an output link in the source tree; double-click re-picks it on the same variable.</summary>
        [Fact]
        public void VariableTakesTheChosenSourceAndDoubleClickRepicksIt()
        {
            var canvas = NewCanvas();
            // The system stats object is present on a new canvas and is the source the tree picks
            // from.
            var system = Added<objSystemStats>();
            AnswerNextModal(f =>
            {
                var tree = AllControls(f).OfType<TreeView>().Single();
                // Main Supply Voltage is expected to be the system object's output link 0.
                tree.SelectedNode = Row(tree, "System Data", "System", "Main Supply Voltage");
                Click(f, "Ok");
            });
            Call(canvas, "ShowVariableWizard", Spawn, null);
            var variable = Added<objVariable>();
            Assert.Equal((system.ObjectID, 0), (variable.ValueSource.SourceObjectID, variable.ValueSource.OutputLinkID));
            // Only the prefix is checked, so the rest of the generated name may change.
            Assert.StartsWith("V_System_Main", variable.Name);

            AnswerNextModal(f =>
            {
                var tree = AllControls(f).OfType<TreeView>().Single();
                Assert.Equal("Main Supply Voltage (ID: 0)", tree.SelectedNode.Text);   // the current source is preselected
                // 5V Rail Voltage is output link 1, so the edit is visible as a change from 0 to
                // 1.
                tree.SelectedNode = Row(tree, "System Data", "System", "5V Rail Voltage");
                Click(f, "Ok");
            });
            Header(canvas, variable);
            Assert.Equal(1, variable.ValueSource.OutputLinkID);
            Assert.Equal(1, variable.getInputLinks().Single().triggerSource.OutputLinkID);   // the canvas's wire comes from the new source
            // The double-click must re-pick the source on the same variable, not add another one.
            Assert.Single(Coordinator.Repository.GetAll().OfType<objVariable>());
        }

        /// <summary>Double-click on an analog input, another unit: the node's second output is named with it.</summary>
        [Fact]
        public void AnalogInputEditNamesItsOutputWithTheNewUnit()
        {
            var canvas = NewCanvas();
            // Added directly at Spawn so that Header's click lands on its node.
            var input = new objAnalogInput(Coordinator.GetNewObjectVersion()) { Name = "OilPressure", SourcePin = "A9", X = Spawn.X, Y = Spawn.Y };
            Coordinator.AddObjectToSystem(input);
            // txtUnit is reached as a field of frmWizAnalogInput.
            AnswerNextModal(f => { ((frmWizAnalogInput)f).txtUnit.Text = "kPa"; Click(f, "Save"); });
            Header(canvas, input);
            Assert.Equal("kPa", input.ReportingUnit);
            // The node's last socket carries the unit in brackets: kPa gives "After TfrFnc (kPa)".
            Assert.Equal("After TfrFnc (kPa)", canvas.VisualNodes.Single(n => n.nodeObj == input).GetSockets().Last().Name);
        }

        /// <summary>Add CAN Input lists the CAN messages' signals; the new variable reads the chosen one.</summary>
        [Fact]
        public void CanInputSelectorAddsAVariableReadingTheSignal()
        {
            var canvas = NewCanvas();
            // The tree lists signals under their message's name, here ECU1.
            var message = new objCANInputMessage(Coordinator.GetNewObjectVersion(), 0x100, "ECU1");
            // The signal's ID is taken from the repository before the message is added, so the new
            // variable can refer to it.
            var rpm = new objCANInputVariable(message.ObjectVersion) { Name = "EngRPM", BitLength = 16, Multiplier = 1, ObjectID = Coordinator.Repository.GetNextUserObjectID() };
            message.Variables.Add(rpm);
            Coordinator.AddObjectToSystem(message);
            var answer = AnswerNextModal(f =>
            {
                var tree = AllControls(f).OfType<TreeView>().Single();
                tree.SelectedNode = Row(tree, "ECU1", "EngRPM");
                Click(f, "Ok");
            });
            Call(canvas, "ShowCanInputSelector", Spawn, null);
            Assert.Equal("Select CAN Variable", answer.Caption);
            var variable = Added<objVariable>();
            // The variable name prefixes the signal's name with V_, and the variable reads output
            // link 1 of the signal.
            Assert.Equal(("V_EngRPM", rpm.ObjectID, 1), (variable.Name, variable.ValueSource.SourceObjectID, variable.ValueSource.OutputLinkID));
        }

        /// <summary>
        /// A keypad made in the keypad wizard (a LED colour chosen in the colour picker), then Add CAN
        /// KeyPad Button: the button clicked in the selector's preview gives a variable on its ON state.
        /// </summary>
        [Fact]
        public void KeypadButtonSelectorAddsAVariableOnTheClickedButton()
        {
            var canvas = NewCanvas();
            objCANKeyPad keypad;
            using (var wizard = new frmWizCANKeyPad(null, "DashPad"))
            {
                wizard.Show();
                // This part number gives the 2 x 3 model, as the import test checks with its six
                // buttons.
                Field<ComboBox>(wizard, "cmbPartNumber").SelectedItem = "Blink PKP-2300-SI";
                keypad = wizard.GetConfiguredKeyPad();
                // Sets the private selected button to the second button, so the colour edit below
                // applies to it.
                typeof(frmWizCANKeyPad).GetField("_selectedButton", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(wizard, keypad.Buttons[1]);
                var green = objCANKeyPadButton.GetDrawingColor(objCANKeyPadButton.KeypadLEDColor.Green);
                // The picker reply clicks the first button whose back colour equals the drawing
                // colour for Green.
                AnswerNextModal(picker => AllControls(picker).OfType<Button>().First(b => b.BackColor == green).PerformClick());
                // The double-click on the state-1 colour label is what opens the picker answered
                // above.
                Call(wizard, "LblState1Color_DoubleClick", null, EventArgs.Empty);
                Field<TextBox>(wizard, "txtCanID").Text = "3C5";
                Call(wizard, "btnFinish_Click", null, EventArgs.Empty);
            }
            Assert.Equal(objCANKeyPadButton.KeypadLEDColor.Green, keypad.Buttons[1].LEDColorState1);
            // Added after the wizard is disposed; the keypad object taken from it earlier keeps
            // its buttons.
            Coordinator.AddObjectToSystem(keypad);

            // 2 rows of 3: the preview's centre is on button 5.
            AnswerNextModal(f =>
            {
                var preview = Field<PictureBox>(f, "picPreview");
                // The click point is half the preview's width and half its height.
                Call(f, "PicPreview_MouseClick", preview, new MouseEventArgs(MouseButtons.Left, 1, preview.Width / 2, preview.Height / 2, 0));
                // OK then adds the variable for the clicked button.
                Click(f, "OK");
            });
            Call(canvas, "ShowKeypadInputSelector", Spawn, null);
            var variable = Added<objVariable>();
            // Buttons[4] is button 5 counted from 1. The variable is named from the keypad name
            // and B5, and it reads output link 2, the ON state.
            Assert.Equal(("DashPad_B5", keypad.Buttons[4].ObjectID, 2), (variable.Name, variable.ValueSource.SourceObjectID, variable.ValueSource.OutputLinkID));
        }

        /// <summary>Export in one keypad wizard's menu, then Import in another's, answering the file dialogs and message boxes.</summary>
        private static void ExportThenImport(frmWizCANKeyPad from, frmWizCANKeyPad to)
        {
            // A random temporary name with the .apx extension keeps runs apart; the file is
            // deleted once the import has read it.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName() + ".apx");
            // Export runs on from first, then Import on to, both answered by the same reply shape.
            foreach (var (wizard, menu) in new[] { (from, "exportKeypadToolStripMenuItem_Click"), (to, "importKeypadToolStripMenuItem_Click") })
            {
                AnswerNextModal(dialog =>
                {
                    // The file dialog's name box is taken to be its first editable drop-down
                    // combo.
                    AllControls(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                    // The & is stripped because a mnemonic marker may appear in the caption;
                    // export shows Save and import shows Open.
                    AllControls(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") is "Save" or "Open").PerformClick();
                    // Closes the message shown after saving or loading.
                    AnswerNextModal(done => done.Close());
                });
                Call(wizard, menu, null, EventArgs.Empty);
            }
            System.IO.File.Delete(file);
        }

        /// <summary>A 2 x 3 keypad exported before Finish and imported into a new keypad wizard (a 1 x 6 one) keeps its model and its buttons' settings.</summary>
        [Fact]
        public void ImportedKeypadKeepsItsButtons()
        {
            NewCanvas();
            using var saved = new frmWizCANKeyPad(null, "DashPad");
            saved.Show();
            Field<ComboBox>(saved, "cmbPartNumber").SelectedItem = "Blink PKP-2300-SI";
            // This edits the button on the object GetConfiguredKeyPad returns, and the export is
            // expected to see it. That object must therefore be the wizard's live keypad.
            saved.GetConfiguredKeyPad().Buttons[1].LEDColorState1 = objCANKeyPadButton.KeypadLEDColor.Red;
            using var wizard = new frmWizCANKeyPad(null, "Copy");
            wizard.Show();
            // The importing wizard starts as the default 1 x 6 model.
            ExportThenImport(saved, wizard);
            var keypad = wizard.GetConfiguredKeyPad();
            // Blink2300 with six buttons and a red second button: the model, the count and the
            // button settings all come from the file.
            Assert.Equal((objCANKeyPad.eKeyPadType.Blink2300, 6, objCANKeyPadButton.KeypadLEDColor.Red), (keypad.KeyPadType, keypad.Buttons.Count, keypad.Buttons[1].LEDColorState1));
        }

        /// <summary>The keypad's own controls, edited after an import, change the imported keypad the wizard returns.</summary>
        [Fact]
        public void KeypadEditsAfterImportReachTheImportedKeypad()
        {
            NewCanvas();
            using var saved = new frmWizCANKeyPad(null, "DashPad");
            saved.Show();
            // Finish is run on the source wizard before it exports.
            Call(saved, "btnFinish_Click", null, EventArgs.Empty);
            using var wizard = new frmWizCANKeyPad(null, "Copy");
            wizard.Show();
            ExportThenImport(saved, wizard);
            // These three are set after the import, and the returned keypad must carry them rather
            // than the file's values.
            Field<NumericUpDown>(wizard, "nudButtonBrightness").Value = 40;
            Field<ComboBox>(wizard, "cmbBLColour").SelectedItem = objCANKeyPad.BLColor.Blue;
            Field<CheckBox>(wizard, "chkStoreState").Checked = true;
            var keypad = wizard.GetConfiguredKeyPad();
            Assert.Equal((40, objCANKeyPad.BLColor.Blue, true), (keypad.ButtonBrightness, keypad.BacklightColor, keypad.StoreButtonStates));
        }

        /// <summary>Two state-based buttons keep the on-state counts set on them as the selection moves between them.</summary>
        [Fact]
        public void KeypadButtonsKeepTheirOnStatesAcrossSelection()
        {
            using var wizard = new frmWizCANKeyPad(null, "DashPad");
            wizard.Show();
            var pic = Field<PictureBox>(wizard, "picKeypad");
            // Makes the selected button state-based and sets its on-state count.
            void Set(int onStates)
            {
                Field<ComboBox>(wizard, "cmbButtonType").SelectedItem = objCANKeyPadButton.eCANButtonType.StateBased;
                Field<NumericUpDown>(wizard, "nudOnStates").Value = onStates;
            }
            // Paints into a throwaway bitmap so that buttonRects holds each button's rectangle,
            // then clicks the centre of the rectangle with the given index.
            void Pick(int index)
            {
                using (var bmp = new Bitmap(pic.Width, pic.Height))
                using (var g = Graphics.FromImage(bmp))
                    Call(wizard, "picKeypad_Paint", pic, new PaintEventArgs(g, pic.ClientRectangle));
                // buttonRects is a private list of index and rectangle pairs, filled by the paint
                // handler.
                var rect = Field<List<(int index, Rectangle rect)>>(wizard, "buttonRects").Single(b => b.index == index).rect;
                Call(wizard, "picKeypad_MouseClick", pic, new MouseEventArgs(MouseButtons.Left, 1, rect.X + rect.Width / 2, rect.Y + rect.Height / 2, 0));
            }
            // Trace: button 0 starts selected and gets 3, button 1 is picked and gets 2, then
            // button 0 is picked again. nudOnStates must then show 3, and button 1 must still hold
            // 2.
            Set(3);
            Pick(1);
            Set(2);
            Pick(0);
            var keypad = wizard.GetConfiguredKeyPad();
            // The on-state counts are checked on both buttons, together with the number the
            // control shows after the selection moved back.
            Assert.Equal((3, 2, 3m), (keypad.Buttons[0].NumStates, keypad.Buttons[1].NumStates, Field<NumericUpDown>(wizard, "nudOnStates").Value));
        }

        /// <summary>
        /// Maths block: a variable, an expression, a name (a name in use is refused); the block is
        /// added once. Double-click reopens it and Save keeps the new expression.
        /// </summary>
        [Fact]
        public void MathsBlockCreatesAndDoubleClickEdits()
        {
            var canvas = NewCanvas();
            ModalAnswer duplicate = null;
            var answer = AnswerNextModal(f =>
            {
                // Answers the name prompt that Add Variable opens, naming the variable Rpm.
                AnswerNextModal(name => { AllControls(name).OfType<TextBox>().Single().Text = "Rpm"; Click(name, "OK"); });
                Call(f, "btnAddVariable_Click", null, EventArgs.Empty);
                // The expression refers to the new variable with a $ prefix.
                AllControls(f).OfType<TextBox>().Single(t => t.Name == "txtExpression").Text = "$Rpm / 60";
                // The block-name prompt opened by OK / Save. System is typed first and refused as
                // in use. The error's reply queues a second prompt answer, RevsPerSec, before
                // closing the message.
                AnswerNextModal(name =>
                {
                    AllControls(name).OfType<TextBox>().Single().Text = "System";
                    duplicate = AnswerNextModal(m =>
                    {
                        AnswerNextModal(again => { AllControls(again).OfType<TextBox>().Single().Text = "RevsPerSec"; Click(again, "OK"); });
                        m.Close();
                    });
                    Click(name, "OK");
                });
                Click(f, "OK / Save");
            });
            Call(canvas, "ShowMathsBlockWizard", Spawn, null);
            Assert.Null(answer.Error);
            // Error is the caption of the message for the name already in use.
            Assert.Equal("Error", duplicate.Caption);
            var block = Assert.Single(Coordinator.Repository.GetAll().OfType<objMathsBlock>());
            Assert.Equal(("RevsPerSec", "$Rpm / 60"), (block.Name, block.Expression));
            // Only the variable added through Add Variable is mapped.
            Assert.Equal(new[] { "Rpm" }, block.VariableMappings.Keys);
            // 1800 / 60 = 30, so the stored expression evaluates as it was typed.
            Assert.Equal(30, Maths(block.Expression, new Dictionary<string, double> { ["Rpm"] = 1800 }));

            var edit = AnswerNextModal(f =>
            {
                AllControls(f).OfType<TextBox>().Single(t => t.Name == "txtExpression").Text = "$Rpm / 30";
                // Confirms the name prompt unchanged, keeping RevsPerSec.
                AnswerNextModal(name => Click(name, "OK"));
                Click(f, "OK / Save");
            });
            Header(canvas, block);
            Assert.Equal("Edit Maths Block", edit.Caption);
            Assert.Equal(("RevsPerSec", "$Rpm / 30"), (block.Name, block.Expression));

            // An expression that does not parse is refused with the parser's message.
            ModalAnswer refused = null;
            AnswerNextModal(f =>
            {
                AllControls(f).OfType<TextBox>().Single(t => t.Name == "txtExpression").Text = "$Rpm /";
                // The parse error appears after the name prompt's OK, so its reply is queued
                // inside that prompt's reply.
                AnswerNextModal(name => { refused = AnswerNextModal(m => m.Close()); Click(name, "OK"); });
                Click(f, "OK / Save");
                // Cancel closes the wizard after the refusal.
                Click(f, "Cancel");
            });
            Header(canvas, block);
            Assert.Equal("Parsing Error", refused.Caption);

            // An ADD block from the menu (made with an empty expression) takes an edit.
            Call(canvas, "AddMathBlock", "ADD", new PointF(600, 400));
            // A menu ADD block is named "ADD Block".
            var add = Coordinator.Repository.GetAll().OfType<objMathsBlock>().Single(b => b.Name == "ADD Block");
            AnswerNextModal(f =>
            {
                AllControls(f).OfType<TextBox>().Single(t => t.Name == "txtExpression").Text = "$A - $B";
                AnswerNextModal(name => Click(name, "OK"));
                Click(f, "OK / Save");
            });
            Header(canvas, add);
            Assert.Equal("$A - $B", add.Expression);
            // Once the edited expression parses, the parsed JSON must contain no Error text.
            Assert.DoesNotContain("Error", add.ParsedExpressionJson);
        }

        /// <summary>A refused edit (new name, new variable, expression that does not parse) leaves the block as it was.</summary>
        [Fact]
        public void MathsBlockRefusedEditLeavesTheBlock()
        {
            var canvas = NewCanvas();
            // Built directly with Rpm mapped to an empty TriggerSource, so no wizard has been
            // involved yet.
            var block = new objMathsBlock(Coordinator.GetNewObjectVersion(), "$Rpm / 60", new Dictionary<string, TriggerSource> { ["Rpm"] = new TriggerSource() }) { Name = "RevsPerSec" };
            Coordinator.AddObjectToSystem(block);
            // Saved so the JSON can be compared after the refused edit.
            string json = block.ParsedExpressionJson;

            ModalAnswer refused = null;
            AnswerNextModal(f =>
            {
                // The edit adds a new variable, Oil, and a broken expression; both must be
                // discarded.
                AnswerNextModal(name => { AllControls(name).OfType<TextBox>().Single().Text = "Oil"; Click(name, "OK"); });
                Call(f, "btnAddVariable_Click", null, EventArgs.Empty);
                AllControls(f).OfType<TextBox>().Single(t => t.Name == "txtExpression").Text = "$Oil /";
                AnswerNextModal(name =>
                {
                    AllControls(name).OfType<TextBox>().Single().Text = "OilRate";
                    // The parse error comes after the name prompt's OK, so its reply is queued
                    // inside that prompt's reply.
                    refused = AnswerNextModal(m => m.Close());
                    Click(name, "OK");
                });
                Click(f, "OK / Save");
                Click(f, "Cancel");
            });
            Header(canvas, block);
            Assert.Equal("Parsing Error", refused.Caption);
            // Name, expression and parsed JSON must all be as before the edit.
            Assert.Equal(("RevsPerSec", "$Rpm / 60", json), (block.Name, block.Expression, block.ParsedExpressionJson));
            // The variable Oil added during the refused edit must not stay in the mappings.
            Assert.Equal(new[] { "Rpm" }, block.VariableMappings.Keys);
        }

        /// <summary>
        /// The logic block wizard: Add Variable names Door, the expression uses it, and the name
        /// prompt gives DoorOpen. The test expects one block, placed on the canvas.
        /// </summary>
        [Fact]
        public void LogicBlockCreatesWithItsVariableAndName()
        {
            var canvas = NewCanvas();
            var answer = AnswerNextModal(f =>
            {
                AnswerNextModal(name => { AllControls(name).OfType<TextBox>().Single().Text = "Door"; Click(name, "OK"); });
                Call(f, "btnAddVariable_Click", null, EventArgs.Empty);
                AllControls(f).OfType<TextBox>().Single(t => t.Name == "txtExpression").Text = "NOT $Door";
                // First rather than Single, so this name prompt may hold more than one text box.
                AnswerNextModal(name => { AllControls(name).OfType<TextBox>().First().Text = "DoorOpen"; Click(name, "OK"); });
                Click(f, "OK / Save");
            });
            Call(canvas, "ShowLogicBlockWizard", Spawn, null);
            Assert.Null(answer.Error);
            var block = Assert.Single(Coordinator.Repository.GetAll().OfType<objLogicBlock>());
            Assert.Equal(("DoorOpen", "NOT $Door"), (block.Name, block.Expression));
            Assert.Equal(new[] { "Door" }, block.VariableMappings.Keys);
            Assert.Contains(canvas.VisualNodes, n => n.nodeObj == block);
        }

        /// <summary>The connector's name prompt refuses a name with other than letters and digits and asks again.</summary>
        [Fact]
        public void ConnectorNameIsCheckedThenAdded()
        {
            var canvas = NewCanvas();
            ModalAnswer refused = null;
            AnswerNextModal(f =>
            {
                // The space and the ! are both outside letters and digits.
                AllControls(f).OfType<TextBox>().Single().Text = "Bad Name!";
                // The refusal's reply queues a second name prompt before closing the message, so
                // the wizard asks again and takes Loom2.
                refused = AnswerNextModal(m =>
                {
                    AnswerNextModal(again => { AllControls(again).OfType<TextBox>().Single().Text = "Loom2"; Click(again, "OK"); });
                    m.Close();
                });
                Click(f, "OK");
            });
            Call(canvas, "ShowConnectorWizard", Spawn, null);
            Assert.Equal("Invalid Name", refused.Caption);
            Assert.Equal("Loom2", Assert.Single(Coordinator.Repository.GetAll().OfType<objConnector>()).Name);
        }

        /// <summary>Double-click on the System node opens its settings: Save writes them to the node's object, Cancel does not.</summary>
        [Fact]
        public void SystemStatsSaveAndCancel()
        {
            var canvas = NewCanvas();
            var system = Added<objSystemStats>();
            int before = system.StatusLEDBrightness;
            // Cancel first: 55 is typed but must not be kept.
            AnswerNextModal(f => { Field<NumericUpDown>(f, "numStatusLEDBrightness").Value = 55; Click(f, "Cancel"); });
            Header(canvas, system);
            Assert.Equal(before, system.StatusLEDBrightness);

            var answer = AnswerNextModal(f => { Field<NumericUpDown>(f, "numStatusLEDBrightness").Value = 55; Click(f, "Save"); });
            Header(canvas, system);
            // The System node's double-click opens a form with this caption.
            Assert.Equal("System Settings", answer.Caption);
            Assert.Equal(55, system.StatusLEDBrightness);
        }

        /// <summary>The interactive header colours the pins the design's inputs and outputs use, over the always-on ones.</summary>
        [Fact]
        public void InteractiveHeaderShowsTheDesignsPins()
        {
            NewCanvas();
            PinsController.Instance.CreateApex24PinSet();
            Coordinator.AddObjectToSystem(new objPowerOutput(Coordinator.GetNewObjectVersion()) { Name = "Fan", OutputPin = "B25" });
            Coordinator.AddObjectToSystem(new objAnalogInput(Coordinator.GetNewObjectVersion()) { Name = "OilTemp", SourcePin = "A9" });
            using var header = new frmInteractiveHeader();
            header.Show();
            // A private map from pin name to category, read after Show has built it.
            var categories = Field<Dictionary<string, HeaderPinCategory>>(header, "_pinCategories");
            Assert.Equal(HeaderPinCategory.PowerOutput, categories["B25"]);
            Assert.Equal(HeaderPinCategory.AnalogInput, categories["A9"]);
            // B30 is used by no object yet is listed as an always-active CAN pin.
            Assert.Equal(HeaderPinCategory.AlwaysActive_CAN, categories["B30"]);
            // B34 is not used by the design, so it stays Unused.
            Assert.Equal(HeaderPinCategory.Unused, categories["B34"]);
        }

        /// <summary>
        /// Parses against a map with one empty TriggerSource per value name, so only those names
        /// parse as variables. The tree is then evaluated with the values through the private
        /// EvaluateLogicTree, and the asserts read the double result as 1 for true and 0 for false.
        /// </summary>
        private static double Logic(string expression, Dictionary<string, double> values)
        {
            var map = values.Keys.ToDictionary(k => k, k => new TriggerSource());
            var parsed = LogicExpressionParser.Parse(expression, map);
            Assert.True(parsed.Success, parsed.ErrorMessage);
            return (double)typeof(LogicExpressionTester).GetMethod("EvaluateLogicTree", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { parsed.ParsedTree, values });
        }

        /// <summary>
        /// Works like Logic but evaluates through EvaluateMathTreeForTest, whose nullable result is
        /// null when no value comes out, as for division by zero.
        /// </summary>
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
            // With A = 1 and B = 0, 1 XOR 0 gives 1.
            Assert.Equal(1, Logic("$A XOR $B", v));
            // TRUE parses as a literal, so 1 NAND TRUE is NOT (1 AND 1), which is 0.
            Assert.Equal(0, Logic("$A NAND TRUE", v));

            var map = v.Keys.ToDictionary(k => k, k => new TriggerSource());
            // A single extra closing bracket yields exactly this message.
            Assert.Equal("Mismatched parentheses", LogicExpressionParser.Parse("($A AND $B))", map).ErrorMessage);
            Assert.False(LogicExpressionParser.Parse("$A AND", map).Success);
            // $Missing is not in the map, so it is rejected as an unexpected token.
            Assert.StartsWith("Unexpected token", LogicExpressionParser.Parse("$A AND $Missing", map).ErrorMessage);
        }

        /// <summary>AND, OR and NOT join comparisons; they do not bind into them.</summary>
        [Fact]
        public void LogicJoinsComparisons()
        {
            var v = new Dictionary<string, double> { ["B"] = 0, ["Speed"] = 30 };
            // 30 > 20 and 0 == 0 both hold, so the whole AND gives 1.
            Assert.Equal(1, Logic("$Speed > 20 AND $B == 0", v));
            Assert.Equal(1, Logic("$Speed < 20 OR $B == 0", v));
            // NOT covers the whole comparison: 30 > 50 is false, so NOT gives 1. NOT taken on
            // $Speed alone would give 0 > 50, which is 0.
            Assert.Equal(1, Logic("NOT $Speed > 50", v));
        }

        /// <summary>
        /// Maths precedence, brackets, left-to-right subtraction, division by zero, and refused
        /// parses.
        /// </summary>
        [Fact]
        public void MathsExpressionsParseAndEvaluate()
        {
            var v = new Dictionary<string, double> { ["RPM"] = 3000, ["Temp"] = 90 };
            Assert.Equal(3090, Maths("$RPM + $Temp", v));
            // Multiplication first: 3000 - 180 = 2820.
            Assert.Equal(3000 - 90 * 2, Maths("$RPM - $Temp * 2", v));
            // Brackets first: 2910 * 2 = 5820.
            Assert.Equal((3000 - 90) * 2, Maths("($RPM - $Temp) * 2", v));
            // (10 - 3) - 2 = 5, while grouping from the right would give 10 - (3 - 2) = 9.
            Assert.Equal(5, Maths("10 - 3 - 2", v));                // left to right
            Assert.Null(Maths("$RPM / 0", v));                      // division by zero gives no value

            var map = v.Keys.ToDictionary(k => k, k => new TriggerSource());
            // An unclosed bracket fails the parse.
            Assert.False(MathsExpressionParser.Parse("($RPM + 1", map).Success);
            // $Oil is not in the map, so the parse fails.
            Assert.False(MathsExpressionParser.Parse("$RPM + $Oil", map).Success);
        }

        /// <summary>A sign right after an operator belongs to the next operand.</summary>
        [Fact]
        public void MathsSignAfterAnOperator()
        {
            var v = new Dictionary<string, double> { ["Temp"] = 90 };
            // 90 * -2 = -180.
            Assert.Equal(-180, Maths("$Temp * -2", v));
            // The sign binds to the exponent: 2 ^ -1 = 0.5.
            Assert.Equal(0.5, Maths("2 ^ -1", v));
            // 90 - (-2) = 92.
            Assert.Equal(92, Maths("$Temp - -2", v));
            // A leading minus applies to 3: -3 + 2 = -1.
            Assert.Equal(-1, Maths("-3 + 2", v));
            // A sign right after an opening bracket is also accepted.
            Assert.Equal(-3, Maths("(-3)", v));
        }

        /// <summary>
        /// The 1D table: interpolating between the first and last selected rows rewrites the rows
        /// between; one row is refused; Finish writes the table back to the caller's curve, Cancel
        /// does not.
        /// </summary>
        [Fact]
        public void TransferFunctionTableRules()
        {
            // Stops any queued replies before the editor is opened directly, without a menu
            // handler.
            StopModalTimers();
            var curve = new TransferFunction(16, "X", "Y");
            // Inputs run from 0 to 15 and every output is 0, except 40 at row 6.
            for (int i = 0; i < 16; i++) { curve.InputArray[i] = i; curve.OutputArray[i] = 0; }
            curve.OutputArray[6] = 40;

            using (var editor = new frmWizTransferFunctionEditor(curve))
            {
                editor.Show();
                var grid = AllControls(editor).OfType<DataGridView>().Single();
                grid.ClearSelection();
                // Rows 2 and 6 are selected, so linear steps go from 0 to 40 over four intervals,
                // 10 each: 0, 10, 20, 30, 40.
                grid.Rows[2].Cells[1].Selected = true;
                grid.Rows[6].Cells[1].Selected = true;
                // InterpolationType is a private nested enum, so Linear is parsed by name.
                var linear = Enum.Parse(typeof(frmWizTransferFunctionEditor).GetNestedType("InterpolationType", BindingFlags.NonPublic), "Linear");
                Call(editor, "InterpolateSelectedRows", linear);

                grid.ClearSelection();
                grid.Rows[9].Cells[1].Selected = true;
                var refused = AnswerNextModal(m => m.Close());
                // With only row 9 selected, the interpolation is refused with an Interpolation
                // message.
                Call(editor, "InterpolateSelectedRows", linear);
                Assert.Equal("Interpolation", refused.Caption);

                Assert.Equal(0, curve.OutputArray[4]);              // not yet written back
                Click(editor, "Finish");
                Assert.Equal(DialogResult.OK, editor.DialogResult);
            }
            // After Finish, rows 2 to 6 of the caller's curve hold the interpolated values.
            Assert.Equal(new float[] { 0, 10, 20, 30, 40 }, curve.OutputArray.Skip(2).Take(5));
            // The refused interpolation on row 9 left it at 0.
            Assert.Equal(0, curve.OutputArray[9]);

            using (var editor = new frmWizTransferFunctionEditor(curve))
            {
                editor.Show();
                var grid = AllControls(editor).OfType<DataGridView>().Single();
                // Typed and then cancelled, so row 3 must keep the 10 that Finish wrote earlier.
                grid.Rows[3].Cells[1].Value = "77";
                Click(editor, "Cancel");
            }
            Assert.Equal(10, curve.OutputArray[3]);
        }

        /// <summary>
        /// Typing in a table cell being edited: '.' and Backspace edit the text and open no Apply
        /// Formula or Set Value prompt.
        /// </summary>
        [Fact]
        public void TypingInATableCellOpensNoPrompt()
        {
            StopModalTimers();
            using (var editor = new frmWizTransferFunctionEditor(new TransferFunction(16, "X", "Y")))
            {
                editor.Show();
                var grid = AllControls(editor).OfType<DataGridView>().Single();
                grid.CurrentCell = grid.Rows[3].Cells[1];
                // BeginEdit(true) selects all the text in the cell's editing control and returns
                // whether editing began.
                Assert.True(grid.BeginEdit(true));
                var box = Assert.IsAssignableFrom<TextBox>(grid.EditingControl);
                // The finally clears the replies queued for prompts that are expected never to
                // open.
                try
                {
                    foreach (var key in new[] { Keys.OemPeriod, Keys.Back })
                    {
                        // Each key gets a fresh reply, so any prompt it opened would be closed and
                        // recorded.
                        var prompt = AnswerNextModal(m => m.Close());
                        // OnKeyDown is protected, so it is invoked by name on the editing text
                        // box.
                        Call(box, "OnKeyDown", new KeyEventArgs(key));
                        Assert.False(prompt.Shown, $"{key} opened {prompt.Caption}");
                    }
                }
                finally { StopModalTimers(); }
            }
        }
    }
}
