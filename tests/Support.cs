/*
 * Shared harness for the UI tests. Pbx starts one Python server process on first use, records
 * every line the server prints after its first into Calls, and points the plugin's static login at
 * it. Ui opens the host form, finds controls and drives modal dialogs. Drive polls open forms with
 * a timer and hands each new modal form to the next step, running steps through Later so that an
 * exception closes the form and is rethrown from Drive once the trigger returns. Calls, the
 * failure field and the plugin's statics are shared state, so the assembly turns off parallel test
 * runs.
 */
using frsip_plugin_for_2016;
using OutlookHost;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The server stand-in, started once for all tests, with the calls it has logged.</summary>
    public static class Pbx
    {
        /// <summary>
        /// Static fields initialise in textual order, and Start reads Root and Calls, so Url must
        /// stay last.
        /// </summary>
        public static readonly string Root = FindRoot();
        public static readonly List<string> Calls = new List<string>();
        public static readonly string Url = Start();

        static string FindRoot()
        {
            string dir = Path.GetDirectoryName(typeof(Pbx).Assembly.Location);
            while (!File.Exists(Path.Combine(dir, "README.md"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        static string Start()
        {
            var server = Process.Start(new ProcessStartInfo("python3", "stubs/pbx_server.py 0 stubs/pbx.json")
            {
                WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true,
            });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
            // The server's first output line ends in its URL, taken as the last space-separated
            // word.
            string url = server.StandardOutput.ReadLine().Split(' ').Last();
            new System.Threading.Thread(() =>
            {
                // A background thread appends each later output line under the lock, so it does
                // not keep the test process alive.
                for (string line; (line = server.StandardOutput.ReadLine()) != null;) lock (Calls) Calls.Add(line);
            }) { IsBackground = true }.Start();
            return url;
        }

        /// <summary>Sets the login that the Setting dialog would, after the host's startup.</summary>
        public static void Login(string password = "secret")
        {
            frSIPManager.server = Url;
            frSIPManager.username = "1001";
            frSIPManager.password = password;
            frSIPManager.token = "";
        }

        public static string LastCall()
        {
            // Polls up to 100 times at 20 ms, about two seconds, and returns the most recent line
            // logged so far, or null.
            for (int i = 0; i < 100; i++)
            {
                lock (Calls) if (Calls.Count > 0) return Calls.Last();
                System.Threading.Thread.Sleep(20);
            }
            return null;
        }
    }

    /// <summary>Drives the modal dialogs that a trigger opens, one step for each in turn.</summary>
    public static class Ui
    {
        /// <summary>The host on the sample mailbox, logged in to the server stand-in.</summary>
        public static HostForm NewHost()
        {
            // Login comes after Show, so it is applied once the host's startup has run.
            var host = new HostForm(Path.Combine(Pbx.Root, "stubs/Host/mailbox.json"));
            host.Show();
            Pbx.Login();
            return host;
        }

        public static void Click(HostForm host, string ribbonId, string id)
        {
            host.ribbons.SelectedTab = host.ribbons.TabPages[ribbonId];
            // Find searches the selected tab recursively, and Single throws unless exactly one
            // control has that name.
            Find<Button>(host.ribbons.SelectedTab, id).PerformClick();
        }

        public static Button Button(Control parent, string text)
        {
            return All(parent).OfType<Button>().Single(b => b.Text == text);
        }

        static IEnumerable<Control> All(Control parent)
        {
            // Depth-first, each control before its children.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static void Drive(Action trigger, params Action<Form>[] steps)
        {
            // Forms already open before the trigger are never handed to a step.
            var done = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            int next = 0;
            var watch = Stopwatch.StartNew();
            // A WinForms timer ticks on the UI thread, so it keeps firing inside each nested
            // ShowDialog loop.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Takes the newest visible modal form not yet driven; a step that opens another
                // dialog gets it passed to the following step.
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal && !done.Contains(f));
                if (form != null && next < steps.Length)
                {
                    done.Add(form);
                    Action<Form> step = steps[next++];
                    Later(form, () => step(form));
                }
                else if (watch.Elapsed.TotalSeconds > 20)
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) open.Close();
                }
            };
            timer.Start();
            failure = null;
            try { trigger(); }
            finally { timer.Dispose(); }
            // Rethrows the first step failure with its original stack, then checks that every step
            // ran.
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
            Assert.Equal(steps.Length, next);
        }

        static Exception failure;

        /// <summary>Runs a step from the form's message loop; a failure closes the form and fails the test.</summary>
        public static void Later(Form form, Action step)
        {
            // BeginInvoke lets the tick handler return before the step runs, so a step may itself
            // block in ShowDialog.
            form.BeginInvoke(new Action(() =>
            {
                try { step(); }
                catch (Exception e) { failure = failure ?? e; form.Close(); }
            }));
        }

        /// <summary>The text of a message box.</summary>
        public static string Message(Form box)
        {
            // Reads a non-public instance field by reflection; GetValue throws if the form's type
            // has no such field.
            return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
        }

        public static List<Button> Rows(Form panel)
        {
            // Number rows are buttons tagged with NumBtnInfo that have a non-empty Name.
            return panel.Controls.OfType<Button>().Where(b => b.Tag is RibbonXAddin.NumBtnInfo && b.Name != "").ToList();
        }

        public static Label Result(Form panel)
        {
            // Relies on the result label being the panel's first control.
            return (Label)panel.Controls[0];
        }

        /// <summary>Presses Call in the call panel, then closes it.</summary>
        public static void Call(Form panel)
        {
            Find<Button>(panel, "button1").PerformClick();
            panel.Close();
        }
    }
}
