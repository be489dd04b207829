using System;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace frsip_plugin_for_2016
{
    /// <summary>
    /// The add-in as the host loads it: the host hands in its Application, runs the startup and
    /// asks for the ribbon object.
    /// </summary>
    public partial class ThisAddIn
    {
        public static Office.IRibbonUI m_Ribbon;
        // ContactItem phone properties, and the short label shown beside each, in the same order.
        public static string[] phoneNumberNames = { "BusinessTelephoneNumber", "Business2TelephoneNumber", "HomeTelephoneNumber", "MobileTelephoneNumber", "OtherTelephoneNumber" };
        public static string[] phoneNumberShortNames = { "Business", "Business 2", "Home", "Mobile", "Other" };
        public static string[] emails = { "Email1Address", "Email2Address", "Email3Address" };

        public Outlook.Application Application { get; private set; }

        public ThisAddIn(Outlook.Application application)
        {
            Application = application;
        }

        /// <summary>Loads the kept login settings back into frSIPManager.</summary>
        public void ThisAddIn_Startup(object sender, EventArgs e)
        {
            frSIPManager.server = Properties.Settings.Default.Server;
            frSIPManager.username = Properties.Settings.Default.Username;
            frSIPManager.password = Properties.Settings.Default.Password;
        }

        public Office.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return new RibbonXAddin(Application);
        }
    }

    public sealed partial class Globals
    {
        public static ThisAddIn ThisAddIn;
    }
}
