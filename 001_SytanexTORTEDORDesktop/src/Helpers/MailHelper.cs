using System;
using System.Diagnostics;

namespace Sytanex.TORTEDOR.Desktop.Helpers
{
    /// <summary>
    /// Opens a new mail in the user's mail program.
    /// </summary>
    public static class MailHelper
    {
        public static void SendMailWithMailTo(string to, string subject, string body)
        {
            Process.Start("mailto:" + to + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
        }
    }
}
