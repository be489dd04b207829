/*
 * Creates one VirtualMeetingMgr in the constructor and keeps it in a private field.
 */
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;

namespace frsip_plugin_for_2016
{
    class VirtualMeetingMgrOp
    {
        VirtualMeetingMgr mgr;
        public VirtualMeetingMgrOp()
        {
            mgr = new VirtualMeetingMgr();
        }
    }
}
