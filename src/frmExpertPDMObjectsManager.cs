/*
 * Shows every object held by PDMApplicationCoordinator.Instance.Repository in a tree grouped by
 * type name, puts the selected object into the property grid for editing, and offers menu commands
 * that create objects, import or export the configuration as JSON, and close the form. Most menu
 * handlers first change the repository through the coordinator and then call LoadTreeView, which
 * discards and rebuilds every node. Each child node's Tag holds its repository object, and the
 * form subscribes to that object's PropertyChanged so that a rename updates the node text.
 * UnhookTreeObjects removes those subscriptions before each rebuild and when the form closes.
 */
using EVLAZA.Core;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using System.ComponentModel;
using System.Text.Json;
using static EVLAZA.PDMObjects.objAnalogInput;
using static EVLAZA.PDMObjects.objDigitalInput;

namespace EVLAZA
{
    public partial class frmExpertPDMObjectsManager : Form
    {
        /// <summary>
        /// The FormClosed subscription removes the form's handler from repository objects that can
        /// outlive this form, so they no longer call back into a closed form.
        /// </summary>
        public frmExpertPDMObjectsManager()
        {
            InitializeComponent();
            FormClosed += (s, e) => UnhookTreeObjects();
        }

        /// <summary>Detaches the rename handler from every object the tree was built from.</summary>
        private void UnhookTreeObjects()
        {
            // Walks only two levels, group nodes and their children, and touches only children
            // tagged with a PDMobjBaseClass, which are exactly the nodes LoadTreeView subscribed.
            foreach (TreeNode parentNode in treeView1.Nodes)
                foreach (TreeNode childNode in parentNode.Nodes)
                    if (childNode.Tag is PDMobjBaseClass obj)
                        obj.PropertyChanged -= Obj_PropertyChanged;
        }

        private void Obj_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // nameof yields just "Name", so this matches Name changes raised by any object type,
            // not only analog inputs. Other property changes are ignored because the node text
            // shows nothing but the name.
            if (args.PropertyName == nameof(objAnalogInput.Name))
            {
                // The cast relies on the handler being attached only to PDMobjBaseClass instances,
                // as LoadTreeView does.
                UpdateTreeNodeForObject((PDMobjBaseClass)sender);
            }
        }



        private void PDMObjectsManager_Load(object sender, EventArgs e)
        {
            LoadTreeView();
        }





        /// <summary>
        /// Rebuilds the whole tree from the repository, so anything added, removed or imported
        /// since the last build shows up and stale nodes disappear.
        /// </summary>
        private void LoadTreeView()
        {
            // Must run before Clear, because UnhookTreeObjects finds the objects through the
            // current nodes; once they are cleared, those objects would keep their handlers.
            UnhookTreeObjects();
            treeView1.Nodes.Clear();

            var objects = PDMApplicationCoordinator.Instance.Repository.GetAll();
            // Groups are keyed by the string from GetObjectTypeAsString, and within a group the
            // objects keep the order GetAll returned.
            var grouped = new Dictionary<string, List<PDMobjBaseClass>>();

            foreach (var obj in objects)
            {
                string type = obj.GetObjectTypeAsString();
                // A group's list is created the first time an object of that type is seen.
                if (!grouped.ContainsKey(type))
                    grouped[type] = new List<PDMobjBaseClass>();

                grouped[type].Add(obj);
            }

            foreach (var kvp in grouped)
            {
                // Objects whose type string is "Empty" are still grouped but get no node and no
                // handler, so they can never be selected or edited here.
                if (kvp.Key == ("Empty")) continue;

                var parentNode = new TreeNode(kvp.Key);
                foreach (var obj in kvp.Value)
                {
                    // The Tag carries the live object, which AfterSelect and
                    // UpdateTreeNodeForObject both depend on.
                    var childNode = new TreeNode(obj.Name)
                    {
                        Tag = obj
                    };

                    parentNode.Nodes.Add(childNode);

                    // The previous tree's objects were unhooked above, so each object in the tree
                    // holds one handler. The handler only renames the existing node, so a renamed
                    // object stays under the group it was placed in when the tree was built.
                    obj.PropertyChanged += Obj_PropertyChanged;
                }

                treeView1.Nodes.Add(parentNode);
            }
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Group nodes have no Tag, so selecting one leaves the grid showing whatever object
            // was shown before.
            if (e.Node.Tag is PDMobjBaseClass obj)
            {
                // The grid edits the repository object itself, so changes apply immediately, and a
                // Name edit comes back through Obj_PropertyChanged to rename the node.
                propertyGrid1.SelectedObject = obj;
            }
        }


        /// <summary>
        /// Finds the node by reference, since Tag is typed object and == compares references, and
        /// stops at the first match. If the object is not in the tree, for example an "Empty" one,
        /// nothing changes.
        /// </summary>
        private void UpdateTreeNodeForObject(PDMobjBaseClass pdmObject)
        {
            foreach (TreeNode parentNode in treeView1.Nodes)
            {
                foreach (TreeNode childNode in parentNode.Nodes)
                {
                    if (childNode.Tag == pdmObject)
                    {
                        childNode.Text = pdmObject.Name;
                        return;
                    }
                }
            }
        }
        private void analogInputToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateAnalogInput();
            // The rebuild runs after creation so the new object appears under its type group.
            LoadTreeView();
        }

        private void exportJSONToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "JSON Files (*.json)|*.json";
                dialog.Title = "Export JSON";
                dialog.DefaultExt = "json";
                ProjectFolderHelper.ApplyDefaultStartFolder(dialog);

                // The repository's objects are written as the design file writes them.
                if (dialog.ShowDialog() == DialogResult.OK && !PDMApplicationCoordinator.Instance.SaveConfiguration(dialog.FileName))
                {
                    // This shows only when the user confirmed a file and SaveConfiguration
                    // returned false; cancelling the dialog shows nothing.
                    MessageBox.Show("Failed to export JSON.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void importJSONToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowOpenFileDialogAndImport();
            // The tree is rebuilt even when the dialog was cancelled or the load failed, so it
            // always reflects whatever the repository holds afterwards.
            LoadTreeView();
        }

        public void ShowOpenFileDialogAndImport()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "JSON Files (*.json)|*.json";
                dialog.Title = "Import JSON";
                ProjectFolderHelper.ApplyDefaultStartFolder(dialog);

                // Read back as a design file is loaded: the file's objects replace the repository's.
                if (dialog.ShowDialog() == DialogResult.OK && !PDMApplicationCoordinator.Instance.LoadConfiguration(dialog.FileName))
                {
                    MessageBox.Show("Error importing JSON.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void digitalInputToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateDigitalInput();
            LoadTreeView();
        }

        /// <summary>
        /// The number in the name comes from the current count of analog inputs. With two already
        /// present, the new one is named "Analog Input 3".
        /// </summary>
        private void CreateAnalogInput()
        {
            var repository = PDMApplicationCoordinator.Instance.Repository;
            int existingCount = repository.GetObjectsOfType<objAnalogInput>().Count();

            // Each new object receives its version from the coordinator before it is added to the
            // system.
            var newInput = new objAnalogInput(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
            newInput.Name = $"Analog Input {existingCount + 1}";
            newInput.SourcePin = "";  // Default value for SourcePin
            newInput.Pullup = PullupMode.PullUp;  // Default PullupMode

            PDMApplicationCoordinator.Instance.AddObjectToSystem(newInput);
            MessageBox.Show($"New Analog Input '{newInput.Name}' created successfully.", "Success");
        }
        /// <summary>
        /// Follows the same count-based naming as CreateAnalogInput, then fills in the
        /// digital-input settings before the object is added to the system.
        /// </summary>
        private void CreateDigitalInput()
        {
            var repository = PDMApplicationCoordinator.Instance.Repository;
            int existingCount = repository.GetObjectsOfType<objDigitalInput>().Count();

            var newInput = new objDigitalInput(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
            newInput.Name = $"Digital Input {existingCount + 1}";
            newInput.SourcePin = "";  // Default value for SourcePin
            newInput.DebounceTime = 100;  // Default debounce time (in ms)
            newInput.FilterLevel = 1.0f;  // Default filter level
            newInput.TriggerDir = DigitalInputTriggerDir.GoingHigh;  // Default trigger direction
            newInput.Hysteresis = 0.1f;  // Default hysteresis value
            newInput.TripLevel = 2.5f;  // Default voltage trip level
            newInput.Pullup = PullupMode.PullUp;  // Default pullup mode

            PDMApplicationCoordinator.Instance.AddObjectToSystem(newInput);
            MessageBox.Show($"New Digital Input '{newInput.Name}' created successfully.", "Success");
        }

        /// <summary>
        /// Blinker and wiper modules are named from the count without asking the user; with no
        /// blinkers present, the first is "Blinker 1".
        /// </summary>
        private void CreateBlinkerModule()
        {
            var repository = PDMApplicationCoordinator.Instance.Repository;
            int existingCount = repository.GetObjectsOfType<objModuleBlinker>().Count();
            var newObject = new objModuleBlinker(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
            newObject.Name = $"Blinker {existingCount + 1}";
            newObject.Description = "Blinker Module";
            PDMApplicationCoordinator.Instance.AddObjectToSystem(newObject);
            MessageBox.Show($"New Blink Module '{newObject.Name}' created successfully.", "Success");
        }
        private void CreateWiperModule()
        {
            var repository = PDMApplicationCoordinator.Instance.Repository;
            int existingCount = repository.GetObjectsOfType<objModuleWiper>().Count();
            var newObject = new objModuleWiper(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
            newObject.Name = $"Wiper {existingCount + 1}";
            newObject.Description = "Wiper Module";
            PDMApplicationCoordinator.Instance.AddObjectToSystem(newObject);
            MessageBox.Show($"New Wiper Module '{newObject.Name}' created successfully.", "Success");
        }

        /// <summary>
        /// Unlike the input and module creators, this asks the user for a name, offering a
        /// count-based default.
        /// </summary>
        private void CreateVariable()
        {
            var repository = PDMApplicationCoordinator.Instance.Repository;
            int existingCount = repository.GetObjectsOfType<objVariable>().Count();
            string defaultName = $"NewVariable{existingCount + 1}";

            // With four variables present the default is "NewVariable5", twelve characters, which
            // fits within the prompt's 17-character limit.
            string name = PromptForVariableName(defaultName);
            // A null result (dialog dismissed) and an empty or whitespace-only name are both
            // treated as a cancellation, and nothing is added.
            if (string.IsNullOrWhiteSpace(name))
            {
                MessageBox.Show("Variable creation cancelled.", "Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            var newObject = new objVariable(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
            newObject.Name = name;
            newObject.Description = "Variable";
            PDMApplicationCoordinator.Instance.AddObjectToSystem(newObject);

            MessageBox.Show($"New Variable '{newObject.Name}' created successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Reuses the same name prompt as CreateVariable, with the same rule that a blank or
        /// dismissed entry cancels creation.
        /// </summary>
        private void CreateTimer()
        {
            var repository = PDMApplicationCoordinator.Instance.Repository;
            int existingCount = repository.GetObjectsOfType<objTimer>().Count();
            string defaultName = $"NewTimer{existingCount + 1}";

            string name = PromptForVariableName(defaultName);
            if (string.IsNullOrWhiteSpace(name))
            {
                MessageBox.Show("Timer creation cancelled.", "Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            var newObject = new objTimer(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
            newObject.Name = name;
            newObject.Description = "Timer";
            PDMApplicationCoordinator.Instance.AddObjectToSystem(newObject);

            MessageBox.Show($"New Timer '{newObject.Name}' created successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void CreateCANOutput()
        {
            var repository = PDMApplicationCoordinator.Instance.Repository;
            int existingCount = repository.GetObjectsOfType<objCANOutputMessage>().Count();
            // "NewCANOutput" is twelve characters, so defaults stay within the 17-character limit
            // until the count grows past five digits.
            string defaultName = $"NewCANOutput{existingCount + 1}";

            string name = PromptForVariableName(defaultName);
            if (string.IsNullOrWhiteSpace(name))
            {
                MessageBox.Show("Creation cancelled.", "Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            var newObject = new objCANOutputMessage(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
            newObject.Name = name;
            newObject.Description = "CANOutput";
            PDMApplicationCoordinator.Instance.AddObjectToSystem(newObject);

            MessageBox.Show($"New CAN Output '{newObject.Name}' created successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }



        /// <summary>
        /// Builds a small modal dialog at run time and returns the trimmed text when the user
        /// confirms, or null when the dialog is closed any other way.
        /// </summary>
        private string PromptForVariableName(string defaultName)
        {
            using (Form inputForm = new Form())
            {
                inputForm.Width = 400;
                inputForm.Height = 150;
                inputForm.Text = "Enter Objects Name";
                inputForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                inputForm.StartPosition = FormStartPosition.CenterScreen;
                inputForm.MaximizeBox = false;
                inputForm.MinimizeBox = false;
                inputForm.TopMost = true;

                Label label = new Label()
                {
                    Left = 20,
                    Top = 20,
                    Text = $"Enter the new objects name (max {17} characters):"
                };

                // MaxLength stops the user from typing more than 17 characters into the box.
                TextBox textBox = new TextBox()
                {
                    Left = 20,
                    Top = 50,
                    Width = 350,
                    Text = defaultName,
                    MaxLength = 17
                };

                // Because the button's DialogResult is OK, clicking it makes ShowDialog return OK.
                // Closing the window from its title bar returns Cancel instead, which leads to
                // null.
                Button confirmation = new Button()
                {
                    Text = "OK",
                    Left = 250,
                    Width = 100,
                    Top = 80,
                    DialogResult = DialogResult.OK
                };

                confirmation.Click += (sender, e) =>
                {
                    inputForm.Close();
                };

                inputForm.Controls.Add(label);
                inputForm.Controls.Add(textBox);
                inputForm.Controls.Add(confirmation);
                // AcceptButton lets the Enter key confirm the dialog the same way a click on OK
                // does.
                inputForm.AcceptButton = confirmation;

                DialogResult result = inputForm.ShowDialog();

                // Trim turns "  Pump " into "Pump", and a whitespace-only entry into an empty
                // string, which the callers treat as a cancellation.
                return result == DialogResult.OK ? textBox.Text.Trim() : null;
            }
        }







        private void blinkerModuleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateBlinkerModule();
            LoadTreeView();
        }

        private void wiperModuleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateWiperModule();
            LoadTreeView();
        }

        private void variableConstantToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateVariable();
            LoadTreeView();
        }

        private void timerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateTimer();
            LoadTreeView();
        }

        private void cANOutputToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateCANOutput();
            LoadTreeView();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosed, which runs UnhookTreeObjects.
            Close();   
        }

        /// <summary>
        /// Only one system stats object may exist; a second request is refused with a message and
        /// changes nothing.
        /// </summary>
        private void systemObjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var repository = PDMApplicationCoordinator.Instance.Repository;
            // FirstOrDefault returns null when the repository holds no objSystemStats, which is
            // the only case that goes on to create one.
            var existing = repository.GetObjectsOfType<objSystemStats>().FirstOrDefault();

            if (existing != null)
            {
                MessageBox.Show("A System Stats object already exists.", "Already Exists", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            var newObj = new objSystemStats(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                ObjectID = InternalObjectIDs.SystemStats,  // always singleton ID
                Name = "System Stats",
                Description = "System statistics and fault reporting object"
            };

            // The object is added through the coordinator like the other creators, so it also
            // receives a version from GetNewObjectVersion.
            PDMApplicationCoordinator.Instance.AddObjectToSystem(newObj);
            MessageBox.Show("System Stats object created.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
