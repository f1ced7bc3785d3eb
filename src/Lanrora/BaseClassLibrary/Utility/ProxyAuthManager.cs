/*
 * Prompts for proxy credentials with the Windows CredUI dialog and records the outcome in a static
 * state shared by every instance. ProxyAuthenticationRequest shows the prompt. On success it saves
 * the entered user name and password under the proxy name through the injected ICredentialManager
 * and sets Unlocked; on any failure it sets Cancelled. The state starts as Locked, and
 * IsProxyAuthPromptRequired reports false only after a cancel.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Lanrora.BaseClassLibrary.Utility.CredentialManagement;

namespace Lanrora.BaseClassLibrary.Utility
{
    public enum ProxyAuthState
    {
        Locked,
        Unlocked,
        Cancelled
    }

    /// <summary>
    /// Asks the user for the credentials of an authenticating proxy and keeps them
    /// </summary>
    public class ProxyAuthManager
    {
        private const int CREDUI_MAX_USERNAME_LENGTH = 513;
        private const int CREDUI_MAX_PASSWORD_LENGTH = 256;
        private const int CREDUI_FLAGS_DO_NOT_PERSIST = 0x2;
        private const int CREDUI_FLAGS_GENERIC_CREDENTIALS = 0x40000;
        private const int NO_ERROR = 0;

        [DllImport("credui.dll", CharSet = CharSet.Unicode)]
        private static extern int CredUIPromptForCredentialsW(IntPtr uiInfo, string targetName, IntPtr reserved, int authError,
            StringBuilder userName, int maxUserName, StringBuilder password, int maxPassword, ref bool save, int flags);

        /// <summary>
        /// Static, so a cancel or unlock made through one instance is seen by all of them until
        /// SetProxyAuthState changes it again.
        /// </summary>
        public static ProxyAuthState proxyAuthState = ProxyAuthState.Locked;

        private readonly ICredentialManager credentialManager;

        public ProxyAuthManager(ICredentialManager credentialManager)
        {
            this.credentialManager = credentialManager;
        }

        /// <summary>
        /// True unless the user has cancelled the prompt
        /// </summary>
        public Task<bool> IsProxyAuthPromptRequired()
        {
            return Task.FromResult(proxyAuthState != ProxyAuthState.Cancelled);
        }

        public void SetProxyAuthState(ProxyAuthState state)
        {
            proxyAuthState = state;
        }

        public void ProxyAuthenticationRequest(string proxyName)
        {
            var userName = new StringBuilder(CREDUI_MAX_USERNAME_LENGTH);
            var password = new StringBuilder(CREDUI_MAX_PASSWORD_LENGTH);
            bool save = false;
            // The buffer capacities are passed as the maximum lengths. Do-not-persist keeps CredUI
            // from storing the entry itself, which leaves storage to credentialManager.Save.
            int result = CredUIPromptForCredentialsW(IntPtr.Zero, proxyName, IntPtr.Zero, 0, userName, userName.Capacity,
                password, password.Capacity, ref save, CREDUI_FLAGS_GENERIC_CREDENTIALS | CREDUI_FLAGS_DO_NOT_PERSIST);
            // Any nonzero result counts as a cancel, not only the user closing the dialog.
            if (result != NO_ERROR)
            {
                SetProxyAuthState(ProxyAuthState.Cancelled);
                return;
            }
            credentialManager.Save(proxyName, new NetworkCredential(userName.ToString(), password.ToString()));
            SetProxyAuthState(ProxyAuthState.Unlocked);
        }
    }
}
