/*
 * Shows a fixed-size login dialog whose three boxes start from frSIPManager's current server,
 * username and password. The OK handler copies the boxes back, trimming the server and username
 * but not the password, empties the token, and saves the values to Properties.Settings.Default.
 * The button's DialogResult then closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace frsip_plugin_for_2016
{
    /// <summary>
    /// The PBX login. OK applies the values to frSIPManager, drops its token so the next request
    /// logs in with them, and keeps them for the next start; Cancel changes nothing.
    /// </summary>
    public class Setting : Form
    {
        public TextBox server = new TextBox();
        public TextBox username = new TextBox();
        public TextBox password = new TextBox { UseSystemPasswordChar = true };

        public Setting()
        {
            Text = "Setting";
            Icon = Properties.Resources.Outlook_Plugin_Logo_32;
            ClientSize = new Size(330, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            server.Text = frSIPManager.server;
            username.Text = frSIPManager.username;
            password.Text = frSIPManager.password;
            // Rows stand 30 pixels apart, and each label sits 3 pixels below its box's top so that
            // the texts line up.
            AddField("Server", server, 15);
            AddField("Username", username, 45);
            AddField("Password", password, 75);
            Button ok = new Button { Text = "OK", Location = new Point(150, 110), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", Location = new Point(235, 110), DialogResult = DialogResult.Cancel };
            ok.Click += Ok_Click;
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void AddField(string label, TextBox box, int y)
        {
            Controls.Add(new Label { Text = label, Location = new Point(10, y + 3), Size = new Size(80, 20) });
            // The boxes are named "server", "username" and "password".
            box.Name = label.ToLower();
            box.Location = new Point(95, y);
            box.Size = new Size(220, 20);
            Controls.Add(box);
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            frSIPManager.server = server.Text.Trim();
            frSIPManager.username = username.Text.Trim();
            // The password is not trimmed, so leading or trailing spaces stay part of it.
            frSIPManager.password = password.Text;
            frSIPManager.token = "";
            Properties.Settings.Default.Server = frSIPManager.server;
            Properties.Settings.Default.Username = frSIPManager.username;
            Properties.Settings.Default.Password = frSIPManager.password;
            // Save persists the user-scoped values, which ThisAddIn_Startup reads back into
            // frSIPManager on the next start.
            Properties.Settings.Default.Save();
        }
    }
}
