/*
 * Adds the Outlook ribbon markup and the callbacks for placing calls. Each call callback gathers
 * phone numbers from a contact, an address-book entry, selected message text or the call history
 * and passes them to Callform, which builds a modal call panel in code. Callbacks leave numbers,
 * labels and a contact name in shared fields (callNumberList, callNumberName, ThisUserName), which
 * Callform reads when building rows and clears once the panel closes. In the panel, choosing a row
 * fills the edit box. Call_Click then dials through MakeCall, records the result in a ten-entry
 * history kept in five index-aligned lists, and recolors the matching row. The panel controls live
 * in static fields that each Callform call replaces, so the handlers always act on the panel built
 * last.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Text.RegularExpressions;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using Conf = frsip_plugin_for_2016.Properties.Settings;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace frsip_plugin_for_2016
{
    /// <summary>
    /// ComVisible is needed because Office reaches the IRibbonExtensibility members and the named
    /// ribbon callbacks through COM.
    /// </summary>
    [ComVisible(true)]
    public class RibbonXAddin : Office.IRibbonExtensibility
    {
        /// <summary>
        /// Picks the layout NumBtn_Paint uses for a row and decides whether the row gets an
        /// add-to-contact button; CLICKTOCALL is the default for numbers that come with neither a
        /// contact label nor history data.
        /// </summary>
        public enum NumType
        {
            CLICKTOCALL = 0,
            CALLFROMCONTACT,
            RECENTCALL,
        }
        /// <summary>
        /// Row data kept in a button's Tag. One instance is shared by the row button, its
        /// add-contact button and, once chosen, the edit box Tag, so Call_Click can read where the
        /// dialed number came from.
        /// </summary>
        public class NumBtnInfo
        {
            public string Name;
            public string NumberName;
            public string Number;
            /// <summary>
            /// Set by the hover handlers and read by NumBtn_Paint to switch the row text to white.
            /// </summary>
            public bool Mouse_entered = false;
            public NumType Type = NumType.CLICKTOCALL;
            public int index;
            public DateTime Calldate;
        }

        /// <summary>
        /// Numbers gathered by a ribbon callback for the next panel. They are filled together with
        /// callNumberName so equal indexes belong together, and both are cleared when the panel
        /// closes.
        /// </summary>
        private List<string> callNumberList = new List<string>();
        /// <summary>
        /// Labels for callNumberList. Callform treats a panel as a contact panel only when this
        /// list has as many entries as the numbers shown, which is why it is emptied after every
        /// panel.
        /// </summary>
        private List<string> callNumberName = new List<string>();
        /// <summary>
        /// Call history, newest first, at most ten numbers. recentCallsResult, recentCallsDate,
        /// recentCallUserName and recentCallNumName hold the matching fields at the same index, and
        /// UpdateRecentCalls changes all five in step.
        /// </summary>
        private List<string> recentCalls = new List<string>();
        private Outlook.Application olApplication;
        private List<bool> recentCallsResult = new List<bool>();
        private List<DateTime> recentCallsDate = new List<DateTime>();

        /// <summary>
        /// Colored strips at the left edge of each row, named by their number, so UpdateForm can
        /// find a row after a call; the list is rebuilt for each panel.
        /// </summary>
        private static List<Label> IndicateLabels = new List<Label>();
        /// <summary>
        /// The panel controls are replaced by each Callform call, so the event handlers reach the
        /// open panel through these static fields.
        /// </summary>
        private static Form form1;
        private static TextBox textBox1;
        private static Button button1;
        private static Label CallResultLabel;

        private static int RecentCallMaxLen = 20;
        private static int ContactCallMaxLen = 40;
        private static int ClickCallMaxLen = 50;
        private List<string> recentCallUserName = new List<string>();
        private List<string> recentCallNumName = new List<string>();
        /// <summary>
        /// Contact name and number label for the call being placed. UpdateRecentCalls stores them,
        /// writing "Unknown" when empty, and Callform resets both after the panel closes.
        /// </summary>
        private string ThisUserName = "";
        private string ThisNumName = "";

        /// <summary>
        /// Shared by every NumBtn_Paint call, so repaints reuse the same three brushes.
        /// </summary>
        private static SolidBrush WhiteBrush = new SolidBrush(Color.White);
        private static SolidBrush BlackBrush = new SolidBrush(Color.Black);
        private static SolidBrush BlueBrush = new SolidBrush(Color.FromArgb(57, 147, 208));
        #region constructor

        public RibbonXAddin(Outlook.Application outlookApplication)
        {
            this.olApplication = outlookApplication;
        }

        #endregion

        #region IRibbonExtensibility Members

        /// <summary>
        /// Four ribbons, the explorer, mail read, contact card layer and contact inspector, all
        /// receive the same Explorer resource; any other ribbon gets an empty string, so this
        /// add-in adds no markup there.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            switch (ribbonID)
            {
                case "Microsoft.Outlook.Explorer":
                    return Properties.Resources.Explorer; 
                case "Microsoft.Outlook.Mail.Read":
                    return Properties.Resources.Explorer;
                case "Microsoft.Mso.IMLayerUI":
                    return Properties.Resources.Explorer;
                case "Microsoft.Outlook.Contact":
                    return Properties.Resources.Explorer;
                default:
                    return string.Empty;
            }
        }

        #endregion

        #region Ribbon Callbacks
        //Create callback methods here. For more information about adding callback methods, visit http://go.microsoft.com/fwlink/?LinkID=271226
        public void Ribbon_Load(Microsoft.Office.Core.IRibbonUI ribbonUI)
        {
            // Keeps the ribbon handle in a static field of ThisAddIn so it can be reached outside
            // this instance.
            ThisAddIn.m_Ribbon = ribbonUI;
        }
        /// <summary>
        /// Keeps the tab visible in every context.
        /// </summary>
        public bool MyTab_GetVisible(IRibbonControl control)
        {
            return true;
        }

        public void OnSettingClick(IRibbonControl control)
        {
            Setting form = new Setting();
            form.ShowDialog();
        }

        public void OnSearchAndCallClick(IRibbonControl control)
        {

            SelectNamesDialog selectNamesDialog;
            // Single-name mode plus the check for exactly one recipient means the loop below runs
            // once; any other recipient count shows nothing.
            selectNamesDialog = Globals.ThisAddIn.Application.Session.GetSelectNamesDialog();
            selectNamesDialog.SetDefaultDisplayMode(OlDefaultSelectNamesDisplayMode.olDefaultSingleName);
            selectNamesDialog.Display();
            if (selectNamesDialog.Recipients.Count == 1)
            {
                selectNamesDialog.Recipients.ResolveAll();
                foreach (Recipient recipient in selectNamesDialog.Recipients)
                {
                    ContactItem off_cont = recipient.AddressEntry.GetContact();
                    // Numbers come from three sources in turn: the linked Outlook contact, the
                    // Exchange user record and, for SMTP or LDAP entries, a MAPI property read
                    // through the PropertyAccessor. Each hit appends a label and a number
                    // together.
                    callNumberList.Clear();
                    if (off_cont != null)
                    {
                        StoreContactNumberInList(off_cont);
                    }
                    ExchangeUser ex_cont = recipient.AddressEntry.GetExchangeUser();
                    if (ex_cont != null)
                    {
                        // Empty strings count as missing, so only filled phone fields become rows.
                        if (ex_cont.BusinessTelephoneNumber != null && ex_cont.BusinessTelephoneNumber.ToString() != "")
                        {
                            callNumberName.Add("Business");
                            callNumberList.Add(ex_cont.BusinessTelephoneNumber.ToString());
                        }
                       
                        if (ex_cont.MobileTelephoneNumber != null && ex_cont.MobileTelephoneNumber.ToString() != "")
                        {
                            callNumberName.Add("Mobile");
                            callNumberList.Add(ex_cont.MobileTelephoneNumber.ToString());
                        }
                    }
                    if (recipient.AddressEntry.AddressEntryUserType == OlAddressEntryUserType.olSmtpAddressEntry ||
                        recipient.AddressEntry.AddressEntryUserType == OlAddressEntryUserType.olLdapAddressEntry)
                    {
                        // A failing property read is swallowed, so an entry without that value
                        // simply adds nothing.
                        try
                        {
                            string business = recipient.AddressEntry.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x3A08001F");
                            if (business != null)
                            {
                                callNumberName.Add("Business");
                                callNumberList.Add(business);
                            }
                        }
                        catch
                        {
                        }
                    }
                    // With no number the panel is not opened at all, unlike the contact-card path
                    // in OnContactClick, which opens an empty panel.
                    if (callNumberList.Count == 0)
                    {
                        MessageBox.Show("No number found");
                    }
                    else
                    {
                        Callform(callNumberList);
                    }
                }  
            }
        }
        public void OnMeetingManagerClick(IRibbonControl control)
        {
            VirtualMeetingMgr form = new VirtualMeetingMgr();
            form.ShowDialog();
        }

        public void OnTabCallClick(IRibbonControl control)
        {
            // Numbers are gathered only when the inspector shows a contact item. Otherwise
            // callNumberList is passed as it stands, normally empty after the previous panel,
            // which gives a blank panel with focus in the edit box.
            if (control.Context is Outlook.Inspector)
            {
                Outlook.Inspector inspector = control.Context as Outlook.Inspector;
                if (inspector.CurrentItem is Outlook.ContactItem)
                {
                    ContactItem item = inspector.CurrentItem;
                    StoreContactNumberInList(item);
                    ThisUserName = item.FullName;
                }
            }
            Callform(callNumberList);
        }
        public void OnMailClick(IRibbonControl control)
        {
            string items_body = "";

            // In a folder view the text comes from the first selected item (Selection is 1-based),
            // opened through its inspector's Word editor; in an open item the inspector's own
            // editor is used. Either way only the highlighted text is scanned.
            if (control.Context is Outlook.Explorer)
            {
                Outlook.Selection ins_selection = (control.Context as Outlook.Explorer).Selection;
                items_body = ins_selection[1].GetInspector.WordEditor.Application.Selection.Text;
            }
            else if (control.Context is Outlook.Inspector)
            {
                Outlook.Inspector inspector = control.Context as Outlook.Inspector;
                items_body = inspector.WordEditor.Application.Selection.Text;

            }
            // Four alternatives: an optional plus, then digits, spaces or hyphens ending in a
            // digit; a bracketed prefix of up to seven digits followed by digits and hyphens; a
            // plus before a bracketed prefix; and a plus inside the brackets. The first
            // alternative is tried first at each position, so "call +1 555-0100 or" yields "+1
            // 555-0100".
            var Regex_Phone = @"[+]{0,1}[0-9 -]*[0-9]|[(][0-9]{0,7}[)][0-9-]*[0-9]|[+][(][0-9]{1,7}[)][0-9 -]*[0-9]|[(][+][0-9]{1,7}[)][0-9 -]*[0-9]";
            MatchCollection results = Regex.Matches(items_body, Regex_Phone, RegexOptions.Multiline);
            List<string> list = new List<string>();
            foreach (Match r in results)
            {
                // A match from the first alternative can begin with a space, for example " 5"
                // taken from "a 5", so each value is trimmed.
                list.Add(r.Value.Trim());
                // The count is checked after adding, so at most eleven numbers reach the panel.
                if (list.Count > 10)
                {
                    break;
                }
            }
            // callNumberName is not filled here, so its count differs from a nonempty list and
            // Callform draws these as click-to-call rows with add-contact buttons.
            Callform(list);
        }

        /// <summary>
        /// Moves a number to the top of the history. Any earlier entry for the same number is first
        /// removed from all five lists; then, if ten remain, the oldest at the end is dropped, and
        /// the new entry goes in at index 0. Example: with ten entries and the number at index 4,
        /// removal leaves nine, nothing is dropped, and the list is back to ten with the number
        /// first.
        /// </summary>
        private void UpdateRecentCalls(string number, bool call_result)
        {
            int MAX_NUM = 10;
            int index = recentCalls.IndexOf(number);
            if (index != -1)
            {
                recentCallsResult.RemoveAt(index);
                recentCallNumName.RemoveAt(index);
                recentCallUserName.RemoveAt(index);
                recentCallsDate.RemoveAt(index);
                // Remove by value takes out the entry found above, because this method is the only
                // place that inserts and so each number appears at most once.
                recentCalls.Remove(number);
            }
            if (recentCalls.Count >= MAX_NUM)
            {
                recentCalls.RemoveAt(recentCalls.Count - 1);
                recentCallNumName.RemoveAt(recentCallNumName.Count - 1);
                recentCallUserName.RemoveAt(recentCallUserName.Count - 1);
                recentCallsResult.RemoveAt(recentCallsResult.Count - 1);
                recentCallsDate.RemoveAt(recentCallsDate.Count - 1);

            }
            recentCalls.Insert(0, number);
            // Empty names are stored as "Unknown" so history rows always have text to draw.
            if(ThisUserName!=null && ThisUserName!="")
            {
                recentCallUserName.Insert(0, ThisUserName);
            }else
            {
                recentCallUserName.Insert(0, "Unknown");
            }
            if(ThisNumName!=null && ThisNumName!="")
            {
                recentCallNumName.Insert(0, ThisNumName);
            }else
            {
                recentCallNumName.Insert(0, "Unknown");
            }
            recentCallsResult.Insert(0, call_result);
            recentCallsDate.Insert(0, DateTime.Now);
        }

        /// <summary>
        /// Reads each property named in ThisAddIn.phoneNumberNames by reflection and appends every
        /// non-empty value together with the short name at the same index in phoneNumberShortNames.
        /// It appends without clearing either list.
        /// </summary>
        private void StoreContactNumberInList(ContactItem contact)
        {
            for (int i = 0; i < ThisAddIn.phoneNumberNames.Length; i++)
            {
                string number = contact.GetType().InvokeMember(
                  ThisAddIn.phoneNumberNames[i],
                  System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty,
                  null,
                  contact,
                  null,
                  System.Globalization.CultureInfo.CurrentCulture).ToString();

                if (number != "")
                {
                    callNumberList.Add(number);
                    callNumberName.Add(ThisAddIn.phoneNumberShortNames[i]);
                }
            }
        }

        /// <summary>
        /// MakeCall_ErrMsg is shown whatever the outcome, green on success and red on failure.
        /// Every strip named with the dialed number gets the matching color, so a typed number with
        /// no row changes only the label.
        /// </summary>
        private void UpdateForm(string number, bool result)
        {
            CallResultLabel.Text = frSIPManager.MakeCall_ErrMsg;
            if (result)
            {
                CallResultLabel.ForeColor = Color.Green;
            }
            else
            {
                CallResultLabel.ForeColor = Color.Red;
            }
            foreach (Label label in IndicateLabels)
            {
                if (label.Name == number)
                {
                    if (result)
                    {
                        label.BackColor = Color.FromArgb(57, 147, 208);
                    }
                    else
                    {
                        label.BackColor = Color.Red;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first line of the edit box is dialed. The call is placed first, then the row
        /// origin is read, the call is recorded in history, and finally the panel is updated.
        /// </summary>
        private void Call_Click(object sender, EventArgs e)
        {
            if (textBox1.Lines.Length > 0)
            {
                bool call_result = frSIPManager.MakeCall(textBox1.Lines[0]);
                if (textBox1.Tag != null)
                {
                    // Tag is null when the panel opened without numbers and no button was clicked.
                    // ThisNumName then stays empty and is recorded as "Unknown". A recent call keeps
                    // the name it was stored with.
                    if (((NumBtnInfo)textBox1.Tag).Type == NumType.RECENTCALL)
                    {
                        ThisUserName = ((NumBtnInfo)textBox1.Tag).Name;
                    }
                    // If the number was changed in the edit box after a row was chosen, the row's
                    // label is kept with "(edited)" appended, e.g. "Mobile(edited)".
                    if (((NumBtnInfo)textBox1.Tag).Number != textBox1.Lines[0])
                    {
                        ThisNumName = ((NumBtnInfo)textBox1.Tag).NumberName + "(edited)";
                    }else
                    {
                        ThisNumName = ((NumBtnInfo)textBox1.Tag).NumberName;
                    }
                }
                // Must run after ThisUserName and ThisNumName are set, because UpdateRecentCalls
                // copies them into the history.
                UpdateRecentCalls(textBox1.Lines[0], call_result);
                UpdateForm(textBox1.Lines[0], call_result);
            }
        }

        /// <summary>
        /// Row buttons carry no text. Their Name holds the number, which is copied into the edit
        /// box with the caret at the end, and the Tag tells Call_Click where the number came from.
        /// Setting Text also runs the filter in TextBox1_TextChanged.
        /// </summary>
        private void Update_Text(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            textBox1.Text = btn.Name;
            textBox1.SelectionStart = btn.Name.Length;
            textBox1.Tag = btn.Tag;
        }

        private void Btn_Hover(object sender, EventArgs e)
        {
            // Refresh forces NumBtn_Paint to redraw the row text in white while the pointer is
            // over it; Btn_Mouse_Leave clears the flag and repaints the row in its normal colors.
            Button btn = (Button)sender;
            ((NumBtnInfo)btn.Tag).Mouse_entered = true;
            btn.BackColor = Color.FromArgb(240, 252, 253);
            btn.ForeColor = Color.FromArgb(253, 254, 254);
            btn.Refresh();
        }

        private void Btn_Mouse_Leave(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            ((NumBtnInfo)btn.Tag).Mouse_entered = false;
            btn.BackColor = Color.FromArgb(253, 254, 254);
            btn.Refresh();
        }

    
        /// <summary>
        /// Swaps the call button image while the pointer is over it.
        /// </summary>
        private void Btn_Call_Hover(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            btn.Image = Properties.Resources.Outlook_Plugin_Phone_Icon_small_hover;
        }

        private void Btn_Call_Mouse_Leave(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            btn.Image = Properties.Resources.Outlook_Plugin_Phone_Icon_small;
        }

        private void Enter_Down(object sender, KeyEventArgs e)
        {
            // Return in the edit box acts as a click on the call button.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Control)
            {
                button1.PerformClick();
            }
        }

        /// <summary>
        /// Builds and shows the modal call panel for a list of numbers, then clears the per-call
        /// state. The kind of rows comes from shared state: the recentCalls instance itself means
        /// history rows, a callNumberName list of equal count means labelled contact rows, and
        /// anything else gives click-to-call rows.
        /// </summary>
        public void Callform(List<string> numbers)
        {
            bool editbox_focus = false;
            bool btn_focus = true;
            bool recentCall = false;
            // Focus goes to the edit box when there is nothing to pick. Otherwise it goes to the
            // call button with the first number preloaded, so Return dials it at once.
            if (numbers.Count == 0)
            {
                editbox_focus = true;
                btn_focus = false;
            }
            else
            {
                editbox_focus = false;
                btn_focus = true;
            }

            // List.Equals compares references, so only the recentCalls instance passed by
            // OnRecentCallClick counts as history; a copy with the same numbers would not. History
            // panels focus the edit box and preload nothing.
            if (numbers.Equals(recentCalls))
            {
                recentCall = true;
                editbox_focus = true;
                btn_focus = false;
            }
            form1 = new Form();

            textBox1 = new TextBox();
            button1 = new Button();
            CallResultLabel = new Label();
            CallResultLabel.Location = new Point(5, 15);
            CallResultLabel.Font = new Font("Verdana", 6, FontStyle.Regular, GraphicsUnit.Point, 0);
            CallResultLabel.Size = new Size(400, 15);
            form1.Controls.Add(CallResultLabel);

            textBox1.BackColor = Color.FromArgb(253, 254, 254);
            textBox1.BorderStyle = BorderStyle.None;
            textBox1.Cursor = Cursors.IBeam;
            textBox1.Font = new Font("Verdana", 18f, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBox1.Location = new Point(0, 35);
            textBox1.Name = "textBox1";
            textBox1.MinimumSize = new Size(360, 31);
            textBox1.Multiline = false;
            textBox1.TextAlign = HorizontalAlignment.Center;
            textBox1.KeyDown += new KeyEventHandler(Enter_Down);
            textBox1.TextChanged += new EventHandler(TextBox1_TextChanged);
            textBox1.TabIndex = 0;
            form1.Controls.Add(textBox1);

            // The call button starts at x 358, two pixels over the 360-wide edit box, and ends at
            // 448, the same right edge as the number rows.
            button1.Location = new Point(358, 35);
            button1.Name = "button1";
            button1.Size = new Size(90, 31);
            button1.Click += new EventHandler(Call_Click);
            button1.TabIndex = 1;
            button1.Image = Properties.Resources.Outlook_Plugin_Phone_Icon_small;
            button1.FlatStyle = FlatStyle.Flat;
            button1.FlatAppearance.BorderColor = Color.White;
            button1.FlatAppearance.BorderSize = 0;
            button1.UseVisualStyleBackColor = false;
            button1.MouseEnter += new EventHandler(Btn_Call_Hover);
            button1.MouseLeave += new EventHandler(Btn_Call_Mouse_Leave);
            button1.Margin = new Padding(0, 0, 0, 0);
            form1.Controls.Add(button1);
            // The headers line up with NumBtn_Paint: rows start at x 10 and draw name and number
            // at offsets 15 and 190, giving 25 and 200.
            if (recentCall && recentCalls.Count > 0)
            {
                Label label2 = new Label();
                label2.Text = "CONTACT";
                label2.Location = new Point(25, 74);
                label2.AutoSize = true;
                label2.Font = new System.Drawing.Font("Verdana", 6F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
                label2.ForeColor = System.Drawing.Color.FromArgb(57, 147, 208);
                Label label3 = new Label();
                label3.Text = "PHONE NUMBER";
                label3.Location = new Point(200, 74);
                label3.AutoSize = true;
                label3.Font = new System.Drawing.Font("Verdana", 6F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
                label3.ForeColor = System.Drawing.Color.FromArgb(57, 147, 208);
                form1.Controls.Add(label2);
                form1.Controls.Add(label3);
            }
            int i = 0;
            bool is_contact_call = false;
            // Equal counts mark a contact panel. With an empty numbers list both counts are zero,
            // but then no rows are built.
            if (callNumberName.Count == numbers.Count)
            {
                is_contact_call = true;
            }
            IndicateLabels.Clear();
            Button btn = null;
            foreach (string number in numbers)
            {

                Label indicateLabel = new Label();
                // Rows are 45 high on a 50-pixel pitch starting at y 91, so the third row (i = 2)
                // sits at y 191; the 10-wide strip at x 0 sits left of the 438-wide button at x
                // 10.
                indicateLabel.Location = new Point(0, 91 + 50 * i);
                indicateLabel.Size = new Size(10, 45);
                indicateLabel.Name = number;
                indicateLabel.BackColor = Color.White;
                // History rows start with the stored outcome color; other rows stay white until
                // UpdateForm colors them.
                if (recentCall)
                {
                    if (recentCallsResult[i])
                    {
                        indicateLabel.BackColor = Color.FromArgb(57, 147, 208); //green/blue
                    }
                    else
                    {
                        indicateLabel.BackColor = Color.Red;
                    }
                }
                btn = new Button();
                btn.FlatStyle = FlatStyle.Flat;
                btn.BackColor = Color.FromArgb(253, 254, 254);
                btn.FlatAppearance.BorderSize = 0;
                btn.Location = new Point(10, 91 + 50 * i);
                btn.Name = number;
                btn.Size = new Size(438, 45);
                btn.Margin = new Padding(0);
                btn.Font = new Font("Verdana", 8f, FontStyle.Bold, GraphicsUnit.Point, 134);
                btn.Tag = new NumBtnInfo()
                {
                    Number = number,
                    index = i,
                    Type = NumType.CLICKTOCALL 
                };                
                // Contact rows take their label from callNumberName[i], and history rows read the
                // history lists at i; both rely on those lists being index-aligned with numbers.
                if (is_contact_call)
                {
                    ((NumBtnInfo)btn.Tag).NumberName = callNumberName[i];
                    ((NumBtnInfo)btn.Tag).Type = NumType.CALLFROMCONTACT;
                }
                else if (recentCall)
                {
                    ((NumBtnInfo)btn.Tag).Type = NumType.RECENTCALL;
                    ((NumBtnInfo)btn.Tag).Name = recentCallUserName[i];
                    ((NumBtnInfo)btn.Tag).NumberName = recentCallNumName[i];
                    ((NumBtnInfo)btn.Tag).Calldate = recentCallsDate[i];
                    
                }
                Button addtocontactbtn = null;
                // Only click-to-call rows get an add-contact button. The row button shrinks from
                // 438 to 393 and the 45-wide button at x 403 fills the rest, so the row still ends
                // at 448.
                if(((NumBtnInfo)btn.Tag).Type == NumType.CLICKTOCALL)
                {
                    addtocontactbtn = new Button()
                    {
                        FlatStyle = FlatStyle.Flat,
                        Location = new Point(403, 91 + 50 * i),
                        Size = new Size(45, 45),
                        Image = new Bitmap(Properties.Resources.Outlook_Plugin_Icons_Add_Contact, 45, 45),
                        Margin = new Padding(0),
                        BackColor = Color.White,
                    };
                    addtocontactbtn.FlatAppearance.BorderSize = 0;
                    // Shares the row's NumBtnInfo so Addtocontactbtn_Click knows which number to
                    // save.
                    addtocontactbtn.Tag = btn.Tag;
                    addtocontactbtn.UseVisualStyleBackColor = true;
                    addtocontactbtn.Click += new EventHandler(Addtocontactbtn_Click);
                    btn.Size = new Size(393, 45);

                }

                btn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                btn.Click += new EventHandler(Update_Text);
                btn.MouseEnter += new EventHandler(Btn_Hover);
                btn.MouseLeave += new EventHandler(Btn_Mouse_Leave);
                btn.Paint += new PaintEventHandler(this.NumBtn_Paint);
                form1.Controls.Add(btn);
                // Preloads the first row as if it had been clicked, Tag included, so Call_Click
                // labels the call correctly.
                if (btn_focus && i == 0)
                {
                    textBox1.Text = number;
                    textBox1.Tag = btn.Tag;
                }
                form1.Controls.Add(indicateLabel);
                IndicateLabels.Add(indicateLabel);
                if (addtocontactbtn != null)
                {
                    form1.Controls.Add(addtocontactbtn);
                }
                i += 1;
            }
            // Only the lowest control gets the extra bottom margin: the last row button, or the
            // edit box when there are no rows.
            if(btn == null)
            {
                textBox1.Margin = new Padding(0, 0, 0, 20);
            }
            else
            {
                btn.Margin = new Padding(0, 0, 0, 20);
            }
            // The title is "Recent Calls" for history, the contact name when one was set, and
            // "Call Panel" otherwise.
            if (recentCall)
            {
                form1.Text = "Recent Calls";
            }
            else
            {
                if(ThisUserName!=null && ThisUserName!="")
                {
                    form1.Text ="Call to (" + ThisUserName + ")";
                }
                else
                {
                    form1.Text = "Call Panel";
                }
            }
            form1.Icon = Properties.Resources.Outlook_Plugin_Logo_32;
            form1.ShowIcon = true;
            form1.BackColor = Color.FromArgb(240, 248, 253);
            form1.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            form1.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            // With AutoSize and GrowAndShrink the form fits its controls, so the ClientSize below
            // is only a starting size.
            form1.AutoSize = true;
            form1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            form1.ClientSize = new System.Drawing.Size(400, 400+18);
            form1.StartPosition = FormStartPosition.CenterScreen;
            form1.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
            form1.FormBorderStyle = FormBorderStyle.FixedSingle;
            form1.MaximizeBox = false;
            form1.MinimizeBox = false;

            // Focus is set from Activated because controls can't take focus before the form is
            // shown; the handler also reapplies focus each time the panel is reactivated.
            if (editbox_focus)
            {
                form1.Activated += new EventHandler((a, e) => { textBox1.Focus(); });
            }
            else
            {
                form1.Activated += new EventHandler((a, e) => { button1.Focus(); });
            }
            // Blocks until the panel closes; every call placed from the panel runs inside it
            // through Call_Click.
            form1.ShowDialog();

            // Clearing here matters: a leftover callNumberName would make the next list of the
            // same length look like a contact list, and a leftover name would title the next
            // panel.
            callNumberList.Clear();
            callNumberName.Clear();
            ThisUserName = "";
            ThisNumName = "";
            // Tag is set only by Addtocontactbtn_Click. The new contact window opens after the
            // panel has closed, with that number as the business phone.
            if (form1.Tag != null)
            {
                ContactItem newContact = (ContactItem)Globals.ThisAddIn.Application.CreateItem(OlItemType.olContactItem);
                newContact.BusinessTelephoneNumber = (string)form1.Tag;
                newContact.Display();
            }
            // Disposing the form also disposes its controls; the static fields keep pointing at
            // them until the next Callform call.
            form1.Dispose();
        }

        /// <summary>
        /// Stores the row's number on the panel and closes it; Callform creates the contact once
        /// ShowDialog returns.
        /// </summary>
        private void Addtocontactbtn_Click(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            ((Form)btn.Parent).Tag = ((NumBtnInfo)btn.Tag).Number;
            ((Form)btn.Parent).Close();
        }

        /// <summary>
        /// Rows carry no Text, so all their lines are drawn here: a label above the number at
        /// offsets (15, 10) and (15, 25), with history rows adding a second column at x 190.
        /// Hovered rows draw both lines white; otherwise the number is black and the label blue.
        /// </summary>
        private void NumBtn_Paint(object sender, PaintEventArgs e)
        {
            var info = (NumBtnInfo)((Button)sender).Tag;
            Button btn = (Button)sender;
            if (info == null)
            {
                return;
            }
            SolidBrush text_br, text_br1;
            if (info.Mouse_entered)
            {
                text_br = WhiteBrush;
                text_br1 = WhiteBrush;
            }
            else
            {
                text_br = BlackBrush;
                text_br1 = BlueBrush;
            }
            switch (info.Type)
            {
                case NumType.CALLFROMCONTACT:
                    e.Graphics.DrawString(info.NumberName, btn.Font, text_br1, 15.0F, 10.0F);
                    e.Graphics.DrawString(info.Number, btn.Font, text_br, 15.0F, 25.0F);
                    break;
                // Click-to-call rows have no label, so a fixed prompt takes its place.
                case NumType.CLICKTOCALL:
                    e.Graphics.DrawString("Click To Choose", btn.Font, text_br1, 15.0F, 10.0F);
                    e.Graphics.DrawString(info.Number, btn.Font, text_br, 15.0F, 25.0F);
                    break;
                case NumType.RECENTCALL:
                    e.Graphics.DrawString(info.Name, btn.Font, text_br1, 15.0F, 10.0F);
                    e.Graphics.DrawString(info.NumberName, btn.Font, text_br1, 190.0F, 10.0F);
                    e.Graphics.DrawString(info.Number, btn.Font, text_br, 190.0F, 25.0F);
                    break;
                default:
                    e.Graphics.DrawString(info.Number, btn.Font, text_br, 15.0F, 10.0F);
                    break;
            }
        }
        /// <summary>
        /// Keeps only number characters, spaces, plus and minus, and moves the caret back once for
        /// each removed character at or before it. Example: "12a3" with the caret at 3 becomes
        /// "123" with the caret at 2, still right after "2". Setting Text raises this handler
        /// again, but the second pass removes nothing, so it stops.
        /// </summary>
        private void TextBox1_TextChanged(object sender, EventArgs e)
        {
            //formatting input text in number format
            TextBox textBox1 = (TextBox)sender;
            int cursor = textBox1.SelectionStart;
            StringBuilder filteredText = new StringBuilder();
            int tb_length = 0;
            foreach (char c in textBox1.Text)
            {
                //allow numbers spaces, plus, minus  
                if (char.IsNumber(c) || c == ' ' || c == '+' || c == '-')
                {
                    filteredText.Append(c);
                }
                else
                {
                    if (tb_length <= cursor)
                    {
                        cursor--;
                    }
                }
                tb_length++;
            }
            textBox1.Text = filteredText.ToString();
            // With the caret at 0 and a rejected first character, cursor drops to -1, so the caret
            // is left alone.
            if (cursor >= 0)
            {
                textBox1.SelectionStart = cursor;
            }
            textBox1.SelectionLength = 0;
        }
        /// <summary>
        /// Shows the call button only in an inspector that holds a contact item.
        /// </summary>
        public bool Makecall_GetVisible(IRibbonControl control)
        {
            return control.Context is Outlook.Inspector && (control.Context as Outlook.Inspector).CurrentItem is Outlook.ContactItem;
        }

        /// <summary>
        /// Shows the contact-card entry only for cards whose address type is Outlook.
        /// </summary>
        public bool ContactRecipient_GetVisible(IRibbonControl control)
        {
            return  control.Context is IMsoContactCard && (control.Context as IMsoContactCard).AddressType == MsoContactCardAddressType.msoContactCardAddressTypeOutlook;
        }

        /// <summary>
        /// Passes the history list itself, which Callform recognizes by reference and draws as
        /// history rows.
        /// </summary>
        public void OnRecentCallClick(IRibbonControl control)
        {
            Callform(recentCalls); 
        }

        public void OnContactClick(IRibbonControl control)
        {
            // From a selection only the first item is used, and a first item that isn't a contact
            // opens nothing. A contact card instead looks up its Address as an entry ID and opens
            // the panel even when no contact is found, then empty with focus in the edit box.
            callNumberList.Clear();
            if (control.Context is Outlook.Selection)
            {

                System.Collections.IEnumerator items = (control.Context as Outlook.Selection).GetEnumerator();
                items.MoveNext();
                if (items.Current is Outlook.ContactItem)
                {
                    ContactItem item = items.Current as Outlook.ContactItem;
                    StoreContactNumberInList(item);
                    ThisUserName = item.FullName;
                    Callform(callNumberList);
                }
            }
            else if (control.Context is IMsoContactCard)
            {
                IMsoContactCard imsocontactcard = control.Context as IMsoContactCard;
                if (imsocontactcard.AddressType == MsoContactCardAddressType.msoContactCardAddressTypeOutlook)
                {
                    ContactItem item = Globals.ThisAddIn.Application.Session.GetAddressEntryFromID(imsocontactcard.Address).GetContact();
                    if(item!=null)
                    {
                        StoreContactNumberInList(item);
                        ThisUserName = item.FullName;
                    }
                }
                Callform(callNumberList);
            }

        }
        /// <summary>
        /// Prefills the meeting form with the selected slot of a calendar view; any other view
        /// gives now to two hours later, e.g. 10:00 to 12:00.
        /// </summary>
        public void Create_Meeting(object sender)
        {
            Outlook._Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
            dynamic currentFolder = explorer.CurrentFolder;
            Outlook.View view = explorer.CurrentView as Outlook.View;
            CreateMeeting form = new CreateMeeting();
            if (view.ViewType == Outlook.OlViewType.olCalendarView)
            {
                var calendarView = view as Outlook.CalendarView;
                DateTime startTime = calendarView.SelectedStartTime;
                DateTime endTime = calendarView.SelectedEndTime;
                form.starttime = startTime;
                form.stoptime = endTime;
            }
            else
            {
                form.starttime = DateTime.Now;
                form.stoptime = DateTime.Now.AddHours(2);
            }
            form.opType = CreateMeeting.OpType.CREATE;
            form.ShowDialog();
            return;
        }
        public void OnAboutClick(object sender)
        {
            About form = new About();
            form.ShowDialog();
        }

        /// <summary>
        /// Maps ribbon control IDs to icons; unknown IDs get null.
        /// </summary>
        public Bitmap GetImage(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "RecentCallBtn":
                    return Properties.Resources.Outlook_Plugin_Icons_Recent_Calls;
                case "MakeCallBtn":
                    return Properties.Resources.Outlook_Plugin_Icons_Call_This_Contact;
                case "Setting":
                    return Properties.Resources.Outlook_Plugin_Icons_Login; 
                case "About":
                    return Properties.Resources.Outlook_Plugin_Icons_About; 
                case "MyContextMenuContactItem":
                    return Properties.Resources.Outlook_Plugin_Icons_Call_This_Contact;
                case "CreateMeeting":
                    return Properties.Resources.Outlook_Plugin_Icons_VirtualMeeting;
                case "Meetingmanager":
                    return Properties.Resources.Outlook_Plugin_Icons_VirtualMeeting_Manager;
                case "SearchAndCallBtn":
                    return Properties.Resources.Outlook_Plugin_Icons_Search_and_Call;
                default:
                    return null;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns the whole text of the first embedded resource whose name matches ignoring case,
        /// or null when none matches.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }

        #endregion
    }
}
