/*
 * Shows the sensor repository's categories as a tree and returns the full path of the category the
 * user picks. The constructor builds the whole tree recursively from the repository's root and
 * child categories. Each node displays only its last slash-separated segment but keeps the full
 * path in its Tag. A starting path, if given and found, is preselected; otherwise the first root
 * is. OK, or a double-click on a node, copies the selected node's Tag into SelectedCategoryPath
 * and closes the dialog with an OK result.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
namespace EVLAZA.UI.WizardsGeneral.SensorRepositoryUI
{
    public class frmCategoryPicker : Form
    {
        private System.ComponentModel.IContainer components;
        private TreeView tvCategories;
        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// Set only when OK succeeds, so it stays null after Cancel or when the window is closed.
        /// </summary>
        public string SelectedCategoryPath { get; private set; }

        public frmCategoryPicker(string initialCategoryPath = null)
        {
            InitializeComponent();
            LoadTree(initialCategoryPath);
        }

        /// <summary>
        /// Nodes are added between BeginUpdate and EndUpdate so the tree redraws once. Selection
        /// happens after ExpandAll. With an empty repository nothing is selected, and OK then shows
        /// the prompt.
        /// </summary>
        private void LoadTree(string initialCategoryPath)
        {
            tvCategories.BeginUpdate();
            tvCategories.Nodes.Clear();

            foreach (string root in EVLAZA.PDMObjects.SensorRepository.GetRootCategories())
            {
                tvCategories.Nodes.Add(CreateNodeRecursive(root));
            }

            tvCategories.EndUpdate();
            tvCategories.ExpandAll();

            if (!string.IsNullOrWhiteSpace(initialCategoryPath))
            {
                TreeNode found = FindNode(tvCategories.Nodes, initialCategoryPath);
                if (found != null)
                    tvCategories.SelectedNode = found;
            }

            // This fallback covers a null, blank or unmatched starting path.
            if (tvCategories.SelectedNode == null && tvCategories.Nodes.Count > 0)
                tvCategories.SelectedNode = tvCategories.Nodes[0];
        }

        private TreeNode CreateNodeRecursive(string categoryPath)
        {
            // For example, "Pressure/Absolute" displays as "Absolute" while its Tag keeps
            // "Pressure/Absolute". A path without a slash displays unchanged.
            TreeNode node = new TreeNode(categoryPath.Contains('/') ? categoryPath.Split('/').Last() : categoryPath)
            {
                Tag = categoryPath
            };

            foreach (string child in EVLAZA.PDMObjects.SensorRepository.GetChildCategories(categoryPath))
            {
                node.Nodes.Add(CreateNodeRecursive(child));
            }

            return node;
        }

        /// <summary>
        /// Searches depth-first, checking each node before its children, and returns the first Tag
        /// that matches ignoring case, or null.
        /// </summary>
        private TreeNode FindNode(TreeNodeCollection nodes, string path)
        {
            foreach (TreeNode n in nodes)
            {
                if (string.Equals(n.Tag?.ToString(), path, StringComparison.OrdinalIgnoreCase))
                    return n;

                TreeNode child = FindNode(n.Nodes, path);
                if (child != null)
                    return child;
            }

            return null;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (tvCategories.SelectedNode == null)
            {
                MessageBox.Show("Please choose a category.", "Move Sensor", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            SelectedCategoryPath = tvCategories.SelectedNode.Tag?.ToString();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void tvCategories_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            tvCategories.SelectedNode = e.Node;
            // Routes through the OK handler so a double-click sets the result and closes the
            // dialog the same way the button does.
            btnOK_Click(sender, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            tvCategories = new TreeView();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // tvCategories
            // 
            tvCategories.HideSelection = false;
            tvCategories.Location = new Point(12, 12);
            tvCategories.Name = "tvCategories";
            tvCategories.Size = new Size(360, 372);
            tvCategories.TabIndex = 0;
            tvCategories.NodeMouseDoubleClick += tvCategories_NodeMouseDoubleClick;
            // 
            // btnOK
            // 
            btnOK.Location = new Point(216, 390);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(75, 28);
            btnOK.TabIndex = 1;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.Location = new Point(297, 390);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 28);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // frmCategoryPicker
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(384, 430);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(tvCategories);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "frmCategoryPicker";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Choose Category";
            ResumeLayout(false);
        }
    }
}
