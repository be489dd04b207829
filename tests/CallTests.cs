/*
 * Tests the calling features end to end through a host window. Each test builds a host with
 * Ui.NewHost, selects a mail, contact or address entry in it, clicks a ribbon control by ribbon id
 * and control id, and works the windows that open through the handlers given to Ui.Drive, in the
 * order the windows appear. Pbx.LastCall reports the last number the server was asked to dial, as
 * "CALL to=number". The login test also resets the saved settings, since frSIPManager keeps the
 * login in static fields.
 */
using frsip_plugin_for_2016;
using Microsoft.Office.Interop.Outlook;
using OutlookHost;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class CallTests
    {
        /// <summary>
        /// Ribbon ids of the main window, the contact card and an open contact; the mail reading
        /// ribbon id appears only in the theory below.
        /// </summary>
        const string Explorer = "Microsoft.Outlook.Explorer", Card = "Microsoft.Mso.IMLayerUI", ContactRibbon = "Microsoft.Outlook.Contact";

        /// <summary>
        /// First throws when no contact has this full name, so a missing contact fails the test
        /// instead of leaving nothing selected.
        /// </summary>
        static object Contact(HostForm host, string name)
        {
            return host.items.Items.OfType<ContactItem>().First(c => c.FullName == name);
        }

        static string[] Labelled(Form panel)
        {
            // Each row button carries a NumBtnInfo in its Tag and the number as its Name, so Anna
            // Berg's business row reads "Business +1 555 0100".
            return Ui.Rows(panel).Select(b => ((RibbonXAddin.NumBtnInfo)b.Tag).NumberName + " " + b.Name).ToArray();
        }

        /// <summary>The rows of the panel that a click opens, as "label number", then a call of what the box holds.</summary>
        static string[] Panel(System.Action click, string type = null, string expectedTitle = null)
        {
            // The handler runs inside Ui.Drive, so the rows are copied out through this variable
            // before the panel closes.
            string[] rows = null;
            Ui.Drive(click, panel =>
            {
                rows = Labelled(panel);
                if (expectedTitle != null) Assert.Equal(expectedTitle, panel.Text);
                // With no type given, the box keeps the number the panel put there, which for a
                // contact is the first row's number.
                if (type != null) Ui.Find<TextBox>(panel, "textBox1").Text = type;
                Ui.Call(panel);
            });
            return rows;
        }

        [Theory]
        [InlineData(Explorer)]
        [InlineData("Microsoft.Outlook.Mail.Read")]
        public void ClickToCallDialsTheNumbersInTheSelectedText(string ribbonId)
        {
            var host = Ui.NewHost();
            host.items.SelectedIndex = 0;
            // Selecting the first mail fills host.body, and the text selected up to "Thanks" is
            // what the ribbon button reads for numbers.
            host.body.Select(0, host.body.Text.IndexOf("Thanks"));
            string[] rows = null;
            Ui.Drive(() => Ui.Click(host, ribbonId, "ClickToCallBtn"), panel =>
            {
                rows = Ui.Rows(panel).Select(b => b.Name).ToArray();
                // The box starts with the first number found in the selection, while the rows list
                // every match.
                Assert.Equal("+1 555 0123", Ui.Find<TextBox>(panel, "textBox1").Text);
                Ui.Find<Button>(panel, "button1").PerformClick();
                Assert.Equal("Call Initiated", Ui.Result(panel).Text);
                Assert.Equal(Color.Green, Ui.Result(panel).ForeColor);
                panel.Close();
            });
            Assert.Equal(new[] { "+1 555 0123", "020", "7946 0000" }, rows);
            Assert.Equal("CALL to=+1 555 0123", Pbx.LastCall());
            host.Close();
        }

        [Fact]
        public void ContactsAreCalledFromTheListMenuAndTheContactCard()
        {
            var host = Ui.NewHost();
            host.items.SelectedItem = Contact(host, "Anna Berg");
            // A selected contact offers its numbers with their labels under the title "Call to
            // (Anna Berg)"; calling without typing dials the first, the business number.
            Assert.Equal(new[] { "Business +1 555 0100", "Mobile +1 555 0199" },
                Panel(() => Ui.Click(host, Explorer, "MyContextMenuContactItem"), null, "Call to (Anna Berg)"));
            Assert.Equal("CALL to=+1 555 0100", Pbx.LastCall());

            host.entries.SelectedIndex = 1;
            // The contact card of entry 1 offers a single business number.
            Assert.Equal(new[] { "Business +1 555 0100" }, Panel(() => Ui.Click(host, Card, "MyContextMenuContactCardRecipient")));

            host.entries.SelectedIndex = 0;
            // Entry 0 yields no numbers, so the panel opens empty under the plain "Call Panel"
            // title and the typed number is dialled instead.
            Assert.Empty(Panel(() => Ui.Click(host, Card, "MyContextMenuContactCardRecipient"), "+1 555 0777", "Call Panel"));
            Assert.Equal("CALL to=+1 555 0777", Pbx.LastCall());
            host.Close();
        }

        [Fact]
        public void TheOpenContactIsCalledFromItsInspectorAndElsewhereANumberIsTyped()
        {
            var host = Ui.NewHost();
            host.items.SelectedItem = Contact(host, "Tom Hale");
            // The contact ribbon's MakeCallBtn offers the open contact's numbers; Tom Hale has
            // only a home number.
            Assert.Equal(new[] { "Home (020) 7946 0018" }, Panel(() => Ui.Click(host, ContactRibbon, "MakeCallBtn")));
            Assert.Equal("CALL to=020 7946 0018", Pbx.LastCall());

            var ribbon = (RibbonXAddin)host.Ribbon;
            // An inspector holding a mail gives no contact to read, so the panel is empty and a
            // typed extension is dialled.
            Assert.Empty(Panel(() => ribbon.OnTabCallClick(new RibbonControl { Context = new Inspector(new MailItem()) }), "2000"));
            Assert.Equal("CALL to=2000", Pbx.LastCall());
            host.Close();
        }

        [Theory]
        [InlineData(1, "Business +1 555 0100")]
        [InlineData(0, "Business +1 555 0300", "Mobile +1 555 0301")]
        [InlineData(2, "Business +1 555 0400")]
        public void SearchAndCallOffersTheNumbersOfThePickedEntry(int entry, params string[] expected)
        {
            var host = Ui.NewHost();
            string[] rows = null;
            // The second handler gets the Select Name window, where the entry at the given index
            // is picked and accepted; the third gets the call panel that follows.
            Ui.Drive(() => Ui.Click(host, Explorer, "SearchAndCallBtn"),
                names => { Ui.Find<ListBox>(names, "entries").SelectedIndex = entry; names.AcceptButton.PerformClick(); },
                panel => { rows = Labelled(panel); panel.Close(); });
            Assert.Equal(expected, rows);
            host.Close();
        }

        [Fact]
        public void SearchAndCallSaysSoWhenTheEntryHasNoNumber()
        {
            var host = Ui.NewHost();
            string message = null;
            // Entry 3 has no number, so a message box opens in place of the call panel.
            Ui.Drive(() => Ui.Click(host, Explorer, "SearchAndCallBtn"),
                names => { Ui.Find<ListBox>(names, "entries").SelectedIndex = 3; names.AcceptButton.PerformClick(); },
                box => { message = Ui.Message(box); box.Close(); });
            Assert.Equal("No number found", message);
            host.Close();
        }

        [Fact]
        public void RecentCallsListTheCallsNewestFirstAndRedial()
        {
            var host = Ui.NewHost();
            host.items.SelectedItem = Contact(host, "Anna Berg");
            Panel(() => Ui.Click(host, Explorer, "MyContextMenuContactItem"));
            // A wrong password makes the call in between fail; Pbx.Login() then restores the right
            // login for the rest of the test.
            Pbx.Login("wrong");
            host.items.SelectedItem = Contact(host, "Tom Hale");
            Panel(() => Ui.Click(host, Explorer, "MyContextMenuContactItem"));
            Pbx.Login();
            Ui.Drive(() => Ui.Click(host, Explorer, "RecentCallBtn"), panel =>
            {
                Assert.Equal("Recent Calls", panel.Text);
                var rows = Ui.Rows(panel).Select(b => (RibbonXAddin.NumBtnInfo)b.Tag).ToList();
                // The list is newest first, so Tom Hale's failed call comes before Anna Berg's.
                Assert.Equal(new[] { "Tom Hale Home(edited) 020 7946 0018", "Anna Berg Business +1 555 0100" },
                    rows.Select(r => r.Name + " " + r.NumberName + " " + r.Number));
                // Labels with a name are the coloured strips of the rows: red for the failed call,
                // blue for the one that went through.
                var strips = panel.Controls.OfType<Label>().Where(l => l.Name != "").Select(l => l.BackColor).ToArray();
                Assert.Equal(new[] { Color.Red, Color.FromArgb(57, 147, 208) }, strips);
                // Clicking a row puts its number in the box, so the call redials Anna Berg.
                Ui.Rows(panel)[1].PerformClick();
                Ui.Call(panel);
            });
            Assert.Equal("CALL to=+1 555 0100", Pbx.LastCall());
            host.Close();
        }

        [Fact]
        public void AddToContactOpensANewContactWithTheNumber()
        {
            var host = Ui.NewHost();
            host.items.SelectedIndex = 0;
            // The selection ends before " or", so only the first number is found.
            host.body.Select(0, host.body.Text.IndexOf(" or"));
            Ui.Drive(() => Ui.Click(host, Explorer, "ClickToCallBtn"),
                panel => panel.Controls.OfType<Button>().Single(b => b.Tag is RibbonXAddin.NumBtnInfo && b.Name == "").PerformClick());
            // ContactItem.Display shows a form with a PropertyGrid over the item, and it is the
            // last form opened, so the grid's object is the new contact.
            Form shown = System.Windows.Forms.Application.OpenForms.Cast<Form>().Last();
            var contact = (ContactItem)((PropertyGrid)shown.Controls[0]).SelectedObject;
            Assert.Equal("+1 555 0123", contact.BusinessTelephoneNumber);
            shown.Close();
            host.Close();
        }

        [Fact]
        public void TheFirstCallAsksForTheLoginAndAWrongPasswordFails()
        {
            var host = Ui.NewHost();
            frSIPManager.server = frSIPManager.username = frSIPManager.password = "";
            try
            {
                // Handlers follow the windows in opening order: the panel first, then the Setting
                // window that pressing button1 brings up while the login is empty, which stores a
                // wrong password before the call goes out.
                Ui.Drive(() => Ui.Click(host, Explorer, "ClickToCallBtn"), panel =>
                    {
                        panel.Controls["textBox1"].Text = "2001";
                        Ui.Find<Button>(panel, "button1").PerformClick();
                        Assert.StartsWith("Request token fail:", Ui.Result(panel).Text);
                        Assert.Contains("Invalid username or password", Ui.Result(panel).Text);
                        Assert.Equal(Color.Red, Ui.Result(panel).ForeColor);
                        panel.Close();
                    },
                    setting =>
                    {
                        Ui.Find<TextBox>(setting, "server").Text = Pbx.Url;
                        Ui.Find<TextBox>(setting, "username").Text = "1001";
                        Ui.Find<TextBox>(setting, "password").Text = "wrong";
                        setting.AcceptButton.PerformClick();
                    });
                frSIPManager.server = "";
                // Clearing the server and running startup again reloads the login from the saved
                // settings, showing that the Setting window saved what was typed.
                Globals.ThisAddIn.ThisAddIn_Startup(null, null);
                Assert.Equal(new[] { Pbx.Url, "1001", "wrong" }, new[] { frSIPManager.server, frSIPManager.username, frSIPManager.password });
            }
            finally
            {
                // The saved settings are reset so the wrong login typed above does not carry over.
                frsip_plugin_for_2016.Properties.Settings.Default.Reset();
                host.Close();
            }
        }
    }
}
