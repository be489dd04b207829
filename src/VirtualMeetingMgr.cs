/*
 * Lists the user's virtual meetings, which it fetches as JSON from the server's list endpoint, and
 * acts on the selected row. Each row keeps its meeting ID in Tag. Edit or a double click opens
 * CreateMeeting in EDIT mode for that ID. Remove asks first, then sends a remove request through a
 * new VirtualMeetingOp. Both reload the whole list afterwards, whatever the outcome. The static
 * options members point at Properties.Settings.Default and read its values by name.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace frsip_plugin_for_2016
{
    /// <summary>
    /// Lists the user's virtual meetings from the server; the selected one can be edited in
    /// CreateMeeting or removed. Also holds the add-in's options.
    /// </summary>
    public class VirtualMeetingMgr : Form
    {
        /// <summary>
        /// Null until LoadOptions runs; GetBoolOption does not load it itself, so callers must, as
        /// SearchContact's helpers do.
        /// </summary>
        internal static Properties.Settings options;

        public static void LoadOptions()
        {
            options = Properties.Settings.Default;
        }

        public static bool GetBoolOption(string name)
        {
            // Unboxes the named setting, so a name whose value is not a bool throws
            // InvalidCastException.
            return (bool)options[name];
        }

        public ListView meetings = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };

        public VirtualMeetingMgr()
        {
            Text = "Virtual Meetings";
            Icon = Properties.Resources.Outlook_Plugin_Logo_32;
            ClientSize = new Size(720, 320);
            StartPosition = FormStartPosition.CenterScreen;
            foreach (string column in new[] { "Title", "Start", "Stop", "Location", "Company", "Access code" })
            {
                meetings.Columns.Add(column, 115);
            }
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35 };
            Button edit = new Button { Text = "Edit" };
            Button remove = new Button { Text = "Remove" };
            Button close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            edit.Click += Edit_Click;
            remove.Click += Remove_Click;
            meetings.DoubleClick += Edit_Click;
            buttons.Controls.AddRange(new Control[] { edit, remove, close });
            Controls.Add(meetings);
            Controls.Add(buttons);
            CancelButton = close;
            Load += (s, e) => RefreshList();
        }

        public void RefreshList()
        {
            meetings.Items.Clear();
            // An empty reply deserializes to null, and a reply without a list leaves list.list
            // null; in both cases the view stays empty.
            meetinglist list = JsonConvert.DeserializeObject<meetinglist>(frSIPManager.RestfulGet("/RESTful/index.php/v1/virtualmeeting/virtualmeeting/view/list", ""));
            if (list == null || list.list == null)
            {
                return;
            }
            foreach (meetinglistentry entry in list.list)
            {
                ListViewItem item = new ListViewItem(new[] { entry.title, entry.starttime, entry.stoptime, entry.location, entry.company, entry.access_code });
                // SelectedID casts this back with (string), so the entry's id must hold a string.
                item.Tag = entry.id;
                meetings.Items.Add(item);
            }
        }

        private string SelectedID()
        {
            // Gives null when no row is selected; since MultiSelect is off, a count above one
            // cannot occur.
            return meetings.SelectedItems.Count == 1 ? (string)meetings.SelectedItems[0].Tag : null;
        }

        private void Edit_Click(object sender, EventArgs e)
        {
            if (SelectedID() == null)
            {
                return;
            }
            CreateMeeting form = new CreateMeeting();
            form.opType = CreateMeeting.OpType.EDIT;
            // opType and meetingID are set before ShowDialog because CreateMeeting reads them in
            // its Load handler.
            form.meetingID = SelectedID();
            form.ShowDialog();
            // The list is reloaded even when the dialog was cancelled.
            RefreshList();
        }

        private void Remove_Click(object sender, EventArgs e)
        {
            if (SelectedID() == null ||
                MessageBox.Show("Remove the selected meeting?", "Virtual Meetings", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            VirtualMeetingOp op = new VirtualMeetingOp();
            op.meetingID = SelectedID();
            MeetingResult mr = op.RemoveMeeting();
            if (mr.fail)
            {
                // errmsg is shown when it is set; otherwise the raw result text is shown.
                MessageBox.Show(mr.errmsg != "" ? mr.errmsg : mr.result);
            }
            RefreshList();
        }
    }
}
