/*
 * Declares the native entry points of ReceiverShim.dll plus one user32 call. String arguments are
 * marshalled as UTF-16, and every shim import uses cdecl.
 */
using System.Runtime.InteropServices;

namespace Lanrora.BaseClassLibrary.AppReceiverWrapper
{
    internal static class AppReceiverDLL
    {
        /// <summary>
        /// Bool returns and the TrustAccount flag use default marshalling, which is a four-byte
        /// Win32 BOOL, unlike the one-byte bools of the storage shim imports.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool ConfigureCR([MarshalAs(UnmanagedType.LPWStr)] string URL, int option, int windowHandle);

        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool TrustAccount([MarshalAs(UnmanagedType.LPWStr)]string accIdll, bool option);

        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool SendNotificationToClients();

        [DllImport("user32.dll", EntryPoint = "AllowSetForegroundWindow")]
        public static extern bool AllowSetForegroundWindow(int dwProcessId);

        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CancelConfigureCR();
    }
}
