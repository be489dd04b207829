// Stand-in for Outlook as the host that loads the add-in: it builds the Outlook stand-in over a
// mailbox data file, starts ThisAddIn, and draws each ribbon's XML as buttons that call the
// add-in's callbacks with the context that Outlook would hand in.
using frsip_plugin_for_2016;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace OutlookHost
{
    public class Mailbox
    {
        public List<Folder> Folders = new List<Folder>();
        public List<AddressList> AddressLists = new List<AddressList>();
        public List<MailItem> Mails = new List<MailItem>();
        public CalendarView Calendar;
    }

    public class RibbonControl : IRibbonControl
    {
        public string Id { get; set; }
        public object Context { get; set; }
    }

    public class ContactCard : IMsoContactCard
    {
        public string Address { get; set; }
        /// <summary>
        /// This stub always reports the Outlook address type, whereas Office can also hand in an
        /// SMTP, IM or unknown address type.
        /// </summary>
        public MsoContactCardAddressType AddressType { get { return MsoContactCardAddressType.msoContactCardAddressTypeOutlook; } }
    }

    /// <summary>
    /// Outlook's IRibbonUI offers Invalidate and InvalidateControl to make it query callbacks
    /// again; this one has no members, so getVisible is asked again only through RefreshVisible.
    /// </summary>
    class RibbonUI : IRibbonUI { }

    public class HostForm : Form
    {
        public static readonly string[] RibbonIds = { "Microsoft.Outlook.Explorer", "Microsoft.Outlook.Mail.Read", "Microsoft.Mso.IMLayerUI", "Microsoft.Outlook.Contact" };
        public readonly Microsoft.Office.Interop.Outlook.Application Outlook;
        public readonly IRibbonExtensibility Ribbon;
        public ListBox items = new ListBox { Dock = DockStyle.Left, Width = 220, FormattingEnabled = true };
        public TextBox body = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, HideSelection = false };
        public ListBox entries = new ListBox { Dock = DockStyle.Right, Width = 200, DisplayMember = "Name" };
        public TabControl ribbons = new TabControl { Dock = DockStyle.Top, Height = 110 };
        private readonly List<RibbonButton> buttons = new List<RibbonButton>();

        /// <summary>A ribbon control drawn as a button, with its XML and the place it stands in.</summary>
        class RibbonButton : Button
        {
            public XElement Xml;
            public string Where;
            public RibbonControl Control(HostForm host) { return new RibbonControl { Id = Name, Context = host.ContextFor(Where) }; }
        }

        private static void ReadContacts(Folder folder)
        {
            for (int i = 0; i < folder.Items.Count; i++)
                folder.Items[i] = ((JObject)folder.Items[i]).ToObject<ContactItem>();
            foreach (Folder child in folder.Folders) ReadContacts(child);
        }

        private static IEnumerable<object> Contacts(IEnumerable<Folder> folders)
        {
            return folders.SelectMany(f => f.Items.Concat(Contacts(f.Folders)));
        }

        /// <summary>Builds the Outlook stand-in over a mailbox data file and loads the add-in into it.</summary>
        public HostForm(string mailboxPath)
        {
            Mailbox mailbox = JsonConvert.DeserializeObject<Mailbox>(File.ReadAllText(mailboxPath));
            foreach (Folder folder in mailbox.Folders) ReadContacts(folder);
            var outlook = Outlook = new Microsoft.Office.Interop.Outlook.Application();
            outlook.Session.Folders.AddRange(mailbox.Folders);
            outlook.Session.AddressLists.AddRange(mailbox.AddressLists);
            outlook.Explorer.CurrentFolder = mailbox.Folders.FirstOrDefault();
            if (mailbox.Calendar != null) outlook.Explorer.CurrentView = mailbox.Calendar;
            Text = "Outlook (stand-in host)";
            ClientSize = new Size(900, 500);
            items.Items.AddRange(mailbox.Mails.Concat(Contacts(mailbox.Folders)).ToArray());
            items.Format += (s, e) => e.Value = e.ListItem is MailItem ? "Mail: " + ((MailItem)e.ListItem).Subject : "Contact: " + ((ContactItem)e.ListItem).FullName;
            entries.DataSource = outlook.Session.AddressLists.SelectMany(l => l.AddressEntries).ToList();
            Controls.Add(body);
            Controls.Add(items);
            Controls.Add(entries);
            Controls.Add(ribbons);

            Globals.ThisAddIn = new ThisAddIn(outlook);
            Globals.ThisAddIn.ThisAddIn_Startup(this, EventArgs.Empty);
            Ribbon = Globals.ThisAddIn.CreateRibbonExtensibilityObject();
            foreach (string ribbonId in RibbonIds)
            {
                XElement ui = XElement.Parse(Ribbon.GetCustomUI(ribbonId));
                Call((string)ui.Attribute("onLoad"), new RibbonUI());
                var page = new TabPage(ribbonId) { Name = ribbonId };
                var panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
                // Only button elements are drawn, all flat on one panel per ribbon, whereas
                // Outlook also lays out tabs, groups, menus and other control kinds from the same
                // XML.
                foreach (XElement button in ui.Descendants(ui.Name.Namespace + "button"))
                {
                    panel.Controls.Add(DrawButton(ribbonId, button));
                }
                page.Controls.Add(panel);
                ribbons.TabPages.Add(page);
            }
            if (items.Items.Count > 0) items.SelectedIndex = 0;
            ShowItem();
            items.SelectedIndexChanged += (s, e) => ShowItem();
            entries.SelectedIndexChanged += (s, e) => RefreshVisible();
            ribbons.SelectedIndexChanged += (s, e) => RefreshVisible();
        }

        private object Call(string callback, object argument)
        {
            return Ribbon.GetType().GetMethod(callback).Invoke(Ribbon, new[] { argument });
        }

        private Button DrawButton(string ribbonId, XElement xml)
        {
            XElement menu = xml.Ancestors().FirstOrDefault(a => a.Name.LocalName == "contextMenu");
            var button = new RibbonButton
            {
                Name = (string)xml.Attribute("id"),
                Text = (string)xml.Attribute("label"),
                AutoSize = true,
                TextImageRelation = TextImageRelation.ImageAboveText,
                Xml = xml,
                Where = menu != null ? (string)menu.Attribute("idMso") : ribbonId,
            };
            if (xml.Attribute("getImage") != null)
                button.Image = (Bitmap)Call((string)xml.Attribute("getImage"), button.Control(this));
            button.Click += (s, e) =>
            {
                MailItem mail = items.SelectedItem as MailItem;
                if (mail != null) mail.SelectedText = body.SelectedText;
                Call((string)xml.Attribute("onAction"), button.Control(this));
            };
            buttons.Add(button);
            return button;
        }

        /// <summary>What Outlook hands a callback as IRibbonControl.Context in each place.</summary>
        private object ContextFor(string where)
        {
            switch (where)
            {
                case "Microsoft.Outlook.Explorer":
                    return Outlook.Explorer;
                case "Microsoft.Outlook.Mail.Read":
                case "Microsoft.Outlook.Contact":
                    return new Inspector(items.SelectedItem);
                case "ContextMenuContactItem":
                    var selection = new Selection();
                    if (items.SelectedItem != null) selection.Add(items.SelectedItem);
                    return selection;
                default:
                    var entry = entries.SelectedItem as AddressEntry;
                    return new ContactCard { Address = entry == null ? null : entry.ID };
            }
        }

        private void ShowItem()
        {
            MailItem mail = items.SelectedItem as MailItem;
            body.Text = mail != null ? mail.Body : "";
            Outlook.Explorer.Selection.Clear();
            if (items.SelectedItem != null) Outlook.Explorer.Selection.Add(items.SelectedItem);
            RefreshVisible();
        }

        /// <summary>Asks each button's getVisible callback again, as Outlook does when the context changes.</summary>
        public void RefreshVisible()
        {
            foreach (RibbonButton button in buttons)
            {
                if (button.Xml.Attribute("getVisible") != null)
                    button.Visible = (bool)Call((string)button.Xml.Attribute("getVisible"), button.Control(this));
            }
        }
    }

    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.Run(new HostForm(args.Length > 0 ? args[0] : "mailbox.json"));
        }
    }
}
