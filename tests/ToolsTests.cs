/*
 * Drives the program's tool forms and helper classes as a user would, reaching their private
 * controls and methods by reflection, pressing their buttons and then checking what landed in the
 * coordinator's repository, the settings, the sensor library or the pin list. Message boxes and
 * modal dialogs are answered by Windows Forms timers (Messages, OnWindow, Answer) that poll
 * Application.OpenForms while the action blocks in the dialog's own message loop. Several tests
 * share process-wide state: the coordinator singleton, the settings object, the sensor library
 * file and the pins; each test that changes one puts it back in a finally block. Builder and
 * wizard tests call BlankDesign first, so the object counts and IDs they check start from an
 * empty, offline design.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EVLAZA.Core;
using EVLAZA.Core.StateMachine;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;
using EVLAZA.UI;
using EVLAZA.UI.CircuitBuilder;
using EVLAZA.UI.CircuitBuilder.Dynamic;
using EVLAZA.UI.NodeVisualSystem.NodeObjects;
using EVLAZA.UI.Tutorial;
using Xunit;

namespace EVLAZA.Tests.Xunit
{
    /// <summary>
    /// The tools: preferences (default project folder), the sensor database, the circuit builders,
    /// the dynamic wizard, the basic tutorial's checks and the thermistor calculator, through the
    /// forms and classes MainForm's handlers open.
    /// </summary>
    [CollectionDefinition("Tools", DisableParallelization = true)]
    public class ToolsCollection { }

    /// <summary>
    /// Joins the collection defined just above, whose DisableParallelization keeps these tests from
    /// running alongside any other collection while they touch the shared singletons and files.
    /// </summary>
    [Collection("Tools")]
    public class ToolsTests
    {
        /// <summary>
        /// The one coordinator of the process: every test here reads and changes the same instance,
        /// so objects added by one test stay until BlankDesign resets the repository.
        /// </summary>
        private static readonly PDMApplicationCoordinator Coordinator = PDMApplicationCoordinator.Instance;
        /// <summary>
        /// Reaches private as well as public instance members. Field, Call and the message box
        /// reader all use it, so they find members that the forms keep private.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>Properties.Settings.Default.DefaultProjectFolder (the settings class is internal).</summary>
        private static string DefaultFolder
        {
            // Reads the setting through the cached PropertyInfo; the cast expects a string, so a
            // setting of another type would throw InvalidCastException.
            get => (string)SettingsProperty.GetValue(Settings);
            // Writes the shared settings object. The tests keep the old value first and put it
            // back through this setter in their finally blocks.
            set => SettingsProperty.SetValue(Settings, value);
        }
        /// <summary>
        /// The settings type is internal, so it is looked up by name in the assembly that holds
        /// frmPreferences, and its static Default instance is read once.
        /// </summary>
        private static readonly object Settings = typeof(frmPreferences).Assembly.GetType("EVLAZA.Properties.Settings").GetProperty("Default").GetValue(null);
        /// <summary>
        /// Has to stay below Settings: static field initializers run in textual order, and this one
        /// calls Settings.GetType(). Swapped, Settings would still be null here and the type's
        /// initializer would throw.
        /// </summary>
        private static readonly PropertyInfo SettingsProperty = Settings.GetType().GetProperty("DefaultProjectFolder");

        /// <summary>Shows a form without blocking, so its buttons take clicks.</summary>
        private static T Shown<T>(T form) where T : Form
        {
            // Modeless Show returns at once, so the test can fill fields and click the form's
            // buttons, then dispose the form through the using that wraps the call.
            form.Show();
            return form;
        }

        /// <summary>
        /// Looks the field up on the runtime type. Private fields declared on a base class are not
        /// found with these flags, and a wrong name gives null and a NullReferenceException on
        /// GetValue.
        /// </summary>
        private static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, Any).GetValue(owner);

        /// <summary>
        /// Calls a parameterless method by name. An exception thrown inside it arrives wrapped in
        /// TargetInvocationException, and an overloaded name makes GetMethod throw
        /// AmbiguousMatchException.
        /// </summary>
        private static void Call(object owner, string method) => owner.GetType().GetMethod(method, Any).Invoke(owner, null);

        /// <summary>Sets a builder's pin row as a pick in the pin selector does.</summary>
        private static void SetPin(Form builder, string row, string pin)
        {
            // The pin row is one of the builder's private fields. Its Pin property is set the way
            // the selector sets it, so the builder's Create handler reads the pin from the row as
            // it would after a real pick.
            object pinRow = Field<object>(builder, row);
            pinRow.GetType().GetProperty("Pin").SetValue(pinRow, pin);
        }

        /// <summary>Runs <paramref name="action"/> and returns the text of each message box it shows, closing them.</summary>
        private static List<string> Messages(Action action)
        {
            // Texts in the order the boxes were seen. The list is empty when the action shows no
            // box.
            var seen = new List<string>();
            // A Windows Forms timer ticks on the UI thread, and only while messages are pumped. A
            // modal message box pumps them inside action(), so the timer can find the box and
            // close it.
            using var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // ToList takes a snapshot, because closing a form inside the loop would change
                // OpenForms while it is being enumerated.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    // The program's own message box form is picked out by its type name, and its
                    // text is read from the private msgbox_text field, not from the window
                    // caption.
                    if (f.GetType().Name != "MessageBoxForm") continue;
                    seen.Add((string)f.GetType().GetField("msgbox_text", Any).GetValue(f));
                    // Closing the box ends its modal loop, so the call inside action() returns and
                    // the action goes on, possibly to show the next box.
                    f.Close();
                }
            };
            // Started before the action so that it is already running when a box blocks. Leaving
            // the using disposes it, so no tick fires after this method returns.
            timer.Start();
            action();
            return seen;
        }

        /// <summary>
        /// A link to output number `output` of `source`, in the shape the builders and the logic
        /// gate store in their trigger fields.
        /// </summary>
        private static TriggerSource Link(PDMobjBaseClass source, int output) => new TriggerSource { SourceObjectID = source.ObjectID, OutputLinkID = output };

        private static void AssertLinked(TriggerSource trigger, PDMobjBaseClass source, int output)
        {
            // Checked first, so a missing link fails here with a clear message and not with a
            // NullReferenceException on the next lines.
            Assert.NotNull(trigger);
            Assert.Equal(source.ObjectID, trigger.SourceObjectID);
            Assert.Equal(output, trigger.OutputLinkID);
        }

        // ---------------- Preferences: Default Project Folder ----------------

        [Fact]
        public void DefaultProjectFolderIsWhereOpenAndSaveDialogsStart()
        {
            // The setting is shared with the program and with the next test, so its value is kept
            // and restored in finally.
            string old = DefaultFolder;
            // A new, empty folder with a random name, so nothing left from an earlier run can
            // satisfy the assertions.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                using (var prefs = Shown(new frmPreferences()))
                {
                    Field<TextBox>(prefs, "txtProjectFolder").Text = folder;
                    // OK closing with DialogResult.OK shows the folder was accepted and stored.
                    Field<Button>(prefs, "btnOK").PerformClick();
                    Assert.Equal(DialogResult.OK, prefs.DialogResult);
                }

                using var open = new OpenFileDialog();
                // With no file name given, the helper sets both the start folder and a file name.
                // As asserted, for folder /tmp/abc the FileName becomes Path.Combine("/tmp/abc", "
                // "), the folder, a separator and one space.
                ProjectFolderHelper.ApplyDefaultStartFolder(open);
                Assert.Equal(folder, open.InitialDirectory);
                Assert.Equal(Path.Combine(folder, " "), open.FileName);

                // A file name already given is kept.
                using var save = new SaveFileDialog { FileName = "design.pdmproj" };
                // Here the file name is already set, so only InitialDirectory changes and
                // "design.pdmproj" stays.
                ProjectFolderHelper.ApplyDefaultStartFolder(save);
                Assert.Equal(folder, save.InitialDirectory);
                Assert.Equal("design.pdmproj", save.FileName);
            }
            finally
            {
                DefaultFolder = old;
                // Recursive, in case the folder got files during the test.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void DefaultFolderRulesMissingFolderAndRemembering()
        {
            // Same save-and-restore of the shared setting as in the test above.
            string old = DefaultFolder;
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                // A folder that does not exist is refused with a message and not stored.
                DefaultFolder = "";
                // The setting is emptied first, so the check below can tell that the missing
                // folder was not stored.
                using (var prefs = Shown(new frmPreferences()))
                {
                    // A path beside the real folder that was never created.
                    Field<TextBox>(prefs, "txtProjectFolder").Text = folder + "-missing";
                    // The refusal comes as a message box, which Messages closes and returns.
                    var shown = Messages(() => Field<Button>(prefs, "btnOK").PerformClick());
                    Assert.Contains(shown, m => m.StartsWith("The folder does not exist"));
                    // Still empty: a refused folder leaves the setting as it was.
                    Assert.Equal("", DefaultFolder);
                }

                // A file chosen in a dialog remembers its folder; a deleted folder falls back
                // without clearing the setting.
                ProjectFolderHelper.RememberFrom(Path.Combine(folder, "x.pdmproj"));
                // RememberFrom stores the directory of the file it is given, not the file path
                // itself.
                Assert.Equal(folder, DefaultFolder);
                Assert.Equal(folder, ProjectFolderHelper.GetDefault());
                // A non-recursive delete is enough, since nothing was written into the folder.
                Directory.Delete(folder);
                // Once the stored folder is gone, GetDefault answers with a different folder that
                // does exist, while the stored setting keeps the deleted path.
                Assert.NotEqual(folder, ProjectFolderHelper.GetDefault());
                Assert.True(Directory.Exists(ProjectFolderHelper.GetDefault()));
                Assert.Equal(folder, DefaultFolder);
            }
            finally
            {
                DefaultFolder = old;
                // Guarded, because the folder was already deleted unless an assertion failed
                // before that.
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        // ---------------- Sensor database ----------------

        private static SensorDefinition Sensor(string category, string name, string part, float top) =>
            new SensorDefinition(category, name, part, new TransferFunction(2, "V", "°C")
            {
                InputArray = new List<float> { 0f, 5f },
                OutputArray = new List<float> { 0f, top },
            });

        /// <summary>Runs <paramref name="body"/> with the library file restored afterwards.</summary>
        private static void WithLibrary(Action<string> body)
        {
            // The library file the repository uses. Its whole text is kept so the test's sensors
            // can be taken out again by rewriting it.
            string library = SensorRepository.GetDefaultFilePath();
            string before = File.ReadAllText(library);
            // Only a path is made here; the body creates the file by exporting to it.
            string export = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            try { body(export); }
            finally
            {
                // The file is rewritten first, then Load reads it again, so the repository in
                // memory drops the sensors the test added. Without Load, later tests would still
                // see them.
                File.WriteAllText(library, before);
                SensorRepository.Load();
                // File.Delete does not throw when the body never wrote the export.
                File.Delete(export);
            }
        }

        [Fact]
        public void SensorsExportAndImportBackUnderEachCollisionMode()
        {
            WithLibrary(export =>
            {
                // A random top-level name keeps these sensors apart from real library entries. The
                // slash makes "Oil" a subcategory; its parent is checked at the end.
                string cat = "Test " + Path.GetRandomFileName() + "/Oil";
                SensorRepository.Save(Sensor(cat, "Oil Temp", "PN-1", 150f));
                SensorRepository.Save(Sensor(cat, "Oil Press", "PN-2", 10f));
                // The export holds the two sensors as they are now: Oil Temp with PN-1 and a top
                // of 150.
                SensorRepository.ExportToFile(export, SensorRepository.GetByCategory(cat).ToList());

                // The library's copies change after the export.
                SensorRepository.Save(Sensor(cat, "Oil Temp", "PN-1b", 120f));

                // Skip leaves both names alone: 0 imported, 2 skipped, 0 replaced, and Oil Temp
                // keeps the later PN-1b.
                var skip = SensorRepository.ImportFromFile(export, SensorImportCollisionMode.Skip);
                Assert.Equal((0, 2, 0), (skip.ImportedCount, skip.SkippedCount, skip.ReplacedCount));
                Assert.Equal("PN-1b", SensorRepository.GetSensor(cat, "Oil Temp").PartNumber);

                // ReplaceExisting overwrites both. Oil Temp goes back to PN-1 with output points 0
                // and 150 from the file.
                var replace = SensorRepository.ImportFromFile(export, SensorImportCollisionMode.ReplaceExisting);
                Assert.Equal(2, replace.ReplacedCount);
                var oil = SensorRepository.GetSensor(cat, "Oil Temp");
                Assert.Equal("PN-1", oil.PartNumber);
                Assert.Equal(new List<float> { 0f, 150f }, oil.TransferFunction.OutputArray);

                // KeepBothAutoRename adds both under new names with " (2)", so the category holds
                // four sensors, two of them renamed.
                var both = SensorRepository.ImportFromFile(export, SensorImportCollisionMode.KeepBothAutoRename);
                Assert.Equal((2, 2), (both.ImportedCount, both.RenamedCount));
                Assert.Equal(new[] { "Oil Press", "Oil Press (2)", "Oil Temp", "Oil Temp (2)" },
                    SensorRepository.GetByCategory(cat).Select(s => s.Name).OrderBy(n => n).ToArray());
                Assert.Contains(cat, SensorRepository.AvailableCategoryPaths);
                // The parent path "Test xxx" is listed as a category too, though no sensor was
                // saved directly under it.
                Assert.Contains(cat.Split('/')[0], SensorRepository.AvailableCategoryPaths);
            });
        }

        [Fact]
        public void SensorLibraryRulesDeleteRenameCategoryAndRepeatedRenames()
        {
            WithLibrary(export =>
            {
                string root = "Test " + Path.GetRandomFileName();
                SensorRepository.Save(Sensor(root + "/Fuel", "Level", "", 100f));
                // "Level" and "Level (2)" are both taken before any import.
                SensorRepository.Save(Sensor(root + "/Fuel", "Level (2)", "", 100f));

                // An exported file holding the same name twice renames past names already taken.
                SensorRepository.ExportToFile(export, new[] { Sensor(root + "/Fuel", "Level", "", 1f) });
                // The imported "Level" finds "Level" and "Level (2)" taken and becomes "Level
                // (3)". The second import below becomes "Level (4)", as asserted.
                SensorRepository.ImportFromFile(export, SensorImportCollisionMode.KeepBothAutoRename);
                SensorRepository.ImportFromFile(export, SensorImportCollisionMode.KeepBothAutoRename);
                Assert.Equal(new[] { "Level", "Level (2)", "Level (3)", "Level (4)" },
                    SensorRepository.GetByCategory(root + "/Fuel").Select(s => s.Name).OrderBy(n => n).ToArray());

                // A category moves with its sensors; it can't take the name of one that exists.
                Assert.True(SensorRepository.RenameCategory(root + "/Fuel", root + "/Tank"));
                // Nothing is left under the old path; all four sensors moved.
                Assert.Empty(SensorRepository.GetByCategory(root + "/Fuel"));
                Assert.Equal(4, SensorRepository.GetByCategory(root + "/Tank").Count());
                // Refused: root is already a category path, as the parent of root/Tank.
                Assert.False(SensorRepository.RenameCategory(root + "/Tank", root));

                // True for a sensor that exists; deleting it again below gives false, and the
                // count drops from 4 to 3.
                Assert.True(SensorRepository.DeleteSensor(root + "/Tank", "Level (4)"));
                Assert.False(SensorRepository.DeleteSensor(root + "/Tank", "Level (4)"));
                Assert.Equal(3, SensorRepository.GetByCategory(root + "/Tank").Count());

                // A missing file throws FileNotFoundException and gives no import result.
                Assert.Throws<FileNotFoundException>(() => SensorRepository.ImportFromFile(export + ".none", SensorImportCollisionMode.Skip));
            });
        }

        // ---------------- Circuit builders ----------------

        private static void BlankDesign()
        {
            // The go-offline event is sent whatever the current state, then the repository is
            // reset to a blank design.
            Coordinator.HandleStateEvent(PDMStateEvent.UserChosenToGoOffline);
            Coordinator.ResetRepoToBlank();
        }

        [Fact]
        public void SimpleSwitchedCircuitSplitsAHeavyLoadOverTwoOutputs()
        {
            BlankDesign();
            using var builder = Shown(new frmCBSwitchBuilder(new PointF(50, 50)));
            Field<TextBox>(builder, "txtName").Text = "Horn";
            // The switch input is expected on A12 with a pull-up.
            SetPin(builder, "pinSwitch", "A12");
            SetPin(builder, "pinOP1", "A20");
            SetPin(builder, "pinOP2", "A21");
            // 40 A in total over two outputs: each output gets a 20 A fuse, as asserted below.
            Field<NumericUpDown>(builder, "numTotalCurrent").Value = 40;
            Field<Button>(builder, "btnCreate").PerformClick();

            // The switch input is first, then the outputs in pin order.
            var objs = builder.CreatedObjects;
            var input = Assert.IsType<objDigitalInput>(objs[0]);
            Assert.Equal(("A12", PullupMode.PullUp), (input.SourcePin, input.Pullup));
            var outputs = objs.Skip(1).Cast<objPowerOutput>().ToList();
            Assert.Equal(new[] { "A20", "A21" }, outputs.Select(o => o.OutputPin));
            Assert.All(outputs, o => { Assert.Equal(20f, o.FuseCurrent); AssertLinked(o.Trigger, input, 0); });
            // The builder adds what it creates to the system: the repository holds these same
            // instances under their IDs.
            Assert.All(objs, o => Assert.Same(o, Coordinator.Repository.GetById(o.ObjectID)));
        }

        /// <summary>Simple switched circuit: the keypad button picked with Choose Button... is the switch.</summary>
        [Fact]
        public void KeypadSwitchLinksThePickedButton()
        {
            BlankDesign();
            // One object version for the keypad and its button.
            int v = Coordinator.GetNewObjectVersion();
            // The button gets its ObjectID up front. Only the keypad is added below, and the link
            // is compared with this ID.
            var button = new objCANKeyPadButton(v) { Name = "Dash_B1", ButtonNumber = 1, ObjectID = Coordinator.Repository.GetNextUserObjectID() };
            var keypad = new objCANKeyPad(v) { Name = "Dash" };
            keypad.Buttons.Add(button);
            Coordinator.AddObjectToSystem(keypad);
            using var builder = Shown(new frmCBSwitchBuilder(new PointF(50, 50)));
            // Keypad mode: Choose Button... then opens the picker, not the CAN signal picker.
            Field<RadioButton>(builder, "radKeypad").Checked = true;
            // The handler is set before the modal picker opens. It selects the "In State 1" node
            // under the first keypad's first button and presses Ok.
            CanvasTests.AnswerNextModal(f =>
            {
                var tree = CanvasTests.AllControls(f).OfType<TreeView>().Single();
                tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text.StartsWith("In State 1"));
                CanvasTests.Click(f, "Ok");
            });
            Field<Button>(builder, "btnChooseCAN").PerformClick();

            // canLink is an objVariable whose ValueSource points at the chosen output. The
            // null-conditionals turn a missing link into a failed tuple comparison and not an
            // exception.
            var link = Field<objVariable>(builder, "canLink");
            // The label shows the button's name, and the link points at the button's InState1
            // output.
            Assert.Equal(("Dash_B1", button.ObjectID, (int)objCANKeyPadButton.OutputIndex.InState1), (Field<Label>(builder, "lblCANSignal").Text, link?.ValueSource.SourceObjectID, link?.ValueSource.OutputLinkID));
        }

        /// <summary>Simple switched circuit: the CAN signal picked with Choose Signal... is read for its value.</summary>
        [Fact]
        public void CanSwitchReadsThePickedSignalsValue()
        {
            BlankDesign();
            // A CAN input message with ID 0x100, holding one 1-bit signal with multiplier 1.
            var message = new objCANInputMessage(Coordinator.GetNewObjectVersion(), 0x100, "ECU1");
            var horn = new objCANInputVariable(message.ObjectVersion) { Name = "HornReq", BitLength = 1, Multiplier = 1, ObjectID = Coordinator.Repository.GetNextUserObjectID() };
            message.Variables.Add(horn);
            Coordinator.AddObjectToSystem(message);
            using var builder = Shown(new frmCBSwitchBuilder(new PointF(50, 50)));
            Field<RadioButton>(builder, "radCAN").Checked = true;
            CanvasTests.AnswerNextModal(f =>
            {
                var tree = CanvasTests.AllControls(f).OfType<TreeView>().Single();
                // The first node under the first root is the HornReq signal itself.
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                CanvasTests.Click(f, "Ok");
            });
            Field<Button>(builder, "btnChooseCAN").PerformClick();

            var link = Field<objVariable>(builder, "canLink");
            // The link reads the signal's Value output.
            Assert.Equal((horn.ObjectID, (int)objCANInputVariable.OutputIndex.Value), (link?.ValueSource.SourceObjectID, link?.ValueSource.OutputLinkID));
        }

        [Fact]
        public void AnalogTriggeredSwitchLinksInputHysteresisAndOutput()
        {
            BlankDesign();
            using var builder = Shown(new frmCBAnalogSwitch(new PointF(50, 50)));
            // The pin is set on the builder's own input object and on the label that shows it, and
            // the same is done for the output below.
            Field<objAnalogInput>(builder, "AnalogInput").SourcePin = "A3";
            Field<Label>(builder, "lblWiredTriggerPin").Text = "A3";
            Field<objPowerOutput>(builder, "PO1").OutputPin = "A20";
            Field<Label>(builder, "lblOP1Pin").Text = "A20";
            Field<ComboBox>(builder, "cmbONTrigger").SelectedIndex = 2; // Less than
            // With Less than, ON at 1.0 and OFF at 1.5: the test expects the hysteresis to take
            // 1.5 as its rising threshold and 1.0 as its falling one, with its output inverted.
            Field<TextBox>(builder, "txtONTriggerVal").Text = "1.0";
            Field<TextBox>(builder, "txtOFFTriggerVal").Text = "1.5";
            // The wizard is finished through its private method, with no button.
            Call(builder, "CompleteWizard");

            var input = Assert.IsType<objAnalogInput>(builder.CreatedObjects[0]);
            var hyst = Assert.IsType<objHysteresis>(builder.CreatedObjects[1]);
            var po = Assert.IsType<objPowerOutput>(builder.CreatedObjects[2]);
            // The hysteresis reads output 1 of the analog input, not output 0.
            AssertLinked(hyst.Input, input, 1);
            Assert.Equal((1.5f, 1.0f, true), (hyst.RisingThreshold, hyst.FallingThreshold, hyst.InvertOutput));
            AssertLinked(po.Trigger, hyst, 0);
            Assert.Equal("A20", po.OutputPin);
        }

        [Fact]
        public void BlinkerCircuitWiresSwitchesModuleLampsAndBulbFailFeedback()
        {
            BlankDesign();
            using var builder = Shown(new frmCBBlinkers(new PointF(0, 0)));
            SetPin(builder, "pinLeftSwitch", "A9");
            SetPin(builder, "pinRightSwitch", "A10");
            SetPin(builder, "pinHazardSwitch", "A11");
            SetPin(builder, "pinLeftOut", "A20");
            SetPin(builder, "pinRightOut", "A21");
            // The hazard switch is expected as a Toggle input; left and right keep the default
            // type.
            Field<RadioButton>(builder, "radHazardToggle").Checked = true;
            Field<Button>(builder, "btnCreate").PerformClick();

            var objs = builder.CreatedObjects;
            // Six objects: three switch inputs, one blinker module and two lamp outputs. The
            // switches come in left, right, hazard order.
            Assert.Equal(6, objs.Count);
            var switches = objs.OfType<objDigitalInput>().ToList();
            var blinker = objs.OfType<objModuleBlinker>().Single();
            var lamps = objs.OfType<objPowerOutput>().ToList();
            Assert.Equal(objDigitalInput.DigitalType.Toggle, switches[2].Type);
            AssertLinked(blinker.LeftTrigger, switches[0], 0);
            AssertLinked(blinker.RightTrigger, switches[1], 0);
            AssertLinked(blinker.HazardTrigger, switches[2], 0);
            AssertLinked(lamps[0].Trigger, blinker, (int)objModuleBlinker.OutputIndex.LeftOut);
            AssertLinked(lamps[1].Trigger, blinker, (int)objModuleBlinker.OutputIndex.RightOut);
            // Bulb-fail feedback: the module reads each lamp output's current, so it can see a
            // lamp drawing too little.
            AssertLinked(blinker.LeftCurSource, lamps[0], (int)objPowerOutput.OutputIndex.CurrentA);
            AssertLinked(blinker.RightCurSource, lamps[1], (int)objPowerOutput.OutputIndex.CurrentA);
        }

        [Fact]
        public void FuelPumpCircuitSoftStartsItsOutput()
        {
            BlankDesign();
            using var builder = Shown(new frmCBFuelPump(new PointF(50, 50)));
            SetPin(builder, "pinTrigger", "A12");
            SetPin(builder, "pinOP1", "A20");
            // 15 A on one output: the whole 15 A is the fuse current.
            Field<NumericUpDown>(builder, "numTotalCurrent").Value = 15;
            Field<CheckBox>(builder, "chkSoftStart").Checked = true;
            // The soft start time is carried over to the output as 800 ms.
            Field<NumericUpDown>(builder, "numSoftStartMs").Value = 800;
            Field<Button>(builder, "btnCreate").PerformClick();

            var run = Assert.IsType<objDigitalInput>(builder.CreatedObjects[0]);
            var pump = Assert.IsType<objPowerOutput>(builder.CreatedObjects.Single(o => o is objPowerOutput));
            Assert.Equal((15f, true, 800), (pump.FuseCurrent, pump.SoftStart, pump.SoftStartDurationMs));
            AssertLinked(pump.Trigger, run, 0);
        }

        [Fact]
        public void FuelPumpWithoutSoftStartSendsItOffToThePdm()
        {
            // Soft start unticked, its time left at 500 ms: the PDM gets soft start off, and the
            // output read back from it keeps it off.
            BlankDesign();
            // Same builder as above, but soft start left unticked and its time left at the
            // default.
            using var builder = Shown(new frmCBFuelPump(new PointF(50, 50)));
            SetPin(builder, "pinTrigger", "A12");
            SetPin(builder, "pinOP1", "A20");
            Field<CheckBox>(builder, "chkSoftStart").Checked = false;
            Field<Button>(builder, "btnCreate").PerformClick();

            var pump = Assert.IsType<objPowerOutput>(builder.CreatedObjects.Single(o => o is objPowerOutput));
            using var ms = new MemoryStream();
            // Written as firmware binary, then read back through the comm service with the same
            // object version, as the PDM's copy would be read.
            pump.SerializeToFirmwareBinary(new BinaryWriter(ms));
            var back = (objPowerOutput)Coordinator.CommService.DeserializeFromFirmwareBinary(ms.ToArray(), pump.ObjectVersion);
            // Soft start stays off after the round trip, and the 500 ms time is kept along with
            // it.
            Assert.Equal((false, 500), (back.SoftStart, back.SoftStartDurationMs));
        }

        [Fact]
        public void WipersCircuitWithoutSlowOutputRunsFastOutputOnPwm()
        {
            BlankDesign();
            // No slow output pin is set, so the module is expected to run the fast output by PWM.
            using var builder = Shown(new frmCBWipers(new PointF(50, 50)));
            SetPin(builder, "pinSlowSwitch", "A9");
            SetPin(builder, "pinParkSwitch", "A10");
            SetPin(builder, "pinFastOut", "A20");
            SetPin(builder, "pinWasherOut", "A21");
            Field<Button>(builder, "btnCreate").PerformClick();

            var objs = builder.CreatedObjects;
            var slow = objs.OfType<objDigitalInput>().Single(i => i.SourcePin == "A9");
            var park = objs.OfType<objDigitalInput>().Single(i => i.SourcePin == "A10");
            var wiper = objs.OfType<objModuleWiper>().Single();
            var fast = objs.OfType<objPowerOutput>().Single(o => o.OutputPin == "A20");
            var washer = objs.OfType<objPowerOutput>().Single(o => o.OutputPin == "A21");
            // Five objects: slow and park switches, the wiper module, the fast and washer outputs.
            Assert.Equal(5, objs.Count);
            AssertLinked(wiper.SlowModeTriggerSource, slow, 0);
            AssertLinked(wiper.ParkPositionSensorTriggerSource, park, 0);
            // Run till park is expected on, with the park switch wired as its sensor.
            Assert.True(wiper.RunTillPark);
            Assert.Equal(WiperHighSpeedType.HighbyPWM, wiper.FastModeControlType);
            Assert.Equal(PowerOutputType.PWM, fast.PWMType);
            AssertLinked(fast.Trigger, wiper, (int)objModuleWiper.OutputIndex.FastWiperOut);
            AssertLinked(washer.Trigger, wiper, (int)objModuleWiper.OutputIndex.WasherPumpOut);
        }

        [Fact]
        public void BuildersRefuseMissingRequiredInputsAndAddNothing()
        {
            BlankDesign();
            // Counted now so the end can show that the refused builders added nothing.
            int before = Coordinator.Repository.GetAll().Count();

            using var sw = Shown(new frmCBSwitchBuilder(new PointF(50, 50)));
            // A name of only whitespace counts as no name.
            Field<TextBox>(sw, "txtName").Text = " ";
            Assert.Equal(new[] { "Please enter a name for the circuit." }, Messages(() => Field<Button>(sw, "btnCreate").PerformClick()));
            Field<TextBox>(sw, "txtName").Text = "Fan";
            SetPin(sw, "pinSwitch", "A12");
            SetPin(sw, "pinOP1", "A20");
            Field<NumericUpDown>(sw, "numTotalCurrent").Value = 30; // a second output is now required
            // One output pin but 30 A: the pin check fails, because a second output is now
            // required.
            Assert.Equal(new[] { "Please select valid pins for all required connections." }, Messages(() => Field<Button>(sw, "btnCreate").PerformClick()));
            Field<RadioButton>(sw, "radCAN").Checked = true;
            // In CAN mode with no signal chosen, the missing switch is what is reported.
            Assert.Equal(new[] { "Please choose the switch that triggers the circuit." }, Messages(() => Field<Button>(sw, "btnCreate").PerformClick()));

            using var blink = Shown(new frmCBBlinkers(new PointF(0, 0)));
            SetPin(blink, "pinLeftSwitch", "A9");
            // Only one of the blinker's required pins is set.
            Assert.Equal(new[] { "Please select valid pins for all required connections." }, Messages(() => Field<Button>(blink, "btnCreate").PerformClick()));

            using var analog = Shown(new frmCBAnalogSwitch(new PointF(50, 50)));
            // An empty ON value is refused when the wizard is completed.
            Field<TextBox>(analog, "txtONTriggerVal").Text = "";
            Assert.Equal(new[] { "Please enter valid trigger values." }, Messages(() => Call(analog, "CompleteWizard")));

            // A refused builder leaves CreatedObjects null, and the repository count is unchanged.
            Assert.Null(sw.CreatedObjects);
            Assert.Null(blink.CreatedObjects);
            Assert.Equal(before, Coordinator.Repository.GetAll().Count());
        }

        [Fact]
        public void ExportedBlinkerCircuitImportsWithEveryLinkRemapped()
        {
            BlankDesign();
            using var builder = Shown(new frmCBBlinkers(new PointF(0, 0)));
            SetPin(builder, "pinLeftSwitch", "A9");
            SetPin(builder, "pinRightSwitch", "A10");
            SetPin(builder, "pinLeftOut", "A20");
            SetPin(builder, "pinRightOut", "A21");
            Field<Button>(builder, "btnCreate").PerformClick();

            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdmproj");
            var manager = CircuitManagerInstance();
            // The manager is internal, so both calls are made by reflection. The export writes the
            // created objects to the file with a new object version.
            Assert.True((bool)manager.GetType().GetMethod("ExportPredefinedCircuit").Invoke(manager, new object[] { file, builder.CreatedObjects, Coordinator.GetNewObjectVersion() }));
            // The import returns fresh objects read back from the file.
            var imported = (List<PDMobjBaseClass>)manager.GetType().GetMethod("ImportPredefinedCircuit").Invoke(manager, new object[] { file });
            File.Delete(file);

            var ids = imported.Select(o => o.ObjectID).ToList();
            // No imported object keeps an ID of an original, so the import could sit beside the
            // originals.
            Assert.Empty(ids.Intersect(builder.CreatedObjects.Select(o => o.ObjectID)));
            var blinker = imported.OfType<objModuleBlinker>().Single();
            var lamps = imported.OfType<objPowerOutput>().ToList();
            // Every trigger and current source points inside the imported set: the links were
            // remapped to the new IDs along with the objects.
            foreach (var t in new[] { blinker.LeftTrigger, blinker.RightTrigger, blinker.LeftCurSource, blinker.RightCurSource, lamps[0].Trigger, lamps[1].Trigger })
                Assert.Contains(t.SourceObjectID, ids);
        }

        /// <summary>
        /// The manager is internal; its static Instance field is read by name.
        /// </summary>
        private static object CircuitManagerInstance() =>
            typeof(frmCBFuelPump).Assembly.GetType("EVLAZA.UI.CircuitBuilder.CircuitManager").GetField("Instance").GetValue(null);

        // ---------------- Dynamic wizard (Expert Mode > NewDCBtest) ----------------

        private const string WizardJson = @"{
  ""Title"": ""Cooling fan"",
  ""Objects"": [
    { ""Key"": ""sw"", ""TypeName"": ""objDigitalInput"", ""DefaultName"": ""Fan Switch"" },
    { ""Key"": ""fan"", ""TypeName"": ""objPowerOutput"", ""DefaultName"": ""Fan"",
      ""PropertyRules"": [ { ""PropertyName"": ""FuseCurrent"", ""ValueExpression"": ""{amps} * 1.5"" },
                           { ""PropertyName"": ""SoftStart"", ""ValueExpression"": ""{amps} > 10"" } ] },
    { ""Key"": ""fan2"", ""TypeName"": ""objPowerOutput"", ""DefaultName"": ""Fan 2"", ""EnableCondition"": ""{twin} == true"" }
  ],
  ""Steps"": [
    { ""Title"": ""Switch"", ""Controls"": [
      { ""Id"": ""swPin"", ""Type"": ""TextBox"", ""TargetObjectKey"": ""sw"", ""PropertyName"": ""SourcePin"", ""DefaultValue"": ""A12"" },
      { ""Id"": ""twin"", ""Type"": ""CheckBox"", ""Label"": ""Two fans"", ""DefaultValue"": ""false"", ""Y"": 40 } ] },
    { ""Title"": ""Fan"", ""Controls"": [
      { ""Id"": ""amps"", ""Type"": ""NumberInput"", ""DefaultValue"": ""8"" },
      { ""Id"": ""fanPin"", ""Type"": ""TextBox"", ""TargetObjectKey"": ""fan"", ""PropertyName"": ""OutputPin"", ""DefaultValue"": ""A20"", ""Y"": 40 },
      { ""Id"": ""fan2Pin"", ""Type"": ""TextBox"", ""TargetObjectKey"": ""fan2"", ""PropertyName"": ""OutputPin"", ""DefaultValue"": ""A21"", ""Y"": 80, ""VisibleCondition"": ""{twin} == true"" } ] }
  ],
  ""Links"": [
    { ""SourceObjectKey"": ""sw"", ""SourceOutputIndex"": 0, ""TargetObjectKey"": ""fan"", ""TargetProperty"": ""Trigger"" },
    { ""SourceObjectKey"": ""sw"", ""SourceOutputIndex"": 0, ""TargetObjectKey"": ""fan2"", ""TargetProperty"": ""Trigger"", ""Condition"": ""{twin} == true"" }
  ]
}";

        [Fact]
        public void DynamicWizardFromJsonBuildsObjectsPropertiesAndLinks()
        {
            BlankDesign();
            using var wizard = Shown(new frmDynamicWizard(WizardJson));
            // The wizard keeps its controls by their JSON Id, so each can be set no matter which
            // step it is on.
            var controls = Field<Dictionary<string, Control>>(wizard, "_uiControls");
            ((TextBox)controls["swPin"]).Text = "A9";
            ((NumericUpDown)controls["amps"]).Value = 12;
            var next = Field<Button>(wizard, "btnNext");
            // The first Next moves to the Fan step; the second, on the last step, builds the
            // objects and closes with OK.
            next.PerformClick();
            next.PerformClick();
            Assert.Equal(DialogResult.OK, wizard.DialogResult);

            var objs = wizard.FinalObjects;
            // twin stays false, so fan2's EnableCondition fails and only two objects are built.
            Assert.Equal(new[] { "Fan Switch", "Fan" }, objs.Select(o => o.Name));
            var sw = (objDigitalInput)objs[0];
            var fan = (objPowerOutput)objs[1];
            Assert.Equal("A9", sw.SourcePin);       // a value from the first step
            Assert.Equal("A20", fan.OutputPin);     // a value from the last step
            Assert.Equal(18f, fan.FuseCurrent);     // 12 * 1.5
            Assert.True(fan.SoftStart);             // 12 > 10
            AssertLinked(fan.Trigger, sw, 0);
            Assert.All(objs, o => Assert.Same(o, Coordinator.Repository.GetById(o.ObjectID)));
        }

        [Fact]
        public void DynamicWizardConditionsEnableObjectsLinksAndFields()
        {
            BlankDesign();
            using var wizard = Shown(new frmDynamicWizard(WizardJson));
            var controls = Field<Dictionary<string, Control>>(wizard, "_uiControls");
            // On the first step either fan2Pin or its step panel is hidden, so the field can't be
            // seen.
            Assert.False(controls["fan2Pin"].Visible && controls["fan2Pin"].Parent.Visible);
            ((CheckBox)controls["twin"]).Checked = true;
            var next = Field<Button>(wizard, "btnNext");
            next.PerformClick();
            // On the Fan step, with twin ticked, the VisibleCondition shows the field.
            Assert.True(controls["fan2Pin"].Visible);
            next.PerformClick();

            var objs = wizard.FinalObjects;
            // twin true enables fan2 and its conditional Trigger link to the switch.
            Assert.Equal(new[] { "Fan Switch", "Fan", "Fan 2" }, objs.Select(o => o.Name));
            var fan2 = (objPowerOutput)objs[2];
            Assert.Equal("A21", fan2.OutputPin);
            AssertLinked(fan2.Trigger, objs[0], 0);
            Assert.False(((objPowerOutput)objs[1]).SoftStart); // 8 A is not above 10
        }

        [Fact]
        public void DynamicWizardWithABrokenDefinitionClosesOnLoad()
        {
            BlankDesign();
            frmDynamicWizard wizard = null;
            // Truncated JSON: the one box shown while the form loads is collected, and the form is
            // expected to close itself.
            var shown = Messages(() => wizard = Shown(new frmDynamicWizard("{ \"Title\": ")));
            using (wizard)
            {
                Assert.Contains("Error loading wizard definition", Assert.Single(shown));
                Assert.False(wizard.Visible);
                // Closing itself on load ends with Cancel, not OK.
                Assert.Equal(DialogResult.Cancel, wizard.DialogResult);
            }
        }

        [Fact]
        public void DynamicWizardWithAnUnknownObjectTypeReportsItAndAddsNothing()
        {
            BlankDesign();
            // Counted before the wizard runs, to show that a failed build leaves the repository as
            // it was.
            int before = Coordinator.Repository.GetAll().Count;
            // The match ends with the closing quote after Fan, so only the fan entry changes; "Fan
            // 2" has a space there and keeps objPowerOutput.
            using var wizard = Shown(new frmDynamicWizard(WizardJson.Replace(@"""TypeName"": ""objPowerOutput"", ""DefaultName"": ""Fan""", @"""TypeName"": ""objNoSuchOutput"", ""DefaultName"": ""Fan""")));
            var next = Field<Button>(wizard, "btnNext");
            next.PerformClick();
            // The second Next starts the build, which fails on the unknown type and shows one box.
            var shown = Messages(next.PerformClick);

            Assert.Contains("Error building wizard objects", Assert.Single(shown));
            Assert.NotEqual(DialogResult.OK, wizard.DialogResult);
            // FinalObjects is empty, not null, after the failed build.
            Assert.Empty(wizard.FinalObjects);
            Assert.Equal(before, Coordinator.Repository.GetAll().Count); // the switch made first is taken out again
        }

        [Fact]
        public void WizardLogicEvaluatorRules()
        {
            // Placeholders are looked up in this dictionary; a key with a null value behaves
            // differently from a missing key.
            var ctx = new Dictionary<string, object> { ["a"] = 4.0, ["on"] = true, ["mode"] = "Fast", ["none"] = null };

            // Multiplication comes before addition: 4 * 2 + 2 = 10.
            Assert.Equal(10.0, Convert.ToDouble(WizardLogicEvaluator.Evaluate("{a} * 2 + 2", ctx)));
            // A null value counts as 0: 0 + 2 = 2.
            Assert.Equal(2.0, Convert.ToDouble(WizardLogicEvaluator.Evaluate("{none} + 2", ctx)));
            Assert.True(WizardLogicEvaluator.EvaluateBool("{a} > 3", ctx));
            Assert.False(WizardLogicEvaluator.EvaluateBool("{a} < 3", ctx));
            Assert.True(WizardLogicEvaluator.EvaluateBool("{on} == true", ctx));
            // A bare word on the right is compared as text with the placeholder's string value.
            Assert.True(WizardLogicEvaluator.EvaluateBool("{mode} == Fast", ctx));
            Assert.False(WizardLogicEvaluator.EvaluateBool("{mode} == Slow", ctx));
            // An empty condition is true, so an empty EnableCondition or VisibleCondition leaves
            // its object or field on.
            Assert.True(WizardLogicEvaluator.EvaluateBool("", ctx));
            // A number is not a truth value, and an unknown placeholder evaluates to 0.
            Assert.False(WizardLogicEvaluator.EvaluateBool("1", ctx));
            Assert.Equal(0, WizardLogicEvaluator.Evaluate("{missing} * 2", ctx));
        }

        // ---------------- Basic tutorial ----------------

        [Fact]
        public void TutorialCircuitSucceedsInSimulationOnlyWithBothInputsHigh()
        {
            BlankDesign();
            int v = Coordinator.GetNewObjectVersion();
            var a = new objDigitalInput(v) { Name = "In 1", SourcePin = "A9" };
            var b = new objDigitalInput(v) { Name = "In 2", SourcePin = "A10" };
            Coordinator.AddObjectToSystem(a);
            Coordinator.AddObjectToSystem(b);
            // Add AND Gate as the canvas menu adds it, then wired as the tutorial asks.
            var gate = new objLogicBlock(v, "($A AND $B)", new Dictionary<string, TriggerSource>()) { Name = "AND Gate" };
            // The gate starts with both inputs mapped to empty sources, as it is unwired when
            // first added.
            gate.SetVariableMapping("A", new TriggerSource());
            gate.SetVariableMapping("B", new TriggerSource());
            Coordinator.AddObjectToSystem(gate);
            var po = new objPowerOutput(v) { Name = "Out", OutputPin = "A20" };
            Coordinator.AddObjectToSystem(po);

            Assert.True(TutorialValidation.IsBasicAndGate(gate));
            Assert.True(TutorialValidation.IsValidPowerOutput(po));
            // Before wiring, input A is not reported as connected to In 1.
            Assert.False(TutorialValidation.IsLogicInputConnected(gate, "A", a, "State"));
            gate.SetVariableMapping("A", Link(a, 0));
            gate.SetVariableMapping("B", Link(b, 0));
            // The output is triggered by the gate's output 0, which the tutorial calls Output.
            po.Trigger = Link(gate, 0);
            Assert.True(TutorialValidation.IsLogicInputConnected(gate, "A", a, "State"));
            Assert.True(TutorialValidation.IsLogicInputConnected(gate, "B", b, "State"));
            Assert.True(TutorialValidation.IsPowerOutputConnected(po, gate, "Output"));

            var sim = Coordinator.SimulationService;
            // Stopped and reset in finally, so the stimuli set here don't reach other tests.
            sim.Start();
            try
            {
                Assert.True(sim.Enabled);
                // "Set Input 1 High": HIGH on the node's SIM control (its right half).
                ClickHigh(a);
                // After one step with only In 1 high, the input reads high but the tutorial is not
                // yet a success.
                sim.StepOnce();
                Assert.True(TutorialValidation.IsDigitalStimulusHigh(sim.Stimuli, a));
                Assert.False(TutorialValidation.IsSimulationSucceeded(sim.Stimuli, a, b, po));
                ClickHigh(b);
                sim.StepOnce();
                // Two steps are run after In 2 goes high, and only then is success checked.
                sim.StepOnce();
                Assert.True(TutorialValidation.IsSimulationSucceeded(sim.Stimuli, a, b, po));
            }
            finally
            {
                // Reset after Stop clears the stimuli and state the run left.
                sim.Stop();
                sim.Reset();
            }
        }

        private static void ClickHigh(objDigitalInput input)
        {
            // A node visual is built just for the hit test; it is placed from the input's display
            // position.
            var node = new NodeVisualDigitalInput(input);
            var bounds = new RectangleF(new PointF(node.displayX, node.displayY), node.GetNodeBounds());
            // 60 px in from the right edge and 20 px up from the bottom of the node, inside the
            // HIGH part of the SIM control.
            var high = new PointF(bounds.Right - 60, bounds.Bottom - 20);
            var target = node.HitTestSimulationControl(high);
            // No control under that point means the node's layout moved the control, and the click
            // would do nothing.
            Assert.NotNull(target);
            // Handle acts as the mouse click at that point and sets the input's stimulus.
            target.Handle(high);
        }

        // ---------------- Expert Mode > PageManager ----------------

        /// <summary>Runs <paramref name="action"/>, answering the window titled <paramref name="title"/> that it opens: text typed into an input box, or a button pressed.</summary>
        private static void Answer(string title, string answer, Action action) => OnWindow(title, box =>
        {
            // Top-level controls, each followed by its direct children; deeper nesting is not
            // searched.
            var all = box.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>().Prepend(c)).ToList();
            var input = all.OfType<TextBox>().FirstOrDefault();
            if (input != null) input.Text = answer;
            // With a text box, OK is pressed after typing; with none, the button whose text, with
            // '&' mnemonics removed, equals the answer ("&Yes" matches "Yes").
            all.OfType<Button>().First(b => b.Text.Replace("&", "") == (input != null ? "OK" : answer)).PerformClick();
        }, action);

        [Fact]
        public void PageManagerAddsRenamesAndDeletesPagesWithTheirNodes()
        {
            BlankDesign();
            // A real MainForm is built, so the page manager gets the same tab control, menu and
            // canvas it gets in the program.
            using var main = new MainForm(false);
            Coordinator.SetMainFormView(null); // its constructor made it the coordinator's view; the other tests run with none
            var tabs = Field<TabControl>(main, "pageTabs");
            var menu = Field<ToolStripMenuItem>(main, "pageManagerToolStripMenuItem");
            var canvas = Field<cnVisualDesigner>(main, "cnVisualDesigner1");
            // The canvas is loaded from the blank repository before the page manager builds its
            // tabs and menu items.
            canvas.ReloadFromRepository();
            // As MainForm's Load builds it over the Expert Mode > PageManager menu and the page tabs.
            var pages = new EVLAZA.UI.Helpers.PageManager(main, tabs, menu, canvas);
            pages.RebuildAll();
            ToolStripItem Item(string text) => menu.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == text);
            string[] Tabs() => tabs.TabPages.Cast<TabPage>().Select(t => t.Text).ToArray();
            // Only the Main page, plus the tab that adds a page.
            Assert.Equal(new[] { "Main", "New page..." }, Tabs());

            // Add Page asks for the name in an input box, which Answer fills with "Lamps".
            Answer("Add Page", "Lamps", () => Item("Add Page...").PerformClick());
            Assert.Equal(new[] { "Main", "Lamps", "New page..." }, Tabs());
            // The canvas moves to the new page, whose number is not 0.
            int page = canvas.CurrentTab;
            Assert.NotEqual(0, page);
            // The constant belongs to the new page through OwnerTab, so deleting the page should
            // take it too.
            var constant = new objConstant(Coordinator.GetNewObjectVersion()) { Name = "On Lamps", OwnerTab = page };
            Coordinator.AddObjectToSystem(constant);

            Answer("Rename Page", "Lights", () => Item("Rename Current Page...").PerformClick());
            Assert.Equal(new[] { "Main", "Lights", "New page..." }, Tabs());
            // The menu lists each page, with the current one checked; it takes the new name at
            // once.
            Assert.True(((ToolStripMenuItem)Item("Lights")).Checked);

            // Page 0 is refused with a message, whatever the user would answer.
            Assert.Equal(new[] { "Page 0 (Main) cannot be deleted." }, Messages(() => pages.DeletePage(0)));
            // The delete asks for confirmation; Yes is pressed.
            Answer("Confirm", "Yes", () => Item("Delete Current Page...").PerformClick());
            Assert.Equal(new[] { "Main", "New page..." }, Tabs());
            // After the delete the canvas is back on Main.
            Assert.Equal(0, canvas.CurrentTab);
            // The constant that was on the deleted page is gone from the repository.
            Assert.Null(Coordinator.Repository.GetById(constant.ObjectID));
        }

        // ---------------- Expert Mode > PDM Objects Manager, Pins Editor ----------------

        /// <summary>Runs <paramref name="action"/>, and once the window titled <paramref name="title"/> that it opens is up, does <paramref name="act"/> on it.</summary>
        private static void OnWindow(string title, Action<Form> act, Action action)
        {
            // Ticks only while messages are pumped, so the window must open modally inside
            // action(); once action returns the timer is disposed and never acts.
            using var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Only a visible window whose title matches exactly.
                var window = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title && f.Visible);
                if (window == null) return;
                // Stopped before act runs, so act runs once even if the window stays open or act
                // shows another box.
                timer.Stop();
                act(window);
            };
            timer.Start();
            action();
        }

        /// <summary>Types <paramref name="path"/> into a file dialog's file name box and presses Open or Save; a null path presses Cancel.</summary>
        private static void PickFile(Form dialog, string path)
        {
            // Top-level controls and their direct children, as in Answer.
            var all = dialog.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>().Prepend(c)).ToList();
            // The file name box is taken to be the first combo box in DropDown style.
            if (path != null) all.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            // '&' is removed so "&Open" or "&Save" match.
            all.OfType<Button>().First(b => path == null ? b.Text == "Cancel" : b.Text.Replace("&", "") is "Open" or "Save").PerformClick();
        }

        [Fact]
        public void ObjectsManagerExportsJsonAndImportsItBackIntoItsTree()
        {
            BlankDesign();
            int v = Coordinator.GetNewObjectVersion();
            Coordinator.AddObjectToSystem(new objDigitalInput(v) { Name = "Horn Switch", SourcePin = "A9" });
            Coordinator.AddObjectToSystem(new objPowerOutput(v) { Name = "Horn", OutputPin = "A20" });
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".json");
            using var manager = Shown(new frmExpertPDMObjectsManager());
            // Second-level node texts: the objects under each group node.
            string[] Tree() => Field<TreeView>(manager, "treeView1").Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Select(n => n.Text).ToArray();
            var import = Field<ToolStripMenuItem>(manager, "importJSONToolStripMenuItem");
            // The export dialog gets the temp path and Save.
            OnWindow("Export JSON", d => PickFile(d, file), () => Field<ToolStripMenuItem>(manager, "exportJSONToolStripMenuItem").PerformClick());

            // Blanked so the import can only bring the objects back from the file.
            BlankDesign();
            // A cancelled import leaves the tree without the exported objects.
            OnWindow("Import JSON", d => PickFile(d, null), () => import.PerformClick());
            Assert.DoesNotContain("Horn", Tree());
            // The real import puts the exported objects back in the tree and in the repository.
            OnWindow("Import JSON", d => PickFile(d, file), () => import.PerformClick());
            File.Delete(file);
            Assert.Contains("Horn Switch", Tree());
            // The output comes back with its pin, not only its name.
            Assert.Equal("A20", Coordinator.Repository.GetAll().OfType<objPowerOutput>().Single(o => o.Name == "Horn").OutputPin);
        }

        [Fact]
        public void PinsEditorFromTheExpertMenuKeepsTitleAndDescription()
        {
            // Called before and again in finally, so the pin edits made here are gone for the
            // other tests.
            Coordinator.CreateApex24PinList();
            using var main = new MainForm(false);
            Coordinator.SetMainFormView(null); // its constructor made it the coordinator's view; the other tests run with none
            // The editor is opened from the Expert Mode menu, as a user would open it.
            var item = Field<ToolStripMenuItem>(main, "expertModeToolStripMenuItem").DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Pins Editor");
            // The B5 row is found by its bound pin's ToString; cell 1 holds the title and cell 2
            // the description.
            DataGridViewRow B5(Form editor) => editor.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Single(r => r.DataBoundItem.ToString() == "B5");
            try
            {
                OnWindow("Pins Editor", editor =>
                {
                    var row = B5(editor);
                    row.Cells[1].Value = "Horn";
                    row.Cells[2].Value = "Horn relay feed";
                    // Save and Close stores both cells on the pin.
                    editor.Controls.OfType<Button>().Single(b => b.Text == "Save and Close").PerformClick();
                }, () => item.PerformClick());

                // Read back from the pin controller, not from the editor's grid.
                var pin = PinsController.Instance.GetPins().Single(p => p.ToString() == "B5");
                Assert.Equal(("Horn", "Horn relay feed"), (pin.UserTitle, pin.UserDescription));
                string seen = null;
                // Opened a second time, the editor shows the saved description.
                OnWindow("Pins Editor", editor => { seen = (string)B5(editor).Cells[2].Value; editor.Close(); }, () => item.PerformClick());
                Assert.Equal("Horn relay feed", seen);
            }
            finally
            {
                Coordinator.CreateApex24PinList();
            }
        }

        // ---------------- Help ----------------

        [Fact]
        public void HelpContentsWithoutTheManualSaysWhereItLooked()
        {
            // With a null owner and no manual next to the program, a message box is shown instead.
            var shown = Messages(() => CHMLauncher.OpenHelpToContents(null));
            // The message names the full path tried: the Manual folder under the program's base
            // directory.
            Assert.Equal(new[] { "Documentation not found at: " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Manual", "Apex PDM Documentation.chm") }, shown);
        }

        // ---------------- Thermistor calculator ----------------

        [Fact]
        public void ThermistorCalculatorFitsItsThreePoints()
        {
            // Three resistance and temperature text boxes, reached by their private arrays.
            using var calc = Shown(new global::LANBERA.hardwarefile.frmThermistorCalculator());
            var res = Field<TextBox[]>(calc, "txtRes");
            var temp = Field<TextBox[]>(calc, "txtTemp");
            // Three points: 32650 Ω at 0 °C, 5000 Ω at 25 °C, 678 Ω at 100 °C.
            double[] r = { 32650, 5000, 678 }, t = { 0, 25, 100 };
            for (int i = 0; i < 3; i++) { res[i].Text = r[i].ToString(); temp[i].Text = t[i].ToString(); }
            // Generate Table computes the Steinhart-Hart coefficients from the three points.
            calc.Controls.OfType<Button>().Single(btn => btn.Text == "Generate Table").PerformClick();

            for (int i = 0; i < 3; i++)
                Assert.Equal(t[i] + 273.15, calc.CalculateSteinhartHartTemp(r[i]), 3);
            // Between the points the curve falls with resistance, as an NTC does.
            double at10k = calc.CalculateSteinhartHartTemp(10000) - 273.15;
            // 10000 Ω lies between 32650 Ω (0 °C) and 5000 Ω (25 °C), so its temperature falls
            // between 0 and 25 °C.
            Assert.InRange(at10k, 0, 25);
            // A resistance of 0 gives 0, not a temperature.
            Assert.Equal(0, calc.CalculateSteinhartHartTemp(0));
        }
    }
}
