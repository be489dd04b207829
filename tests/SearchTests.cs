/*
 * Tests the contact search: the dialog's Search button across several sources, matching and data
 * checks on ContactData, check state shared between a cached ContactNode and its search copy, and
 * when FrsipPhoneBookNode queries or downloads the phonebook. Dialog tests go through Ui.Drive, so
 * the assertions run inside ShowDialog's message loop. Phonebook tests first start the host so
 * that the login points at the local server process.
 */
using frsip_plugin_for_2016;
using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class SearchTests
    {
        const string UserAPI = "/RESTful/index.php/v1/get/phonebook/contact/view/list?folder=%5B\"User\"%5D&display_mode=list&query={0}&page=1&start=0&limit=";

        /// <summary>
        /// Sets the search text, presses the button captioned Search and returns each result row as
        /// its text plus the Type of the ContactData in its Tag, in ListView order, for example
        /// "First Last LocalContact".
        /// </summary>
        static string[] Search(SearchContact search, string key)
        {
            search.searchBox.Text = key;
            Ui.Button(search, "Search").PerformClick();
            return search.results.Items.Cast<ListViewItem>().Select(i => i.Text + " " + ((ContactData)i.Tag).Type).ToArray();
        }

        [Fact]
        public void SearchFindsNamesNumbersAndEmailsInEachSourceUnlessItIsUnchecked()
        {
            var host = Ui.NewHost();
            // ShowDialog blocks until the form closes, so the step is run by Drive's timer from
            // the dialog's own message loop and must close the form itself.
            Ui.Drive(() => new SearchContact().ShowDialog(), form =>
            {
                var search = (SearchContact)form;
                // The upper-case key matching the same entries as "berg" later shows that matching
                // ignores case; both the address list and local contacts hold this entry.
                Assert.Equal(new[] { "Anna Berg AddressListContact", "Anna Berg LocalContact" }, Search(search, "BERG"));
                Assert.Equal(new[] { "Sam Reed AddressListExUser" }, Search(search, "sam.reed@"));
                Assert.Equal(new[] { "Paul Baker FrsipPhoneBook" }, Search(search, "555 0103"));
                Assert.Equal(new[] { "Rita Cole FrsipPhoneBook" }, Search(search, "rita@"));
                TreeNode local = search.tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Local contacts");
                local.Checked = false;
                // Lets the queued check-change handling run before the next search reads the tree.
                System.Windows.Forms.Application.DoEvents();
                Assert.Equal(new[] { "Anna Berg AddressListContact" }, Search(search, "berg"));
                // Re-checks the source before closing, leaving the tree as it was found.
                search.tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Local contacts").Checked = true;
                System.Windows.Forms.Application.DoEvents();
                form.Close();
            });
            host.Close();
        }

        [Fact]
        public void ContactsMatchAnyFieldWithoutCaseAndNeedAnEmailOrNumber()
        {
            // Fills a name, a mobile number and the second e-mail slot, so each Contains call
            // below hits a different field.
            var contact = new ContactData(new ContactItem { FirstName = "Ann", LastName = "Lee", FullName = "Ann Lee", MobileTelephoneNumber = "+1 555 0999", Email2Address = "Ann@Lee.example" });
            Assert.True(contact.Contains("LEE"));
            Assert.True(contact.Contains("0999"));
            Assert.True(contact.Contains("ann@lee"));
            // An empty key matches every contact.
            Assert.True(contact.Contains(""));
            Assert.False(contact.Contains("bob"));
            Assert.True(contact.hasData());
            // A contact with only a name has neither a number nor an e-mail, so hasData is false.
            Assert.False(new ContactData(new ContactItem { FullName = "Only A Name" }).hasData());
            // Null dictionary values are skipped, which leaves one number and no e-mails.
            var phonebook = new ContactData(new Dictionary<string, string> { { "firstname", "P" }, { "lastname", null }, { "email", null },
                { "phone_number", "1003" }, { "mobile_number", null }, { "sms_number", null }, { "other_number", null } });
            Assert.Equal(new[] { "1003" }, phonebook.Numbers.Values);
            Assert.Empty(phonebook.Emails);
        }

        [Fact]
        public void ACheckOnASearchCopyIsKeptOnTheCachedTree()
        {
            var cached = new ContactNode { Name = "top" };
            cached.Childs.Add(new ContactNode { Name = "child" });
            cached.Childs[0].Items.Add(new ContactData(new ContactItem { FullName = "X", BusinessTelephoneNumber = "1" }));
            // The copy constructor builds the kind of node a search works on, sharing state with
            // the cached child.
            var copy = new ContactNode(cached.Childs[0]);
            copy.Check(false);
            Assert.False(cached.Childs[0]._checked);
            // A fresh copy of the now unchecked child yields nothing for "x", although its item
            // "X" would match.
            Assert.Empty(new ContactNode(cached.Childs[0]).Search("x").Select());
        }

        [Fact]
        public void ThePhonebookIsQueriedOnTheFirstSearchOrDownloadedWhenTheOptionIsSet()
        {
            // Starting and closing a host only runs its startup and sets the login the phonebook
            // requests use.
            Ui.NewHost().Close();
            var node = new FrsipPhoneBookNode("User", UserAPI + "20", UserAPI + "1000");
            // Without the download option, construction loads nothing; the first Search sends the
            // query.
            Assert.Empty(node.Items);
            Assert.Equal(new[] { "Paul Baker" }, node.Search("paul").Select().Select(c => c.FullName));
            Assert.Empty(new FrsipPhoneBookNode("User", UserAPI + "20", UserAPI + "1000").Search("nobody").Select());
            frsip_plugin_for_2016.Properties.Settings.Default.DownloadPhoneBook = true;
            try
            {
                var downloaded = new FrsipPhoneBookNode("User", UserAPI + "20", UserAPI + "1000");
                Assert.True(downloaded.Loaded);
                Assert.Single(downloaded.Items);
            }
            finally { frsip_plugin_for_2016.Properties.Settings.Default.DownloadPhoneBook = false; }
        }
    }
}
