/*
 * Sits between callers and the receiver shim imports. ConfigureCR and CancelConfigureCR return the
 * native result, while TrustAccount and SendNotificationToClients log exceptions to Tracer.Misc
 * and swallow them.
 */
using Lanrora.Logger;
using System;

namespace Lanrora.BaseClassLibrary.AppReceiverWrapper
{
    public static class Receiver
    {
        public static bool ConfigureCR(string URL, int option, int windowHandle = 0)
        {
            return AppReceiverDLL.ConfigureCR(URL, option, windowHandle);
        }

        public static bool CancelConfigureCR()
        {
            return AppReceiverDLL.CancelConfigureCR();
        }

        internal static void TrustAccount(string accId, bool accept)
        {
            // A false native return is not logged; only a thrown exception, such as a missing DLL
            // or entry point, reaches the catch.
            try
            {
                AppReceiverDLL.TrustAccount(accId, accept);
            }
            catch(Exception ex)
            { 
                Tracer.Misc.Error(ex, "Error sending request to trust account");
            }
        }

        internal static void SendNotificationToClients()
        {
            try
            {
                AppReceiverDLL.SendNotificationToClients();
            }
            catch (Exception ex)
            {
                Tracer.Misc.Error(ex, "Error sending notification to clients");
            }
        }

        /// <summary>
        /// This call has no try/catch, and the user32 result is dropped.
        /// </summary>
        internal static void AllowSetForegroundWindow(int id)
        {
            AppReceiverDLL.AllowSetForegroundWindow(id);
        }
    }
}
