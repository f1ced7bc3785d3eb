/*
 * Raw imports from CryptoLibShim.dll. GetPublicKey passes the pointer and count by ref for the
 * native side to fill, and both bools use the default four-byte BOOL marshalling.
 */
using System;
using System.Runtime.InteropServices;

namespace Lanrora.BaseClassLibrary
{
    /// <summary>
    /// This class has the native methods exported by CWrapper dll.
    /// </summary>
    public static class CryptoNativeMethods
    {

        [DllImport("CryptoLibShim.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetPublicKey")]
        public static extern bool GetPublicKey(ref System.IntPtr keyInJwk, ref int count);

        [DllImport("CryptoLibShim.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "DeleteCKeyPair")]
        public static extern bool DeleteCKeyPair();
    }
}
