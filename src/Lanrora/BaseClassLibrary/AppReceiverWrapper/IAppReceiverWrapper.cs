/*
 * Contract for the receiver shim operations; every member returns void, so native success flags
 * are not exposed to callers.
 */
namespace Lanrora.BaseClassLibrary.AppReceiverWrapper
{
    public interface IAppReceiverWrapper
    {
        void TrustAccount(string id, bool accept);

        void ConfigureCR(string URL, int option, int windowHandle = 0);

        void CancelConfigureCR();
        void SendNotificationToClients();

        void AllowSetForegroundWindow(int id);
    }
}
