/*
 * Implements ICLStorageNativeHelper: every Shim method passes its arguments unchanged to the
 * matching CLStorageNativeMethods import and returns that import's result. The two metadata file
 * methods use System.IO directly and log failures to Tracer.ConnectionLeasing instead of throwing.
 * Pointers returned through out parameters are handed back raw; this class neither reads nor frees
 * them.
 */
using System;
using Lanrora.Logger;

using System.IO;

namespace Lanrora.BaseClassLibrary.ConnectionLease
{
    public class CLStorageNativeHelper : ICLStorageNativeHelper
    {
        public void ShimStorageLibInit(string rootFolder)
        { 
            CLStorageNativeMethods.ShimStorageLibInit(rootFolder);
        }

        public bool ShimSaveFile(string userId, string storeGuid, string relativePath,
            string fileName, string fileData)
        {
            return CLStorageNativeMethods.ShimSaveFile(userId, storeGuid,
            relativePath, fileName, fileData);
        }

        /// <summary>
        /// fileContent points into native memory, and the caller must convert it to a string and
        /// handle its lifetime, since nothing here does.
        /// </summary>
        public int ShimGetFile(string userId, string storeGuid, string relativePath,
            string fileName, out IntPtr fileContent)
        {
            return CLStorageNativeMethods.ShimGetFile(userId, storeGuid,
            relativePath, fileName, out fileContent);
        }

        public int ShimGetAllFiles(string userId, string storeGuid, string relativePath, 
            out IntPtr fileList)
        {
            return CLStorageNativeMethods.ShimGetAllFiles(userId, storeGuid,
                relativePath, out fileList);
        }

        public bool ShimDeleteFile(string userId, string storeGuid, string relativePath,
            string fileName)
        {
            return CLStorageNativeMethods.ShimDeleteFile(userId, storeGuid,
            relativePath, fileName);
        }

        public bool ShimDeleteFolder(string userId, string storeGuid, string relativePath)
        {
            return CLStorageNativeMethods.ShimDeleteFolder(userId, storeGuid,
                relativePath);
        }

        public int ShimGetMetadata(string userId, string storeGuid, string relativePath,
            string keyName, string fileName, out IntPtr metaDataStr)
        {
            return CLStorageNativeMethods.ShimGetMetadata(userId, storeGuid, relativePath,
                keyName, fileName, out metaDataStr);
        }

        public bool ShimDeleteMetadata(string userId, string storeGuid, string relativePath,
            string keyName, string fileName)
        {
            return CLStorageNativeMethods.ShimDeleteMetadata(userId, storeGuid,
                relativePath, keyName, fileName);
        }

        /// <summary>
        /// Argument order differs from ShimGetMetadata and ShimDeleteMetadata: here metaData comes
        /// before fileName, and because all of these are strings a swap still compiles.
        /// </summary>
        public bool ShimSaveMetadata(string userId, string storeGuid, string relativePath,
            string keyName, string metaData, string fileName)
        {
            return CLStorageNativeMethods.ShimSaveMetadata(userId, storeGuid,
               relativePath, keyName, metaData, fileName);
        }

        public int ShimGetCLFolderPath(string userId, string storeGuid, string relativePath, out IntPtr clFolderPath)
        {
            return CLStorageNativeMethods.ShimGetCLFolderPath(userId, storeGuid, relativePath, out clFolderPath);
        }

        /// <summary>
        /// WriteAllText creates the file or overwrites it whole, writing UTF-8 without a byte-order
        /// mark. On failure the error is logged and the caller gets no signal.
        /// </summary>
        public void DumpStoreMetadata(string path, string metadataContent)
        {
            try
            {
                File.WriteAllText(path, metadataContent);
            }
            catch (Exception ex)
            {
                Tracer.ConnectionLeasing.Error(ex, "failed to dump metadata");
            }
        }

        /// <summary>
        /// Returns empty for a missing file, an unreadable one and an empty one alike, so callers
        /// cannot tell these cases apart.
        /// </summary>
        public string ReadMetadata(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
            }
            catch (Exception ex)
            {
                Tracer.ConnectionLeasing.Error(ex, "failed to read metadata");
                return string.Empty;
            }
        }
    }
}
