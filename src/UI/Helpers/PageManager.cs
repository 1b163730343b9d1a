/*
 * Keeps the page tab strip and the Page menu in step with the page list held by the repository's
 * first objSystemStats object, and turns tab clicks, right-clicks and drags into page switches,
 * renames, deletes, new pages and reorders. Each edit changes that object, calls
 * NotifyDesignChanged and then rebuilds both views from scratch through RebuildAll, usually by way
 * of SwitchToPage. While tabs are cleared or selected in code, the SelectedIndexChanged handler is
 * detached so those selections are not taken as user switches. A trailing "New page..." tab marked
 * by a string tag acts as a button, not a page.
 */
using EVLAZA.PDMObjects;
using EVLAZA.Core;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EVLAZA.UI.Helpers
{
    public class PageManager
    {
        private readonly TabControl _pageTabs;
        private readonly ContextMenuStrip _tabContextMenu;
        private readonly ToolStripMenuItem _pageMenuRef;
        private readonly cnVisualDesigner _designer;
        private readonly MainForm _mainForm;
        /// <summary>
        /// Tag of the trailing add-page tab; real page tabs carry an int page ID, so handlers tell
        /// the two apart by the tag's type.
        /// </summary>
        private const string NewPageTabTag = "NEW_PAGE_TAB";
        /// <summary>
        /// Set on right-click so the context menu items know which page was hit; it is not cleared
        /// afterwards.
        /// </summary>
        private TabPage _tabUnderMouse;

        public PageManager(MainForm mainForm, TabControl tabs, ToolStripMenuItem pageMenu, cnVisualDesigner designer)
        {
            _mainForm = mainForm;
            _pageTabs = tabs;
            _pageMenuRef = pageMenu;
            _designer = designer;

            _tabContextMenu = new ContextMenuStrip();
            var renameItem = new ToolStripMenuItem("Rename page...");
            renameItem.Click += RenameTabContextItem_Click;
            var deleteItem = new ToolStripMenuItem("Delete page...");
            deleteItem.Click += DeleteTabContextItem_Click;
            _tabContextMenu.Items.AddRange(new ToolStripItem[] { renameItem, deleteItem });

            // Reordering runs from MouseDown, which starts the drag, to DragDrop; the context menu
            // opens on right-button MouseUp.
            _pageTabs.AllowDrop = true;
            _pageTabs.MouseDown += PageTabs_MouseDown;
            _pageTabs.MouseUp += PageTabs_MouseUp;
            _pageTabs.DragOver += PageTabs_DragOver;
            _pageTabs.DragDrop += PageTabs_DragDrop;
            _pageTabs.SelectedIndexChanged += PageTabs_SelectedIndexChanged;
        }

        /// <summary>
        /// Returns null when the repository holds no objSystemStats, and every page operation then
        /// returns early.
        /// </summary>
        private objSystemStats GetSystemStats() => PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objSystemStats>().FirstOrDefault();

        public void RebuildAll()
        {
            var sysObj = GetSystemStats();
            // With no stats object the tabs are emptied, but the Page menu keeps whatever items it
            // had.
            if (sysObj == null) { _pageTabs.TabPages.Clear(); return; }
            RebuildPageTabs(sysObj);
            RebuildPageMenu(sysObj);
        }

        private void RebuildPageTabs(objSystemStats sysObj)
        {
            // Detached because clearing and re-adding tabs moves the selection, which would
            // otherwise re-enter SwitchToPage.
            _pageTabs.SelectedIndexChanged -= PageTabs_SelectedIndexChanged;
            try
            {
                _pageTabs.TabPages.Clear();
                foreach (var page in sysObj.Pages)
                {
                    // An unnamed page with ID 3 shows as "Page 3"; the menu items below use the
                    // raw name instead.
                    var tab = new TabPage(string.IsNullOrEmpty(page.Name) ? $"Page {page.ID}" : page.Name) { Tag = page.ID };
                    _pageTabs.TabPages.Add(tab);
                    if (_designer.CurrentTab == page.ID) _pageTabs.SelectedTab = tab;
                }
                var addTab = new TabPage("New page...") { Tag = NewPageTabTag };
                _pageTabs.TabPages.Add(addTab);
                // If no page matched CurrentTab, the first tab is picked, but only when a real
                // page exists besides the add tab.
                if (_pageTabs.SelectedTab == null && _pageTabs.TabPages.Count > 0 && _pageTabs.TabPages.Count > 1) _pageTabs.SelectedIndex = 0;
            }
            finally { _pageTabs.SelectedIndexChanged += PageTabs_SelectedIndexChanged; }
        }

        private void RebuildPageMenu(objSystemStats sysObj)
        {
            // Cleared and rebuilt each time, so the handlers of earlier items go away with them.
            _pageMenuRef.DropDownItems.Clear();
            var addPageItem = new ToolStripMenuItem("Add Page...");
            addPageItem.Click += AddPageMenu_Click;
            _pageMenuRef.DropDownItems.Add(addPageItem);

            var renamePageItem = new ToolStripMenuItem("Rename Current Page...");
            // The current page is read when the item is clicked, not when the menu is built.
            renamePageItem.Click += (s, e) => RenamePage(_designer.CurrentTab);
            _pageMenuRef.DropDownItems.Add(renamePageItem);

            var deletePageItem = new ToolStripMenuItem("Delete Current Page...");
            deletePageItem.Click += (s, e) => DeletePage(_designer.CurrentTab);
            _pageMenuRef.DropDownItems.Add(deletePageItem);
            _pageMenuRef.DropDownItems.Add(new ToolStripSeparator());

            foreach (var page in sysObj.Pages)
            {
                var pageItem = new ToolStripMenuItem(page.Name) { Tag = page.ID, Checked = _designer.CurrentTab == page.ID };
                // Copied to a local so each closure keeps its own page ID.
                int capturedId = page.ID;
                pageItem.Click += (s, e) => SwitchToPage(capturedId);
                _pageMenuRef.DropDownItems.Add(pageItem);
            }
        }

        public void SwitchToPage(int tabId)
        {
            // ShowTab runs before RebuildAll so the rebuilt tabs and menu mark the new page as
            // current.
            _designer.ShowTab(tabId);
            RebuildAll();

            // Selecting by tabId with the handler detached keeps this from calling back into
            // SwitchToPage.
            _pageTabs.SelectedIndexChanged -= PageTabs_SelectedIndexChanged;
            try
            {
                // Select the matching tab in PageTabs
                foreach (TabPage t in _pageTabs.TabPages)
                {
                    if (t.Tag is int id && id == tabId)
                    {
                        _pageTabs.SelectedTab = t;
                        break;
                    }
                }
            }
            finally
            {
                _pageTabs.SelectedIndexChanged += PageTabs_SelectedIndexChanged;
            }
        }

        private void PageTabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_pageTabs.SelectedTab == null) return;
            if (Equals(_pageTabs.SelectedTab.Tag, NewPageTabTag))
            {
                // The selection is moved back to the current page before prompting; that
                // assignment fires this handler again, which switches to that page.
                int prevTab = _designer.CurrentTab;
                foreach (TabPage t in _pageTabs.TabPages) { if (t.Tag is int id && id == prevTab) { _pageTabs.SelectedTab = t; break; } }
                AddPageMenu_Click(sender, e);
                return;
            }
            // A real page tab was picked, so the designer follows it.
            if (_pageTabs.SelectedTab.Tag is int newTabId) SwitchToPage(newTabId);
        }

        public void AddPageMenu_Click(object sender, EventArgs e)
        {
            var sysObj = GetSystemStats(); if (sysObj == null) return;
            // Cancel returns an empty string, so cancelling and blank input both leave the pages
            // unchanged.
            string name = Microsoft.VisualBasic.Interaction.InputBox("Enter a name for the new page:", "Add Page");
            if (string.IsNullOrWhiteSpace(name)) return;
            // The stats object hands out the ID, and the new page becomes the current one.
            int newId = sysObj.GetNextAvailablePageID();
            sysObj.AddPage(new PageInfo(newId, name.Trim()));
            PDMApplicationCoordinator.NotifyDesignChanged();
            SwitchToPage(newId);
        }

        public void RenamePage(int tabId)
        {
            var sysObj = GetSystemStats(); if (sysObj == null) return;
            string currentName = sysObj.GetPageName(tabId);
            string newName = Microsoft.VisualBasic.Interaction.InputBox("Enter a new name for page:", "Rename Page", currentName);
            if (string.IsNullOrWhiteSpace(newName)) return;
            sysObj.SetPageName(tabId, newName.Trim());
            PDMApplicationCoordinator.NotifyDesignChanged();
            RebuildAll();
        }

        public void DeletePage(int tabId)
        {
            // Page 0 is refused before any prompt; after a delete the view falls back to it.
            if (tabId == 0) { MessageBox.Show("Page 0 (Main) cannot be deleted.", "Delete Page", MessageBoxButtons.OK, MessageBoxIcon.Information); return; }
            var sysObj = GetSystemStats(); if (sysObj == null) return;
            if (MessageBox.Show($"Delete Page \"{sysObj.GetPageName(tabId)}\"? All nodes on this page will be removed.", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                // The designer drops the page's nodes before the page entry itself is removed.
                _designer.DeleteCurrentPage(tabId);
                sysObj.RemovePage(tabId);
                PDMApplicationCoordinator.NotifyDesignChanged();
                SwitchToPage(0);
            }
        }

        private void PageTabs_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            for (int i = 0; i < _pageTabs.TabPages.Count; i++)
            {
                if (!_pageTabs.GetTabRect(i).Contains(e.Location)) continue;
                var tab = _pageTabs.TabPages[i];
                // The add tab gets no context menu.
                if (Equals(tab.Tag, NewPageTabTag)) return;
                _tabUnderMouse = tab;
                _tabContextMenu.Show(_pageTabs, e.Location);
                return;
            }
        }

        private void RenameTabContextItem_Click(object sender, EventArgs e) { if (_tabUnderMouse?.Tag is int id) RenamePage(id); }
        private void DeleteTabContextItem_Click(object sender, EventArgs e) { if (_tabUnderMouse?.Tag is int id) DeletePage(id); }

        private void PageTabs_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            for (int i = 0; i < _pageTabs.TabCount; i++)
                if (_pageTabs.GetTabRect(i).Contains(e.Location))
                {
                    if (Equals(_pageTabs.TabPages[i].Tag, NewPageTabTag)) return;
                    // DoDragDrop runs a modal drag loop until the drop completes or is cancelled.
                    _pageTabs.DoDragDrop(_pageTabs.TabPages[i], DragDropEffects.Move);
                    return;
                }
        }

        /// <summary>
        /// Only a dragged TabPage is accepted.
        /// </summary>
        private void PageTabs_DragOver(object sender, DragEventArgs e) => e.Effect = e.Data.GetDataPresent(typeof(TabPage)) ? DragDropEffects.Move : DragDropEffects.None;

        private void PageTabs_DragDrop(object sender, DragEventArgs e)
        {
            TabPage droppedTab = (TabPage)e.Data.GetData(typeof(TabPage));
            // DragEventArgs gives screen coordinates, so they are converted to client space to
            // hit-test the tab rectangles.
            Point screenMousePos = _pageTabs.PointToClient(new Point(e.X, e.Y));
            for (int i = 0; i < _pageTabs.TabCount; i++)
                if (_pageTabs.GetTabRect(i).Contains(screenMousePos))
                {
                    TabPage tabUnderMouse = _pageTabs.TabPages[i];
                    // Dropping on itself or on the add tab does nothing.
                    if (tabUnderMouse == droppedTab || Equals(tabUnderMouse.Tag, NewPageTabTag)) return;
                    // Both tags are int here, because the add tab is excluded on each side of the
                    // drag.
                    MovePageOrder((int)droppedTab.Tag, (int)tabUnderMouse.Tag);
                    return;
                }
        }

        private void MovePageOrder(int draggedId, int targetId)
        {
            var sysObj = GetSystemStats(); if (sysObj == null) return;
            // Only the stored order changes here, along with the design-change notice; the tabs
            // take the new order the next time RebuildAll runs.
            sysObj.ReorderPages(draggedId, targetId);
            PDMApplicationCoordinator.NotifyDesignChanged();
        }
    }
}
