using System.IO;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Windows.Forms;
using EVLAZA.Core;
using EVLAZA.Core.StateMachine;
using EVLAZA.PDMObjects;
using EVLAZA.UI;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace EVLAZA.Tests.Xunit
{
    /// <summary>
    /// File menu jobs (New, Load, Save, Save As, Import A Circuit) through the classes MainForm's
    /// handlers call, and the JSON and firmware forms they rest on.
    /// </summary>
    public class DesignFileTests
    {
        private static readonly PDMApplicationCoordinator Coordinator = PDMApplicationCoordinator.Instance;

        private static string TempFile() => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdmproj");

        /// <summary>New Design, then a digital input and a constant feeding an AND block that drives a power
        /// output, and the input toggling a latch that starts a timer.</summary>
        private static void BuildMixedDesign()
        {
            Coordinator.ResetRepoToBlank();
            int v = Coordinator.GetNewObjectVersion();
            var input = new objDigitalInput(v) { Name = "Switch", SourcePin = "A1" };
            var constant = new objConstant(v) { Name = "One", ConstantValue = 1f };
            Coordinator.AddObjectToSystem(input);
            Coordinator.AddObjectToSystem(constant);
            var and = new objLogicBlock(v, "($A AND $B)", new Dictionary<string, TriggerSource>
            {
                ["A"] = new TriggerSource { SourceObjectID = input.ObjectID, OutputLinkID = 0 },
                ["B"] = new TriggerSource { SourceObjectID = constant.ObjectID, OutputLinkID = 0 },
            }) { Name = "Both" };
            Coordinator.AddObjectToSystem(and);
            var latch = new objToggleLatch(v) { Name = "Latch", Pulse = new TriggerSource { SourceObjectID = input.ObjectID } };
            Coordinator.AddObjectToSystem(latch);
            Coordinator.AddObjectToSystem(new objTimer(v) { Name = "Run time", StartTriggerSource = new TriggerSource { SourceObjectID = latch.ObjectID } });
            Coordinator.AddObjectToSystem(new objPowerOutput(v)
            {
                Name = "Lamp", OutputPin = "B2", TriggerMode = TriggerMode.TriggerDriven,
                Trigger = new TriggerSource { SourceObjectID = and.ObjectID, OutputLinkID = 0 },
            });
        }

        /// <summary>Each object's saved JSON (less the resolved-link cache) with its input and output links.</summary>
        private static List<string> Describe(IEnumerable<PDMobjBaseClass> objects) => objects.OrderBy(o => o.ObjectID).Select(o =>
            Regex.Replace(Coordinator.SerializationService.ExportToJsonString(new[] { o }, 0), "\"sourceOutputLink\": (\\{\\}|null)", "")
            + " in:" + string.Join(",", o.getInputLinks().Select(l => $"{l.InputLinkName}={l.triggerSource.SourceObjectID}.{l.triggerSource.OutputLinkID}{(Resolved(l.triggerSource) ? "" : " (unresolved)")}"))
            + " out:" + string.Join(",", o.OutputLinks.Select(l => $"{l.OutputLinkID}={l.OutputLinkName}"))).ToList();

        /// <summary>Whether the source's cached output link (whose live value the canvas shows) is the source object's own.</summary>
        private static bool Resolved(TriggerSource ts) =>
            ts.sourceOutputLink == Coordinator.Repository.GetById(ts.SourceObjectID)?.OutputLinks.FirstOrDefault(l => l.OutputLinkID == ts.OutputLinkID);

        /// <summary>CircuitManager is internal; MainForm.importACircuitToolStripMenuItem_Click calls it so.</summary>
        private static List<PDMobjBaseClass> ImportCircuit(string file)
        {
            var manager = typeof(PDMApplicationCoordinator).Assembly.GetType("EVLAZA.UI.CircuitBuilder.CircuitManager");
            return (List<PDMobjBaseClass>)manager.GetMethod("ImportPredefinedCircuit").Invoke(manager.GetField("Instance").GetValue(null), new object[] { file });
        }

        [Fact]
        public void SaveThenLoadGivesEqualObjectsAndLinks()
        {
            BuildMixedDesign();
            var saved = Describe(Coordinator.Repository.GetAll());
            string file = TempFile();

            Assert.True(Coordinator.SaveConfiguration(file));
            Coordinator.ResetRepoToBlank();
            Assert.True(Coordinator.LoadConfiguration(file));

            Assert.Equal(9, saved.Count);
            Assert.Equal(saved, Describe(Coordinator.Repository.GetAll()));

            // File > Load Design, then File > Recent Designs (its success message closed), in the
            // main window: the same objects, and the title names the file with no unsaved-change mark.
            Coordinator.CreateApex24PinList();
            var programView = Coordinator._mainFormView;
            var mainForm = StartupTests.RunMainFormAfterHub(new MainForm(false), new frmStartHub());
            var closer = new Timer { Interval = 200 };
            closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Success")?.Close();
            try
            {
                StartupTests.PickInFileDialog("Load Existing Project", file);
                StartupTests.Field<ToolStripMenuItem>(mainForm, "loadDesignToolStripMenuItem").PerformClick();
                Assert.Equal(saved, Describe(Coordinator.Repository.GetAll()));
                Assert.EndsWith(Path.GetFileName(file), mainForm.Text);

                closer.Start();
                StartupTests.Field<ToolStripMenuItem>(mainForm, "recentFIlesToolStripMenuItem").DropDownItems.Cast<ToolStripItem>().First(i => (string)i.Tag == file).PerformClick();
                Assert.Equal(saved, Describe(Coordinator.Repository.GetAll()));
                Assert.EndsWith(Path.GetFileName(file), mainForm.Text);
            }
            finally
            {
                closer.Dispose();
                mainForm.Dispose();
                Coordinator._mainFormView = programView;
            }
        }

        /// <summary>
        /// File > Load Design on an edited design, the save declined, and the file refused: the
        /// edits are still unsaved, so the next load asks again whether to save them.
        /// </summary>
        [Fact]
        public void FailedLoadKeepsTheEditsUnsaved()
        {
            BuildMixedDesign();
            string file = TempFile();
            File.WriteAllText(file, "");
            Coordinator.CreateApex24PinList();
            var programView = Coordinator._mainFormView;
            var mainForm = StartupTests.RunMainFormAfterHub(new MainForm(false), new frmStartHub());
            var seen = new List<string>();
            var answered = new HashSet<Form>();
            var answerer = new Timer { Interval = 100 };
            answerer.Tick += (s, e) =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList())
                {
                    if (!answered.Add(box)) continue;
                    seen.Add(box.Text);
                    if (box.Text == "Save Changes") CanvasTests.Click(box, "No", "&No"); else box.Close();
                }
            };
            try
            {
                PDMApplicationCoordinator.NotifyDesignChanged();
                answerer.Start();
                for (int i = 0; i < 2; i++)
                {
                    StartupTests.PickInFileDialog("Load Existing Project", file);
                    StartupTests.Field<ToolStripMenuItem>(mainForm, "loadDesignToolStripMenuItem").PerformClick();
                }
                Assert.Equal(new[] { "Save Changes", "Error", "Save Changes", "Error" }, seen);
            }
            finally
            {
                answerer.Dispose();
                mainForm.Dispose();
                Coordinator._mainFormView = programView;
            }
        }

        [Fact]
        public void ImportACircuitAddsItsObjectsUnderFreshIdsWithTheirLinks()
        {
            // The circuit: the switch and the constant feeding the AND block (IDs 11, 12, 13).
            BuildMixedDesign();
            string design = TempFile(), circuit = TempFile();
            Coordinator.SerializationService.SaveToJsonFile(circuit, Coordinator.Repository.GetAll().Where(o => o.ObjectID is >= 11 and <= 13), Coordinator.GetNewObjectVersion());
            // The design it goes into lost its constant before it was saved (deleted as the canvas
            // deletes it, unhooking the AND block's B), and is opened with Load.
            ((objLogicBlock)Coordinator.Repository.GetById(13)).SetVariableMapping("B", new TriggerSource());
            Coordinator.RemoveObjectFromSystemById(12);
            Coordinator.SaveConfiguration(design);
            Coordinator.ResetRepoToBlank();
            Coordinator.LoadConfiguration(design);
            var before = Describe(Coordinator.Repository.GetAll());
            var beforeIds = Coordinator.Repository.GetAll().Select(o => o.ObjectID).ToList();

            var imported = ImportCircuit(circuit);

            var all = Coordinator.Repository.GetAll();
            Assert.Equal(11, all.Count);
            Assert.Equal(before, Describe(all.Where(o => !imported.Contains(o))));
            Assert.Empty(imported.Select(o => o.ObjectID).Intersect(beforeIds));
            Assert.DoesNotContain("(unresolved)", string.Concat(Describe(imported)));
            var inputs = imported.Single(o => o.Name == "Both").getInputLinks().Select(l => l.triggerSource.SourceObjectID);
            Assert.Equal(new[] { "Switch", "One" }, inputs.Select(id => imported.Single(o => o.ObjectID == id).Name));
        }

        [Fact]
        public void FirmwareBinaryRoundTripGivesEqualObjects()
        {
            // Written as SetPDMObjRequest sends it, read as PDMCommunicationService reads a pulled
            // object; reading back must give the same record, and the power output the same object.
            BuildMixedDesign();
            foreach (var obj in Coordinator.Repository.GetAll())
            {
                var back = Coordinator.CommService.DeserializeFromFirmwareBinary(Firmware(obj), obj.ObjectVersion);
                Assert.Equal(Firmware(obj), Firmware(back));
                if (obj is objPowerOutput)
                    Assert.Equal(Describe(new[] { obj }), Describe(new[] { back }));
            }
        }

        private static byte[] Firmware(PDMobjBaseClass obj)
        {
            using var ms = new MemoryStream();
            obj.SerializeToFirmwareBinary(new BinaryWriter(ms));
            return ms.ToArray();
        }

        [Fact]
        public void ConfigValuesSentAreThoseOfTheLoadedDesignsVersion()
        {
            // A design saved for version-1 firmware loads at version 1; its System object then
            // leaves StatusLEDBrightness (version 2 on) out of the config values sent to the PDM.
            string file = TempFile();
            Coordinator.SerializationService.SaveToJsonFile(file, new[] { new objSystemStats(1) { ObjectID = 1, Name = "System", StatusLEDBrightness = 40 } }, 1);
            Assert.True(Coordinator.LoadConfiguration(file));
            Assert.Equal(1, Coordinator.GetNewObjectVersion());
            byte[] v1 = Config(Coordinator.Repository.GetObjectsOfType<objSystemStats>().Single());
            byte[] v2 = Config(new objSystemStats(2) { StatusLEDBrightness = 40 });

            Assert.Equal(new byte[] { 6, 7 }, new[] { v1[0], v2[0] });
            Assert.Equal(v1.Skip(1), v2.Skip(1).Take(6 * 4));
            Assert.Equal(40f, BitConverter.ToSingle(v2, 1 + 6 * 4));
        }

        private static byte[] Config(PDMobjBaseClass obj)
        {
            using var ms = new MemoryStream();
            obj.PartiallySerializeToFirmwareBinary(new BinaryWriter(ms), SerializeDataType.ConfigData);
            return ms.ToArray();
        }

        [Fact]
        public void ObjectJsonCarriesItsClassTypeAndAnUnknownOneIsDroppedAndReported()
        {
            string json = Coordinator.SerializationService.ExportToJsonString(new PDMobjBaseClass[] { new objConstant(1) { ObjectID = 11, Name = "K" } }, 1);
            Assert.Contains("\"ClassType\": 21", json);
            Assert.DoesNotContain("\"ObjectType\"", json);

            // A newer program's object kind (ClassType 99) next to a known one.
            string newer = json.Replace("]", ", { \"ClassType\": 99, \"Name\": \"Future\", \"ObjectID\": 12 } ]");
            var result = Coordinator.SerializationService.ImportContainerFromJsonString(newer);
            Assert.IsType<objConstant>(Assert.Single(result.Objects));
            Assert.Equal(new PDMObjectJsonConverter.DroppedObject(99, "Future", 12), Assert.Single(result.DroppedUnknownObjects));
        }

        [Fact]
        public void EnumConvertersWriteNumbersAndRefuseText()
        {
            var options = new JsonSerializerOptions { Converters = { new PDMObjectTypeJsonConverter(), new JsonConverterEnumInt<TriggerMode>() } };
            Assert.Equal("12", JsonSerializer.Serialize(PDMObjectType.Timer, options));
            Assert.Equal(PDMObjectType.Timer, JsonSerializer.Deserialize<PDMObjectType>("12", options));
            string mode = JsonSerializer.Serialize(TriggerMode.TriggerDriven, options);
            Assert.Equal(((int)TriggerMode.TriggerDriven).ToString(), mode);
            Assert.Equal(TriggerMode.TriggerDriven, JsonSerializer.Deserialize<TriggerMode>(mode, options));
            Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<PDMObjectType>("\"Timer\"", options));
        }

        [Theory]
        [InlineData("")]
        [InlineData("{ \"ObjectVersion\": 1, \"Objects\": [ { \"ClassType\": 21, \"Name\": ")]
        public void EmptyOrDamagedFileIsRefusedAndTheDesignKept(string content)
        {
            // MainForm answers a false load with "Error loading project." and a null import with
            // "No objects imported or file is invalid."
            BuildMixedDesign();
            var design = Describe(Coordinator.Repository.GetAll());
            string file = TempFile();
            File.WriteAllText(file, content);

            Assert.False(Coordinator.LoadConfiguration(file));
            Assert.Null(ImportCircuit(file));
            Assert.Equal(design, Describe(Coordinator.Repository.GetAll()));
        }
    }
}
