/*
 * Runs a WinForms dialog for browsing and editing the sensor repository: a category tree on the
 * left and, on the right, the sorted names of the sensors in the selected category. All data lives
 * in the static SensorRepository. Each edit handler validates its input through prompts, calls the
 * repository, and then rebuilds the tree or list, passing the path or name to reselect. Choosing a
 * tree node raises AfterSelect, which reloads the list, which in turn updates the buttons. In
 * selection mode the close button becomes "Select" and publishes SelectedSensor with
 * DialogResult.OK.
 */
using EVLAZA.PDMObjects;
using EVLAZA.Wizards;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EVLAZA.UI.WizardsGeneral.SensorRepositoryUI
{
    public class frmSensorRepoManager : Form
    {
        /// <summary>
        /// Fixed at construction; it sets the caption and the close button's text and decides
        /// whether btnClose_Click returns a sensor or just closes.
        /// </summary>
        private readonly bool _beingUsedForSelection;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TreeView tvCategories;
        private System.Windows.Forms.ListBox lstSensors;
        private System.Windows.Forms.Label labelCategories;
        private System.Windows.Forms.Label labelSensors;
        private System.Windows.Forms.Button btnAddRootCategory;
        private System.Windows.Forms.Button btnAddChildCategory;
        private System.Windows.Forms.Button btnRenameCategory;
        private System.Windows.Forms.Button btnDeleteCategory;
        private System.Windows.Forms.Button btnAddSensor;
        private System.Windows.Forms.Button btnDeleteSensor;
        private System.Windows.Forms.Button btnCopySensor;
        private System.Windows.Forms.Button btnMoveSensor;
        private System.Windows.Forms.Button btnRenameSensor;
        private System.Windows.Forms.Button btnViewSensor;
        private System.Windows.Forms.Button btnImportDatabase;
        private System.Windows.Forms.Button btnExportSensors;
        private System.Windows.Forms.Button btnClose;

        /// <summary>
        /// Set only by btnClose_Click in selection mode. It can be null even when the dialog
        /// returns OK, because the user may confirm leaving without a selection, so callers must
        /// check it.
        /// </summary>
        public SensorDefinition SelectedSensor { get; private set; }

        /// <summary>
        /// InitializeComponent must run first because every later step reads controls it creates.
        /// The designer caption and button text it sets are then overwritten here to suit the mode.
        /// </summary>
        public frmSensorRepoManager(bool userSelecting = false)
        {
            InitializeComponent();

            _beingUsedForSelection = userSelecting;

            if (_beingUsedForSelection)
            {
                Text = "Select Sensor";
                btnClose.Text = "Select";
            }
            else
            {
                Text = "Sensor Repository Manager";
                btnClose.Text = "Close";
            }

            // Fills the tree before the form is shown, selecting the first root if there is one,
            // and that also fills the sensor list.
            RefreshCategoryTree();
            RefreshButtons();
        }

        /// <summary>
        /// Runs RefreshButtons again at Load, after the constructor, so the enabled states match
        /// the controls as they stand when the form appears.
        /// </summary>
        private void frmSensorRepoManager_Load(object sender, EventArgs e)
        {
            RefreshButtons();
        }

        /// <summary>
        /// Rebuilds the whole tree from the repository. It then reselects categoryToSelect if
        /// given, otherwise the path that was selected before the rebuild, otherwise the first root
        /// node.
        /// </summary>
        private void RefreshCategoryTree(string? categoryToSelect = null)
        {
            // The path must be read before Nodes.Clear(), because clearing drops SelectedNode and
            // the old path would be lost.
            string previousSelection = categoryToSelect ?? GetSelectedCategoryPath();

            tvCategories.BeginUpdate();
            tvCategories.Nodes.Clear();

            foreach (string rootCategory in SensorRepository.GetRootCategories())
            {
                TreeNode rootNode = CreateCategoryNodeRecursive(rootCategory);
                tvCategories.Nodes.Add(rootNode);
            }

            tvCategories.EndUpdate();
            // Expanded after EndUpdate so every level is visible, which also lets FindNodeByPath's
            // result be shown without collapsing.
            tvCategories.ExpandAll();

            if (!string.IsNullOrWhiteSpace(previousSelection))
            {
                SelectCategoryNode(previousSelection);
            }

            // Covers a path that no longer exists, such as a category just deleted: the first root
            // is selected instead.
            if (tvCategories.SelectedNode == null && tvCategories.Nodes.Count > 0)
            {
                tvCategories.SelectedNode = tvCategories.Nodes[0];
            }

            // Called directly because setting SelectedNode only raises AfterSelect when a node
            // gets selected; with an empty tree the list would otherwise keep stale sensors.
            RefreshSensorList();
        }

        /// <summary>
        /// Builds a node and its whole subtree from the repository's child listing. The node shows
        /// only the last path segment while Tag keeps the full path; for example,
        /// "Pressure/Absolute" is displayed as "Absolute" with Tag "Pressure/Absolute".
        /// </summary>
        private TreeNode CreateCategoryNodeRecursive(string categoryPath)
        {
            TreeNode node = new TreeNode(categoryPath.Contains('/') ? categoryPath.Split('/').Last() : categoryPath)
            {
                Tag = categoryPath
            };

            foreach (string childCategory in SensorRepository.GetChildCategories(categoryPath))
            {
                node.Nodes.Add(CreateCategoryNodeRecursive(childCategory));
            }

            return node;
        }

        /// <summary>
        /// The list holds plain name strings, not sensor objects, so every later lookup goes back
        /// to the repository by category path plus name.
        /// </summary>
        private void RefreshSensorList(string? sensorToSelect = null)
        {
            string categoryPath = GetSelectedCategoryPath();
            // Captured before Items.Clear() for the same reason as in RefreshCategoryTree; an
            // explicit sensorToSelect takes precedence.
            string selectedSensor = sensorToSelect ?? GetSelectedSensorName();

            lstSensors.BeginUpdate();
            lstSensors.Items.Clear();

            // With no category selected, the list stays empty and the sensor buttons end up
            // disabled.
            if (!string.IsNullOrWhiteSpace(categoryPath))
            {
                // Names are sorted with the default string comparer, which fixes the list order
                // that SelectListItem then searches.
                var sensors = SensorRepository.GetByCategory(categoryPath)
                    .Select(s => s.Name)
                    .OrderBy(s => s)
                    .ToArray();

                lstSensors.Items.AddRange(sensors);
            }

            lstSensors.EndUpdate();

            // Restores the wanted name if it is still present, matching case-insensitively;
            // otherwise the first item is selected, and an empty list has no selection.
            if (!string.IsNullOrWhiteSpace(selectedSensor))
            {
                SelectListItem(lstSensors, selectedSensor);
            }

            if (lstSensors.SelectedIndex < 0 && lstSensors.Items.Count > 0)
            {
                lstSensors.SelectedIndex = 0;
            }

            RefreshButtons();
        }

        /// <summary>
        /// Derives every button's state from the current selection: category buttons need a tree
        /// node, sensor buttons need a list item, and Add Root and Import are always available.
        /// </summary>
        private void RefreshButtons()
        {
            bool hasCategory = tvCategories.SelectedNode != null;
            bool hasSensor = lstSensors.SelectedItem != null;

            btnAddRootCategory.Enabled = true;
            btnAddChildCategory.Enabled = hasCategory;
            btnRenameCategory.Enabled = hasCategory;
            btnDeleteCategory.Enabled = hasCategory;

            btnAddSensor.Enabled = hasCategory;
            btnViewSensor.Enabled = hasSensor;
            btnDeleteSensor.Enabled = hasSensor;
            btnCopySensor.Enabled = hasSensor;
            btnMoveSensor.Enabled = hasSensor;
            btnRenameSensor.Enabled = hasSensor;

            btnImportDatabase.Enabled = true;
            // Export is enabled only while the repository holds at least one sensor anywhere,
            // whatever the current selection.
            btnExportSensors.Enabled = SensorRepository.AvailableSensors.Any();
        }

        /// <summary>
        /// Reads the full path from Tag, not the node text, which holds only the last segment.
        /// </summary>
        private string? GetSelectedCategoryPath()
        {
            return tvCategories.SelectedNode?.Tag?.ToString();
        }

        private string? GetSelectedSensorName()
        {
            return lstSensors.SelectedItem?.ToString();
        }

        /// <summary>
        /// Rebuilds the selected sensor from the category path and the list text. If either is
        /// blank it returns null without querying the repository.
        /// </summary>
        private SensorDefinition? GetSelectedSensor()
        {
            string? categoryPath = GetSelectedCategoryPath();
            string? sensorName = GetSelectedSensorName();

            if (string.IsNullOrWhiteSpace(categoryPath) || string.IsNullOrWhiteSpace(sensorName))
            {
                return null;
            }

            return SensorRepository.GetSensor(categoryPath, sensorName);
        }

        private void SelectCategoryNode(string categoryPath)
        {
            TreeNode? node = FindNodeByPath(tvCategories.Nodes, categoryPath);
            if (node != null)
            {
                tvCategories.SelectedNode = node;
            }
        }

        /// <summary>
        /// Depth-first, pre-order search comparing Tag paths case-insensitively. It returns the
        /// first match, so the first of two paths differing only in case wins.
        /// </summary>
        private TreeNode? FindNodeByPath(TreeNodeCollection nodes, string categoryPath)
        {
            foreach (TreeNode node in nodes)
            {
                if (string.Equals(node.Tag?.ToString(), categoryPath, StringComparison.OrdinalIgnoreCase))
                {
                    return node;
                }

                TreeNode? child = FindNodeByPath(node.Nodes, categoryPath);
                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// Selects the first item whose text matches case-insensitively; when nothing matches, the
        /// current selection is left as it is.
        /// </summary>
        private static void SelectListItem(ListBox listBox, string value)
        {
            for (int i = 0; i < listBox.Items.Count; i++)
            {
                if (string.Equals(listBox.Items[i]?.ToString(), value, StringComparison.OrdinalIgnoreCase))
                {
                    listBox.SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// InputBox returns an empty string on Cancel, so Cancel, blank input and whitespace all
        /// come back as null. Callers therefore treat null as "abort". Accepted text is trimmed.
        /// </summary>
        private string? PromptForText(string title, string prompt, string defaultValue = "")
        {
            string value = Microsoft.VisualBasic.Interaction.InputBox(prompt, title, defaultValue ?? string.Empty).Trim();
            return string.IsNullOrWhiteSpace(value) ? null : value;
        }

        /// <summary>
        /// The editor works on a cloned transfer function, so cancelling leaves the stored sensor
        /// unchanged. Only on OK is the result assigned and saved.
        /// </summary>
        private void OpenSelectedSensorEditor()
        {
            SensorDefinition? sensor = GetSelectedSensor();
            if (sensor == null)
            {
                return;
            }

            using frmWizTransferFunctionEditor editor = new frmWizTransferFunctionEditor(SensorRepository.CloneTransferFunction(sensor.TransferFunction), true);
            if (editor.ShowDialog(this) == DialogResult.OK)
            {
                sensor.TransferFunction = editor.FinalResult;
                SensorRepository.Save(sensor);
                // Reloads the list with the edited sensor reselected so the selection does not
                // jump to the first item.
                RefreshSensorList(sensor.Name);
            }
        }

        /// <summary>
        /// Each tree selection, whether by the user or by code in RefreshCategoryTree, reloads the
        /// sensor list for the new category.
        /// </summary>
        private void tvCategories_AfterSelect(object? sender, TreeViewEventArgs e)
        {
            RefreshSensorList();
        }

        private void lstSensors_SelectedIndexChanged(object? sender, EventArgs e)
        {
            RefreshButtons();
        }

        /// <summary>
        /// The guard skips double-clicks on an empty list, where no item is selected.
        /// </summary>
        private void lstSensors_MouseDoubleClick(object? sender, MouseEventArgs e)
        {
            if (lstSensors.SelectedItem != null)
            {
                OpenSelectedSensorEditor();
            }
        }

        private void btnView_Click(object? sender, EventArgs e)
        {
            OpenSelectedSensorEditor();
        }

        /// <summary>
        /// In selection mode a missing selection asks for confirmation. Yes closes with OK and a
        /// null SelectedSensor, and No keeps the dialog open for more browsing.
        /// </summary>
        private void btnClose_Click(object? sender, EventArgs e)
        {
            if (_beingUsedForSelection)
            {
                if (tvCategories.SelectedNode == null || lstSensors.SelectedItem == null)
                {
                    DialogResult confirm = MessageBox.Show(
                        "You haven't selected a sensor.\n\nClick Yes to exit without selecting, or No to continue browsing.",
                        "Select Sensor",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);

                    if (confirm == DialogResult.Yes)
                    {
                        SelectedSensor = null!;
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                    // Returns whatever the answer was, so after No the form stays open and nothing
                    // is set.
                    return;
                }

                SelectedSensor = GetSelectedSensor()!;
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Adds a top-level category. The name is normalized before the duplicate check, so the
        /// check and the stored path use the same form.
        /// </summary>
        private void btnAddRootCategory_Click(object? sender, EventArgs e)
        {
            string? name = PromptForText("Add Root Category", "Enter root category name:");
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            string path = SensorDefinition.NormalizeCategoryPath(name);
            if (SensorRepository.CategoryExists(path))
            {
                MessageBox.Show("That category already exists.", "Duplicate Category", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // On a duplicate, the existing category is selected so the user can see it.
                SelectCategoryNode(path);
                return;
            }

            SensorRepository.AddCategory(path);
            // The tree refresh selects the new path, which also loads its (empty) sensor list.
            RefreshCategoryTree(path);
        }

        private void btnAddChildCategory_Click(object? sender, EventArgs e)
        {
            string? parentPath = GetSelectedCategoryPath();
            if (string.IsNullOrWhiteSpace(parentPath))
            {
                return;
            }

            string? name = PromptForText("Add Child Category", "Enter child category name:");
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            // Joins the parent and child as "parent/name" before normalizing. For example,
            // "Pressure" plus "Absolute" gives "Pressure/Absolute", which must match the Tag
            // format that FindNodeByPath searches.
            string path = SensorDefinition.NormalizeCategoryPath($"{parentPath}/{name}");
            if (SensorRepository.CategoryExists(path))
            {
                MessageBox.Show("That category already exists.", "Duplicate Category", MessageBoxButtons.OK, MessageBoxIcon.Information);
                SelectCategoryNode(path);
                return;
            }

            SensorRepository.AddCategory(path);
            RefreshCategoryTree(path);
        }

        private void btnRenameCategory_Click(object? sender, EventArgs e)
        {
            string? oldPath = GetSelectedCategoryPath();
            if (string.IsNullOrWhiteSpace(oldPath))
            {
                return;
            }

            // Prefills the prompt with the last segment only, since only that part is renamed and
            // the parent stays fixed.
            string oldLeaf = oldPath.Split('/').Last();
            string? newName = PromptForText("Rename Category", "Enter new category name:", oldLeaf);
            if (string.IsNullOrWhiteSpace(newName))
            {
                return;
            }

            // Strips the last segment: "Pressure/Absolute" gives "Pressure", while a root such as
            // "Pressure" gives an empty string, so the new path is just the new name.
            string parentPath = oldPath.Contains('/') ? oldPath[..oldPath.LastIndexOf('/')] : string.Empty;
            string newPath = string.IsNullOrWhiteSpace(parentPath)
                ? newName
                : $"{parentPath}/{newName}";

            newPath = SensorDefinition.NormalizeCategoryPath(newPath);

            // The comparison ignores case, so a change that only alters letter case (for example
            // "absolute" to "Absolute") is treated as no change and returns here.
            if (string.Equals(oldPath, newPath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (SensorRepository.CategoryExists(newPath))
            {
                MessageBox.Show("That category already exists.", "Duplicate Category", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The repository reports failure as false rather than by throwing, and the tree is
            // left as it was in that case.
            if (!SensorRepository.RenameCategory(oldPath, newPath))
            {
                MessageBox.Show("Failed to rename category.", "Rename Category", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            RefreshCategoryTree(newPath);
        }

        /// <summary>
        /// Allows deletion only when the category has no sensors and no direct child categories,
        /// then asks for confirmation.
        /// </summary>
        private void btnDeleteCategory_Click(object? sender, EventArgs e)
        {
            string? categoryPath = GetSelectedCategoryPath();
            if (string.IsNullOrWhiteSpace(categoryPath))
            {
                return;
            }

            bool hasSensors = SensorRepository.GetByCategory(categoryPath).Any();
            bool hasChildren = SensorRepository.GetChildCategories(categoryPath).Any();

            if (hasSensors || hasChildren)
            {
                MessageBox.Show(
                    "Cannot delete a category that still contains sensors or child categories.",
                    "Delete Category",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            DialogResult result = MessageBox.Show(
                $"Delete category \"{categoryPath}\"?",
                "Delete Category",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            if (result != DialogResult.Yes)
            {
                return;
            }

            if (!SensorRepository.DeleteCategory(categoryPath))
            {
                MessageBox.Show("Failed to delete category.", "Delete Category", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // No path is passed because the deleted path no longer exists; the refresh falls back
            // to the first root node.
            RefreshCategoryTree();
        }

        /// <summary>
        /// Checks the name for a duplicate before opening the editor, so the user does not fill in
        /// a transfer function only to have the save rejected.
        /// </summary>
        private void btnAddSensor_Click(object? sender, EventArgs e)
        {
            string? categoryPath = GetSelectedCategoryPath();
            if (string.IsNullOrWhiteSpace(categoryPath))
            {
                return;
            }

            string? name = PromptForText("Add Sensor", "Enter sensor name:");
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            if (SensorRepository.TryGetSensor(categoryPath, name, out _))
            {
                MessageBox.Show(
                    $"A sensor called \"{name}\" already exists in \"{categoryPath}\".",
                    "Duplicate Sensor",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // Cancel or blank input gives an empty part number instead of aborting, because the
            // field is optional.
            string partNumber = PromptForText("Add Sensor", "Enter part number (optional):") ?? string.Empty;

            using frmWizTransferFunctionEditor editor = new frmWizTransferFunctionEditor(null, true);
            if (editor.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            SensorDefinition sensor = new SensorDefinition(categoryPath, name, partNumber, editor.FinalResult);
            SensorRepository.Save(sensor);

            // The tree refresh also reloads the list; the second call then selects the new sensor
            // by name.
            RefreshCategoryTree(categoryPath);
            RefreshSensorList(name);
        }

        private void btnDeleteSensor_Click(object? sender, EventArgs e)
        {
            string? categoryPath = GetSelectedCategoryPath();
            string? sensorName = GetSelectedSensorName();
            if (string.IsNullOrWhiteSpace(categoryPath) || string.IsNullOrWhiteSpace(sensorName))
            {
                return;
            }

            DialogResult result = MessageBox.Show(
                $"Delete sensor \"{sensorName}\" in category \"{categoryPath}\"?",
                "Delete Sensor",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            if (result != DialogResult.Yes)
            {
                return;
            }

            if (!SensorRepository.DeleteSensor(categoryPath, sensorName))
            {
                MessageBox.Show("Failed to delete sensor.", "Delete Sensor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The deleted name is gone, so the list selects its first remaining item, if any.
            RefreshSensorList();
        }

        /// <summary>
        /// Renames by saving a clone under the new name and then deleting the original, so the
        /// sensor stays in the repository between the two calls.
        /// </summary>
        private void btnRenameSensor_Click(object? sender, EventArgs e)
        {
            SensorDefinition? sensor = GetSelectedSensor();
            if (sensor == null)
            {
                return;
            }

            string? newName = PromptForText("Rename Sensor", "Enter new sensor name:", sensor.Name);
            if (string.IsNullOrWhiteSpace(newName))
            {
                return;
            }

            // A change of letter case alone is ignored, matching how the list and lookups compare
            // names case-insensitively.
            if (string.Equals(newName, sensor.Name, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (SensorRepository.TryGetSensor(sensor.Category, newName, out _))
            {
                MessageBox.Show(
                    $"A sensor called \"{newName}\" already exists in \"{sensor.Category}\".",
                    "Rename Sensor",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            SensorDefinition renamed = SensorRepository.CloneSensor(sensor);
            renamed.Name = newName;

            SensorRepository.Save(renamed);
            SensorRepository.DeleteSensor(sensor.Category, sensor.Name);

            RefreshCategoryTree(sensor.Category);
            RefreshSensorList(newName);
        }

        /// <summary>
        /// Copies within the sensor's own category only, with the default name being the original
        /// name plus " Copy".
        /// </summary>
        private void btnCopySensor_Click(object? sender, EventArgs e)
        {
            SensorDefinition? sensor = GetSelectedSensor();
            if (sensor == null)
            {
                return;
            }

            string destinationCategory = sensor.Category;

            string? newName = PromptForText("Copy Sensor", "Enter new sensor name:", sensor.Name + " Copy");
            if (string.IsNullOrWhiteSpace(newName))
            {
                return;
            }

            if (SensorRepository.TryGetSensor(destinationCategory, newName, out _))
            {
                MessageBox.Show(
                    $"A sensor called \"{newName}\" already exists in \"{destinationCategory}\".",
                    "Copy Sensor",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // The clone is renamed so the selected sensor object is left unchanged.
            SensorDefinition copy = SensorRepository.CloneSensor(sensor);
            copy.Name = newName;

            SensorRepository.Save(copy);

            RefreshCategoryTree(destinationCategory);
            RefreshSensorList(newName);
        }

        /// <summary>
        /// Moves a sensor to a category chosen in a picker. On a name clash in the target, it
        /// offers one chance to rename and aborts if the new name also clashes. It then saves a
        /// clone under the new category and name and deletes the original.
        /// </summary>
        private void btnMoveSensor_Click(object? sender, EventArgs e)
        {
            SensorDefinition? sensor = GetSelectedSensor();
            if (sensor == null)
            {
                return;
            }

            using var picker = new frmCategoryPicker(sensor.Category);
            if (picker.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            string? selectedCategoryPath = picker.SelectedCategoryPath;
            if (string.IsNullOrWhiteSpace(selectedCategoryPath))
            {
                return;
            }

            // Normalized so the clash lookup, the no-op check and the saved category all use the
            // same form of the path.
            selectedCategoryPath = SensorDefinition.NormalizeCategoryPath(selectedCategoryPath);

            string sensorName = sensor.Name;

            if (SensorRepository.TryGetSensor(selectedCategoryPath, sensorName, out _))
            {
                string? replacementName = PromptForText(
                    "Move Sensor",
                    $"A sensor named \"{sensorName}\" already exists in \"{selectedCategoryPath}\".\n\nEnter a new name, or press Cancel to abort:",
                    sensorName);

                if (string.IsNullOrWhiteSpace(replacementName))
                {
                    return;
                }

                if (SensorRepository.TryGetSensor(selectedCategoryPath, replacementName, out _))
                {
                    MessageBox.Show(
                        $"A sensor called \"{replacementName}\" already exists in \"{selectedCategoryPath}\".",
                        "Move Sensor",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                sensorName = replacementName;
            }

            // Returns without changes when both the category and the name end up the same as
            // before, ignoring case.
            if (string.Equals(sensor.Category, selectedCategoryPath, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(sensor.Name, sensorName, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            SensorDefinition moved = SensorRepository.CloneSensor(sensor);
            moved.Category = selectedCategoryPath;
            moved.Name = sensorName;

            SensorRepository.Save(moved);
            SensorRepository.DeleteSensor(sensor.Category, sensor.Name);

            // Refreshes with the destination category selected, so the user follows the sensor to
            // where it now lives.
            RefreshCategoryTree(selectedCategoryPath);
            RefreshSensorList(sensorName);
        }

        /// <summary>
        /// Maps the three buttons to collision modes. Cancel means Skip, not abort, so the import
        /// still runs when Cancel is pressed.
        /// </summary>
        private SensorImportCollisionMode? PromptForImportCollisionMode()
        {
            DialogResult result = MessageBox.Show(
                "How should name collisions be handled?\n\n" +
                "Yes = Replace existing\n" +
                "No = Keep both (auto-rename)\n" +
                "Cancel = Skip collisions",
                "Import Collision Handling",
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Question);

            return result switch
            {
                DialogResult.Yes => SensorImportCollisionMode.ReplaceExisting,
                DialogResult.No => SensorImportCollisionMode.KeepBothAutoRename,
                DialogResult.Cancel => SensorImportCollisionMode.Skip,
                _ => null
            };
        }

        /// <summary>
        /// Imports from a chosen file using the collision mode picked by the user and reports the
        /// counts the repository returns. The tree is rebuilt only when the import does not throw.
        /// </summary>
        private void btnImportDatabase_Click(object? sender, EventArgs e)
        {
            using OpenFileDialog dialog = new OpenFileDialog
            {
                Title = "Import Sensor Database",
                Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*",
                CheckFileExists = true
            };

            if (dialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            SensorImportCollisionMode? mode = PromptForImportCollisionMode();
            if (mode == null)
            {
                return;
            }

            try
            {
                SensorImportResult result = SensorRepository.ImportFromFile(dialog.FileName, mode.Value);

                RefreshCategoryTree();
                // Export's enabled state depends on the repository's total sensor count, which the
                // import may have changed.
                RefreshButtons();

                MessageBox.Show(
                    $"Import complete.\n\n" +
                    $"Imported: {result.ImportedCount}\n" +
                    $"Replaced: {result.ReplacedCount}\n" +
                    $"Skipped: {result.SkippedCount}\n" +
                    $"Renamed: {result.RenamedCount}",
                    "Import Sensor Database",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Failed to import sensor database.\n\n" + ex.Message,
                    "Import Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Exports the sensors chosen in a picker to an XML file. An empty choice stops the export
        /// before the save dialog opens, and export errors are shown instead of propagating.
        /// </summary>
        private void btnExportSensors_Click(object? sender, EventArgs e)
        {
            using frmSensorExportPicker picker = new frmSensorExportPicker();
            if (picker.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            if (picker.SelectedSensors.Count == 0)
            {
                MessageBox.Show(
                    "No sensors selected.",
                    "Export Sensors",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            using SaveFileDialog dialog = new SaveFileDialog
            {
                Title = "Export Sensor Database",
                Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*",
                DefaultExt = "xml",
                FileName = "SensorExport.xml"
            };

            if (dialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            try
            {
                SensorRepository.ExportToFile(dialog.FileName, picker.SelectedSensors);

                // The reported count is the picker's selection count, not a figure returned by the
                // export.
                MessageBox.Show(
                    $"Exported {picker.SelectedSensors.Count} sensor(s).",
                    "Export Sensors",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Failed to export sensors.\n\n" + ex.Message,
                    "Export Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Disposes designer components along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and positions the controls and wires all event handlers. HideSelection false
        /// keeps the tree's selected category highlighted while the sensor list has focus.
        /// </summary>
        private void InitializeComponent()
        {
            tvCategories = new System.Windows.Forms.TreeView();
            lstSensors = new System.Windows.Forms.ListBox();
            labelCategories = new System.Windows.Forms.Label();
            labelSensors = new System.Windows.Forms.Label();
            btnAddRootCategory = new System.Windows.Forms.Button();
            btnAddChildCategory = new System.Windows.Forms.Button();
            btnRenameCategory = new System.Windows.Forms.Button();
            btnDeleteCategory = new System.Windows.Forms.Button();
            btnAddSensor = new System.Windows.Forms.Button();
            btnDeleteSensor = new System.Windows.Forms.Button();
            btnCopySensor = new System.Windows.Forms.Button();
            btnMoveSensor = new System.Windows.Forms.Button();
            btnRenameSensor = new System.Windows.Forms.Button();
            btnViewSensor = new System.Windows.Forms.Button();
            btnImportDatabase = new System.Windows.Forms.Button();
            btnExportSensors = new System.Windows.Forms.Button();
            btnClose = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // tvCategories
            // 
            tvCategories.HideSelection = false;
            tvCategories.Location = new System.Drawing.Point(12, 28);
            tvCategories.Name = "tvCategories";
            tvCategories.Size = new System.Drawing.Size(320, 342);
            tvCategories.TabIndex = 0;
            tvCategories.AfterSelect += tvCategories_AfterSelect;
            // 
            // lstSensors
            // 
            lstSensors.FormattingEnabled = true;
            lstSensors.ItemHeight = 15;
            lstSensors.Location = new System.Drawing.Point(338, 28);
            lstSensors.Name = "lstSensors";
            lstSensors.Size = new System.Drawing.Size(434, 214);
            lstSensors.TabIndex = 1;
            lstSensors.SelectedIndexChanged += lstSensors_SelectedIndexChanged;
            lstSensors.MouseDoubleClick += lstSensors_MouseDoubleClick;
            // 
            // labelCategories
            // 
            labelCategories.AutoSize = true;
            labelCategories.Location = new System.Drawing.Point(12, 9);
            labelCategories.Name = "labelCategories";
            labelCategories.Size = new System.Drawing.Size(63, 15);
            labelCategories.TabIndex = 100;
            labelCategories.Text = "Categories";
            // 
            // labelSensors
            // 
            labelSensors.AutoSize = true;
            labelSensors.Location = new System.Drawing.Point(338, 9);
            labelSensors.Name = "labelSensors";
            labelSensors.Size = new System.Drawing.Size(46, 15);
            labelSensors.TabIndex = 101;
            labelSensors.Text = "Sensors";
            // 
            // btnAddRootCategory
            // 
            btnAddRootCategory.Location = new System.Drawing.Point(12, 376);
            btnAddRootCategory.Name = "btnAddRootCategory";
            btnAddRootCategory.Size = new System.Drawing.Size(101, 28);
            btnAddRootCategory.TabIndex = 2;
            btnAddRootCategory.Text = "Add Root";
            btnAddRootCategory.UseVisualStyleBackColor = true;
            btnAddRootCategory.Click += btnAddRootCategory_Click;
            // 
            // btnAddChildCategory
            // 
            btnAddChildCategory.Location = new System.Drawing.Point(119, 376);
            btnAddChildCategory.Name = "btnAddChildCategory";
            btnAddChildCategory.Size = new System.Drawing.Size(101, 28);
            btnAddChildCategory.TabIndex = 3;
            btnAddChildCategory.Text = "Add Child";
            btnAddChildCategory.UseVisualStyleBackColor = true;
            btnAddChildCategory.Click += btnAddChildCategory_Click;
            // 
            // btnRenameCategory
            // 
            btnRenameCategory.Location = new System.Drawing.Point(226, 376);
            btnRenameCategory.Name = "btnRenameCategory";
            btnRenameCategory.Size = new System.Drawing.Size(106, 28);
            btnRenameCategory.TabIndex = 4;
            btnRenameCategory.Text = "Rename";
            btnRenameCategory.UseVisualStyleBackColor = true;
            btnRenameCategory.Click += btnRenameCategory_Click;
            // 
            // btnDeleteCategory
            // 
            btnDeleteCategory.Location = new System.Drawing.Point(12, 410);
            btnDeleteCategory.Name = "btnDeleteCategory";
            btnDeleteCategory.Size = new System.Drawing.Size(320, 28);
            btnDeleteCategory.TabIndex = 5;
            btnDeleteCategory.Text = "Delete Category";
            btnDeleteCategory.UseVisualStyleBackColor = true;
            btnDeleteCategory.Click += btnDeleteCategory_Click;
            // 
            // btnAddSensor
            // 
            btnAddSensor.Location = new System.Drawing.Point(338, 248);
            btnAddSensor.Name = "btnAddSensor";
            btnAddSensor.Size = new System.Drawing.Size(105, 28);
            btnAddSensor.TabIndex = 6;
            btnAddSensor.Text = "Add Sensor";
            btnAddSensor.UseVisualStyleBackColor = true;
            btnAddSensor.Click += btnAddSensor_Click;
            // 
            // btnDeleteSensor
            // 
            btnDeleteSensor.Location = new System.Drawing.Point(449, 248);
            btnDeleteSensor.Name = "btnDeleteSensor";
            btnDeleteSensor.Size = new System.Drawing.Size(105, 28);
            btnDeleteSensor.TabIndex = 7;
            btnDeleteSensor.Text = "Delete";
            btnDeleteSensor.UseVisualStyleBackColor = true;
            btnDeleteSensor.Click += btnDeleteSensor_Click;
            // 
            // btnCopySensor
            // 
            btnCopySensor.Location = new System.Drawing.Point(560, 248);
            btnCopySensor.Name = "btnCopySensor";
            btnCopySensor.Size = new System.Drawing.Size(105, 28);
            btnCopySensor.TabIndex = 8;
            btnCopySensor.Text = "Copy";
            btnCopySensor.UseVisualStyleBackColor = true;
            btnCopySensor.Click += btnCopySensor_Click;
            // 
            // btnMoveSensor
            // 
            btnMoveSensor.Location = new System.Drawing.Point(671, 248);
            btnMoveSensor.Name = "btnMoveSensor";
            btnMoveSensor.Size = new System.Drawing.Size(101, 28);
            btnMoveSensor.TabIndex = 9;
            btnMoveSensor.Text = "Move...";
            btnMoveSensor.UseVisualStyleBackColor = true;
            btnMoveSensor.Click += btnMoveSensor_Click;
            // 
            // btnRenameSensor
            // 
            btnRenameSensor.Location = new System.Drawing.Point(338, 282);
            btnRenameSensor.Name = "btnRenameSensor";
            btnRenameSensor.Size = new System.Drawing.Size(216, 28);
            btnRenameSensor.TabIndex = 10;
            btnRenameSensor.Text = "Rename Sensor";
            btnRenameSensor.UseVisualStyleBackColor = true;
            btnRenameSensor.Click += btnRenameSensor_Click;
            // 
            // btnViewSensor
            // 
            btnViewSensor.Location = new System.Drawing.Point(560, 282);
            btnViewSensor.Name = "btnViewSensor";
            btnViewSensor.Size = new System.Drawing.Size(212, 28);
            btnViewSensor.TabIndex = 11;
            btnViewSensor.Text = "View / Edit Transfer Function";
            btnViewSensor.UseVisualStyleBackColor = true;
            btnViewSensor.Click += btnView_Click;
            // 
            // btnImportDatabase
            // 
            btnImportDatabase.Location = new System.Drawing.Point(338, 342);
            btnImportDatabase.Name = "btnImportDatabase";
            btnImportDatabase.Size = new System.Drawing.Size(212, 28);
            btnImportDatabase.TabIndex = 12;
            btnImportDatabase.Text = "Import Sensor DB...";
            btnImportDatabase.UseVisualStyleBackColor = true;
            btnImportDatabase.Click += btnImportDatabase_Click;
            // 
            // btnExportSensors
            // 
            btnExportSensors.Location = new System.Drawing.Point(560, 342);
            btnExportSensors.Name = "btnExportSensors";
            btnExportSensors.Size = new System.Drawing.Size(212, 28);
            btnExportSensors.TabIndex = 13;
            btnExportSensors.Text = "Export Sensors...";
            btnExportSensors.UseVisualStyleBackColor = true;
            btnExportSensors.Click += btnExportSensors_Click;
            // 
            // btnClose
            // 
            btnClose.Location = new System.Drawing.Point(560, 410);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(212, 28);
            btnClose.TabIndex = 14;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += btnClose_Click;
            // 
            // frmSensorRepoManager
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(784, 450);
            Controls.Add(btnClose);
            Controls.Add(btnExportSensors);
            Controls.Add(btnImportDatabase);
            Controls.Add(btnViewSensor);
            Controls.Add(btnRenameSensor);
            Controls.Add(btnMoveSensor);
            Controls.Add(btnCopySensor);
            Controls.Add(btnDeleteSensor);
            Controls.Add(btnAddSensor);
            Controls.Add(btnDeleteCategory);
            Controls.Add(btnRenameCategory);
            Controls.Add(btnAddChildCategory);
            Controls.Add(btnAddRootCategory);
            Controls.Add(labelSensors);
            Controls.Add(labelCategories);
            Controls.Add(lstSensors);
            Controls.Add(tvCategories);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Name = "frmSensorRepoManager";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Sensor Repository Manager";
            Load += frmSensorRepoManager_Load;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
