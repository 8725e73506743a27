using System.Windows.Forms;
using System.Security.Permissions;

namespace Virtual_Console {
    /// <summary>
    /// Installed via Application.AddMessageFilter, so it sees messages for every Windows Forms
    /// control on the UI thread before they are dispatched.
    /// </summary>
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
    public class MessageFilter : IMessageFilter {
        public bool PreFilterMessage(ref Message m) {
            if (m.Msg >= 0x201 && m.Msg <= 0x203) {
                // WM_LBUTTONDOWN to WM_LBUTTONDBLCLK
                System.Console.WriteLine("Processing the messages : " + m.Msg);
                return true;   // Throws away the mouse messages listed above.
            }
            return false;   // Allow all other messages.
        }
    }
}
