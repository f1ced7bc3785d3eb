using Lanrora.Logger;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Lanrora.BaseClassLibrary.IO
{
    /// <summary>
    /// An abstraction layer on top of System.IO File File
    /// This helps in unit testing by only mocking this instead of
    /// concrete implementation
    /// </summary>
    public interface IFile
    {
        /// <summary>
        /// Deletes a file in the specified patah
        /// </summary>
        /// <param name="path">Path of the file to be deleted</param>
        void Delete(string path);

        /// <summary>
        /// Checks if file in the specified path exists
        /// </summary>
        /// <param name="path">Path of the file</param>
        /// <returns>True or false depending on the file exists or not</returns>
        bool Exists(string path);

        /// <summary>
        /// Move a file to new location
        /// </summary>
        /// <param name="sourceFileName">Source path of the file to be moved</param>
        /// <param name="destFileName">Target destination to move the file to</param>
        void Move(string sourceFileName, string destFileName);

        /// <summary>
        /// Opens a file as stream in the read only mode
        /// </summary>
        /// <param name="path">Path of the file</param>
        /// <returns><See cref="Stream"/> of the open file</returns>
        Stream OpenRead(string path);

        /// <summary>
        /// Creates a file in the specified path
        /// </summary>
        /// <param name="path">Full path of the file to be created</param>
        /// <returns><See cref="Stream"/> of the created file</returns>
        Stream Create(string path);

        /// <summary>
        /// <see cref="IFileOps.Copy(string, string)"/>
        /// </summary>
        /// <param name="sourceFileName"><see cref="IFileOps.Copy(string, string)"/></param>
        /// <param name="destFileName"><see cref="IFileOps.Copy(string, string)"/></param>
        void Copy(string sourceFileName, string destFileName);

        /// <summary>
        /// Copies a file to destination path
        /// </summary>
        /// <param name="sourceFileName">Source path of the file to be copied</param>
        /// <param name="destFileName">Target destination to copy the file to</param>
        /// <param name="overwrite">A boolean to allow overwrite if the destination file exists or not</param>
        void Copy(string sourceFileName, string destFileName, bool overwrite);
    }

    /// <summary>
    /// To be used with interop calls
    /// </summary>
    static class NativeMethods
    {
        [DllImport("shlwapi", CharSet = CharSet.Unicode)]
        internal static extern bool PathCanonicalize(StringBuilder lpszDst, String lpszSrc);
    }
}
