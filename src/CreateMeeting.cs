/*
 * Edits one virtual meeting, either a new one or an existing one, and passes the values to the
 * server through a VirtualMeetingOp. Callers set opType, meetingID, starttime and stoptime before
 * showing the form, because the Load handler reads them. Load builds the op and gives up with a
 * message while VirtualMeetingOp.servertimezone is null. Otherwise it fills the organizer list
 * from the op's options, then either fills defaults from the times or has the op fill the form for
 * meetingID. Save copies the controls into op.formdata and sends a create or modify request; any
 * other close asks before discarding edits that op.FormChanged reports.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace frsip_plugin_for_2016
{
    /// <summary>
    /// Creates a virtual meeting on the server, or edits the one named by meetingID. Formdata
    /// reads and writes the controls; VirtualMeetingOp sends them.
    /// </summary>
    public class CreateMeeting : Form
    {
        public enum OpType
        {
            CREATE,
            EDIT,
        }

        /// <summary>
        /// Defaults to CREATE, so a caller that only wants a new meeting leaves this alone.
        /// </summary>
        public OpType opType = OpType.CREATE;
        /// <summary>
        /// Read only in EDIT mode, where Load hands it to the op before Loadform.
        /// </summary>
        public string meetingID = "";
        /// <summary>
        /// starttime and stoptime give the default dates and HH:mm texts in CREATE mode only; Load
        /// does not read them when editing.
        /// </summary>
        public DateTime starttime;
        public DateTime stoptime;
        /// <summary>
        /// Stays null when the server could not be reached at Load; FormClosing then lets the form
        /// close without asking.
        /// </summary>
        internal VirtualMeetingOp op;

        public TextBox MeetingId = new TextBox { ReadOnly = true };
        public ComboBox username = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public TextBox company = new TextBox();
        public TextBox confname = new TextBox();
        public TextBox conflocation = new TextBox();
        public TextBox Description = new TextBox { Multiline = true, Height = 45 };
        public DateTimePicker startdate = new DateTimePicker { Format = DateTimePickerFormat.Short };
        public TextBox starthourmin = new TextBox();
        public DateTimePicker stopdate = new DateTimePicker { Format = DateTimePickerFormat.Short };
        public TextBox stophourmin = new TextBox();
        public CheckBox autodial = new CheckBox { Text = "Auto dial-out to organizer" };
        public ComboBox CallTo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public ComboBox confroomlist = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public TextBox AccessCode = new TextBox { ReadOnly = true };
        public DataGridView dataGridView1 = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = true };

        // The option list of each CallTo item, in the items' order; "My extension" has none.
        private static readonly string[] RoomOptions = { null, "conference", "guestallownumber", "sfbgatewayvmr" };

        public CreateMeeting()
        {
            Text = "Virtual Meeting";
            Icon = Properties.Resources.Outlook_Plugin_Logo_32;
            ClientSize = new Size(640, 640);
            StartPosition = FormStartPosition.CenterScreen;
            // The item order must match RoomOptions, because CallTo_SelectedIndexChanged indexes
            // that array with SelectedIndex.
            CallTo.Items.AddRange(new object[] { "My extension", "Audio Conference", "Video Conference", "SfB Video Gateway VMR" });
            TableLayoutPanel fields = new TableLayoutPanel { Dock = DockStyle.Top, Height = 400, ColumnCount = 2 };
            Field(fields, "Meeting ID", MeetingId);
            Field(fields, "Organizer", username);
            Field(fields, "Company", company);
            Field(fields, "Title", confname);
            Field(fields, "Location", conflocation);
            Field(fields, "Description", Description);
            Field(fields, "Start date", startdate);
            Field(fields, "Start (HH:mm)", starthourmin);
            Field(fields, "Stop date", stopdate);
            Field(fields, "Stop (HH:mm)", stophourmin);
            Field(fields, "", autodial);
            Field(fields, "Call to", CallTo);
            Field(fields, "Room", confroomlist);
            Field(fields, "Access code", AccessCode);

            // Add_Click fills rows by position, so the order Id, Name, Email, Number, Organizer,
            // Auto dial-out, Access code must stay as added here.
            dataGridView1.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Id", Visible = false });
            dataGridView1.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Name" });
            dataGridView1.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Email" });
            dataGridView1.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Number" });
            dataGridView1.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Organizer" });
            dataGridView1.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Auto dial-out" });
            dataGridView1.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Access code", ReadOnly = true });

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35 };
            Button add = new Button { Text = "Add attendees", AutoSize = true };
            Button save = new Button { Text = "Save" };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttons.Controls.AddRange(new Control[] { add, save, cancel });
            // The Fill grid is added first because WinForms docks controls from the last added to
            // the first, so the grid takes only the space that the top fields and bottom buttons
            // leave.
            Controls.Add(dataGridView1);
            Controls.Add(fields);
            Controls.Add(buttons);
            CancelButton = cancel;

            CallTo.SelectedIndexChanged += CallTo_SelectedIndexChanged;
            add.Click += Add_Click;
            save.Click += Save_Click;
            Load += CreateMeeting_Load;
            FormClosing += CreateMeeting_FormClosing;
        }

        /// <summary>
        /// The panel has two columns, so each call fills one row with a label on the left and the
        /// control, 300 pixels wide, on the right.
        /// </summary>
        private static void Field(TableLayoutPanel panel, string label, Control control)
        {
            control.Width = 300;
            panel.Controls.Add(new Label { Text = label, AutoSize = true });
            panel.Controls.Add(control);
        }

        private void CreateMeeting_Load(object sender, EventArgs e)
        {
            // The op is built before the static servertimezone is checked, but it is stored in op
            // only when that check passes.
            VirtualMeetingOp newOp = new VirtualMeetingOp();
            if (VirtualMeetingOp.servertimezone == null)
            {
                MessageBox.Show("The server could not be reached. " + frSIPManager.MakeCall_ErrMsg + frSIPManager.RestfulErrMsg);
                // Close is posted with BeginInvoke so that it runs after Load has returned, not
                // inside it.
                BeginInvoke(new MethodInvoker(Close));
                return;
            }
            op = newOp;
            op.LoadOptions();
            username.Items.AddRange(op.GetOptions("username"));
            // Setting index 0 fires CallTo_SelectedIndexChanged, which needs op to be set above;
            // "My extension" maps to null in RoomOptions, so the room list starts empty.
            CallTo.SelectedIndex = 0;
            if (opType == OpType.CREATE)
            {
                op.Load();
                // DateTimePicker rejects a value below its MinDate, so a starttime or stoptime
                // left at default(DateTime) throws here.
                startdate.Value = starttime;
                stopdate.Value = stoptime;
                // HH with InvariantCulture gives 24-hour text, e.g. 14:05 for five past two in the
                // afternoon, which is the form TrySave accepts back.
                starthourmin.Text = string.Format(CultureInfo.InvariantCulture, "{0:HH:mm}", starttime);
                stophourmin.Text = string.Format(CultureInfo.InvariantCulture, "{0:HH:mm}", stoptime);
                if (username.Items.Count > 0)
                {
                    username.SelectedIndex = 0;
                }
                // The snapshot that FormChanged compares with is taken of the filled form;
                // Loadform takes its own.
                if (TrySave())
                {
                    op.oldFormstring = op.formdata.FormData("");
                }
            }
            else
            {
                op.meetingID = meetingID;
                op.Loadform(this);
            }
        }

        private void CallTo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The room list is rebuilt on every change, so a room from another call type never
            // stays selected.
            confroomlist.Items.Clear();
            // For example, index 2 (Video Conference) gives "guestallownumber", and index 0 gives
            // null, which leaves the list empty.
            string options = RoomOptions[CallTo.SelectedIndex];
            if (options != null)
            {
                confroomlist.Items.AddRange(op.GetOptions(options));
                if (confroomlist.Items.Count > 0)
                {
                    confroomlist.SelectedIndex = 0;
                }
            }
        }

        private void Add_Click(object sender, EventArgs e)
        {
            SearchContact search = new SearchContact();
            if (search.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // Selected is filled only when OK is clicked in the search dialog, so a cancelled
            // search adds nothing.
            foreach (ContactData contact in search.Selected)
            {
                // Only the first email and the first number of each contact, in the order of its
                // dictionary's values, go into the row, with "" where the contact has none; Id and
                // access code stay null and both boxes unchecked.
                dataGridView1.Rows.Add(null, contact.FullName, contact.Emails.Values.FirstOrDefault() ?? "",
                    contact.Numbers.Values.FirstOrDefault() ?? "", false, false, null);
            }
        }

        /// <summary>Reads the form into formdata; false when a time is not HH:mm.</summary>
        private bool TrySave()
        {
            try
            {
                op.formdata.Save(this);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private void Save_Click(object sender, EventArgs e)
        {
            if (!TrySave())
            {
                MessageBox.Show("Start and stop times must be given as HH:mm.");
                return;
            }
            // The op sends what TrySave just wrote into formdata, so the form must be read before
            // this call.
            MeetingResult mr = opType == OpType.CREATE ? op.CreateMeeting() : op.ModifyMeeting();
            if (mr.fail)
            {
                // errmsg is shown when it is set; otherwise the raw result text is shown.
                MessageBox.Show(mr.errmsg != "" ? mr.errmsg : mr.result);
                return;
            }
            // Setting DialogResult closes the modal form, and FormClosing then returns early
            // without asking.
            DialogResult = DialogResult.OK;
        }

        private void CreateMeeting_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A saved form and a form whose op was never set both close without a prompt.
            if (DialogResult == DialogResult.OK || op == null)
            {
                return;
            }
            // A time that cannot be read counts as a change; because of short-circuiting,
            // FormChanged runs only after a successful TrySave has refreshed formdata.
            if ((!TrySave() || op.FormChanged()) &&
                MessageBox.Show("Discard the changes to this meeting?", "Virtual Meeting", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                // Cancelling the close keeps the dialog open with its edits intact.
                e.Cancel = true;
            }
        }
    }
}
