/*
 * Tests the virtual meeting features through the add-in's windows and through VirtualMeetingOp
 * directly. Meetings are created from the ribbon with attendees picked in a search window, read
 * back from the meeting manager's list, edited, removed, and refused on bad input.
 * MeetingRuleTests check how form values turn into the request: LoadOptions and Load run before
 * formdata is filled, then FormData builds the request text and CreateMeeting sends it. Windows
 * are worked through Ui.Drive handlers in the order they open, and manager times are compared in
 * the server's zone, a fixed UTC−5.
 */
using frsip_plugin_for_2016;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class MeetingTests
    {
        const string Explorer = "Microsoft.Outlook.Explorer";

        /// <summary>The rows of the meeting manager, as the columns joined by "|".</summary>
        static string[] Manager(OutlookHost.HostForm host, Action<Form> inManager = null, params Action<Form>[] next)
        {
            string[] rows = null;
            // The manager is handled first, and windows opened from inside it, such as the edit
            // form or a confirmation, go to the handlers in next; without inManager the manager is
            // closed once its rows are read.
            Ui.Drive(() => Ui.Click(host, Explorer, "Meetingmanager"), new Action<Form>[] { mgr =>
            {
                // SubItems starts with the item's own text, so a row reads
                // name|start|end|location|..., as the "Kick-off|" and "|Room 4|" checks rely on.
                rows = ((VirtualMeetingMgr)mgr).meetings.Items.Cast<ListViewItem>()
                    .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
                (inManager ?? (f => f.Close()))(mgr);
            } }.Concat(next).ToArray());
            return rows;
        }

        static string ServerTime(DateTime local)
        {
            // The local time goes to UTC and then to a fixed zone five hours behind with no
            // daylight saving: 14:30 local at UTC+1 is 13:30 UTC and so 08:30:00 the same day.
            return TimeZoneInfo.ConvertTimeFromUtc(local.ToUniversalTime(), TimeZoneInfo.CreateCustomTimeZone("s", TimeSpan.FromHours(-5), "s", "s")).ToString("yyyy-MM-dd HH:mm:ss");
        }

        [Fact]
        public void AMeetingIsCreatedWithAttendeesAndListedInTheManager()
        {
            var host = Ui.NewHost();
            Ui.Drive(() => Ui.Click(host, Explorer, "CreateMeeting"), form =>
            {
                var meeting = (CreateMeeting)form;
                meeting.confname.Text = "Kick-off";
                meeting.conflocation.Text = "Room 4";
                // Add attendees opens the SearchContact window handled below; the grid is checked
                // once that window has closed.
                Ui.Button(form, "Add attendees").PerformClick();
                // Column 0 is skipped and the grid's blank new row left out, so each attendee
                // reads name|email|number.
                Assert.Equal(new[] { "Anna Berg|anna.berg@example.com|+1 555 0100", "Paul Baker|paul.baker@example.com|1003" },
                    meeting.dataGridView1.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[1].Value + "|" + r.Cells[2].Value + "|" + r.Cells[3].Value));
                Ui.Button(form, "Save").PerformClick();
            }, search =>
            {
                var rows = ((SearchContact)search).results.Items.Cast<ListViewItem>().ToList();
                // A contact appears once per number, so Anna Berg is picked by her business
                // number.
                rows.First(i => i.Text == "Anna Berg" && i.SubItems[2].Text == "+1 555 0100").Checked = true;
                rows.First(i => i.Text == "Paul Baker").Checked = true;
                search.AcceptButton = Ui.Button(search, "OK");
                Ui.Button(search, "OK").PerformClick();
            });
            Assert.Contains(Manager(host), r => r.StartsWith("Kick-off|") && r.Contains("|Room 4|"));
            host.Close();
        }

        [Fact]
        public void AMeetingFromACalendarSlotIsEditedAndRemoved()
        {
            var host = Ui.NewHost();
            // Tomorrow at 14:30, so the slot lies in the future.
            DateTime start = DateTime.Today.AddDays(1).AddHours(14).AddMinutes(30);
            // A calendar view with a selected slot makes the new meeting form start with that
            // slot's times.
            host.Outlook.Explorer.CurrentView = new CalendarView { SelectedStartTime = start, SelectedEndTime = start.AddHours(1) };
            Ui.Drive(() => Ui.Click(host, Explorer, "CreateMeeting"), form =>
            {
                var meeting = (CreateMeeting)form;
                Assert.Equal(new[] { "14:30", "15:30" }, new[] { meeting.starthourmin.Text, meeting.stophourmin.Text });
                meeting.confname.Text = "Slot review";
                // Index 1 of these lists is "Audio Conference" and "Board room (8002)", as the
                // edit form later shows them.
                meeting.CallTo.SelectedIndex = 1;
                meeting.confroomlist.SelectedIndex = 1;
                // A guest row with no id yet: name, email, number and two flags, the first of them
                // set.
                meeting.dataGridView1.Rows.Add(null, "Guest", "guest@example.com", "2002", true, false, null);
                Ui.Button(form, "Save").PerformClick();
            });
            // The new meeting is the manager's last row, its times shown in the server's zone.
            Assert.StartsWith("Slot review|" + ServerTime(start) + "|" + ServerTime(start.AddHours(1)) + "|", Manager(host).Last());

            Manager(host, mgr =>
            {
                var list = ((VirtualMeetingMgr)mgr).meetings;
                list.Items.Cast<ListViewItem>().Last().Selected = true;
                // Edit opens the form handled next; by the time PerformClick returns, that form
                // has been saved, so the row already shows the new location.
                Ui.Button(mgr, "Edit").PerformClick();
                Assert.Equal("Slot review|Somewhere", list.Items.Cast<ListViewItem>().Last().Text + "|" + list.Items.Cast<ListViewItem>().Last().SubItems[3].Text);
                list.Items.Cast<ListViewItem>().Last().Selected = true;
                // Remove asks for confirmation, which the last handler answers Yes.
                Ui.Button(mgr, "Remove").PerformClick();
                Assert.DoesNotContain(list.Items.Cast<ListViewItem>(), i => i.Text == "Slot review");
                mgr.Close();
            }, form =>
            {
                var meeting = (CreateMeeting)form;
                // Saving the loaded form into formdata and finding no change shows the form holds
                // exactly what was fetched.
                meeting.op.formdata.Save(meeting);
                Assert.False(meeting.op.FormChanged());
                Assert.Equal(new object[] { "Slot review", "14:30", "15:30", "Audio Conference", "Board room (8002)", "Guest", true },
                    new object[] { meeting.confname.Text, meeting.starthourmin.Text, meeting.stophourmin.Text, meeting.CallTo.Text, meeting.confroomlist.Text,
                        meeting.dataGridView1.Rows[0].Cells[1].Value, meeting.dataGridView1.Rows[0].Cells[4].Value });
                // The attendee now has the id the server gave it.
                Assert.NotNull(meeting.dataGridView1.Rows[0].Cells[0].Value);
                meeting.conflocation.Text = "Somewhere";
                Ui.Button(form, "Save").PerformClick();
            }, confirm => confirm.DialogResult = DialogResult.Yes);
            host.Close();
        }

        [Fact]
        public void AMeetingThatCannotBeFetchedOpensAsAnEmptyForm()
        {
            var host = Ui.NewHost();
            // The meeting is made without any window, straight through VirtualMeetingOp after
            // loading its options and data.
            var op = new VirtualMeetingOp();
            op.LoadOptions();
            op.Load();
            op.formdata.Name = "Unreachable";
            op.CreateMeeting();
            Manager(host, mgr =>
            {
                ((VirtualMeetingMgr)mgr).meetings.Items.Cast<ListViewItem>().First(i => i.Text == "Unreachable").Selected = true;
                // With a wrong login the fetch for Edit fails and the form opens with empty
                // fields; the login is restored before the manager closes.
                Pbx.Login("wrong");
                Ui.Button(mgr, "Edit").PerformClick();
                Pbx.Login();
                mgr.Close();
            }, form =>
            {
                var meeting = (CreateMeeting)form;
                Assert.Equal(new[] { "", "" }, new[] { meeting.confname.Text, meeting.username.Text });
                form.Close();
            });
            host.Close();
        }

        [Fact]
        public void SavingWithoutATitleShowsTheServersErrorAndABadTimeIsTold()
        {
            var host = Ui.NewHost();
            string error = null, time = null;
            Ui.Drive(() => Ui.Click(host, Explorer, "CreateMeeting"), form =>
            {
                // Saving with no title shows the server's error in the first message box.
                Ui.Button(form, "Save").PerformClick();
                ((CreateMeeting)form).starthourmin.Text = "2pm";
                Ui.Button(form, "Save").PerformClick();
                // Closing the changed form asks whether to discard it, and the last handler
                // answers Yes.
                form.Close();
            }, box => { error = Ui.Message(box); box.Close(); },
               box => { time = Ui.Message(box); box.Close(); },
               discard => discard.DialogResult = DialogResult.Yes);
            Assert.Contains("The title is required", error);
            Assert.Contains("HH:mm", time);
            host.Close();
        }
    }
}

namespace Tests
{
    public class MeetingRuleTests
    {
        [Theory]
        [InlineData("My extension", "", "&type=Extension")]
        [InlineData("Audio Conference", "Sales bridge (8001)", "&type=Conference&conference=8001")]
        [InlineData("Video Conference", "Video room A (9001)", "&type=Number&guestallownumber=9001")]
        [InlineData("SfB Video Gateway VMR", "Nowhere", "&type=SFBGatewayVMR&sfbgatewayvmr=")]
        [InlineData("Something else", "", "&autodialout=0")]
        public void CallToLabelsAndRoomsAreSentAsServerValues(string callTo, string room, string ending)
        {
            // A host is built and closed only for what building it sets up; the op then works
            // without any window.
            Ui.NewHost().Close();
            var op = new VirtualMeetingOp();
            op.LoadOptions();
            op.Load();
            op.formdata.CallTo = callTo;
            op.formdata.ConfRoom = room;
            // The extension in parentheses becomes username, so this organizer gives
            // username=1002.
            op.formdata.Organizer = "Mary Jones (1002)";
            op.formdata.AutoDialOutToOrganizer = "0";
            string sent = op.formdata.FormData("x");
            // Each call-to label maps to a type, and a room's number in parentheses to its field:
            // "Sales bridge (8001)" gives conference=8001, a room with no number leaves
            // sfbgatewayvmr empty, and an unknown label ends with autodialout=0 instead of a type.
            Assert.EndsWith(ending, sent);
            Assert.Contains("&username=1002&", sent);
        }

        [Fact]
        public void ServerIdsGoToTheAttendeesInTheOrderSent()
        {
            Ui.NewHost().Close();
            var op = new VirtualMeetingOp();
            op.LoadOptions();
            op.Load();
            op.formdata.Name = "Order";
            // Attendees without ids, so the server assigns them on create.
            op.formdata.Attendee.Add(new Attendee { Id = null, Name = "First" });
            op.formdata.Attendee.Add(new Attendee { Id = null, Name = "Second" });
            Assert.Equal("success", op.CreateMeeting().result);
            // The meeting as stored on the server is fetched again; its attendee names and ids
            // must match the local list pair by pair, so ids are given out in the order sent.
            var stored = Newtonsoft.Json.Linq.JObject.Parse(frSIPManager.RestfulGet("/RESTful/index.php/virtualmeeting/virtualmeeting/" + op.formdata.Id, ""));
            Assert.Equal(stored["attendees"].Select(a => (string)a["attendee_name"] + (string)a["id"]),
                op.formdata.Attendee.Select(a => a.Name + a.Id));
        }
    }
}
