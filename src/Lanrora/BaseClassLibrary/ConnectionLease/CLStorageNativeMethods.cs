/*
 * P/Invoke declarations for CLStorageHelperShim.dll. Each binds by explicit EntryPoint with cdecl
 * and SetLastError, so callers may read Marshal.GetLastWin32Error right after a call. The explicit
 * MarshalAs on each string overrides CharSet.Auto: identifiers and paths go as ANSI, while
 * rootFolder and fileData go as UTF-16.
 */
using System.Runtime.InteropServices;

namespace Lanrora.BaseClassLibrary.ConnectionLease
{
    public static class CLStorageNativeMethods
    {
        /// <summary>
        /// rootFolder is the only wide path argument; every other path-like argument in this class
        /// is LPStr.
        /// </summary>
        [DllImport("CLStorageHelperShim.dll", CharSet = CharSet.Auto, 
            SetLastError = true, CallingConvention = CallingConvention.Cdecl, 
            EntryPoint = "ShimStorageLibInit")]
        public static extern void ShimStorageLibInit(
            [MarshalAs(UnmanagedType.LPWStr)]string rootFolder);

        /// <summary>
        /// LPStr converts through the system ANSI code page, so characters it cannot represent in
        /// userId, storeGuid, relativePath or fileName are altered or replaced before the native
        /// side sees them. Only fileData keeps full UTF-16.
        /// </summary>
        [DllImport("CLStorageHelperShim.dll", CharSet = CharSet.Auto,
            SetLastError = true, CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "ShimSaveFile")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool ShimSaveFile(
            [MarshalAs(UnmanagedType.LPStr)] string userId, 
            [MarshalAs(UnmanagedType.LPStr)] string storeGuid, 
            [MarshalAs(UnmanagedType.LPStr)] string relativePath, 
            [MarshalAs(UnmanagedType.LPStr)] string fileName,
            [MarshalAs(UnmanagedType.LPWStr)] string fileData);

        /// <summary>
        /// fileContent receives a raw native pointer; the marshaller neither copies the data nor
        /// frees it, so decoding and release are left to the caller.
        /// </summary>
        [DllImport("CLStorageHelperShim.dll", CharSet = CharSet.Auto,
            SetLastError = true, CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "ShimGetFile")]
        public static extern int ShimGetFile(
            [MarshalAs(UnmanagedType.LPStr)] string userId,
            [MarshalAs(UnmanagedType.LPStr)] string storeGuid,
            [MarshalAs(UnmanagedType.LPStr)] string relativePath,
            [MarshalAs(UnmanagedType.LPStr)] string fileName,
            out System.IntPtr fileContent);

        /// <summary>
        /// Same out-pointer contract as ShimGetFile: fileList is returned as an unconverted native
        /// address.
        /// </summary>
        [DllImport("CLStorageHelperShim.dll", CharSet = CharSet.Auto,
            SetLastError = true, CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "ShimGetAllFiles")]
        public static extern int ShimGetAllFiles(
            [MarshalAs(UnmanagedType.LPStr)] string userId,
            [MarshalAs(UnmanagedType.LPStr)] string storeGuid,
            [MarshalAs(UnmanagedType.LPStr)] string relativePath,
            out System.IntPtr fileList);

        /// <summary>
        /// The I1 return reads a single byte, matching a one-byte native bool; the default
        /// four-byte BOOL would also read bytes the native side did not set.
        /// </summary>
        [DllImport("CLStorageHelperShim.dll", CharSet = CharSet.Auto,
            SetLastError = true, CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "ShimDeleteFile")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool ShimDeleteFile(
            [MarshalAs(UnmanagedType.LPStr)] string userId,
            [MarshalAs(UnmanagedType.LPStr)] string storeGuid,
            [MarshalAs(UnmanagedType.LPStr)] string relativePath,
            [MarshalAs(UnmanagedType.LPStr)] string fileName);

        [DllImport("CLStorageHelperShim.dll", CharSet = CharSet.Auto,
            SetLastError = true, CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "ShimDeleteFolder")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool ShimDeleteFolder(
            [MarshalAs(UnmanagedType.LPStr)] string userId,
            [MarshalAs(UnmanagedType.LPStr)] string storeGuid,
            [MarshalAs(UnmanagedType.LPStr)] string relativePath);

        /// <summary>
        /// All string arguments are ANSI, and metaDataStr comes back as an unconverted native
        /// pointer for the caller to decode.
        /// </summary>
        [DllImport("CLStorageHelperShim.dll", CharSet = CharSet.Auto,
            SetLastError = true, CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "ShimGetMetadata")]
        public static extern int ShimGetMetadata(
            [MarshalAs(UnmanagedType.LPStr)] string userId,
            [MarshalAs(UnmanagedType.LPStr)] string storeGuid, 
            [MarshalAs(UnmanagedType.LPStr)] string relativePath,
            [MarshalAs(UnmanagedType.LPStr)] string keyName,
            [MarshalAs(UnmanagedType.LPStr)] string fileName,
            out System.IntPtr metaDataStr);

        [DllImport("CLStorageHelperShim.dll", CharSet = CharSet.Auto,
            SetLastError = true, CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "ShimDeleteMetadata")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool ShimDeleteMetadata(
            [MarshalAs(UnmanagedType.LPStr)] string userId,
            [MarshalAs(UnmanagedType.LPStr)] string storeGuid,
            [MarshalAs(UnmanagedType.LPStr)] string relativePath,
            [MarshalAs(UnmanagedType.LPStr)] string keyName,
            [MarshalAs(UnmanagedType.LPStr)] string fileName);
        
        /// <summary>
        /// Unlike fileData in ShimSaveFile, the metaData payload here is LPStr, so metadata text is
        /// limited to what the ANSI code page can hold. metaData also precedes fileName in the
        /// argument order.
        /// </summary>
        [DllImport("CLStorageHelperShim.dll", CharSet = CharSet.Auto,
            SetLastError = true, CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "ShimSaveMetadata")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool ShimSaveMetadata(
            [MarshalAs(UnmanagedType.LPStr)] string userId, 
            [MarshalAs(UnmanagedType.LPStr)] string storeGuid,
            [MarshalAs(UnmanagedType.LPStr)] string relativePath,
            [MarshalAs(UnmanagedType.LPStr)] string keyName,
            [MarshalAs(UnmanagedType.LPStr)] string metaData,
            [MarshalAs(UnmanagedType.LPStr)] string fileName);

        /// <summary>
        /// clFolderPath is returned as a native pointer with no conversion, and this declaration
        /// does not fix its string encoding.
        /// </summary>
        [DllImport("CLStorageHelperShim.dll", CharSet = CharSet.Auto,
            SetLastError = true, CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "ShimGetCLFolderPath")]
        public static extern int ShimGetCLFolderPath(
            [MarshalAs(UnmanagedType.LPStr)] string userId,
            [MarshalAs(UnmanagedType.LPStr)] string storeGuid,
            [MarshalAs(UnmanagedType.LPStr)] string relativePath,
            out System.IntPtr clFolderPath);
    }
}
