/*
 * Tests the ribbon part of the add-in: the XML for each ribbon id must name only callbacks
 * RibbonXAddin has, visibility callbacks must fit their context, and the About and Setting windows
 * show the version and the saved server.
 */
using frsip_plugin_for_2016;
using Microsoft.Office.Interop.Outlook;
using OutlookHost;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    public class RibbonTests
    {
        [Fact]
        public void EachRibbonGetsTheXmlWhoseCallbacksTheAddinHas()
        {
            // A plain Application with no host window is enough to build the XML.
            var ribbon = new RibbonXAddin(new Application());
            foreach (string id in HostForm.RibbonIds)
            {
                XElement ui = XElement.Parse(ribbon.GetCustomUI(id));
                var callbacks = ui.DescendantsAndSelf().Attributes()
                    .Where(a => new[] { "onLoad", "onAction", "getImage", "getVisible" }.Contains(a.Name.LocalName));
                // GetMethod finds only public methods, so each callback named in the XML must be
                // public on RibbonXAddin.
                Assert.All(callbacks, a => Assert.NotNull(typeof(RibbonXAddin).GetMethod(a.Value)));
                Assert.All(ui.Descendants().Where(e => e.Attribute("getImage") != null),
                    e => Assert.NotNull(ribbon.GetImage(new RibbonControl { Id = (string)e.Attribute("id") })));
            }
            // A ribbon id the add-in does not handle gets an empty string.
            Assert.Equal("", ribbon.GetCustomUI("Microsoft.Outlook.Appointment"));
        }

        [Fact]
        public void ButtonsShowOnlyWhereTheirContextFits()
        {
            var ribbon = new RibbonXAddin(new Application());
            var mail = new MailItem();
            // MakeCallBtn shows only in an inspector holding a contact, and the contact card
            // button only with a contact card as context.
            Assert.True(ribbon.Makecall_GetVisible(new RibbonControl { Context = new Inspector(new ContactItem()) }));
            Assert.False(ribbon.Makecall_GetVisible(new RibbonControl { Context = new Inspector(mail) }));
            Assert.False(ribbon.Makecall_GetVisible(new RibbonControl { Context = new Explorer() }));
            Assert.True(ribbon.ContactRecipient_GetVisible(new RibbonControl { Context = new ContactCard { Address = "EX-1" } }));
            Assert.False(ribbon.ContactRecipient_GetVisible(new RibbonControl { Context = new Explorer() }));
            Assert.True(ribbon.MyTab_GetVisible(new RibbonControl { Context = new Explorer() }));
        }
    
        [Fact]
        public void AboutShowsTheVersionAndACancelledSettingChangesNothing()
        {
            var host = Ui.NewHost();
            string about = null;
            Ui.Drive(() => Ui.Click(host, "Microsoft.Outlook.Explorer", "About"), form => { about = Ui.Find<System.Windows.Forms.Label>(form, "nameLabel").Text; form.Close(); });
            Assert.Equal("frsip_plugin_for_2016\nVersion 1.0.0.0", about);
            Ui.Drive(() => Ui.Click(host, "Microsoft.Outlook.Explorer", "Setting"), form =>
            {
                Assert.Equal(Pbx.Url, Ui.Find<System.Windows.Forms.TextBox>(form, "server").Text);
                Ui.Find<System.Windows.Forms.TextBox>(form, "server").Text = "elsewhere";
                ((Setting)form).CancelButton.PerformClick();
            });
            Assert.Equal(Pbx.Url, frSIPManager.server);
            host.Close();
        }
    }
}
