/*
 * Reads resources embedded in the assembly, whose names are the Properties namespace plus the file
 * name, and turns them into the ribbon XML text, the window icon or bitmaps. Every property read
 * opens the stream again and builds a new object, so each caller gets its own Icon or Bitmap.
 */
using System.Drawing;
using System.IO;

namespace frsip_plugin_for_2016.Properties
{
    /// <summary>The ribbon XML and images embedded beside this file in the assembly.</summary>
    internal class Resources
    {
        private static Stream Open(string name)
        {
            // GetManifestResourceStream returns null when no resource has exactly this name, and
            // the reader, Icon or Bitmap built from that null stream then throws.
            return typeof(Resources).Assembly.GetManifestResourceStream("frsip_plugin_for_2016.Properties." + name);
        }

        /// <summary>
        /// Appends ".png", so the image properties pass the bare resource name.
        /// </summary>
        private static Bitmap Image(string name)
        {
            return new Bitmap(Open(name + ".png"));
        }

        internal static string Explorer
        {
            // Disposing the reader also closes the resource stream once the XML text has been
            // read.
            get { using (var reader = new StreamReader(Open("Explorer.xml"))) return reader.ReadToEnd(); }
        }

        internal static Icon Outlook_Plugin_Logo_32 { get { return new Icon(Open("Outlook_Plugin_Logo_32.ico")); } }
        internal static Bitmap Outlook_Plugin_Icons_About { get { return Image("Outlook_Plugin_Icons_About"); } }
        internal static Bitmap Outlook_Plugin_Icons_Add_Contact { get { return Image("Outlook_Plugin_Icons_Add_Contact"); } }
        internal static Bitmap Outlook_Plugin_Icons_Call_This_Contact { get { return Image("Outlook_Plugin_Icons_Call_This_Contact"); } }
        internal static Bitmap Outlook_Plugin_Icons_Login { get { return Image("Outlook_Plugin_Icons_Login"); } }
        internal static Bitmap Outlook_Plugin_Icons_Recent_Calls { get { return Image("Outlook_Plugin_Icons_Recent_Calls"); } }
        internal static Bitmap Outlook_Plugin_Icons_Search_and_Call { get { return Image("Outlook_Plugin_Icons_Search_and_Call"); } }
        internal static Bitmap Outlook_Plugin_Icons_VirtualMeeting { get { return Image("Outlook_Plugin_Icons_VirtualMeeting"); } }
        internal static Bitmap Outlook_Plugin_Icons_VirtualMeeting_Manager { get { return Image("Outlook_Plugin_Icons_VirtualMeeting_Manager"); } }
        internal static Bitmap Outlook_Plugin_Phone_Icon_small { get { return Image("Outlook_Plugin_Phone_Icon_small"); } }
        internal static Bitmap Outlook_Plugin_Phone_Icon_small_hover { get { return Image("Outlook_Plugin_Phone_Icon_small_hover"); } }
    }
}
