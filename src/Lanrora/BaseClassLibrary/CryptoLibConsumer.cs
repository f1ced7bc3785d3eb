/*
 * Fetches the public key from the crypto shim as a byte count and an ANSI text pointer, then
 * parses that JSON into a JsonWebKey. A native failure, blank text or a missing field yields null,
 * while malformed JSON throws from JObject.Parse.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Lanrora.Logger;
using Lanrora.BaseClassLibrary.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lanrora.BaseClassLibrary
{
    /// <summary>
    /// This class exposes the methods and properties which are consuming the exported functions from CWrappers
    /// </summary>
    public static class CryptoLibConsumer
    {
        /// <summary>
        /// This method gets the public key from the native dll
        /// </summary>
        /// <returns></returns>
        public static JsonWebKey GetPublicKey()
        {
            int count = 0;
            IntPtr intKeyData = IntPtr.Zero;
            string keyData = string.Empty;

            JsonWebKey jwkKey = null;

            // The native call fills both the pointer and the count. PtrToStringAnsi copies exactly
            // count bytes, so no terminator is needed, and the native buffer is not released here.
            if (CryptoNativeMethods.GetPublicKey(ref intKeyData, ref count))
            {
                keyData = Marshal.PtrToStringAnsi(intKeyData, count);
            }

            if (!string.IsNullOrWhiteSpace(keyData))
            {
                jwkKey = CreateJWKFromText(keyData);
            }

            return jwkKey;
        }

        public static JsonWebKey CreateJWKFromText(string jwkText)
        {
            JObject jObject = JObject.Parse(jwkText);

            JsonWebKey jwk = null;
            try
            {
                // Each indexer returns null for an absent property, so ToString throws and the
                // catch leaves jwk null. For example, text lacking "kid" gives null, never a
                // half-filled key.
                jwk = new JsonWebKey()
                {
                    owningEntity = jObject["owningEntity"].ToString(),
                    kty = jObject["kty"].ToString(),
                    n = jObject["n"].ToString(),
                    e = jObject["e"].ToString(),
                    alg = jObject["alg"].ToString(),
                    kid = jObject["kid"].ToString()
                };
            }
            catch (Exception ex)
            {
                Tracer.BaseClassLibrary.Trace("Failed getting the value in json object with exception - {0}", ex.Message);
            }

            return jwk;
        }
    }
}
