/*
 * Searches contacts and lets the user check which ones to return. Each search copies the kept
 * static tree with new ContactRoot(root), runs Search with the box text on the copy, draws the
 * result under one blank node and lists every contact that Select yields. Checking a tree node
 * marks its whole branch and searches again after the check event ends. OK copies the checked list
 * rows into Selected. The two option helpers load VirtualMeetingMgr's options on first use before
 * reading them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace frsip_plugin_for_2016
{
    /// <summary>
    /// Searches address lists, local contacts and the PBX phonebook. The full tree is built once
    /// and kept; each search runs on a copy of it. OK hands the checked contacts to the caller.
    /// </summary>
    public class SearchContact : Form
    {
        public static bool GetBoolOption(string name)
        {
            if (VirtualMeetingMgr.options == null)
            {
                VirtualMeetingMgr.LoadOptions();
            }
            return VirtualMeetingMgr.GetBoolOption(name);
        }

        public static string GetStringOption(string name)
        {
            if (VirtualMeetingMgr.options == null)
            {
                VirtualMeetingMgr.LoadOptions();
            }
            // Unlike the bool helper, this casts the value itself, so a bool setting such as
            // CacheMeetingRoom throws InvalidCastException, and an unknown name makes the settings
            // indexer throw.
            return (string)VirtualMeetingMgr.options[name];
        }

        /// <summary>
        /// Being static, the tree is shared by every SearchContact and is built only on the first
        /// DoSearch that finds it null.
        /// </summary>
        private static ContactRoot root;
        /// <summary>
        /// Filled only by the OK handler; the caller reads it after ShowDialog returns OK.
        /// </summary>
        public List<ContactData> Selected = new List<ContactData>();
        public TextBox searchBox = new TextBox { Dock = DockStyle.Fill };
        public TreeView tree = new TreeView { Dock = DockStyle.Left, Width = 200, CheckBoxes = true };
        public ListView results = new ListView { Dock = DockStyle.Fill, View = View.Details, CheckBoxes = true, FullRowSelect = true };

        public SearchContact()
        {
            Text = "Search Contact";
            Icon = Properties.Resources.Outlook_Plugin_Logo_32;
            ClientSize = new Size(720, 400);
            StartPosition = FormStartPosition.CenterScreen;
            results.Columns.Add("Name", 160);
            results.Columns.Add("Emails", 180);
            results.Columns.Add("Numbers", 170);
            TableLayoutPanel top = new TableLayoutPanel { Dock = DockStyle.Top, Height = 30, ColumnCount = 2 };
            top.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            Button search = new Button { Text = "Search" };
            top.Controls.Add(searchBox);
            top.Controls.Add(search);
            FlowLayoutPanel bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35, FlowDirection = FlowDirection.RightToLeft };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            bottom.Controls.Add(cancel);
            bottom.Controls.Add(ok);
            Controls.Add(results);
            Controls.Add(tree);
            Controls.Add(top);
            Controls.Add(bottom);
            // Enter runs a search rather than OK, so the user confirms with the button.
            AcceptButton = search;
            CancelButton = cancel;
            search.Click += (s, e) => DoSearch();
            tree.AfterCheck += (s, e) =>
            {
                Check(e.Node, e.Node.Checked);
                // Posted with BeginInvoke so that DoSearch, which clears tree.Nodes, runs after
                // AfterCheck has returned rather than while the checked node is still in the tree.
                BeginInvoke(new MethodInvoker(DoSearch));
            };
            ok.Click += (s, e) =>
            {
                foreach (ListViewItem item in results.CheckedItems)
                {
                    Selected.Add((ContactData)item.Tag);
                }
            };
            // The first search runs with an empty box and builds the static tree if no earlier
            // dialog did.
            Load += (s, e) => DoSearch();
        }

        /// <summary>A check or uncheck applies to the node's whole branch.</summary>
        private static void Check(TreeNode node, bool check)
        {
            ((ContactNode)node.Tag).Check(check);
            // Only the ContactNode data is marked; the child TreeNode boxes are not set, so no
            // further AfterCheck events fire.
            foreach (TreeNode child in node.Nodes)
            {
                Check(child, check);
            }
        }

        public void DoSearch()
        {
            if (root == null)
            {
                root = new ContactRoot();
            }
            ContactNode found = new ContactRoot(root).Search(searchBox.Text);
            tree.Nodes.Clear();
            TreeNode node = new TreeNode("");
            found.RenderTree(node);
            tree.Nodes.Add(node);
            results.Items.Clear();
            foreach (ContactData data in found.Select())
            {
                // Several emails or numbers are joined into one column each, e.g. two numbers show
                // as "A, B".
                ListViewItem item = new ListViewItem(new[] { data.FullName, string.Join(", ", data.Emails.Values), string.Join(", ", data.Numbers.Values) });
                item.Tag = data;
                results.Items.Add(item);
            }
        }
    }
}
