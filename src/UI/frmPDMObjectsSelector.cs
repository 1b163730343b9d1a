/*
 * Shows a modal picker in which the user chooses a trigger source from the objects in the
 * application repository: an object and one of its output links. The constructor picks one of four
 * tree layouts from the optional filter type and builds it. Each change to the search text clears
 * that layout and rebuilds it with the typed text. Link rows carry a SelectedTriggerData tag, most
 * object, keypad, button and message rows carry an int object ID, and the OK handler reads these
 * tags to fill the public result properties. In multi-select mode the tree shows checkboxes, and
 * the ticked link rows become a list of TriggerSource values.
 */
using EVLAZA.Core;
using EVLAZA.PDMObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace EVLAZA.UI
{
    public class frmPDMObjectsSelector : Form
    {
        private Panel pnlTop;
        private Panel pnlButtons;
        private Label lblSearch;
        private TextBox txtSearch;
        private TreeView treeViewPDMObjects;
        private Button btnOk;
        private Button btnCancel;
        /// <summary>
        /// Tag payload for a selectable row: the object that raises the trigger and which of its
        /// output links is meant. An OutputLinkID of 0 marks rows with no specific link, such as No
        /// Outputs rows and filtered-object rows. CAN input variables use link 1 with the name
        /// Value.
        /// </summary>
        private class SelectedTriggerData
        {
            public int SourceObjectID { get; set; }
            public string SourceObjectName { get; set; }
            public int OutputLinkID { get; set; }
            public string OutputLinkName { get; set; }
        }

        /// <summary>
        /// Fixed at construction. It switches the tree to checkboxes, turns off double-click
        /// confirmation and makes OK collect every ticked link row instead of the single selection.
        /// </summary>
        public bool MultiSelectMode { get; }

        /// <summary>
        /// Filled only by the multi-select OK path. It is cleared first, so it holds just the rows
        /// ticked at the last confirmation, one entry per distinct source and link pair.
        /// </summary>
        public List<TriggerSource> SelectedTriggerSources { get; } = new();
        /// <summary>
        /// Set only by the single-selection OK path, when the highlighted row is tagged as a link
        /// row.
        /// </summary>
        public TriggerSource SelectedTriggerSource { get; set; }
        /// <summary>
        /// Receives the int tag of an object row in locating mode, or otherwise the source object
        /// ID of a selected link row.
        /// </summary>
        public int SelectedObjectID { get; private set; }
        public string SelectedTriggerSourceObjectName = "";
        public string SelectedTriggerOutputLinkName = "";
        private enum LoadMode
        {
            AllObjects,
            FilteredObjects,
            CANInput,
            CANKeyPad
        }

        /// <summary>
        /// Remembers which loader built the tree, so the search handler can rebuild the same layout
        /// with the typed text.
        /// </summary>
        private LoadMode _currentMode;
        private PDMObjectType? _currentFilterType;
        /// <summary>
        /// When set, OK accepts rows with an int tag and returns only that ID, without building a
        /// trigger source.
        /// </summary>
        private bool locatingMode;
        /// <summary>
        /// Setting Checked inside AfterCheck raises AfterCheck again, so this flag makes those
        /// nested calls return at once.
        /// </summary>
        private bool _handlingAfterCheck = false;

        /// <summary>
        /// A filter of CANInputVariable or CANKeyPadButton selects the dedicated CAN layouts, any
        /// other filter lists only objects of that type, and no filter lists everything. When
        /// passVar is given, the row whose source object ID and link ID equal its value source is
        /// preselected.
        /// </summary>
        public frmPDMObjectsSelector(
    objVariable? passVar = null,
    PDMObjectType? filterType = null,
    bool locatingMode = false,
    bool multiSelectMode = false)
        {
            InitializeComponent();
            _currentFilterType = filterType;
            this.locatingMode = locatingMode;
            MultiSelectMode = multiSelectMode;
            // Checkboxes are switched on before any loader runs, so the first tree is already
            // built with them.
            treeViewPDMObjects.CheckBoxes = multiSelectMode;

            if (filterType.HasValue)
            {
                if (filterType.Value == PDMObjectType.CANInputVariable)
                {
                    // ✅ CAN INPUT VARIABLES
                    this.Text = "Select CAN Variable";
                    _currentMode = LoadMode.CANInput;
                    LoadCANInputItems();
                }
                else if (filterType.Value == PDMObjectType.CANKeyPadButton)
                {
                    // ✅ CAN KEYPAD BUTTONS
                    this.Text = "Select Keypad Button";
                    _currentMode = LoadMode.CANKeyPad;
                    LoadPDMCANKeypadButtons();
                }
                else
                {
                    // ✅ FILTERED OBJECTS
                    this.Text = "Select Source";
                    _currentMode = LoadMode.FilteredObjects;
                    LoadPDMFilteredObjects(filterType);
                }
            }
            else
            {
                // ✅ ALL OBJECTS
                this.Text = "Select Source";
                _currentMode = LoadMode.AllObjects;
                LoadAllPDMObjects();
            }

            // The preselection runs after loading because it searches the nodes the loader has
            // just created.
            if (passVar != null)
            {
                SelectNodeByVariable(passVar);
            }

            this.locatingMode = locatingMode;
            // The suffix is appended after the mode-specific title has been set, so it follows
            // whichever title that branch chose.
            if (MultiSelectMode)
            {
                this.Text += " (Tick one or more channels)";
                btnOk.Text = "Add Selected";
            }

        }

        /// <summary>
        /// Builds the controls in code. The fill-docked tree is added to the form before the top
        /// and bottom panels, so WinForms docks the panels first and the tree takes only the space
        /// between them. The search box and buttons get only rough positions here; the Load handler
        /// places the search box beside the label and centres the buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlTop = new Panel();
            this.txtSearch = new TextBox();
            this.lblSearch = new Label();
            this.treeViewPDMObjects = new TreeView();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.pnlTop.SuspendLayout();
            this.SuspendLayout();

            // pnlTop with Search box
            this.pnlTop.Controls.Add(this.txtSearch);
            this.pnlTop.Controls.Add(this.lblSearch);
            this.pnlTop.Dock = DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Padding = new Padding(5);
            this.pnlTop.Size = new System.Drawing.Size(699, 40);
            this.pnlTop.TabIndex = 0;

            // txtSearch
            this.txtSearch.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtSearch.Location = new System.Drawing.Point(0, 9);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(624, 23);
            this.txtSearch.TabIndex = 1;
            this.txtSearch.TextChanged += TxtSearch_TextChanged;

            // lblSearch
            this.lblSearch.AutoSize = true;
            this.lblSearch.Location = new System.Drawing.Point(12, 12);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Size = new System.Drawing.Size(45, 15);
            this.lblSearch.TabIndex = 0;
            this.lblSearch.Text = "Search:";

            // treeViewPDMObjects
            this.treeViewPDMObjects.Dock = DockStyle.Fill;
            this.treeViewPDMObjects.Location = new System.Drawing.Point(0, 40);
            this.treeViewPDMObjects.Name = "treeViewPDMObjects";
            this.treeViewPDMObjects.Size = new System.Drawing.Size(699, 414);
            this.treeViewPDMObjects.TabIndex = 2;
            this.treeViewPDMObjects.AfterSelect += treeViewPDMObjects_AfterSelect;
            this.treeViewPDMObjects.DoubleClick += TreeDClick;
            this.treeViewPDMObjects.AfterCheck += treeViewPDMObjects_AfterCheck;
            // pnlButtons
            pnlButtons = new Panel();
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.Size = new System.Drawing.Size(699, 50);
            pnlButtons.Name = "pnlButtons";

            // btnOk
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(80, 28);
            btnOk.TabIndex = 3;
            btnOk.Text = "Ok";
            btnOk.Click += BtnOk_Click;

            // btnCancel
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(80, 28);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "Cancel";
            btnCancel.Click += BtnCancel_Click;

            pnlButtons.Controls.Add(btnOk);
            pnlButtons.Controls.Add(btnCancel);
            // Form Designer
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(699, 500);
            this.Controls.Add(this.treeViewPDMObjects);
            this.Controls.Add(this.pnlTop);
            this.Controls.Add(this.pnlButtons);
            this.Name = "frmPDMObjectsSelector";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select Source";
            this.Load += new System.EventHandler(this.PDMObjectsSelectorForm_Load_1);

            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.ResumeLayout(false);
        }


        /// <summary>
        /// Keeps ticks on link rows only: a tick on any row whose tag is not SelectedTriggerData is
        /// undone at once. For a permitted row, its own children are unticked. The finally block
        /// resets the guard flag even on the early return.
        /// </summary>
        private void treeViewPDMObjects_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (!MultiSelectMode || _handlingAfterCheck)
                return;

            try
            {
                _handlingAfterCheck = true;

                // Only allow Output Link rows to be checked
                // Root node, object node, etc. should not be selectable
                if (e.Node.Tag is not SelectedTriggerData)
                {
                    e.Node.Checked = false;
                    return;
                }

                // Uncheck children so the user only ticks one channel at a time
                foreach (TreeNode child in e.Node.Nodes)
                {
                    child.Checked = false;
                }
            }
            finally
            {
                _handlingAfterCheck = false;
            }
        }

        /// <summary>
        /// Walks every root and yields the ticked link rows depth-first, each parent before its
        /// children, lazily as the caller enumerates.
        /// </summary>
        private IEnumerable<SelectedTriggerData> GetCheckedTriggerData()
        {
            foreach (TreeNode node in treeViewPDMObjects.Nodes)
            {
                foreach (var data in GetCheckedTriggerDataRecursive(node))
                {
                    yield return data;
                }
            }
        }

        /// <summary>
        /// A row counts only when it is both ticked and tagged as a link row, and its subtree is
        /// searched whether or not the row itself is ticked.
        /// </summary>
        private IEnumerable<SelectedTriggerData> GetCheckedTriggerDataRecursive(TreeNode node)
        {
            if (node.Checked && node.Tag is SelectedTriggerData data)
            {
                yield return data;
            }

            foreach (TreeNode child in node.Nodes)
            {
                foreach (var childData in GetCheckedTriggerDataRecursive(child))
                {
                    yield return childData;
                }
            }
        }
        /// <summary>
        /// Every loader clears and recreates the nodes, so ticks and the selection made before the
        /// edit do not carry over. BeginUpdate and EndUpdate make the control redraw only once. A
        /// non-empty search expands every branch so the matches show, while an empty one leaves the
        /// rebuilt tree collapsed.
        /// </summary>
        private void TxtSearch_TextChanged(object sender, EventArgs e)
        {
            string search = txtSearch.Text.Trim();
            treeViewPDMObjects.BeginUpdate();
            switch (_currentMode)
            {
                case LoadMode.AllObjects:
                    LoadAllPDMObjects(search);
                    break;

                case LoadMode.FilteredObjects:
                    LoadPDMFilteredObjects(_currentFilterType, search);
                    break;

                case LoadMode.CANInput:
                    LoadCANInputItems(search);
                    break;

                case LoadMode.CANKeyPad:
                    LoadPDMCANKeypadButtons(search);
                    break;
            }
            if (!string.IsNullOrEmpty(search))
            {
                treeViewPDMObjects.ExpandAll();
            }
            treeViewPDMObjects.EndUpdate();
        }

        private void TreeDClick(object sender, EventArgs e)
        {
            if (MultiSelectMode)
            {
                // In multi-select mode, double-click is intentionally disabled.
                // Use the checkboxes, then click Add Selected.
                return;
            }

            // In single-select mode a double-click confirms the current selection through the same
            // checks as the OK button.
            BtnOk_Click(sender, e);
        }

        /// <summary>
        /// Builds type group rows, then object rows, then output-link rows, with groups and objects
        /// sorted by name. Empty objects and CAN input messages and variables are left out. A row
        /// is kept when the search is empty, when its own or an ancestor's name matches, or when
        /// something beneath it matches. A group appears only if at least one of its objects is
        /// kept.
        /// </summary>
        private void LoadAllPDMObjects(string searchText = "")
        {
            var allObjects = PDMApplicationCoordinator.Instance.Repository.GetAll();

            treeViewPDMObjects.Nodes.Clear();

            var groupedObjects = allObjects
                .Where(obj => obj.ObjectType != PDMObjectType.Empty
                              && obj is not objCANInputMessage
                              && obj is not objCANInputVariable)
                .GroupBy(obj => obj.GetObjectTypeAsString())
                .OrderBy(g => g.Key);

            foreach (var group in groupedObjects)
            {
                var typeNode = new TreeNode(group.Key);
                bool anyObjectMatch = false;

                foreach (var obj in group.OrderBy(o => o.Name))
                {
                    // Keypads get an extra button level, because the output links belong to the
                    // buttons rather than to the keypad.
                    if (obj is objCANKeyPad canKeyPadObj)
                    {
                        bool keyPadNameMatch = IsMatch(canKeyPadObj.Name, searchText);
                        bool anyChildMatch = false;
                        var cankeypadNode = new TreeNode($"{canKeyPadObj.Name} (ID: {canKeyPadObj.ObjectID})");
                        cankeypadNode.Tag = canKeyPadObj.ObjectID;

                        var sortedButtons = canKeyPadObj.Buttons.OrderBy(b => b.ButtonNumber);

                        foreach (var button in sortedButtons)
                        {
                            bool buttonNameMatch = IsMatch(button.Name, searchText);
                            bool outputMatch = false;

                            // An unnamed button falls back to Button followed by its number, and
                            // the tags below store the same text as the source name.
                            var buttonNode = new TreeNode($"{(string.IsNullOrWhiteSpace(button.Name) ? $"Button {button.ButtonNumber}" : button.Name)} (ID: {button.ObjectID})");
                            buttonNode.Tag = button.ObjectID;

                            if (button.OutputLinks != null && button.OutputLinks.Count > 0)
                            {
                                foreach (var link in button.OutputLinks.OrderBy(l => l.OutputLinkName))
                                {


                                    // Example: with the search hi, keypad Dash and button Horn do
                                    // not match but link High beam does. This link row is added,
                                    // and outputMatch then makes the button, the keypad and the
                                    // group row appear too.
                                    if (string.IsNullOrEmpty(searchText) || keyPadNameMatch || buttonNameMatch || IsMatch(link.OutputLinkName, searchText))
                                    {


                                        var linkNode = new TreeNode($"{link.OutputLinkName} (ID: {button.ObjectID}, LinkID: {link.OutputLinkID})");
                                        linkNode.Tag = new SelectedTriggerData
                                        {
                                            SourceObjectID = button.ObjectID,
                                            SourceObjectName = (string.IsNullOrWhiteSpace(button.Name) ? $"Button {button.ButtonNumber}" : button.Name),
                                            OutputLinkID = link.OutputLinkID,
                                            OutputLinkName = link.OutputLinkName
                                        };
                                        buttonNode.Nodes.Add(linkNode);
                                        if (IsMatch(link.OutputLinkName, searchText)) outputMatch = true;
                                    }
                                }
                            }
                            else
                            {
                                // A button with no links still gets one selectable row with link
                                // ID 0 and an empty name. The row is added whatever the search,
                                // but it shows only if its button passes the test below.
                                var noOutputNode = new TreeNode("No Outputs");
                                noOutputNode.Tag = new SelectedTriggerData
                                {
                                    SourceObjectID = button.ObjectID,
                                    SourceObjectName = (string.IsNullOrWhiteSpace(button.Name) ? $"Button {button.ButtonNumber}" : button.Name),
                                    OutputLinkID = 0,
                                    OutputLinkName = ""
                                };
                                buttonNode.Nodes.Add(noOutputNode);
                            }

                            if (string.IsNullOrEmpty(searchText) || keyPadNameMatch || buttonNameMatch || outputMatch)
                            {
                                cankeypadNode.Nodes.Add(buttonNode);
                                if (buttonNameMatch || outputMatch) anyChildMatch = true;
                            }
                        }

                        if (string.IsNullOrEmpty(searchText) || keyPadNameMatch || anyChildMatch)
                        {

                            typeNode.Nodes.Add(cankeypadNode);
                            anyObjectMatch = true;
                        }

                    }
                    else
                    {
                        // Link rows are built first and kept aside, because whether the object row
                        // is created at all depends on whether any of them matched. An object
                        // whose links list is null gets a row with no children.
                        bool nameMatch = IsMatch(obj.Name, searchText);
                        bool outputMatch = false;
                        var matchingOutputNodes = new List<TreeNode>();

                        if (obj.OutputLinks != null)
                        {
                            foreach (var link in obj.OutputLinks.OrderBy(l => l.OutputLinkName))
                            {
                                if (string.IsNullOrEmpty(searchText) || nameMatch || IsMatch(link.OutputLinkName, searchText))
                                {
                                    var outputNode = new TreeNode($"{link.OutputLinkName} (ID: {link.OutputLinkID})");
                                    outputNode.Tag = new SelectedTriggerData
                                    {
                                        SourceObjectID = obj.ObjectID,
                                        SourceObjectName = obj.Name,
                                        OutputLinkID = link.OutputLinkID,
                                        OutputLinkName = link.OutputLinkName
                                    };
                                    matchingOutputNodes.Add(outputNode);
                                    if (IsMatch(link.OutputLinkName, searchText)) outputMatch = true;
                                }
                            }
                        }

                        if (string.IsNullOrEmpty(searchText) || nameMatch || outputMatch)
                        {
                            var objectNode = new TreeNode($"{obj.Name} (ID: {obj.ObjectID})");
                            objectNode.Tag = obj.ObjectID;
                            foreach (var node in matchingOutputNodes)
                            {
                                objectNode.Nodes.Add(node);
                            }
                            typeNode.Nodes.Add(objectNode);
                            anyObjectMatch = true;
                        }
                    }
                }
                if (anyObjectMatch)
                    treeViewPDMObjects.Nodes.Add(typeNode);
            }
        }

        /// <summary>
        /// Lists objects of one type as top-level rows. Each row is tagged directly as a link row
        /// with ID 0, so the object itself is the choice. Only the object name is searched. With no
        /// filter type the method hands over to the full tree.
        /// </summary>
        private void LoadPDMFilteredObjects(PDMObjectType? filterType = null, string searchText = "")
        {
            var allObjects = PDMApplicationCoordinator.Instance.Repository.GetAll();

            treeViewPDMObjects.Nodes.Clear();

            if (!filterType.HasValue)
            {
                LoadAllPDMObjects(searchText);
                return;
            }

            var filteredObjects = allObjects
                .Where(obj => obj.ObjectType == filterType.Value)
                .OrderBy(obj => obj.Name);

            foreach (var obj in filteredObjects)
            {
                if (string.IsNullOrEmpty(searchText) || IsMatch(obj.Name, searchText))
                {
                    var objectNode = new TreeNode($"{obj.Name} (ID: {obj.ObjectID})");
                    objectNode.Tag = new SelectedTriggerData
                    {
                        SourceObjectID = obj.ObjectID,
                        SourceObjectName = obj.Name,
                        OutputLinkID = 0,
                        OutputLinkName = ""
                    };
                    treeViewPDMObjects.Nodes.Add(objectNode);
                }
            }
        }

        /// <summary>
        /// Lists CAN input messages with their variables as children, both sorted by name. Each
        /// variable row is a link row on the variable itself, with link ID 1 named Value. A message
        /// is kept when the search is empty, its name matches or any variable matched. When the
        /// message name matches, all its variables are listed.
        /// </summary>
        private void LoadCANInputItems(string searchText = "")
        {
            treeViewPDMObjects.Nodes.Clear();

            // Get all objCANInputMessage objects
            var canInputMessages = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objCANInputMessage>()
                .OrderBy(msg => msg.Name);

            foreach (var message in canInputMessages)
            {
                bool msgMatch = IsMatch(message.Name, searchText);
                bool varMatch = false;
                var messageNode = new TreeNode($"{message.Name} (ID: {message.ObjectID})");
                messageNode.Tag = message.ObjectID;

                foreach (var variable in message.Variables.OrderBy(v => v.Name))
                {
                    if (string.IsNullOrEmpty(searchText) || msgMatch || IsMatch(variable.Name, searchText))
                    {
                        var variableNode = new TreeNode($"{variable.Name} (ID: {variable.ObjectID})");

                        variableNode.Tag = new SelectedTriggerData
                        {
                            SourceObjectID = variable.ObjectID,
                            SourceObjectName = variable.Name,
                            OutputLinkID = 1,
                            OutputLinkName = "Value"
                        };
                        messageNode.Nodes.Add(variableNode);
                        if (IsMatch(variable.Name, searchText)) varMatch = true;
                    }
                }

                if (string.IsNullOrEmpty(searchText) || msgMatch || varMatch)
                {
                    treeViewPDMObjects.Nodes.Add(messageNode);
                }
            }
        }

        /// <summary>
        /// Builds keypad, button and link rows like the keypad branch of the full tree, with four
        /// differences. Keypads are the roots, buttons and links keep their stored order, and rows
        /// show plain names. Keypad and button rows carry no tag, so here only link and No Outputs
        /// rows pass the OK checks.
        /// </summary>
        private void LoadPDMCANKeypadButtons(string searchText = "")
        {
            AppLogger.LogInformation("Loading CAN KeyPad Buttons...");

            var allObjects = PDMApplicationCoordinator.Instance.Repository.GetAll();

            treeViewPDMObjects.Nodes.Clear();

            // Objects are picked by their ObjectType and then cast, so the cast expects every
            // object reporting CANKeyPad to be an objCANKeyPad.
            var keypads = allObjects.Where(obj => obj.ObjectType == PDMObjectType.CANKeyPad)
                                    .Cast<objCANKeyPad>()
                                    .OrderBy(obj => obj.Name);

            foreach (var keypad in keypads)
            {
                bool keypadMatch = IsMatch(keypad.Name, searchText);
                bool anyChildMatch = false;
                var keypadNode = new TreeNode(keypad.Name);

                foreach (var button in keypad.Buttons)
                {
                    bool buttonMatch = IsMatch(button.Name, searchText);
                    bool outputMatch = false;

                    var buttonNode = new TreeNode(button.Name);
                    if (button.OutputLinks != null && button.OutputLinks.Count > 0)
                    {
                        foreach (var link in button.OutputLinks)
                        {
                            if (string.IsNullOrEmpty(searchText) || keypadMatch || buttonMatch || IsMatch(link.OutputLinkName, searchText))
                            {
                                var linkNode = new TreeNode($"{link.OutputLinkName} (ID: {button.ObjectID}, LinkID: {link.OutputLinkID})");
                                linkNode.Tag = new SelectedTriggerData
                                {
                                    SourceObjectID = button.ObjectID,
                                    SourceObjectName = button.Name,
                                    OutputLinkID = link.OutputLinkID,
                                    OutputLinkName = link.OutputLinkName
                                };
                                buttonNode.Nodes.Add(linkNode);
                                if (IsMatch(link.OutputLinkName, searchText)) outputMatch = true;
                            }
                        }
                    }
                    else
                    {
                        var noOutputNode = new TreeNode("No Outputs");
                        noOutputNode.Tag = new SelectedTriggerData { SourceObjectID = button.ObjectID, SourceObjectName = button.Name, OutputLinkID = 0 };
                        buttonNode.Nodes.Add(noOutputNode);
                    }

                    if (string.IsNullOrEmpty(searchText) || keypadMatch || buttonMatch || outputMatch)
                    {
                        keypadNode.Nodes.Add(buttonNode);
                        if (buttonMatch || outputMatch) anyChildMatch = true;
                    }
                }

                if (string.IsNullOrEmpty(searchText) || keypadMatch || anyChildMatch)
                {
                    treeViewPDMObjects.Nodes.Add(keypadNode);
                }
            }
        }
        /// <summary>
        /// Case-insensitive ordinal substring test. An empty search matches everything and an empty
        /// name matches nothing. So Pump matches Fuel PUMP 1, while a blank button name never
        /// matches a non-empty search.
        /// </summary>
        private bool IsMatch(string source, string search)
        {
            if (string.IsNullOrEmpty(search)) return true;
            if (string.IsNullOrEmpty(source)) return false;
            return source.Contains(search, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Looks only at the third level of the tree, where the full layout places the link rows of
        /// ordinary objects. It stops at the first row whose source object ID and link ID both
        /// equal the variable's value source. Rows at other depths, such as keypad links or CAN
        /// variables, are not examined. Both ancestors are expanded so the selected row is visible.
        /// </summary>
        private void SelectNodeByVariable(objVariable var)
        {
            foreach (TreeNode objNode in treeViewPDMObjects.Nodes)
            {
                foreach (TreeNode child in objNode.Nodes)
                {
                    foreach (TreeNode outputNode in child.Nodes)
                    {
                        if (outputNode.Tag is SelectedTriggerData data
                            && data.SourceObjectID == var.ValueSource.SourceObjectID
                            && data.OutputLinkID == var.ValueSource.OutputLinkID)
                        {
                            objNode.Expand();
                            child.Expand();
                            treeViewPDMObjects.SelectedNode = outputNode;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In multi-select mode the ticked rows are deduplicated and returned as a list. Otherwise
        /// the highlighted row decides: in locating mode an int-tagged row returns just its ID, and
        /// any link row fills the trigger source, the two names and SelectedObjectID. Any other row
        /// only shows a warning and keeps the dialog open.
        /// </summary>
        private void BtnOk_Click(object sender, EventArgs e)
        {
            if (MultiSelectMode)
            {
                SelectedTriggerSources.Clear();

                // Rows with a non-positive source ID are dropped, and rows sharing a source and
                // link pair collapse to the first. Ticking link 2 of object 5 in two places
                // therefore yields one entry. No Outputs rows with link 0 pass this filter.
                var checkedRows = GetCheckedTriggerData()
                    .Where(x => x.OutputLinkID >= 0 && x.SourceObjectID > 0)
                    .GroupBy(x => new { x.SourceObjectID, x.OutputLinkID })
                    .Select(g => g.First())
                    .ToList();

                if (checkedRows.Count == 0)
                {
                    MessageBox.Show(
                        "Please tick one or more valid output links.",
                        "No Selection",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                foreach (var row in checkedRows)
                {
                    SelectedTriggerSources.Add(new TriggerSource
                    {
                        SourceObjectID = row.SourceObjectID,
                        OutputLinkID = row.OutputLinkID
                    });
                }

                DialogResult = DialogResult.OK;
                Close();
                return;
            }

            if (treeViewPDMObjects.SelectedNode == null)
            {
                MessageBox.Show("Please select an item.", "No Selection",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A link row in locating mode falls through to the branch below, since its tag is not
            // an int.
            if (locatingMode && treeViewPDMObjects.SelectedNode.Tag is int id)
            {
                SelectedObjectID = id;
                DialogResult = DialogResult.OK;
                Close();
                return;
            }

            if (treeViewPDMObjects.SelectedNode.Tag is SelectedTriggerData data)
            {
                SelectedObjectID = data.SourceObjectID;
                SelectedTriggerSource = new TriggerSource
                {
                    SourceObjectID = data.SourceObjectID,
                    OutputLinkID = data.OutputLinkID
                };
                SelectedTriggerSourceObjectName = data.SourceObjectName;
                SelectedTriggerOutputLinkName = data.OutputLinkName;
                // DialogResult is set before the designer refresh and the close, so the caller
                // sees OK even if the refresh only logs a problem.
                DialogResult = DialogResult.OK;
                //call refreshvisual designer connections
                RefreshConnectionsInVisualDesigner();
                Close();
            }
            else
            {
                MessageBox.Show("Please select a valid object or output link.", "No Selection",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Finds an open form whose Name is MainFormVisualDesigner and calls its public
        /// parameterless RefreshDisplay method by reflection. If the method is not found the call
        /// is skipped, but the refresh message is still logged. Any exception from the lookup or
        /// the call is caught and logged instead of reaching the OK handler.
        /// </summary>
        private void RefreshConnectionsInVisualDesigner()
        {
            var oMainForm = Application.OpenForms["MainFormVisualDesigner"];
            if (oMainForm != null)
            {
                try
                {
                    oMainForm.GetType()
                                    .GetMethod("RefreshDisplay")?
                                    .Invoke(oMainForm, null);
                    AppLogger.LogInformation($"🔄 Trigger Source changed. Refreshing connections in Visual Designer...");
                }
                catch
                {
                    AppLogger.LogInformation($"⚠️ Could not refresh Visual Designer (Method not found or access denied).");
                }
            }
            else
            {
                AppLogger.LogInformation($"⚠️ ERROR: Visual Designer form not found.");
            }
        }
        /// <summary>
        /// Setting DialogResult on a form shown with ShowDialog closes it, so no Close call is
        /// needed here.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Keeps the gap between the buttons and centres the pair in the bottom panel. On the first
        /// call both buttons sit at the same spot, so the measured gap is not positive and falls
        /// back to 8 pixels scaled by DPI. Later calls reuse the gap already laid out. Example at
        /// 96 DPI with a 699 by 50 panel and 80 by 28 buttons: the total width is 168, OK goes to X
        /// (699-168)/2 = 265 and Y (50-28)/2 = 11, and Cancel goes to X 353.
        /// </summary>
        private void CenterButtons()
        {
            int dpi = this.DeviceDpi;
            // Spacing
            int spacing = btnCancel.Left - btnOk.Right;
            if (spacing <= 0)
                spacing = (int)(8 * (dpi / 96.0));

            // Total width = OK + spacing + Cancel
            int totalWidth = btnOk.Width + spacing + btnCancel.Width;

            // Center horizontally
            int startX = (pnlButtons.ClientSize.Width - totalWidth) / 2;
            int buttonY = (pnlButtons.ClientSize.Height - btnOk.Height) / 2;

            btnOk.Location = new System.Drawing.Point(startX, buttonY);
            btnCancel.Location = new System.Drawing.Point(startX + btnOk.Width + spacing, buttonY);
        }

        /// <summary>
        /// Places the search box 6 pixels right of the label and stretches it to the panel's right
        /// padding. For example, a label ending at 57 gives Left 63, and a 699-wide panel with
        /// padding 5 then gives Width 631. The resize hook is attached after the first centring and
        /// keeps the buttons centred as the dialog is resized.
        /// </summary>
        private void PDMObjectsSelectorForm_Load_1(object sender, EventArgs e)
        {
            txtSearch.Left = lblSearch.Right + 6;
            txtSearch.Width = pnlTop.ClientSize.Width - txtSearch.Left - pnlTop.Padding.Right;
            txtSearch.Focus();
            CenterButtons();
            pnlButtons.Resize += (s, ev) => CenterButtons();
        }

        private void treeViewPDMObjects_AfterSelect(object sender, TreeViewEventArgs e)
        {

        }
    }
}
