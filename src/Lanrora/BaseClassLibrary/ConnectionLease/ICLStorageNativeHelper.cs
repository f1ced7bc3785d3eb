/*
 * Mirrors the CLStorageNativeMethods imports one for one and adds two plain file methods for
 * metadata dumps, so callers can work against an instance rather than the static import class.
 */
using System;

namespace Lanrora.BaseClassLibrary.ConnectionLease
{
    public interface ICLStorageNativeHelper
    {
        void ShimStorageLibInit(string rootFolder);

        bool ShimSaveFile(string userId, string storeGuid, string relativePath,
            string fileName, string fileData);

        /// <summary>
        /// Methods with an out IntPtr hand back native memory unconverted, and callers must decode
        /// it.
        /// </summary>
        int ShimGetFile(string userId, string storeGuid, string relativePath,
            string fileName, out IntPtr fileContent);

        int ShimGetAllFiles(string userId, string storeGuid, string relativePath,
          out IntPtr fileList);

        bool ShimDeleteFile(string userId, string storeGuid, string relativePath,
            string fileName);

        bool ShimDeleteFolder(string userId, string storeGuid, string relativePath);

        int ShimGetMetadata(string userId, string storeGuid, string relativePath,
            string keyName, string fileName, out IntPtr metaDataStr);

        bool ShimDeleteMetadata(string userId, string storeGuid, string relativePath,
            string keyName, string fileName);

        bool ShimSaveMetadata(string userId, string storeGuid, string relativePath,
            string keyName, string metaData, string fileName);

        int ShimGetCLFolderPath(string userId, string storeGuid, string relativePath, 
            out IntPtr clFolderPath);

        /// <summary>
        /// CLStorageNativeHelper logs failures of these two methods instead of throwing, and
        /// ReadMetadata then yields an empty string.
        /// </summary>
        void DumpStoreMetadata(string path, string metadataContent);
        string ReadMetadata(string path);
    }
}
