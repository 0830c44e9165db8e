using System;
using UnityEngine;

namespace Assets.Scripts.Utility.ContactUs
{
    /// <summary>
    /// Opens a message to the support team in the user's mail program, with the device's
    /// diagnostic data in its body.
    /// </summary>
    public static class ContactUs
    {
        public const string SupportAddress = "support@divevendor.example";

        /// <summary>
        /// diagnosticData holds one key=value pair per line.
        /// </summary>
        public static void OpenContactUsWithDiagnosticData(string diagnosticData)
        {
            var body = "\n\n--- Diagnostic data ---\nappVersion=" + Application.version + "\n" + diagnosticData;
            Application.OpenURL("mailto:" + SupportAddress + "?subject=" + Uri.EscapeDataString("Contact Us") +
                                "&body=" + Uri.EscapeDataString(body));
        }
    }
}
