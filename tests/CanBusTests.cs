/*
 * Drives the CAN features of the designer and checks what reaches the PDM. DBC text is written to
 * temporary files and imported into objCANInputMessage objects, whose bit layouts and scaling are
 * checked by decoding sample frames with the simulation's own decoder, reached by reflection.
 * Exported DBC files are imported back and compared with what went out. Output messages and
 * keypads are written with SerializeToFirmwareBinary and read back into fresh objects. The
 * WinForms wizards and managers are driven through their private fields and handlers, using the
 * modal and click helpers from CanvasTests; these tests share the PDMApplicationCoordinator
 * singleton and put it in a blank offline design first.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using EVLAZA.Core;
using EVLAZA.Core.Simulation;
using EVLAZA.Core.StateMachine;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.UI;
using EVLAZA.UI.DBCHandling;
using EVLAZA.UI.Wizards;
using EVLAZA.Wizards;
using Xunit;

namespace EVLAZA.Tests.Xunit
{
    /// <summary>
    /// CANBus menu: DBC import into CAN inputs, Generate Project DBC File, CAN output messages and
    /// keypads as the PDM receives them.
    /// </summary>
    [Collection("WinForms")]
    public class CanBusTests
    {
        /// <summary>
        /// Object version handed to every object constructor and to both DBC importers in this
        /// class.
        /// </summary>
        private const int ObjectVersion = 2;

        /// <summary>An Intel message and an extended Motorola message, as a user's DBC would hold them.</summary>
        private const string VehicleDbc = @"VERSION """"

NS_ :
  CM_

BS_:

BU_: ECU

BO_ 256 EngineData: 8 ECU
 SG_ EngineSpeed : 0|16@1+ (0.25,0) [0|16383.75] ""rpm"" Vector__XXX
 SG_ CoolantTemp : 16|8@1- (1,-40) [-168|87] ""degC"" Vector__XXX

BO_ 2566869221 BrakeData: 8 ECU
 SG_ BrakePressure : 7|16@0+ (0.1,0) [0|6553.5] ""bar"" Vector__XXX
 SG_ BrakeMode : 21|4@0+ (1,0) [0|15] """" Vector__XXX

CM_ BO_ 256 ""Engine frame"";
";

        private static string WriteFile(string name, string text)
        {
            // Each call gets its own directory named by a new GUID, so tests that reuse a file
            // name such as vehicle.dbc never read each other's files; nothing here deletes them.
            string dir = Path.Combine(Path.GetTempPath(), "cantest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Imports every signal, as ticking all boxes in the wizard's selection dialog does.</summary>
        private static List<objCANInputMessage> ImportAll(string path, List<string> warnings = null)
        {
            // Maps each message ID to the names of all its signals; ToDictionary throws if the
            // file lists one message ID twice.
            var selection = DBCImporter.GetDBCMessageInfos(path)
                .ToDictionary(m => m.ID, m => new HashSet<string>(m.Signals.Select(s => s.Name)));
            return DBCImporter.LoadDBCAndBuildCANInputs(path, selection, 0, ObjectVersion, warnings);
        }

        /// <summary>The simulation's frame decoder, which reads a variable as the PDM does.</summary>
        private static float Decode(objCANInputMessage message, string variable, byte[] frame)
        {
            // SimCANInputMessage is looked up by its full name, so if the type or its public
            // static DecodeVariable is renamed, GetType or GetMethod returns null and the call
            // below throws NullReferenceException.
            var decoder = typeof(SimulationCANValueRangeCalculator).Assembly
                .GetType("EVLAZA.Core.Simulation.SimObjects.SimCANInputMessage")
                .GetMethod("DecodeVariable", BindingFlags.Public | BindingFlags.Static);
            // Invoke gets a null target because the method is static; the unboxing cast throws
            // InvalidCastException unless DecodeVariable returns exactly a float, and Single
            // throws if the name matches no variable or several.
            return (float)decoder.Invoke(null, new object[] { message, message.Variables.Single(v => v.Name == variable), frame });
        }

        // ── Jobs ─────────────────────────────────────────────────────────────

        [Fact]
        public void DbcImportGivesEachSignalItsBitsAndScaling()
        {
            // Sorting by CANID puts EngineData (256 = 0x100) first and the extended BrakeData
            // second, which the indexes below rely on.
            var messages = ImportAll(WriteFile("vehicle.dbc", VehicleDbc)).OrderBy(m => m.CANID).ToList();

            // 2566869221 is 0x98FF50E5: bit 31 (2147483648) marks the ID as extended and is
            // dropped, leaving 0x18FF50E5 = 419385573.
            Assert.Equal(new[] { 0x100, 0x18FF50E5 }, messages.Select(m => m.CANID));
            var engine = messages[0];
            Assert.True(engine.LittleEndian);
            Assert.False(engine.IsExtended);
            Assert.Equal("Engine frame", engine.Description);
            var speed = engine.Variables[0];
            // One tuple per signal, so a failure shows every field side by side; "@1+" in the DBC
            // gives Intel order and UnsignedInt, and CoolantTemp's "@1-" gives SignedInt.
            Assert.Equal(("EngineSpeed", 0, 16, 0.25, 0d, "rpm", objCANInputMessage.CANDataInputFormats.UnsignedInt),
                (speed.Name, speed.StartBit, speed.BitLength, speed.Multiplier, speed.Offset, speed.DisplayUnit, speed.DataFormat));
            Assert.Equal(objCANInputMessage.CANDataInputFormats.SignedInt, engine.Variables[1].DataFormat);

            // BrakePressure has MSB 7 and 16 bits, so it fills bytes 0 and 1 and its LSB is bit 0;
            // BrakeMode has MSB 21 and 4 bits inside byte 2 (bits 16 to 23), so its LSB is 21 - 3
            // = 18.
            var brake = messages[1];
            Assert.False(brake.LittleEndian);
            Assert.True(brake.IsExtended);
            // Motorola start bits name the MSB; the PDM keeps the LSB.
            Assert.Equal(new[] { 0, 18 }, brake.Variables.Select(v => v.StartBit));

            // 8000 * 0.25 rpm, signed 0xF6 = -10 then -40, big-endian 0x01F4 * 0.1 bar, mode 0b1010.
            Assert.Equal(2000f, Decode(engine, "EngineSpeed", new byte[] { 0x40, 0x1F, 0xF6, 0, 0, 0, 0, 0 }));
            Assert.Equal(-50f, Decode(engine, "CoolantTemp", new byte[] { 0x40, 0x1F, 0xF6, 0, 0, 0, 0, 0 }));
            // 500 * 0.1 is not exact in float, hence the comparison to three decimal places.
            Assert.Equal(50f, Decode(brake, "BrakePressure", new byte[] { 0x01, 0xF4, 0x28, 0, 0, 0, 0, 0 }), 3);
            // Byte 2 is 0x28 = 40; 40 >> 2 = 10 and 10 & 0xF = 10, which is the four bits from bit
            // 18 up.
            Assert.Equal(10f, Decode(brake, "BrakeMode", new byte[] { 0x01, 0xF4, 0x28, 0, 0, 0, 0, 0 }));
        }

        [Fact]
        public void ProjectDbcParsesBackToTheSameMessagesAndSignals()
        {
            var inputs = ImportAll(WriteFile("vehicle.dbc", VehicleDbc));
            var output = new objCANOutputMessage(ObjectVersion) { Name = "PdmStatus", MessageID = 0x500, SendFrequencyHz = 20 };
            output.Variables.Add(new objCANOutputVariable(ObjectVersion) { Name = "Current", StartBit = 8, BitLength = 16, LittleEndian = false, IsSigned = true, Multiplier = 0.5f, Offset = -10 });
            // Writes an empty file only to get a fresh path for the exporter to fill.
            string exported = WriteFile("project.dbc", "");

            DBCExporter.ExportProjectToDBC(exported, inputs, new[] { output });

            // The exported output message 0x500 is also read back as an input, so it is filtered
            // out here and checked on its own below.
            var back = ImportAll(exported).Where(m => m.CANID != 0x500).OrderBy(m => m.CANID).ToList();
            // Zip stops at the shorter list, so a message lost on the way is caught only by the
            // count check after the loop.
            foreach (var (original, read) in inputs.OrderBy(m => m.CANID).Zip(back, (a, b) => (a, b)))
            {
                Assert.Equal((original.CANID, original.IsExtended, original.LittleEndian), (read.CANID, read.IsExtended, read.LittleEndian));
                Assert.Equal(
                    original.Variables.Select(v => (v.Name, v.StartBit, v.BitLength, v.Multiplier, v.Offset, v.DataFormat)),
                    read.Variables.Select(v => (v.Name, v.StartBit, v.BitLength, v.Multiplier, v.Offset, v.DataFormat)));
            }
            Assert.Equal(2, back.Count);

            // The output importer takes the wanted IDs as a list of uint rather than a signal
            // selection.
            var outBack = DBCImporter.LoadDBCAndBuildCANOutputs(exported, new uint[] { 0x500 }, ObjectVersion).Single();
            var current = outBack.Variables.Single();
            Assert.Equal(("PdmStatus", "Current", 8, 16, false, true, 0.5f, -10f),
                (outBack.Name, current.Name, current.StartBit, current.BitLength, current.LittleEndian, current.IsSigned, current.Multiplier, current.Offset));
            // 1280 is 0x500, and a cycle time of 50 ms is 1000 / 20 Hz.
            Assert.Contains("BA_ \"GenMsgCycleTime\" BO_ 1280 50;", File.ReadAllText(exported));
        }

        [Fact]
        public void CanOutputMessageFrameCarriesItsIdAndVariables()
        {
            var message = new objCANOutputMessage(ObjectVersion)
            {
                ObjectID = 300,
                Name = "Tx",
                CANBus = CANBus.CAN2,
                IDFormat = objCANOutputMessage.IDFormatType.Extended,
                MessageID = 0x18FF1234,
                SendFrequencyHz = 50
            };
            message.Variables.Add(new objCANOutputVariable(ObjectVersion) { ObjectID = 301, Name = "Volts", StartBit = 0, BitLength = 16, LittleEndian = true, Multiplier = 0.01f });
            message.Variables.Add(new objCANOutputVariable(ObjectVersion) { ObjectID = 302, Name = "Amps", StartBit = 16, BitLength = 8, LittleEndian = false, IsSigned = true, Multiplier = 0.5f, Offset = -20 });

            // The same stream is written, rewound and read, as the device would receive it.
            var stream = new MemoryStream();
            message.SerializeToFirmwareBinary(new BinaryWriter(stream));
            stream.Position = 0;
            var onDevice = new objCANOutputMessage(ObjectVersion);
            onDevice.DeserializeFromFirmwareBinary(new BinaryReader(stream));

            // Position equal to Length shows the reader consumed exactly the bytes the writer
            // produced, no more and no fewer.
            Assert.Equal(stream.Length, stream.Position);
            // Only the fields compared here are checked; Name and ObjectID are not.
            Assert.Equal((CANBus.CAN2, objCANOutputMessage.IDFormatType.Extended, 0x18FF1234, 50),
                (onDevice.CANBus, onDevice.IDFormat, onDevice.MessageID, onDevice.SendFrequencyHz));
            Assert.Equal(
                message.Variables.Select(v => (v.StartBit, v.BitLength, v.LittleEndian, v.IsSigned, v.Multiplier, v.Offset)),
                onDevice.Variables.Select(v => (v.StartBit, v.BitLength, v.LittleEndian, v.IsSigned, v.Multiplier, v.Offset)));
        }

        [Fact]
        public void KeypadWizardLaysOutButtonsThatReachThePdmWithTheirColours()
        {
            // The keypad name given here is the prefix of the button names asserted below
            // (DashPad_B1 to DashPad_B6).
            using var wizard = new frmWizCANKeyPad(null, "DashPad");
            wizard.Show();
            // cmbPartNumber is private, so it is read by reflection; renaming the field makes
            // GetField return null and the test throw.
            var parts = (ComboBox)typeof(frmWizCANKeyPad).GetField("cmbPartNumber", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wizard);
            parts.SelectedItem = "Blink PKP-2300-SI";
            // The colours below are set on this object before Finish; the assertions after Finish
            // expect the wizard to have set type and ID on this same object.
            var keypad = wizard.GetConfiguredKeyPad();

            Assert.Equal(6, keypad.KeyPadButtonsCount);
            Assert.Equal(new[] { "DashPad_B1", "DashPad_B2", "DashPad_B3", "DashPad_B4", "DashPad_B5", "DashPad_B6" }, keypad.Buttons.Select(b => b.Name));
            keypad.Buttons[1].LEDColorState1 = objCANKeyPadButton.KeypadLEDColor.Green;
            keypad.Buttons[4].LEDColorOff = objCANKeyPadButton.KeypadLEDColor.Blue;
            keypad.BacklightColor = objCANKeyPad.BLColor.White;
            // An ID no other keypad in the repository uses, so Finish does not stop at the duplicate check.
            var canId = (TextBox)typeof(frmWizCANKeyPad).GetField("txtCanID", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wizard);
            // The text is read as hex: 0x3C5 = 965, checked after Finish.
            canId.Text = "3C5";
            // The click handler is called directly, with a null sender.
            typeof(frmWizCANKeyPad).GetMethod("btnFinish_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wizard, new object[] { null, EventArgs.Empty });
            Assert.Equal(objCANKeyPad.eKeyPadType.Blink2300, keypad.KeyPadType);
            Assert.Equal(0x3C5, keypad.CANID);

            var stream = new MemoryStream();
            keypad.SerializeToFirmwareBinary(new BinaryWriter(stream));
            stream.Position = 0;
            // The copy is built with the keypad's own ObjectVersion, not the class constant.
            var onDevice = new objCANKeyPad(keypad.ObjectVersion);
            onDevice.DeserializeFromFirmwareBinary(new BinaryReader(stream));

            Assert.Equal((6, 0x3C5), (onDevice.Buttons.Count, onDevice.CANID));
            Assert.Equal(objCANKeyPad.BLColor.White, onDevice.BacklightColor);
            Assert.Equal(objCANKeyPadButton.KeypadLEDColor.Green, onDevice.Buttons[1].LEDColorState1);
            Assert.Equal(objCANKeyPadButton.KeypadLEDColor.Blue, onDevice.Buttons[4].LEDColorOff);
            // Buttons come back numbered 1 to 6 in list order.
            Assert.Equal(Enumerable.Range(1, 6), onDevice.Buttons.Select(b => b.ButtonNumber));
        }

        [Fact]
        public void KeypadManagerListsTheDesignsKeypadsUnderCaptionedButtons()
        {
            var app = PDMApplicationCoordinator.Instance;
            // The state is changed only when it is not already offline; ResetRepoToBlank then
            // clears objects other tests left in the shared repository.
            if (app.CurrentState != WorkingOfflineState.Instance)
                app.ChangeState(WorkingOfflineState.Instance);
            app.ResetRepoToBlank();
            var keypad = new objCANKeyPad(ObjectVersion) { Name = "DashPad", CANID = 0x15 };
            app.AddObjectToSystem(keypad);
            try
            {
                using var manager = new frmKeyPadsManager();
                manager.Show();
                var list = (ListBox)typeof(frmKeyPadsManager).GetField("lstKeypads", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
                // The manager is expected to select the only keypad when it opens.
                Assert.Same(keypad, list.SelectedItem);

                foreach (var name in new[] { "btnAddKeypad", "btnRemoveKeypad", "btnConfigureKeypad", "btnClose" })
                {
                    var button = (Button)typeof(frmKeyPadsManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
                    Assert.True(button.Enabled, name);
                    // Mono draws a caption only when a whole line of the font fits the button, so a
                    // button shrunk by Font autoscaling paints no dark text pixels inside its border.
                    using var bitmap = new Bitmap(button.Width, button.Height);
                    button.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                    // A 3-pixel margin is skipped so the border is not taken for text, and any
                    // pixel with brightness below 0.5 counts as caption; a button narrower or
                    // shorter than 6 pixels makes Enumerable.Range throw
                    // ArgumentOutOfRangeException.
                    bool caption = Enumerable.Range(3, button.Width - 6).Any(x =>
                        Enumerable.Range(3, button.Height - 6).Any(y => bitmap.GetPixel(x, y).GetBrightness() < 0.5f));
                    Assert.True(caption, name + " shows no caption");
                }
            }
            finally
            {
                // Runs even when an assertion fails, so DashPad does not stay in the shared
                // repository for later tests.
                app.ResetRepoToBlank();
            }
        }

        /// <summary>Manage CAN Inputs: two messages added, Ctrl+Z takes the last one away and Ctrl+Y brings it back.</summary>
        [Fact]
        public void CanInputManagerUndoesAndRedoesAnAddedMessage()
        {
            var app = PDMApplicationCoordinator.Instance;
            if (app.CurrentState != WorkingOfflineState.Instance)
                app.ChangeState(WorkingOfflineState.Instance);
            app.ResetRepoToBlank();
            using var manager = new frmWizCANInput(null);
            manager.Show();
            foreach (var id in new[] { "101", "102" })
            {
                // The answer is armed before the click because Add Message opens a modal prompt
                // that blocks the click until the timer fills it in; "101" and "102" are read as
                // hex (0x101, 0x102).
                CanvasTests.AnswerNextModal(box => { CanvasTests.AllControls(box).OfType<TextBox>().Single().Text = id; CanvasTests.Click(box, "OK"); });
                CanvasTests.Click(manager, "Add Message");
            }
            // The form's working list is private and is read again after each key, since undo and
            // redo change its contents.
            var messages = typeof(frmWizCANInput).GetField("PDMCANMessages", BindingFlags.NonPublic | BindingFlags.Instance);
            // OnKeyDown is called by reflection, as the form's key handling would be, with Ctrl+Z.
            CanvasTests.Call(manager, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.Z));
            Assert.Equal(new[] { 0x101 }, ((List<objCANInputMessage>)messages.GetValue(manager)).Select(m => m.CANID));
            CanvasTests.Call(manager, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.Y));
            Assert.Equal(new[] { 0x101, 0x102 }, ((List<objCANInputMessage>)messages.GetValue(manager)).Select(m => m.CANID));
        }

        /// <summary>Manage CAN Inputs, offline: a byte-order change undone with Ctrl+Z, then a variable deleted, both reach the design at Save + Close.</summary>
        [Fact]
        public void CanInputManagerSavesAnUndoAndTheEditsAfterIt()
        {
            var app = PDMApplicationCoordinator.Instance;
            if (app.CurrentState != WorkingOfflineState.Instance)
                app.ChangeState(WorkingOfflineState.Instance);
            app.ResetRepoToBlank();
            var message = new objCANInputMessage(ObjectVersion) { Name = "CB1:0x101", CANID = 0x101 };
            // The variable takes its ID from the repository's own counter.
            message.Variables.Add(new objCANInputVariable(ObjectVersion) { ObjectID = app.Repository.GetNextUserObjectID(), Name = "Speed", StartBit = 0, BitLength = 8 });
            app.AddObjectToSystem(message);
            using var manager = new frmWizCANInput(null);
            manager.Show();
            ((CheckBox)typeof(frmWizCANInput).GetField("chkLittleEnd", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager)).Checked = false;
            // Undoes the unchecked byte order, so the message is expected to be little-endian
            // again when saved.
            CanvasTests.Call(manager, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.Z));
            var messages = (List<objCANInputMessage>)typeof(frmWizCANInput).GetField("PDMCANMessages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
            // selectedVariable is public; setting it is what makes the Delete key act on this
            // variable.
            manager.selectedVariable = messages.Single().Variables.Single();
            CanvasTests.Call(manager, "OnKeyDown", new KeyEventArgs(Keys.Delete));
            // The edits are made on the form's list; only Save + Close is expected to write them
            // into the repository read below.
            CanvasTests.Click(manager, "Save + Close");

            // Single also proves that saving did not add a second message.
            var saved = app.Repository.GetObjectsOfType<objCANInputMessage>().Single();
            Assert.True(saved.LittleEndian);
            Assert.Empty(saved.Variables);
        }

        // ── Rules ────────────────────────────────────────────────────────────

        [Fact]
        public void IntelAndMotorolaStartBitsMapToTheLsb()
        {
            // Intel start bits are already the LSB.
            Assert.Equal(12, DbcBitLayout.ToPdmStartBit(12, 10, motorola: false));
            // Motorola inside one byte: MSB 13, 4 bits, so the LSB is bit 10.
            Assert.Equal(10, DbcBitLayout.ToPdmStartBit(13, 4, motorola: true));
            // Motorola whole bytes: MSB 15, 16 bits start at byte 1.
            Assert.Equal(8, DbcBitLayout.ToPdmStartBit(15, 16, motorola: true));
            // Motorola across a byte boundary without whole bytes cannot be represented.
            Assert.Null(DbcBitLayout.ToPdmStartBit(5, 8, motorola: true));
            // Each PDM start bit and length goes out through ToDbcStartBit and back and must come
            // back unchanged, e.g. (10, 4) through MSB 13 as asserted above.
            foreach (var (pdm, length) in new[] { (10, 4), (8, 16), (0, 8), (56, 8) })
                Assert.Equal(pdm, DbcBitLayout.ToPdmStartBit(DbcBitLayout.ToDbcStartBit(pdm, length, littleEndian: false), length, motorola: true));

            // The importer skips what it cannot map and says why.
            var warnings = new List<string>();
            // Misaligned (MSB 5, 8 bits) is the case shown above to map to null; Word (MSB 23, 16
            // bits) is whole bytes; IntelWide is expected to be skipped as well, so Intel signals
            // are held to limits too.
            var messages = ImportAll(WriteFile("odd.dbc", @"BO_ 512 Mixed: 8 ECU
 SG_ Misaligned : 5|8@0+ (1,0) [0|255] """" Vector__XXX
 SG_ Word : 23|16@0+ (1,0) [0|65535] """" Vector__XXX
 SG_ IntelWide : 36|12@1+ (1,0) [0|4095] """" Vector__XXX
 SG_ IntelNibble : 56|4@1+ (1,0) [0|15] """" Vector__XXX
"), warnings);
            Assert.Equal(new[] { "Word", "IntelNibble" }, messages.Single().Variables.Select(v => v.Name));
            // Warnings come in signal order, one per skipped signal.
            Assert.Equal(2, warnings.Count);
            Assert.Contains("Misaligned", warnings[0]);
            Assert.Contains("IntelWide", warnings[1]);
        }

        [Fact]
        public void CanIdsKeepAll29Bits()
        {
            // Hex entry in the wizards.
            Assert.True(CANIDParser.TryParse("0x1FFFFFFF", out int max));
            Assert.Equal(0x1FFFFFFF, max);
            Assert.True(CANIDParser.TryParse("&H7ff", out int std));
            Assert.Equal(0x7FF, std);
            // 20,000,000 decimal would fit in 29 bits, so this failing shows bare digits are read
            // as hex: 0x20000000 is one past the largest ID.
            Assert.False(CANIDParser.TryParse("20000000", out _));
            Assert.False(CANIDParser.TryParse("0x", out _));
            // Nine hex digits exceed 29 bits.
            Assert.False(CANIDParser.TryParse("1FFFFFFFF", out _));

            // Through a DBC file, where bit 31 marks an extended ID.
            var input = new objCANInputMessage(ObjectVersion) { CANID = 0x1FFFFFFF, IsExtended = true, Name = "Max" };
            input.Variables.Add(new objCANInputVariable(ObjectVersion) { Name = "A", StartBit = 0, BitLength = 8, Multiplier = 1 });
            // 0x1FFFFFFF & 0x7FF is 0x7FF, so the two messages share their low 11 bits and the
            // import has to tell them apart by the extended flag.
            var small = new objCANInputMessage(ObjectVersion) { CANID = 0x1FFFFFFF & 0x7FF, IsExtended = false, Name = "Std" };
            small.Variables.Add(new objCANInputVariable(ObjectVersion) { Name = "B", StartBit = 0, BitLength = 8, Multiplier = 1 });
            string path = WriteFile("ids.dbc", "");
            // This exporter takes the message list first and the path second, the reverse of
            // ExportProjectToDBC.
            DBCExporter.ExportMessagesToDBC(new List<objCANInputMessage> { input, small }, path);
            var back = ImportAll(path).OrderBy(m => m.CANID).ToList();
            Assert.Equal(new[] { (0x7FF, false), (0x1FFFFFFF, true) }, back.Select(m => (m.CANID, m.IsExtended)));
        }

        [Fact]
        public void CanValueRangesFollowFormatScaleAndSign()
        {
            // Signed 8 bits is -128 to 127; times 0.5 gives -64 to 63.5, and the offset -40 gives
            // -104 to 23.5.
            var range = SimulationCANValueRangeCalculator.GetOutputRange(new objCANInputVariable(ObjectVersion)
            { BitLength = 8, DataFormat = objCANInputMessage.CANDataInputFormats.SignedInt, Multiplier = 0.5, Offset = -40 });
            Assert.Equal((-104f, 23.5f), (range.Min, range.Max));

            range = SimulationCANValueRangeCalculator.GetOutputRange(new objCANInputVariable(ObjectVersion)
            { BitLength = 12, DataFormat = objCANInputMessage.CANDataInputFormats.UnsignedInt, Multiplier = -1, Offset = 0 });
            // Unsigned 12 bits is 0 to 4095; the multiplier -1 reverses it, so the minimum is
            // -4095.
            Assert.Equal((-4095f, 0f), (range.Min, range.Max));

            range = SimulationCANValueRangeCalculator.GetOutputRange(new objCANInputVariable(ObjectVersion)
            { BitLength = 1, DataFormat = objCANInputMessage.CANDataInputFormats.Bool, Multiplier = 0, Offset = 5 });
            // A Bool with multiplier 0 is expected to give a band of one either side of the offset
            // 5.
            Assert.Equal((4f, 6f), (range.Min, range.Max));
        }

        [Fact]
        public void AMalformedDbcImportsOnlyWhatParses()
        {
            // As with the library's default failure observer, nothing is thrown: the wizard then says
            // that no messages were found.
            Assert.Empty(DBCImporter.GetDBCMessageInfos(WriteFile("junk.dbc", "this is not a DBC file\nBO_ x y\n SG_ : |@")));
            // Unlike bad content, a missing file does throw.
            Assert.Throws<FileNotFoundException>(() => DBCImporter.GetDBCMessageInfos("/nonexistent/file.dbc"));

            // A broken signal line is skipped; the message's later signals still import.
            var message = ImportAll(WriteFile("partly.dbc", @"BO_ 768 Partly: 8 ECU
 SG_ First : 0|8@1+ (1,0) [0|255] """" Vector__XXX
 SG_ Broken : 8|@1+ (1,0
 SG_ Last : 16|8@1+ (2,0) [0|510] """" Vector__XXX
")).Single();
            // Last still imports after the broken line, so each signal line is parsed on its own.
            Assert.Equal(new[] { "First", "Last" }, message.Variables.Select(v => v.Name));
        }
    }
}
