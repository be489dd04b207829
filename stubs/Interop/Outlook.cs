// Stand-in for Outlook's interop types: plain classes over in-memory mailbox data, holding only
// the members that the add-in calls. Where Outlook's interop returns object, these return dynamic.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0, olContactItem = 2 }
    public enum OlViewType { olTableView = 0, olCalendarView = 2 }
    public enum OlAddressEntryUserType
    {
        olExchangeUserAddressEntry = 0, olExchangeDistributionListAddressEntry = 1,
        olOutlookContactAddressEntry = 10, olLdapAddressEntry = 20, olSmtpAddressEntry = 30
    }
    public enum OlDefaultSelectNamesDisplayMode { olDefaultSingleName = 8 }

    public class Application
    {
        public NameSpace Session { get; } = new NameSpace();
        public Explorer Explorer { get; } = new Explorer();
        public Explorer ActiveExplorer() { return Explorer; }
        public dynamic CreateItem(OlItemType type)
        {
            // Only contact items can be created here; Outlook's CreateItem also returns mail and
            // other items for their types.
            if (type != OlItemType.olContactItem) throw new NotSupportedException(type.ToString());
            return new ContactItem();
        }
    }

    public class NameSpace
    {
        public List<AddressList> AddressLists { get; } = new List<AddressList>();
        public List<Folder> Folders { get; } = new List<Folder>();
        public SelectNamesDialog GetSelectNamesDialog() { return new SelectNamesDialog(this); }
        public AddressEntry GetAddressEntryFromID(string id)
        {
            return AddressLists.SelectMany(l => l.AddressEntries).First(e => e.ID == id);
        }
    }

    /// <summary>Display lists every address entry; the one picked becomes the only recipient.</summary>
    public class SelectNamesDialog
    {
        readonly NameSpace session;
        public Recipients Recipients { get; } = new Recipients();
        public SelectNamesDialog(NameSpace session) { this.session = session; }
        /// <summary>
        /// The mode is ignored in this stub, while Outlook's dialog uses it to set its default
        /// display mode.
        /// </summary>
        public void SetDefaultDisplayMode(OlDefaultSelectNamesDisplayMode mode) { }
        public bool Display()
        {
            var entries = session.AddressLists.SelectMany(l => l.AddressEntries).ToList();
            // A plain form listing every entry of every address list takes the place of Outlook's
            // address book window, with no search and no choice of list.
            using (var form = new Form { Text = "Select Name", Width = 320, Height = 300 })
            {
                var list = new ListBox { Name = "entries", Dock = DockStyle.Fill, DataSource = entries, DisplayMember = "Name" };
                var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog() != DialogResult.OK || list.SelectedItem == null) return false;
                Recipients.Add(new Recipient { AddressEntry = (AddressEntry)list.SelectedItem });
                return true;
            }
        }
    }

    public class Recipients : List<Recipient>
    {
        /// <summary>
        /// Always true here without resolving anything, whereas Outlook's ResolveAll returns false
        /// when any recipient cannot be resolved.
        /// </summary>
        public bool ResolveAll() { return true; }
    }

    public class Recipient
    {
        public AddressEntry AddressEntry { get; set; }
    }

    public class AddressEntry
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public OlAddressEntryUserType AddressEntryUserType { get; set; }
        public ContactItem Contact;
        public ExchangeUser ExchangeUser;
        public PropertyAccessor PropertyAccessor { get; } = new PropertyAccessor();
        public ContactItem GetContact() { return Contact; }
        public ExchangeUser GetExchangeUser() { return ExchangeUser; }
        public ExchangeDistributionList GetExchangeDistributionList()
        {
            return AddressEntryUserType == OlAddressEntryUserType.olExchangeDistributionListAddressEntry ? new ExchangeDistributionList() : null;
        }
    }

    /// <summary>Knows one MAPI property, the business phone, and throws on any other tag.</summary>
    public class PropertyAccessor
    {
        public const string BusinessTelephoneTag = "http://schemas.microsoft.com/mapi/proptag/0x3A08001F";
        public string BusinessTelephoneNumber;
        public dynamic GetProperty(string schemaName)
        {
            if (schemaName != BusinessTelephoneTag || BusinessTelephoneNumber == null)
                throw new ArgumentException("The property \"" + schemaName + "\" is unknown or cannot be found.");
            return BusinessTelephoneNumber;
        }
    }

    public class ExchangeUser
    {
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string PrimarySmtpAddress { get; set; } = "";
        public string BusinessTelephoneNumber { get; set; } = "";
        public string MobileTelephoneNumber { get; set; } = "";
    }

    public class ExchangeDistributionList { }

    public class ContactItem
    {
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string FullName { get; set; } = "";
        public string BusinessTelephoneNumber { get; set; } = "";
        public string Business2TelephoneNumber { get; set; } = "";
        public string HomeTelephoneNumber { get; set; } = "";
        public string MobileTelephoneNumber { get; set; } = "";
        public string OtherTelephoneNumber { get; set; } = "";
        public string Email1Address { get; set; } = "";
        public string Email2Address { get; set; } = "";
        public string Email3Address { get; set; } = "";

        /// <summary>Shows the contact's fields in a window of their own.</summary>
        public void Display()
        {
            var form = new Form { Text = "Contact " + FullName, Width = 420, Height = 320 };
            var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = this, HelpVisible = false, ToolbarVisible = false };
            form.Controls.Add(grid);
            form.Show();
        }
    }

    public class AddressList
    {
        public string Name { get; set; }
        public List<AddressEntry> AddressEntries { get; } = new List<AddressEntry>();
    }

    public class Folder
    {
        public string Name { get; set; }
        public OlItemType DefaultItemType { get; set; } = OlItemType.olContactItem;
        public List<Folder> Folders { get; } = new List<Folder>();
        public List<object> Items { get; } = new List<object>();
    }

    public class _Explorer
    {
        public Selection Selection { get; } = new Selection();
        public dynamic CurrentFolder { get; set; }
        public dynamic CurrentView { get; set; } = new View();
    }

    public class Explorer : _Explorer { }

    /// <summary>The selected items; like Outlook's, its indexer starts at 1.</summary>
    public class Selection : List<object>
    {
        public new dynamic this[int index] { get { return base[index - 1]; } }
    }

    public class View
    {
        public OlViewType ViewType { get; set; } = OlViewType.olTableView;
    }

    public class CalendarView : View
    {
        public CalendarView() { ViewType = OlViewType.olCalendarView; }
        public DateTime SelectedStartTime { get; set; }
        public DateTime SelectedEndTime { get; set; }
    }

    public class MailItem
    {
        public string Subject { get; set; } = "";
        public string Body { get; set; } = "";
        /// <summary>The part of Body that the reader has selected.</summary>
        public string SelectedText = "";
        public Inspector GetInspector { get { return new Inspector(this); } }
    }

    public class Inspector
    {
        public Inspector(object item) { CurrentItem = item; }
        public dynamic CurrentItem { get; }
        /// <summary>The item's Word editor, reduced to Application.Selection.Text.</summary>
        public dynamic WordEditor { get { return new WordEditor(CurrentItem as MailItem); } }
    }

    public class WordEditor
    {
        readonly MailItem item;
        public WordEditor(MailItem item) { this.item = item; }
        public WordEditor Application { get { return this; } }
        public WordEditor Selection { get { return this; } }
        public string Text { get { return item == null ? "" : item.SelectedText; } }
    }
}
