using System.Runtime.InteropServices;

namespace Lanrora.BaseClassLibrary.IO.SignatureVerifier
{
    enum WinTrustDataUIChoice : uint
    {
        All = 1,
        None,
        NoBad,
        NoGood
    }

    enum WinTrustDataUIContext : uint
    {
        Execute = 0,
        Install
    }

    enum WinVerifyTrustResult : uint
    {
        Success = 0,
        ProviderUnknown = 0x800B0001,
        ActionUnknown = 0x800B0002,
        SubjectFormUnknown = 0x800B0003,
        SubjectNotTrusted = 0x800B0004,
    }

    enum WinTrustDataChoice : uint
    {
        File = 1,
        Catalog,
        Blob,
        Signer,
        Certificate
    }

    enum WinTrustDataStateAction : uint
    {
        Ignore = 0,
        Verify,
        Close,
        AutoCache,
        AutoCacheFlush
    }

    enum WinTrustDataRevocationChecks : uint
    {
        None = 0,
        WholeChain
    }

    enum SIGNATURE_STATE
    {
        SIGNATURE_STATE_UNSIGNED_MISSING,
        SIGNATURE_STATE_UNSIGNED_UNSUPPORTED,
        SIGNATURE_STATE_UNSIGNED_POLICY,
        SIGNATURE_STATE_INVALID_CORRUPT,
        SIGNATURE_STATE_INVALID_POLICY,
        SIGNATURE_STATE_VALID,
        SIGNATURE_STATE_TRUSTED,
        SIGNATURE_STATE_UNTRUSTED,
    }

    enum SIGNATURE_INFO_TYPE
    {
        SIT_UNKNOWN,
        SIT_AUTHENTICODE,
        SIT_CATALOG
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct SIGNATURE_INFO
    {
        internal uint cbSize;
        internal SIGNATURE_STATE nSignatureState;
        internal SIGNATURE_INFO_TYPE nSignatureType;
        internal uint dwSignatureInfoAvailability;
        internal uint dwInfoAvailability;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string pszDisplayName;
        internal uint cchDisplayName;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string pszPublisherName;
        internal uint cchPublisherName;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string pszMoreInfoURL;
        internal uint cchMoreInfoURL;
        internal System.IntPtr prgbHash;
        internal uint cbHash;
        internal int fOSBinary;
    }

    /// <summary>
    /// Entities used to specify the type of signature to verify, as the input flag parameter in
    /// verifying publsiher signature.
    /// </summary>
    public enum SignatureVerificationEntity
    {
        /// <summary>
        /// When you don't want to verify the signatures, pass this enum value 
        /// to publisher verification logic.
        /// </summary>
        None = 0,
        /// <summary>
        /// Specifies to verify Obrotro VSCodeSignCert which is a X509 signature certificate.
        /// </summary>
        ObrotroSignature = 1,
        /// <summary>
        /// Specifies to verify Microsoft signature.
        /// </summary>
        MicrosoftSignature = 2,

        ObrotroOrMicrosoftSignature = ObrotroSignature | MicrosoftSignature
    }
}
