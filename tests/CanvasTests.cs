using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EVLAZA.Core;
using EVLAZA.Core.StateMachine;
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.UI.NodeVisualSystem.Common;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace EVLAZA.Tests.Xunit
{
    /// <summary>
    /// The design canvas (cnVisualDesigner) as MainForm hosts it: a blank offline design, objects
    /// added through the coordinator as the wizards add them, and the canvas's own mouse handlers and
    /// menu actions (called as their menu items call them).
    /// </summary>
    [Collection("PDMApplicationCoordinator")]
    public class CanvasTests
    {
        private static Form host;

        internal static readonly PDMApplicationCoordinator Coordinator = PDMApplicationCoordinator.Instance;

        /// <summary>New blank offline design on a canvas filling a form, as MainForm builds it.</summary>
        internal static cnVisualDesigner NewCanvas()
        {
            // The previous test's canvas goes, as MainForm's does on close (it unsubscribes), and
            // so do its unanswered modal timers.
            host?.Dispose();
            StopModalTimers();
            Coordinator.ResetRepoToBlank();
            Coordinator.ChangeState(WorkingOfflineState.Instance);
            host = new Form { Width = 1400, Height = 900 };
            var canvas = new cnVisualDesigner { Dock = DockStyle.Fill };
            host.Controls.Add(canvas);
            canvas.CreateControl();
            canvas.ReloadFromRepository();
            return canvas;
        }

        internal static T Call<T>(object target, string method, params object[] args) =>
            (T)target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

        internal static void Call(object target, string method, params object[] args) => Call<object>(target, method, args);

        private static NodesGraph Graph(cnVisualDesigner c) =>
            (NodesGraph)typeof(cnVisualDesigner).GetField("graph", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c);

        /// <summary>The graph's links (NodesGraph.Connections and NodeConnection are internal).</summary>
        private static System.Collections.IList Links(cnVisualDesigner c) =>
            (System.Collections.IList)typeof(NodesGraph).GetField("Connections", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Graph(c));

        private static PDMobjBaseClass SourceOf(object link) =>
            ((NodeVisualBase)link.GetType().GetProperty("OutputNode").GetValue(link)).nodeObj;

        private static NodeVisualBase Node(cnVisualDesigner c, PDMobjBaseClass o) => c.VisualNodes.Single(n => n.nodeObj.ObjectID == o.ObjectID);

        private static PointF Centre(RectangleF r) => new PointF(r.X + r.Width / 2, r.Y + r.Height / 2);

        private static PointF SocketPoint(cnVisualDesigner c, PDMobjBaseClass o, string socket) =>
            Centre(Node(c, o).GetSockets().Single(s => s.Name == socket).GetBounds());

        /// <summary>
        /// The canvas at view (0,0) and zoom 1 has client = world. Hover is found while painting, so
        /// each mouse event follows a paint with the mouse at that point, as on screen.
        /// </summary>
        private static void Mouse(cnVisualDesigner c, string handler, PointF at, MouseButtons button = MouseButtons.Left)
        {
            using (var bmp = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(bmp))
            {
                Graph(c).Draw(g, Point.Round(at), MouseButtons.None);
            }
            Call(c, "cnVisualDesigner_" + handler, c, new MouseEventArgs(button, 1, (int)at.X, (int)at.Y, 0));
        }

        private static void Drag(cnVisualDesigner c, PointF from, PointF to)
        {
            Mouse(c, "MouseDown", from);
            Mouse(c, "MouseMove", to);
            Mouse(c, "MouseUp", to);
        }

        /// <summary>
        /// Answers the next modal window (the input prompt or a message box) from a timer that
        /// ticks inside its modal loop; returns what the window said.
        /// </summary>
        internal static ModalAnswer AnswerNextModal(Action<Form> answer)
        {
            var result = new ModalAnswer();
            var timer = new Timer { Interval = 100 };
            ModalTimers.Add(timer);
            int ticks = 0;
            Form answered = null;
            timer.Tick += (_, _) =>
            {
                ticks++;
                if (answered != null)
                {
                    // A window the answer did not close (a refused OK) is closed after 5 s, so a
                    // failing test never blocks the run.
                    if (!answered.Visible || ticks > 50) { timer.Stop(); if (answered.Visible) answered.Close(); }
                    return;
                }
                var modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (modal == null)
                {
                    if (ticks > 100) timer.Stop();
                    return;
                }
                answered = modal;
                ticks = 0;
                result.Caption = modal.Text;
                result.Shown = true;
                try { answer(modal); }
                catch (Exception e) { result.Error = e.ToString(); }
            };
            timer.Start();
            return result;
        }

        private static readonly List<Timer> ModalTimers = new List<Timer>();

        internal static void StopModalTimers()
        {
            foreach (var t in ModalTimers) t.Dispose();
            ModalTimers.Clear();
        }

        internal class ModalAnswer
        {
            public bool Shown;
            public string Caption;
            public string Error;
        }

        internal static IEnumerable<Control> AllControls(Control root) =>
            root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));

        internal static void Click(Form f, params string[] texts) =>
            AllControls(f).OfType<Button>().First(b => texts.Contains(b.Text)).PerformClick();

        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>The main window on a blank offline design, shown as Program.Main shows it after the hub.</summary>
        private static MainForm ShowMainForm()
        {
            host?.Dispose();
            StopModalTimers();
            Coordinator.ChangeState(WorkingOfflineState.Instance);
            Coordinator.StartHubAction = UI.StartHubAction.NewBlankOfflineMode;
            var main = new MainForm(false);
            bool shown = false;
            main.Shown += (_, _) => shown = true;
            main.Show();
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (!shown && sw.ElapsedMilliseconds < 10000) { Application.DoEvents(); Thread.Sleep(20); }
            Assert.True(shown, "MainForm was not shown");
            return main;
        }

        /// <summary>
        /// Add Node(s) to Logger (Ctrl+L) on the main window: a node with one output reaches the
        /// logger pane's list at once, under its group; a node with several outputs asks which
        /// channels and adds only those picked. Hiding and showing the pane keeps them.
        /// </summary>
        [Fact]
        public void AddNodesToLoggerReachesTheLoggerPane()
        {
            var main = ShowMainForm();
            try
            {
                var canvas = Field<cnVisualDesigner>(main, "cnVisualDesigner1");
                var logger = Field<UI.Logger.cnVisualLogger>(main, "cnVisualLogger1");
                Call(main, "viewLoggerToolStripMenuItem_Click", main, EventArgs.Empty);
                int v = Coordinator.GetNewObjectVersion();
                var boost = new objConstant(v) { Name = "Boost", GroupName = "Engine", X = 600, Y = 300 };
                var lamp = new objPowerOutput(v) { Name = "Lamp", OutputPin = "A2", X = 1000, Y = 300 };
                Coordinator.AddObjectToSystem(boost);
                Coordinator.AddObjectToSystem(lamp);

                foreach (var n in canvas.VisualNodes) n.IsSelected = n.nodeObj == boost;
                Call(canvas, "LogSelectedObjects");
                var engine = Assert.Single(logger.GetChannelGroups());
                Assert.Equal("Engine", engine.Name);
                Assert.Same(boost, Assert.Single(engine.Channels).SourceObject);

                foreach (var n in canvas.VisualNodes) n.IsSelected = n.nodeObj == lamp;
                var picker = AnswerNextModal(f =>
                {
                    var list = AllControls(f).OfType<ListBox>().Single();
                    list.SetSelected(0, true);
                    list.SetSelected(2, true);
                    Click(f, "OK");
                });
                Call(canvas, "LogSelectedObjects");
                Assert.Equal("Select Channels to Add to Logger", picker.Caption);
                var ungrouped = logger.GetChannelGroups().Single(g => g.Name == "Ungrouped");
                var names = lamp.OutputLinks.Select(l => "Lamp:" + l.OutputLinkName).OrderBy(x => x).ToList();
                Assert.Equal(new[] { names[0], names[2] }, ungrouped.Channels.Select(c => c.ChannelName));

                Call(main, "viewLoggerToolStripMenuItem_Click", main, EventArgs.Empty);
                Call(main, "viewLoggerToolStripMenuItem_Click", main, EventArgs.Empty);
                Assert.Equal(3, logger.GetChannelGroups().Sum(g => g.Channels.Count));
            }
            finally { Coordinator.SetMainFormView(null); main.Dispose(); }
        }

        /// <summary>
        /// View Property Grid on the main window: clicking a node shows its object in the grid;
        /// a value typed into the grid changes the object and the header's name, a wrong one is
        /// refused; an analog input shows its transfer function's preview under the grid, a
        /// constant none; a trigger source is picked with the grid's object selector.
        /// </summary>
        [Fact]
        public void PropertyGridEditsTheSelectedNode()
        {
            var main = ShowMainForm();
            try
            {
                var canvas = Field<cnVisualDesigner>(main, "cnVisualDesigner1");
                var panel = Field<CustomEditors.PropertyGridWithThumbnail>(main, "propertyGridWithThumbnail1");
                Call(main, "viewPropertyGridToolStripMenuItem_Click", main, EventArgs.Empty);
                int v = Coordinator.GetNewObjectVersion();
                var constant = new objConstant(v) { Name = "Seven", ConstantValue = 7, X = 600, Y = 300 };
                var sensor = new objAnalogInput(v) { Name = "Oil", X = 600, Y = 600 };
                Coordinator.AddObjectToSystem(constant);
                Coordinator.AddObjectToSystem(sensor);
                canvas.Zoom = 1f;
                Call(canvas, "ShowTab", 0);

                var grid = Field<PropertyGrid>(panel, "propertyGrid");
                var split = Field<SplitContainer>(panel, "splitContainer");
                var header = Node(canvas, constant).GetHeaderSize();
                ClickAt(canvas, new PointF(constant.X * NodeVisualBase.DpiScale + 20, constant.Y * NodeVisualBase.DpiScale + header.Height / 2));
                Assert.Same(constant, panel.SelectedObject);
                Assert.True(split.Panel2Collapsed);

                Assert.True(SetInGrid(grid, "ConstantValue", "9"));
                Assert.Equal(9f, constant.ConstantValue);
                Assert.True(SetInGrid(grid, "Name", "Nine"));
                Assert.Equal("Nine", constant.Name);
                Assert.Equal("Nine", Field<Label>(panel, "selectionLabel").Text);
                Assert.False(SetInGrid(grid, "ConstantValue", "many"));
                Assert.Equal(9f, constant.ConstantValue);

                ClickAt(canvas, new PointF(sensor.X * NodeVisualBase.DpiScale + 20, sensor.Y * NodeVisualBase.DpiScale + header.Height / 2));
                Assert.Same(sensor, panel.SelectedObject);
                Assert.False(split.Panel2Collapsed);

                // A trigger source edited with the grid's "..." button (PDMObjectsSelectorEditor):
                // the source picked in the selector is set on the object.
                var decoder = new objDenumerator(v) { Name = "Gear", X = 1000, Y = 300 };
                Coordinator.AddObjectToSystem(decoder);
                ClickAt(canvas, new PointF(decoder.X * NodeVisualBase.DpiScale + 20, decoder.Y * NodeVisualBase.DpiScale + header.Height / 2));
                var selector = AnswerNextModal(f =>
                {
                    var tree = AllControls(f).OfType<TreeView>().Single();
                    IEnumerable<TreeNode> Nodes(TreeNodeCollection c) => c.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
                    tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Tag != null && (int?)n.Tag.GetType().GetProperty("SourceObjectID")?.GetValue(n.Tag) == constant.ObjectID);
                    Click(f, "Ok");
                });
                var stateInput = FindInGrid(grid, nameof(objDenumerator.StateInput));
                var view = grid.GetType().GetField("property_grid_view", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(grid);
                Assert.True((bool)stateInput.GetType().GetMethod("EditValue").Invoke(stateInput, new[] { view }));
                Assert.Equal("Select Source", selector.Caption);
                Assert.Equal(constant.ObjectID, decoder.StateInput.SourceObjectID);
            }
            finally { Coordinator.SetMainFormView(null); main.Dispose(); }
        }

        /// <summary>
        /// Objects in the property grid: their settings have their categories and their input links
        /// the grid's object selector.
        /// </summary>
        [Fact]
        public void PropertyGridShowsCategoriesAndInputSelectors()
        {
            int v = Coordinator.GetNewObjectVersion();
            System.ComponentModel.PropertyDescriptor Grid(object o, string name) => System.ComponentModel.TypeDescriptor.GetProperties(o)[name];
            void Input(object o, string name, string category)
            {
                Assert.Equal(category, Grid(o, name).Category);
                Assert.IsType<CustomEditors.PDMObjectsSelectorEditor>(Grid(o, name).GetEditor(typeof(System.Drawing.Design.UITypeEditor)));
            }
            Input(new objConnector(v), nameof(objConnector.InputTrigger), "Triggering");
            Input(new objCANKeyPad(v), nameof(objCANKeyPad.DimmingSource), "KeyPad Settings");
            Input(new objCANOutputMessage(v), nameof(objCANOutputMessage.BroadCastTriggerSource), "Broadcasting");
            Input(new objModuleLighting(v), nameof(objModuleLighting.SingleButtonTrigger), "Triggering");
            Assert.Equal("Signal", Grid(new objFreqInput(v), nameof(objFreqInput.TriggerEdge)).Category);
            Assert.Equal("Physical Connection", Grid(new objDigitalInput(v), nameof(objWiredInput.Pullup)).Category);
            Assert.Equal("Fusing", Grid(new objPowerOutput(v), nameof(objPowerOutput.FuseCurrent)).Category);
        }

        private static void ClickAt(cnVisualDesigner c, PointF at)
        {
            Mouse(c, "MouseDown", at);
            Mouse(c, "MouseUp", at);
        }

        private static GridItem FindInGrid(PropertyGrid grid, string property)
        {
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null) root = root.Parent;
            IEnumerable<GridItem> All(GridItem g) => g.GridItems.Cast<GridItem>().SelectMany(x => new[] { x }.Concat(All(x)));
            return All(root).First(g => g.PropertyDescriptor?.Name == property);
        }

        /// <summary>Sets a property's text as the grid's edit box does on Enter (Mono's GridEntry.SetValue).</summary>
        private static bool SetInGrid(PropertyGrid grid, string property, string text)
        {
            var entry = FindInGrid(grid, property);
            var args = new object[] { text, null };
            return (bool)entry.GetType().GetMethod("SetValue", new[] { typeof(object), typeof(string).MakeByRefType() }).Invoke(entry, args);
        }

        /// <summary>
        /// Export Circuit from a group's title-bar menu writes a .pdmproj that Import A Circuit
        /// reads back as new objects with new IDs, the link between them kept.
        /// </summary>
        [Fact]
        public void ExportGroupCircuitIsImportedBack()
        {
            var canvas = NewCanvas();
            int v = Coordinator.GetNewObjectVersion();
            var constant = new objConstant(v) { Name = "Seven", ConstantValue = 7, GroupName = "Pump", X = 600, Y = 300 };
            var output = new objPowerOutput(v) { Name = "Lamp", OutputPin = "A2", GroupName = "Pump", X = 1000, Y = 300 };
            Coordinator.AddObjectToSystem(constant);
            Coordinator.AddObjectToSystem(output);
            Drag(canvas, SocketPoint(canvas, constant, constant.OutputLinks[0].OutputLinkName), SocketPoint(canvas, output, "Trigger"));
            string file = Path.Combine(Path.GetTempPath(), $"pump-{Guid.NewGuid():N}.pdmproj");

            var group = Assert.Single(Call<List<NodeGroup>>(canvas, "GetDynamicGroups"));
            Mouse(canvas, "MouseDown", Centre(group.GetTitleBounds()), MouseButtons.Right);
            var menu = Field<ContextMenuStrip>(canvas, "groupContextMenu");
            Assert.True(menu.Visible);
            Assert.True(canvas.VisualNodes.Where(n => n.nodeObj.GroupName == "Pump").All(n => n.IsSelected));
            menu.Close();

            var captions = new List<string>();
            var timer = new Timer { Interval = 100 };
            ModalTimers.Add(timer);
            timer.Tick += (_, _) =>
            {
                var modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (modal == null || captions.Contains(modal.Text)) return;
                captions.Add(modal.Text);
                var save = AllControls(modal).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Save");
                if (save != null)
                {
                    AllControls(modal).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                    save.PerformClick();
                }
                else Click(modal, "OK");
            };
            timer.Start();
            try
            {
                menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Export Circuit").PerformClick();
                timer.Stop();
                Assert.Contains("Export Complete", captions);

                var manager = typeof(cnVisualDesigner).Assembly.GetType("EVLAZA.UI.CircuitBuilder.CircuitManager");
                var imported = (List<PDMobjBaseClass>)manager.GetMethod("ImportPredefinedCircuit").Invoke(manager.GetField("Instance").GetValue(null), new object[] { file });
                Assert.Equal(2, imported.Count);
                var seven = imported.OfType<objConstant>().Single();
                var lamp = imported.OfType<objPowerOutput>().Single();
                Assert.NotEqual(constant.ObjectID, seven.ObjectID);
                Assert.Equal((7f, "Pump"), (seven.ConstantValue, seven.GroupName));
                Assert.Equal(seven.ObjectID, lamp.Trigger.SourceObjectID);
                Assert.Same(seven, Coordinator.Repository.GetById(seven.ObjectID));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void AddConnectDuplicateGroupPageLocateDelete()
        {
            var canvas = NewCanvas();
            int v = Coordinator.GetNewObjectVersion();
            var constant = new objConstant(v) { Name = "Seven", ConstantValue = 7, X = 600, Y = 500 };
            var output = new objPowerOutput(v) { Name = "Lamp", OutputPin = "A2", TriggerMode = TriggerMode.TriggerDriven, X = 1000, Y = 500 };
            Coordinator.AddObjectToSystem(constant);
            Coordinator.AddObjectToSystem(output);
            Assert.Contains(canvas.VisualNodes, n => n.nodeObj == constant);
            Assert.Contains(canvas.VisualNodes, n => n.nodeObj == output);

            // Connect: drag from the constant's output socket onto the lamp's Trigger input.
            Drag(canvas, SocketPoint(canvas, constant, constant.OutputLinks[0].OutputLinkName), SocketPoint(canvas, output, "Trigger"));
            Assert.Equal(constant.ObjectID, output.Trigger.SourceObjectID);
            Assert.Single(Links(canvas).Cast<object>());

            // Move: drag the constant by its header; the drop is committed to the object.
            var header = new PointF(constant.X + 20, constant.Y + 5);
            Drag(canvas, header, new PointF(header.X + 40, header.Y + 60));
            Assert.Equal(new PointF(640, 560), new PointF(constant.X, constant.Y));

            // Duplicate the selected constant.
            Call(canvas, "DuplicateSelectedObjects");
            var copy = Coordinator.Repository.GetAll().Single(o => o.Name == "Seven_Copy");
            Assert.Contains(canvas.VisualNodes, n => n.nodeObj == copy);

            // Group the constant and the lamp under a name typed into the prompt, then ungroup.
            foreach (var n in canvas.VisualNodes) n.IsSelected = n.nodeObj == constant || n.nodeObj == output;
            var prompt = AnswerNextModal(f => { AllControls(f).OfType<TextBox>().Single().Text = "Pump"; Click(f, "OK"); });
            Call(canvas, "GroupSelectedNodes");
            Assert.True(prompt.Shown);
            var group = Assert.Single(Call<List<NodeGroup>>(canvas, "GetDynamicGroups"));
            Assert.Equal("Pump", group.Label);
            Assert.Equal(2, group.Nodes.Count);
            Call(canvas, "UngroupSelectedNodes");
            Assert.Empty(Call<List<NodeGroup>>(canvas, "GetDynamicGroups"));

            // Page switch: the copy moved to page 1 shows alone there; Locate brings the lamp back.
            copy.OwnerTab = 1;
            canvas.ShowTab(1);
            Assert.Equal(new[] { copy }, Call<IEnumerable<NodeVisualBase>>(canvas, "GetVisibleNodes").Select(n => n.nodeObj));
            Assert.True(canvas.FindObject(output.ObjectID));
            Assert.Equal(0, canvas.CurrentTab);
            Assert.True(Node(canvas, output).IsSelected);

            // Delete the connection at the lamp's input, then the lamp itself.
            var trigger = Node(canvas, output).GetSockets().Single(s => s.Name == "Trigger");
            Call(canvas, "DeleteSocketConnection", Node(canvas, output), trigger);
            Assert.Equal(0, output.Trigger.SourceObjectID);
            Assert.Empty(Links(canvas).Cast<object>());
            foreach (var n in canvas.VisualNodes) n.IsSelected = n.nodeObj == output;
            Call(canvas, "DeleteSelectedObjects", new object[] { null });
            Assert.DoesNotContain(Coordinator.Repository.GetAll(), o => o.ObjectID == output.ObjectID);
            Assert.DoesNotContain(canvas.VisualNodes, n => n.nodeObj == output);
        }

        /// <summary>
        /// Links go from an output to an input only, whichever end the drag starts at; a second
        /// source on an input replaces the first.
        /// </summary>
        [Fact]
        public void SocketsConnectOutputToInputOnly()
        {
            var canvas = NewCanvas();
            int v = Coordinator.GetNewObjectVersion();
            var a = new objConstant(v) { Name = "A", X = 600, Y = 100 };
            var b = new objConstant(v) { Name = "B", X = 600, Y = 400 };
            var lamp = new objPowerOutput(v) { Name = "Lamp", OutputPin = "A2", X = 1000, Y = 100 };
            foreach (var o in new PDMobjBaseClass[] { a, b, lamp }) Coordinator.AddObjectToSystem(o);
            string aOut = a.OutputLinks[0].OutputLinkName;
            string lampOut = lamp.OutputLinks[0].OutputLinkName;

            // Output onto output: nothing.
            Drag(canvas, SocketPoint(canvas, a, aOut), SocketPoint(canvas, lamp, lampOut));
            Assert.Empty(Links(canvas).Cast<object>());

            // From the input back to an output: the output side is still the source.
            Drag(canvas, SocketPoint(canvas, lamp, "Trigger"), SocketPoint(canvas, a, aOut));
            var link = Assert.Single(Links(canvas).Cast<object>());
            Assert.Same(a, SourceOf(link));
            Assert.Equal(a.ObjectID, lamp.Trigger.SourceObjectID);

            // A second source on the same input replaces the first.
            Drag(canvas, SocketPoint(canvas, b, b.OutputLinks[0].OutputLinkName), SocketPoint(canvas, lamp, "Trigger"));
            link = Assert.Single(Links(canvas).Cast<object>());
            Assert.Same(b, SourceOf(link));
            Assert.Equal(b.ObjectID, lamp.Trigger.SourceObjectID);
        }

        /// <summary>
        /// Hit testing at the node's edges: the header (and only it) selects and drags; a link is
        /// taken by a drop just inside the node's left edge over the input row and refused just
        /// outside it; the socket dots straddle the edges.
        /// </summary>
        [Fact]
        public void HitTestingAtTheNodeEdges()
        {
            var canvas = NewCanvas();
            int v = Coordinator.GetNewObjectVersion();
            var source = new objConstant(v) { Name = "Src", X = 100, Y = 100 };
            var lamp = new objPowerOutput(v) { Name = "Lamp", OutputPin = "A2", X = 600, Y = 100 };
            Coordinator.AddObjectToSystem(source);
            Coordinator.AddObjectToSystem(lamp);
            var node = Node(canvas, lamp);
            float header = node.GetHeaderSize().Height;

            Mouse(canvas, "MouseDown", new PointF(600 + 1, 100 + header - 1));
            Mouse(canvas, "MouseUp", new PointF(600 + 1, 100 + header - 1));
            Assert.True(node.IsSelected);
            Mouse(canvas, "MouseDown", new PointF(600 + 1, 100 + header + 1));
            Mouse(canvas, "MouseUp", new PointF(600 + 1, 100 + header + 1));
            Assert.False(node.IsSelected);

            var trigger = node.GetSockets().Single(s => s.Name == "Trigger");
            var output = node.GetSockets().First(s => !s.Input);
            float width = node.GetNodeBounds().Width;
            Assert.True(trigger.X + 7 < 600 && trigger.X + 20 > 600, "input dot straddles the left edge");
            Assert.True(output.X + 10 < 600 + width && output.X + 23 > 600 + width, "output dot straddles the right edge");

            PointF from = SocketPoint(canvas, source, source.OutputLinks[0].OutputLinkName);
            float rowY = trigger.Y + trigger.Height / 2;
            Drag(canvas, from, new PointF(600 - 1, rowY));
            Assert.Empty(Links(canvas).Cast<object>());
            Drag(canvas, from, new PointF(600 + 1, rowY));
            Assert.Single(Links(canvas).Cast<object>());
        }

        /// <summary>
        /// Where two node headers overlap, a press takes the node drawn on top (the higher Order):
        /// it is the one selected and dragged.
        /// </summary>
        [Fact]
        public void OverlappingHeadersTakeTheNodeOnTop()
        {
            var canvas = NewCanvas();
            int v = Coordinator.GetNewObjectVersion();
            var under = new objConstant(v) { Name = "Under", X = 100, Y = 100 };
            var top = new objConstant(v) { Name = "Top", X = 120, Y = 105 };
            Coordinator.AddObjectToSystem(under);
            Coordinator.AddObjectToSystem(top);
            Node(canvas, under).Order = 0;
            Node(canvas, top).Order = 1;

            var at = new PointF(130, 108);
            Mouse(canvas, "MouseDown", at);
            Mouse(canvas, "MouseMove", new PointF(at.X + 50, at.Y + 200));
            Mouse(canvas, "MouseUp", new PointF(at.X + 50, at.Y + 200));
            Assert.True(Node(canvas, top).IsSelected);
            Assert.False(Node(canvas, under).IsSelected);
            Assert.Equal(new PointF(170, 305), new PointF(top.X, top.Y));
            Assert.Equal(new PointF(100, 100), new PointF(under.X, under.Y));
        }

        /// <summary>
        /// A new design places the System card at y=100 and the Datalogger at y=400: the System
        /// card and its Real-Time Status tab end above the Datalogger, with or without the body
        /// room a node with few output rows gets.
        /// </summary>
        [Fact]
        public void NewDesignSystemCardEndsAboveTheDatalogger()
        {
            var canvas = NewCanvas();
            var system = canvas.VisualNodes.Single(n => n.nodeObj is objSystemStats);
            var logger = canvas.VisualNodes.Single(n => n.nodeObj is objOnboardDatalogger);
            Assert.True(system.displayY + system.GetNodeBounds().Height + NodeVisualBase.HeaderHeight < logger.displayY);
            var constant = new objConstant(Coordinator.GetNewObjectVersion()) { Name = "C", X = 600, Y = 100 };
            Coordinator.AddObjectToSystem(constant);
            var node = Node(canvas, constant);
            Assert.True(node.GetNodeBounds().Height > node.GetNodeBounds(true).Height, "a one-row node keeps room for its body");
        }

        /// <summary>Wheel zoom steps by 0.1 a notch and stays within 0.2 to 3.0 (Mono raises the wheel with a plain MouseEventArgs).</summary>
        [Fact]
        public void WheelZoomStepsAndStaysWithinLimits()
        {
            var canvas = NewCanvas();
            MouseEventArgs Notch(int delta) => new MouseEventArgs(MouseButtons.None, 0, 400, 300, delta);
            Call(canvas, "cnVisualDesigner_MouseWheel", canvas, Notch(120));
            Assert.Equal(1.1f, canvas.Zoom, 3);
            for (int i = 0; i < 40; i++) Call(canvas, "cnVisualDesigner_MouseWheel", canvas, Notch(-120));
            Assert.Equal(0.2f, canvas.Zoom, 3);
            for (int i = 0; i < 40; i++) Call(canvas, "cnVisualDesigner_MouseWheel", canvas, Notch(120));
            Assert.Equal(3.0f, canvas.Zoom, 3);
        }

        /// <summary>
        /// Selection with groups: the marquee selects only nodes wholly inside it; dragging a
        /// group's title moves every node of the group and only those.
        /// </summary>
        [Fact]
        public void SelectionAndDraggingWithGroups()
        {
            var canvas = NewCanvas();
            int v = Coordinator.GetNewObjectVersion();
            var a = new objConstant(v) { Name = "A", X = 100, Y = 100, GroupName = "G" };
            var b = new objConstant(v) { Name = "B", X = 100, Y = 300, GroupName = "G" };
            var c = new objConstant(v) { Name = "C", X = 700, Y = 100 };
            foreach (var o in new PDMobjBaseClass[] { a, b, c }) Coordinator.AddObjectToSystem(o);

            // A marquee around A alone, and one that cuts through B.
            var bBounds = Node(canvas, b).GetNodeBounds();
            Drag(canvas, new PointF(50, 50), new PointF(100 + bBounds.Width + 10, 300 + bBounds.Height / 2));
            Assert.Equal(new[] { "A" }, canvas.VisualNodes.Where(n => n.IsSelected).Select(n => n.nodeObj.Name));

            var group = Assert.Single(Call<List<NodeGroup>>(canvas, "GetDynamicGroups"));
            var title = Centre(group.GetTitleBounds());
            Mouse(canvas, "MouseDown", title);
            Mouse(canvas, "MouseMove", new PointF(title.X + 100, title.Y + 40));
            Mouse(canvas, "MouseUp", new PointF(title.X + 100, title.Y + 40));
            Assert.Equal(new PointF(200, 140), new PointF(a.X, a.Y));
            Assert.Equal(new PointF(200, 340), new PointF(b.X, b.Y));
            Assert.Equal(new PointF(700, 100), new PointF(c.X, c.Y));
        }
    }
}
