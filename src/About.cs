/*
 * Shows a fixed-size dialog, centered on screen, with the name and version of the running assembly
 * as read through reflection; Enter presses OK.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace frsip_plugin_for_2016
{
    /// <summary>The add-in's name and version.</summary>
    public class About : Form
    {
        public About()
        {
            AssemblyName name = Assembly.GetExecutingAssembly().GetName();
            Text = "About";
            Icon = Properties.Resources.Outlook_Plugin_Logo_32;
            ClientSize = new Size(300, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Label label = new Label
            {
                Name = "nameLabel",
                Text = name.Name + "\nVersion " + name.Version,
                Location = new Point(20, 20),
                Size = new Size(260, 40),
            };
            // DialogResult on the button closes the form with OK when it is shown by ShowDialog,
            // so no Click handler is needed.
            Button ok = new Button { Text = "OK", Location = new Point(110, 70), DialogResult = DialogResult.OK };
            Controls.Add(label);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
