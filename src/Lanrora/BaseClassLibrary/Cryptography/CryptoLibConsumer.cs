using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.InteropServices;

namespace Lanrora.BaseClassLibrary.Cryptography
{
    /// <summary>
    /// Class that calls functions in CryptoLibShim
    /// </summary>
    public static class CryptoLibConsumer
    {
        /// <summary>
        /// Gets the public key from crypto lib
        /// </summary>
        public static JsonWebKey GetPublicKey()
        {
            int count = 0;
            IntPtr publickeyInJwk = IntPtr.Zero;
            string strJwk = string.Empty;
            JsonWebKey jwk = null;

            if (CryptoNativeMethods.GetPublicKey(ref publickeyInJwk, ref count))
            {
                strJwk = Marshal.PtrToStringAnsi(publickeyInJwk, count);
            }

            if(!string.IsNullOrWhiteSpace(strJwk))
            {
                jwk = CreateJWKFromText(strJwk);
            }

            return jwk;
        }

        public static JsonWebKey CreateJWKFromText(string jwkText)
        {
            JObject jObj = JObject.Parse(jwkText);
            JsonWebKey jwk = null;
            try
            {
                jwk = new JsonWebKey()
                {
                    owningEntity = jObj["owningEntity"].ToString(),
                    kty = jObj["kty"].ToString(),
                    n = jObj["n"].ToString(),
                    e = jObj["e"].ToString(),
                    alg = jObj["alg"].ToString(),
                    kid = jObj["kid"].ToString()
                };
            }
            catch(Exception ex)
            {
                Lanrora.Logger.Tracer.BaseClassLibrary.Trace("Failed getting the value in json object with exception - {0}", ex.Message);
            }
            return jwk;
        }
    }
    /// <summary>
    /// Class for passing from Crypto Lib thru Shim to clients
    /// </summary>
    public class JsonWebKey
    {
        /// <summary>
        /// OwningEntity ,KTY   ,   N       , E     ,ALG   ,KID
        /// </summary>
        [JsonProperty(Order = 1)]
        public string owningEntity { get; set; }
        [JsonProperty(Order = 2)]
        public string kty { get; set; }
        [JsonProperty(Order = 3)]
        public string n { get; set; }
        [JsonProperty(Order = 4)]
        public string e { get; set; }
        [JsonProperty(Order = 5)]
        public string alg { get; set; }
        [JsonProperty(Order = 6)]
        public string kid { get; set; }
    }
    /// <summary>
    /// Interop Class that supports native methods in CryptoLibShim 
    /// </summary>
    public static class CryptoNativeMethods
    {
        /// <summary>
        /// This method calls the native function in CryptoLibShim (which calls the native C which calls into C fnctions in CryptoLIb) that
        /// returns the public key
        /// </summary>
        [DllImport("CryptoLibShim.dll",
             EntryPoint = "GetPublicKey",
             CharSet = CharSet.Auto,
             SetLastError = true,
             CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool GetPublicKey(ref IntPtr keyInJwk, ref int count);

        /// <summary>
        /// This method calls the native function in CryptoLibShim (which calls the native C which calls into C fnctions in CryptoLIb) that
        /// deletes the key pair
        /// </summary>
        [DllImport("CryptoLibShim.dll",
             EntryPoint = "DeleteCKeyPair",
             CharSet = CharSet.Auto,
             SetLastError = true,
             CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool DeleteCKeyPair();
    }
}
