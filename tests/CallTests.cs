using frsip_plugin_for_2016;
using Microsoft.Office.Interop.Outlook;
using System.Drawing;
using System.Linq;
using Xunit;

namespace Tests
{
    public class CallTests
    {
        [Theory]
        [InlineData("Microsoft.Outlook.Explorer")]
        [InlineData("Microsoft.Outlook.Mail.Read")]
        public void ClickToCallDialsTheNumbersInTheSelectedText(string ribbonId)
        {
            var host = Ui.NewHost();
            Pbx.Login();
            host.items.SelectedIndex = 0;
            host.body.Select(0, host.body.Text.IndexOf("Thanks"));
            string[] rows = null;
            Ui.Drive(() => Ui.Click(host, ribbonId, "ClickToCallBtn"), panel =>
            {
                rows = Ui.Rows(panel).Select(b => b.Name).ToArray();
                Assert.Equal("+1 555 0123", Ui.Find<System.Windows.Forms.TextBox>(panel, "textBox1").Text);
                Ui.Find<System.Windows.Forms.Button>(panel, "button1").PerformClick();
                Assert.Equal("Call Initiated", Ui.Result(panel).Text);
                Assert.Equal(Color.Green, Ui.Result(panel).ForeColor);
                panel.Close();
            });
            Assert.Equal(new[] { "+1 555 0123", "020", "7946 0000" }, rows);
            Assert.Equal("CALL to=+1 555 0123", Pbx.LastCall());
            host.Close();
        }
    }
}
