/*
 * Implements IAppReceiverWrapper by forwarding each call straight to the static Receiver, so
 * callers can work through the interface instead of the static class.
 */
namespace Lanrora.BaseClassLibrary.AppReceiverWrapper
{
    public class AppReceiverWrapper : IAppReceiverWrapper
    {
        public void TrustAccount(string id, bool accept)
        {
            Receiver.TrustAccount(id, accept);
        }

        /// <summary>
        /// Receiver.ConfigureCR returns the shim's success flag, but it is discarded here, as is
        /// the result of CancelConfigureCR.
        /// </summary>
        public void ConfigureCR(string URL, int option, int windowHandle = 0)
        {
            Receiver.ConfigureCR(URL, option, windowHandle);
        }

        public void SendNotificationToClients()
        {
            Receiver.SendNotificationToClients();
        }

        public void AllowSetForegroundWindow(int id)
        {
            Receiver.AllowSetForegroundWindow(id);
        }

        public void CancelConfigureCR()
        {
            Receiver.CancelConfigureCR();
        }
    }
}
