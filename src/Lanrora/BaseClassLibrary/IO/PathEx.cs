using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;

namespace Lanrora.BaseClassLibrary.IO
{
    public static class PathEx
    {
        public const int MaxPath = 260;

        /// <summary>
        /// Returns true if the given path contains invalid path
        /// characters.
        /// </summary>
        public static bool ContainsInvalidPathChars(string path)
        {
            var invalidCharacters = Path.GetInvalidPathChars();
            return path.Any(c => invalidCharacters.Contains(c));
        }

        /// <summary>
        /// Returns true if the given path contains invalid file
        /// name characters.
        /// </summary>
        public static bool ContainsInvalidFileNameChars(string fileName)
        {
            var invalidCharacters = Path.GetInvalidFileNameChars();
            return fileName.Any(c => invalidCharacters.Contains(c));
        }

        /// <summary>
        /// Returns the part of toPath that follows the prefix it shares with fromDirectory.
        ///
        /// The file paths need not actually exist in the file system.
        /// </summary>
        /// <exception cref="System.ArgumentException">
        /// fromDirectory and toPath don't share a common prefix.
        /// This can happen when: 
        /// - <see cref="fromDirectory"/> and <see cref="toPath"/> are in different drives (e.g. "C:\a" and "D:\b".)
        /// - <see cref="fromDirectory"/> is relative but toPath is absolute (or vice versa), or
        /// - <see cref="fromDirectory"/> is on a different UNC share than <see cref="toPath"/> (e.g. "\\a\c" and "\\b\d").
        /// </exception>
        public static string RelativeTo(string fromDirectory, string toPath)
        {
            if (fromDirectory == null)
                throw new ArgumentNullException("fromDirectory");

            if (toPath == null)
                throw new ArgumentNullException("toPath");

            string absoluteFromPath = Canonicalize(fromDirectory);
            string absoluteToPath = Canonicalize(toPath);

            string commonPrefix = StringEx.LongestCommonInvariantPrefix(
                                            absoluteToPath, absoluteFromPath, true);

            if (commonPrefix != "") {
                return absoluteToPath.SubstringAfter(commonPrefix).TrimStart(Path.DirectorySeparatorChar);
            }

            throw new ArgumentException("There is no relative path between " + fromDirectory + " and " + toPath);
        }

        /// <summary>
        /// A wrapper over native call to resolve ambiguity of path like foo\A\B\..\, foo\A\.\B
        /// path.
        /// </summary><exception cref="System.IO.IOException"></exception>
        public static string Canonicalize(string path)
        {
            var buffer = new StringBuilder(MaxPath);

            if (NativeMethods.PathCanonicalize(buffer, path)) {
                return buffer.ToString();
            }
            
            throw new IOException("PathCanicalize failed");
        }

        public static bool GrantAccess(string fullPath)
        {
            DirectoryInfo dInfo = new DirectoryInfo(fullPath);
            System.Security.AccessControl.DirectorySecurity dSecurity = dInfo.GetAccessControl();
            dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                                        WindowsIdentity.GetCurrent().User,
                                        System.Security.AccessControl.FileSystemRights.FullControl,
                                            // InheritanceFlags
                                            System.Security.AccessControl.InheritanceFlags.ContainerInherit |
                                            System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                                            // PropagationFlags
                                            System.Security.AccessControl.PropagationFlags.NoPropagateInherit,
                                            System.Security.AccessControl.AccessControlType.Allow));
            dInfo.SetAccessControl(dSecurity);

            return true;
        }
    }
}
