/*
 * Turns strings into Base64 ciphertext and back through the Windows data-protection APIs, with two
 * implementations behind one interface. EncryptionDecryptionHelper uses ProtectedData in
 * current-user scope, with entropy built by Xor-ing the caller's additional data with a fixed
 * GUID-derived key, so Decrypt needs the same additional data and user.
 * EncryptionDecryptionHelperNoTokenSaving uses ProtectedMemory in same-process scope and pads the
 * text to a 16-byte multiple. Both treat text as ASCII and return an empty string when any step
 * fails.
 */
using Lanrora.Logger;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Lanrora.BaseClassLibrary.Utility
{
    public interface IEncryptionDecryptionHelper
    {
         string Encrypt(string strAdditionalData, string strData);
         string Decrypt(string strAdditionalData, string strData);
    }

    public class EncryptionDecryptionHelper : IEncryptionDecryptionHelper
    {
        /// <summary>
        /// Built from m_GUID on the first Encrypt or Decrypt call and then shared by all instances;
        /// it holds the 36 ASCII bytes of the GUID's default hyphenated string form.
        /// </summary>
        private static byte[] m_FixedEntropy = null;

        // GUID to make sure adversary can't identify the component using the encrypted string
        // because of the syntax. (This is used for xor'ing the data before encryption to
        // obfuscate the data)
        private static Guid m_GUID = new Guid("{A40567CE-15E0-4000-85B7-89E22158F19C}");

        // Perform XOR operation on 2 byte arrays
        private byte[] Xor(byte[] a, byte[] b)
        {
            // The result is as long as the longer input, and the shorter input repeats cyclically:
            // with a of 3 bytes and b of 5, result[3] = a[0] ^ b[3]. An empty array paired with a
            // non-empty one makes i % 0 throw, which the callers' catch blocks turn into an empty
            // result.
            int max = Math.Max(a.Length, b.Length);
            byte[] result = new byte[max];
            for (int i = 0; i < max; ++i)
            {
                byte valA = a[i % a.Length];
                byte valB = b[i % b.Length];
                result[i] = (byte)(valA ^ valB);
            }

            return result;
        }

        // Scrub memory used by byte arrays
        private void Scrub(byte[] data)
        {
            if (data != null)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    data[i] = 0;
                }
                // Keeps the array reachable until the zeroing loop has finished.
                GC.KeepAlive(data);
            }
        }

        public string Encrypt(string strAdditionalData, string strData)
        {
            string encryptedData = string.Empty;
            byte[] entropy = null, message = null, encryptedMessage = null;
            try
            {
                StringBuilder modifiedAdditionalData = new StringBuilder(strAdditionalData);
                StringBuilder modifiedData = new StringBuilder(strData);

                strAdditionalData = string.Empty;
                strData = string.Empty;

                if (m_FixedEntropy == null)
                {
                    // We are using the GUID to make the entropy syntax so that hacker cannot identity the encryption used by AML
                    m_FixedEntropy = Encoding.ASCII.GetBytes(m_GUID.ToString());
                }

                // XOR the entropy with a fixed GUID (this is to make sure the adversary cannot identify the component using the encrypted string)
                entropy = Xor(Encoding.ASCII.GetBytes(modifiedAdditionalData.ToString()), m_FixedEntropy);
                // Characters outside ASCII become '?' here, so Decrypt can only return the ASCII
                // form of the original text.
                message = Encoding.ASCII.GetBytes(modifiedData.ToString());

                // CurrentUser scope ties the ciphertext to this Windows user. Decrypt must pass
                // identical additional data so the rebuilt entropy matches, or Unprotect throws.
                encryptedMessage = ProtectedData.Protect(message, entropy, DataProtectionScope.CurrentUser);
                encryptedData = Convert.ToBase64String(encryptedMessage);
            }
            catch (Exception ex)
            {
                Tracer.BaseClassLibrary.Error("AML - EncryptToken : Exception with message {0}", ex.Message);
                // Callers see a failure only as an empty string.
                encryptedData = string.Empty;
            }
            finally
            {
                // Scrub used memory
                Scrub(message);
                // Runs on both success and failure. The Base64 string already holds its own copy
                // of the bytes, so zeroing the array leaves the result intact.
                Scrub(encryptedMessage);
            }

            return encryptedData;
        }

        public string Decrypt(string strAdditionalData, string strData)
        {
            byte[] entropy = null, message = null;
            string decryptedData = string.Empty;

            try
            {
                // Built here too, so Decrypt works even when it is the first call in the process.
                if (m_FixedEntropy == null)
                {
                    // We are using the GUID to make the entropy syntax so that hacker cannot identity the encryption used by AML
                    m_FixedEntropy = Encoding.ASCII.GetBytes(m_GUID.ToString());
                }

                // A malformed Base64 string throws here and ends in the empty-string result.
                byte[] encryptedMessage = Convert.FromBase64String(strData);

                entropy = Xor(Encoding.ASCII.GetBytes(strAdditionalData), m_FixedEntropy);

                message = ProtectedData.Unprotect(encryptedMessage, entropy, DataProtectionScope.CurrentUser);
                decryptedData = Encoding.ASCII.GetString(message);
            }
            catch (Exception ex)
            {
                Tracer.BaseClassLibrary.Error("AML - Decryption error : Exception with message {0}", ex.Message);
                decryptedData = string.Empty;
            }
            finally
            {
                // Scrub used memory
                Scrub(entropy);
                Scrub(message);
            }

            return decryptedData;
        }
    }


    public class EncryptionDecryptionHelperNoTokenSaving : IEncryptionDecryptionHelper
    {
        /// <summary>
        /// strAdditionalData is not used by either method of this class.
        /// </summary>
        public string Encrypt(string strAdditionalData, string strData)
        {
            string encryptedData = string.Empty;
            try
            {
                StringBuilder modifiedData = new StringBuilder(strData);
                // Always 1 to 16, never 0: a 3-character string gives 13 and a 32-character one
                // gives 16. The buffer length is therefore a multiple of 16, as ProtectedMemory
                // requires.
                int padSize = 16- modifiedData.Length % 16;
                // A buffer of NUL bytes; the text is copied in after the padding, so the pad sits
                // at the front: "abc" becomes 13 zero bytes followed by a, b and c.
                byte[] message = Encoding.ASCII.GetBytes(new string('\0', strData.Length + padSize));
                Encoding.ASCII.GetBytes(modifiedData.ToString(), 0, modifiedData.Length, message, padSize);

                // Encrypts the buffer in place; SameProcess scope means only code in this same
                // process can unprotect it.
                ProtectedMemory.Protect(message, MemoryProtectionScope.SameProcess);
                encryptedData = Convert.ToBase64String(message);               
            }
            catch (Exception ex)
            {
                Tracer.BaseClassLibrary.Error("EncryptToken : Exception with message inside EncryptionDecryptionHelperNoTokenSaving {0}", ex.Message);
            }

            return encryptedData;
        }

        public string Decrypt(string strAdditionalData, string strData)
        {
            string decryptedData = string.Empty;
            try
            {
                byte[] encryptedMessage = Convert.FromBase64String(strData);
                // Decrypts in place, reversing the Protect step in Encrypt.
                ProtectedMemory.Unprotect(encryptedMessage, MemoryProtectionScope.SameProcess);
                decryptedData = Encoding.ASCII.GetString(encryptedMessage);
            }
            catch (Exception ex)
            {
                Tracer.BaseClassLibrary.Error("DecryptToken : Exception with message inside EncryptionDecryptionHelperNoTokenSaving {0}", ex.Message);
            }
            // Strips the leading NUL padding added by Encrypt. NUL characters at either end of the
            // original text are removed as well, and a failed decrypt yields an empty string.
            return decryptedData.Trim('\0');
        }
    }

}
