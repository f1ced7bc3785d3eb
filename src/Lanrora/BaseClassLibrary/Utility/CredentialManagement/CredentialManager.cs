/*
 * Stores and reads generic credentials in the Windows credential store through advapi32. Save
 * copies the password into unmanaged UTF-16 memory, hands a CREDENTIAL struct to CredWriteW and
 * frees that memory afterwards. Find asks CredReadW for one generic credential under the target
 * and turns it into a NetworkCredential. The byte counts match: a password of n chars is written
 * as 2n bytes and read back as 2n / 2 = n chars.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;

namespace Lanrora.BaseClassLibrary.Utility.CredentialManagement
{
    public interface ICredentialManager
    {
        /// <summary>
        /// The stored credentials of a target
        /// </summary>
        IEnumerable<NetworkCredential> Find(string target);

        /// <summary>
        /// Stores the credential of a target
        /// </summary>
        bool Save(string target, NetworkCredential credential);
    }

    /// <summary>
    /// Reads and writes generic credentials of the Windows credential store
    /// </summary>
    public class CredentialManager : ICredentialManager
    {
        private const int CRED_TYPE_GENERIC = 1;
        private const int CRED_PERSIST_LOCAL_MACHINE = 2;

        /// <summary>
        /// Field order and types mirror the native CREDENTIALW, because sequential layout maps
        /// fields by position; with CharSet.Unicode the strings are marshalled as wide-char
        /// pointers, and LastWritten holds the 8-byte time field as a long.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CREDENTIAL
        {
            public int Flags;
            public int Type;
            public string TargetName;
            public string Comment;
            public long LastWritten;
            public int CredentialBlobSize;
            public IntPtr CredentialBlob;
            public int Persist;
            public int AttributeCount;
            public IntPtr Attributes;
            public string TargetAlias;
            public string UserName;
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredReadW(string target, int type, int reservedFlag, out IntPtr credential);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredWriteW(ref CREDENTIAL credential, int flags);

        [DllImport("advapi32.dll")]
        private static extern void CredFree(IntPtr buffer);

        public IEnumerable<NetworkCredential> Find(string target)
        {
            var credentials = new List<NetworkCredential>();
            // At most one credential is found; when CredReadW fails for any reason, the list comes
            // back empty rather than null.
            if (CredReadW(target, CRED_TYPE_GENERIC, 0, out IntPtr credentialPtr))
            {
                var credential = Marshal.PtrToStructure<CREDENTIAL>(credentialPtr);
                string password = Marshal.PtrToStringUni(credential.CredentialBlob, credential.CredentialBlobSize / 2);
                credentials.Add(new NetworkCredential(credential.UserName, password));
                // The buffer belongs to the credential API and goes back through CredFree only
                // after the user name and password have been copied into managed strings.
                CredFree(credentialPtr);
            }
            return credentials;
        }

        public bool Save(string target, NetworkCredential credential)
        {
            // Persisting for the local machine keeps the entry beyond the current logon session.
            var nativeCredential = new CREDENTIAL
            {
                Type = CRED_TYPE_GENERIC,
                TargetName = target,
                UserName = credential.UserName,
                CredentialBlobSize = credential.Password.Length * 2,
                CredentialBlob = Marshal.StringToCoTaskMemUni(credential.Password),
                Persist = CRED_PERSIST_LOCAL_MACHINE
            };
            try
            {
                return CredWriteW(ref nativeCredential, 0);
            }
            finally
            {
                // Freed in finally, so the unmanaged copy of the password is released whether
                // CredWriteW returns or throws.
                Marshal.FreeCoTaskMem(nativeCredential.CredentialBlob);
            }
        }
    }
}
