/*
 * Builds a tree of contact sources for a WinForms TreeView. A root holds optional branches for
 * Outlook address lists, Outlook contact folders and four remote phone book folders, and each node
 * holds ContactData items. Search filters a tree in place: it recurses into the children first,
 * then keeps only the matching items of checked nodes. The copy constructors produce a fresh tree
 * that shares the same ContactData objects, so a search does not empty the tree it was copied
 * from. Select gathers items from checked nodes. RenderTree mirrors the tree into TreeNode objects
 * that carry each ContactNode in Tag.
 */
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace frsip_plugin_for_2016
{
    public class ContactNode
    {
        public String Name;
        public List<ContactNode> Childs;
        public List<ContactData> Items;
        /// <summary>
        /// Starts true for new nodes, so every source is included until it is unticked.
        /// </summary>
        public Boolean _checked;
        /// <summary>
        /// Points at the node in the first-built tree that this copy descends from. A copy of a
        /// copy keeps pointing at that same original.
        /// </summary>
        public ContactNode node_belong_root;

        public ContactNode()
        {
            _checked = true;
            Childs = new List<ContactNode>();
            Items = new List<ContactData>();
        }

        /// <summary>
        /// Copies the name, the check state and the item list, not the children; each subclass
        /// copies its own children with its own type. The new Items list shares the ContactData
        /// objects, so filtering this list leaves the source's list intact.
        /// </summary>
        public ContactNode(ContactNode node)
        {
            if (node.node_belong_root != null)
            {
                node_belong_root = node.node_belong_root;
            }
            else
            {
                node_belong_root = node;
            }
            Name = node.Name;
            _checked = node._checked;
            Childs = new List<ContactNode>();
            Items = new List<ContactData>();
            node.Items.ForEach(i =>
            {
                this.Items.Add(i);
            });
        }

        /// <summary>
        /// Every child stays in Childs because each shown Search returns the node itself; only
        /// Items shrink. An unchecked node loses all of its own items, but its children are still
        /// filtered by their own check state.
        /// </summary>
        public virtual ContactNode Search(String key)
        {
            List<ContactNode> children = new List<ContactNode>();
            foreach (ContactNode node in Childs)
            {
                ContactNode child = node.Search(key);
                if (child != null)
                {
                    children.Add(child);
                }
            }
            Childs = children;
            List<ContactData> matches = new List<ContactData>();
            if (_checked)
            {
                foreach (ContactData item in Items)
                {
                    if (item.Contains(key))
                    {
                        matches.Add(item);
                    }
                }
            }
            Items = matches;
            return this;
        }

        /// <summary>
        /// An unchecked node leaves out its own items but still collects from its children, each of
        /// which applies its own flag.
        /// </summary>
        public virtual List<ContactData> Select()
        {
            List<ContactData> list = new List<ContactData>();
            if (_checked)
            {
                list.AddRange(this.Items);
            }
            foreach (ContactNode node in Childs)
            {
                list.AddRange(node.Select());
            }
            return list;
        }

        /// <summary>
        /// Copying the flag to node_belong_root makes a tick changed on a searched copy carry over
        /// to the next copy. For example, unticking the "Site" copy also unticks the original
        /// "Site" node, so the next copy starts unticked.
        /// </summary>
        public virtual void Check(Boolean check)
        {
            _checked = check;
            if (node_belong_root != null) node_belong_root._checked = check;
        }

        /// <summary>
        /// Tag lets TreeView handlers get back from a TreeNode to its ContactNode, for example to
        /// call Check.
        /// </summary>
        public virtual void RenderTree(TreeNode node)
        {
            node.Text = Name;
            node.Tag = this;
            node.Checked = _checked;
            foreach (ContactNode item in Childs)
            {
                TreeNode _node = new TreeNode("");
                item.RenderTree(_node);
                node.Nodes.Add(_node);
            }
        }
    }

    public class AddressListNode : ContactNode
    {
        public AddressList _addressList;

        /// <summary>
        /// The base default constructor runs first and creates the lists. Entries that have neither
        /// an email nor a number are dropped.
        /// </summary>
        public AddressListNode(AddressList addressList)
        {
            _addressList = addressList;
            Name = addressList.Name;
            foreach (object item in addressList.AddressEntries)
            {
                ContactData dataItem = new ContactData((AddressEntry)item);
                if (dataItem.hasData())
                {
                    this.Items.Add(dataItem);
                }
            }
        }

        public AddressListNode(AddressListNode node)
            : base(node)
        {
            _addressList = node._addressList;
            foreach (ContactNode item in node.Childs)
            {
                // The cast assumes that every child of an address-list node is itself an
                // AddressListNode.
                Childs.Add(new AddressListNode((AddressListNode)item));
            }
        }

        public override ContactNode Search(String key)
        {
            return base.Search(key);
        }
    }

    public class ContactFolderNode : ContactNode
    {
        public Folder _folder;

        /// <summary>
        /// Recurses only into subfolders whose default item type is contacts, and keeps only
        /// ContactItem objects that have some data, so mail or other items in a folder are ignored.
        /// </summary>
        public ContactFolderNode(Folder folder)
        {
            _folder = folder;
            Name = folder.Name;
            foreach (Folder item in folder.Folders)
            {
                if (item.DefaultItemType == OlItemType.olContactItem)
                {
                    ContactFolderNode child = new ContactFolderNode(item);
                    Childs.Add(child);
                }
            }
            foreach (Object item in folder.Items)
            {
                if (item is ContactItem)
                {
                    ContactData dataItem = new ContactData(item);
                    if (dataItem.hasData())
                    {
                        this.Items.Add(dataItem);
                    }
                }
            }
        }

        public ContactFolderNode(ContactFolderNode node)
            : base(node)
        {
            _folder = node._folder;
            foreach (ContactNode item in node.Childs)
            {
                Childs.Add(new ContactFolderNode((ContactFolderNode)item));
            }
        }

        public override ContactNode Search(String key)
        {
            return base.Search(key);
        }
    }

    /// <summary>
    /// Shape of the phone book JSON reply: a count and a list of string dictionaries, each one read
    /// by ContactData.
    /// </summary>
    public class FrsipContactList
    {
        public int count;
        public List<Dictionary<string, string>> list;

        public FrsipContactList()
        {
            this.count = 0;
            this.list = new List<Dictionary<string, string>>();
        }
    }

    /// <summary>
    /// Has two URL templates. _API carries the FrsipPhoneBookLimit option and is used for
    /// per-search queries. _APIFull carries the DownloadLimit option and is used for the up-front
    /// download with an empty query.
    /// </summary>
    public class FrsipPhoneBookNode : ContactNode
    {
        public String _API;
        public String _APIFull;
        public Boolean Loaded;

        /// <summary>
        /// When DownloadPhoneBook is on, the whole folder is fetched here and Loaded becomes true.
        /// Later searches then only filter locally and do not query the server.
        /// </summary>
        public FrsipPhoneBookNode(String name, String API, String APIFull)
        {
            Name = name;
            _API = API;
            _APIFull = APIFull;
            Loaded = false;
            if (SearchContact.GetBoolOption("DownloadPhoneBook"))
            {
                LoadRemote(_APIFull, "");
            }
        }

        public FrsipPhoneBookNode(FrsipPhoneBookNode node)
            : base(node)
        {
            this._API = node._API;
            this._APIFull = node._APIFull;
            this.Loaded = node.Loaded;
        }

        /// <summary>
        /// Loaded is set before the request, so an empty or failed response is not requested again
        /// for this node. The key is URL-encoded into the {0} slot; for example, "ann lee" becomes
        /// "ann+lee". Results are appended to Items without removing duplicates.
        /// </summary>
        public void LoadRemote(String API, String key)
        {
            Loaded = true;
            String file = frSIPManager.RestfulGet(String.Format(API, System.Net.WebUtility.UrlEncode(key)), "");
            if (file != null && file != "")
            {
                FrsipContactList contacts = JsonConvert.DeserializeObject<FrsipContactList>(file);

                // A count of 0 ends the load even if list has entries.
                if (contacts == null || contacts.count == 0)
                {
                    return;
                }
                foreach (Dictionary<string, string> item in contacts.list)
                {
                    ContactData dataItem = new ContactData(item);
                    this.Items.Add(dataItem);
                }
            }
        }

        /// <summary>
        /// A copy inherits Loaded from its source. A copy of a folder that was not downloaded first
        /// queries the server with the key. For example, it requests query=ann and then keeps only
        /// the returned items whose fields contain "ann".
        /// </summary>
        public override ContactNode Search(String key)
        {
            if (!Loaded)
            {
                LoadRemote(_API, key);
            }
            return base.Search(key);
        }
    }

    public class ContactRoot : ContactNode
    {
        public ContactNode AddressList;
        public ContactNode ContactFolder;
        public ContactNode FrsipPhoneBook;

        /// <summary>
        /// Builds each branch only if its option is on. The Outlook branches read the current
        /// session's address lists and top-level folders right away.
        /// </summary>
        public ContactRoot()
            : base()
        {
            Name = "All";
            if (SearchContact.GetBoolOption("AddressList"))
            {
                AddressList = new ContactNode();
                AddressList.Name = "Address Lists";
                foreach (Microsoft.Office.Interop.Outlook.AddressList addressList in Globals.ThisAddIn.Application.Session.AddressLists)
                {
                    AddressList.Childs.Add(new AddressListNode(addressList));
                }

                Childs.Add(AddressList);
            }

            if (SearchContact.GetBoolOption("LocalContact"))
            {
                ContactFolder = new ContactNode();
                ContactFolder.Name = "Local contacts";
                foreach (Folder folder in Globals.ThisAddIn.Application.Session.Folders)
                {
                    ContactFolder.Childs.Add(new ContactFolderNode(folder));
                }
                Childs.Add(ContactFolder);
            }

            if (SearchContact.GetBoolOption("frsipPhonebook"))
            {
                string DefaultFrsipPhoneBookLimit = SearchContact.GetStringOption("FrsipPhoneBookLimit");
                string DownloadLimit = SearchContact.GetStringOption("DownloadLimit");
                // {0} is the query slot filled by String.Format in LoadRemote. The limit value is
                // appended at the end of each template, giving the search and download variants
                // below.
                string UserAPI = "/RESTful/index.php/v1/get/phonebook/contact/view/list?folder=%5B\"User\"%5D&display_mode=list&query={0}&page=1&start=0&limit=";
                string CustomerAPI = "/RESTful/index.php/v1/get/phonebook/contact/view/list?folder=%5B\"Customer\"%5D&display_mode=list&query={0}&page=1&start=0&limit=";
                string SiteAPI = "/RESTful/index.php/v1/get/phonebook/contact/view/list?folder=%5B\"Site\"%5D&display_mode=list&query={0}&page=1&start=0&limit=";
                string SiteInternalAPI = "/RESTful/index.php/v1/get/phonebook/contact/view/list?folder=%5B\"Site-Internal\"%5D&display_mode=list&query={0}&page=1&start=0&limit=";
                FrsipPhoneBook = new ContactNode();
                FrsipPhoneBook.Name = "Taldaro UC Phonebook";
                FrsipPhoneBook.Childs.Add(new FrsipPhoneBookNode("User", UserAPI + DefaultFrsipPhoneBookLimit, UserAPI + DownloadLimit));
                FrsipPhoneBook.Childs.Add(new FrsipPhoneBookNode("Customer", CustomerAPI + DefaultFrsipPhoneBookLimit, CustomerAPI + DownloadLimit));
                FrsipPhoneBook.Childs.Add(new FrsipPhoneBookNode("Site", SiteAPI + DefaultFrsipPhoneBookLimit, SiteAPI + DownloadLimit));
                FrsipPhoneBook.Childs.Add(new FrsipPhoneBookNode("Site Internal", SiteInternalAPI + DefaultFrsipPhoneBookLimit, SiteInternalAPI + DownloadLimit));

                Childs.Add(FrsipPhoneBook);
            }
        }

        /// <summary>
        /// Rebuilds only the branches whose options are on, and expects the source root to hold the
        /// same branches. Each foreach casts the children to the subclass that the first
        /// constructor created.
        /// </summary>
        public ContactRoot(ContactRoot root)
            : base(root)
        {
            if (SearchContact.GetBoolOption("AddressList"))
            {
                AddressList = new ContactNode(root.AddressList);
                foreach (AddressListNode item in root.AddressList.Childs)
                {
                    AddressList.Childs.Add(new AddressListNode(item));
                }

                Childs.Add(AddressList);
            }

            if (SearchContact.GetBoolOption("LocalContact"))
            {
                ContactFolder = new ContactNode(root.ContactFolder);
                foreach (ContactFolderNode item in root.ContactFolder.Childs)
                {
                    ContactFolder.Childs.Add(new ContactFolderNode(item));
                }
                Childs.Add(ContactFolder);
            }

            if (SearchContact.GetBoolOption("frsipPhonebook"))
            {
                FrsipPhoneBook = new ContactNode(root.FrsipPhoneBook);
                foreach (FrsipPhoneBookNode item in root.FrsipPhoneBook.Childs)
                {
                    FrsipPhoneBook.Childs.Add(new FrsipPhoneBookNode(item));
                }

                Childs.Add(FrsipPhoneBook);
            }
        }

        public override ContactNode Search(String key)
        {
            return base.Search(key);
        }

        /// <summary>
        /// Expands only the root, so the branch nodes under it start collapsed.
        /// </summary>
        public override void RenderTree(TreeNode node)
        {
            base.RenderTree(node);
            node.Expand();
        }
    }
}
