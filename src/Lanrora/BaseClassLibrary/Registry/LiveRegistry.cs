/*
 * Implements IRegistry and IRegistryKey over the Microsoft.Win32 registry classes. LiveRegistry
 * hands out lazily created wrappers for the current-user, local-machine and classes-root hives.
 * Every key opened or created from them comes back wrapped in a LiveRegistryKey, while a missing
 * key comes back as null rather than as a wrapper. Most members forward unchanged to the
 * underlying RegistryKey; a few add null or missing-key handling.
 */
using Microsoft.Win32;
using System;

namespace Lanrora.BaseClassLibrary.Registry
{
    public class LiveRegistry : IRegistry
    {
        /// <summary>
        /// Static instance of the live registry
        /// </summary>
        public static IRegistry Static = new LiveRegistry();
        private LiveRegistryKey _CurrentUser;
        private LiveRegistryKey _LocalMachine;
        private LiveRegistryKey _ClassesRoot;

        public IRegistryKey CurrentUser
        {
            get
            {
                // Each hive wrapper is built on first use and then reused, so every caller of the
                // same LiveRegistry shares one wrapper per hive.
                if (_CurrentUser == null)
                    _CurrentUser = new LiveRegistryKey(Microsoft.Win32.Registry.CurrentUser);

                return _CurrentUser;
            }
        }


        public IRegistryKey LocalMachine
        {
            get
            {
                if (_LocalMachine == null)
                    _LocalMachine = new LiveRegistryKey(Microsoft.Win32.Registry.LocalMachine);

                return _LocalMachine;
            }
        }


        public IRegistryKey ClassesRoot
        {
            get
            {
                if (_ClassesRoot == null)
                    _ClassesRoot = new LiveRegistryKey(Microsoft.Win32.Registry.ClassesRoot);

                return _ClassesRoot;
            }
        }

    }

    /// <summary>
    /// Owns the RegistryKey it wraps: Close and Dispose act on that key directly.
    /// </summary>
    public class LiveRegistryKey : IRegistryKey, IDisposable
    {
        private readonly RegistryKey internalKey;

        internal LiveRegistryKey(RegistryKey internalKey)
        {
            this.internalKey = internalKey;
        }

        public IRegistryKey CreateSubKey(string subkey)
        {
            return Wrap(internalKey.CreateSubKey(subkey));
        }

        public IRegistryKey OpenSubKey(string name)
        {
            // OpenSubKey gives null for a missing key and Wrap keeps that null, so callers must
            // check before use, as AutoUpdateInActivityHandler does.
            return Wrap(internalKey.OpenSubKey(name));
        }

        public IRegistryKey OpenSubKey(string name, bool writeable)
        {
            return Wrap(internalKey.OpenSubKey(name, writeable));
        }

        public void SetValue(string name, object value)
        {
            internalKey.SetValue(name, value);
        }

        public void SetValue(string name, object value, RegistryValueKind valueKind)
        {
            internalKey.SetValue(name, value, valueKind);
        }

        public void SetOrDeleteValue(string name, object value)
        {
            // A null value means delete, and deleting a value that is already absent raises no
            // error.
            if (value == null)
                this.DeleteValue(name, false);
            else
                this.SetValue(name, value);
        }

        public object GetValue(string name)
        {
            return internalKey.GetValue(name);
        }

        public object GetValue(string name, object defaultValue)
        {
            return internalKey.GetValue(name, defaultValue);
        }

        public RegistryValueKind GetValueKind(string name)
        {
            return internalKey.GetValueKind(name);
        }

        public void DeleteValue(string name)
        {
            internalKey.DeleteValue(name);
        }

        public void DeleteValue(string name, bool throwOnMissingValue)
        {
            internalKey.DeleteValue(name, throwOnMissingValue);
        }

        public string[] GetSubKeyNames()
        {
            return internalKey.GetSubKeyNames();
        }

        public bool HasSubKey(string name)
        {
            // Opens the key read-only just to test that it exists, then closes it at once so
            // nothing stays open.
            var key = internalKey.OpenSubKey(name, false);

            if (key == null)
                return false;

            key.Close();
            return true;
        }

        /// <summary>
        /// Explicit implementation, so Dispose is reached only through IDisposable, for example by
        /// a using block.
        /// </summary>
        void IDisposable.Dispose()
        {
            internalKey.Dispose();
        }

        public void Close()
        {
            internalKey.Close();
        }

        public object GetValue(string name, object defaultValue, RegistryValueOptions options)
        {
            return internalKey.GetValue(name, defaultValue, options);
        }

        public void DeleteSubKeyTree(string name)
        {
            // Every exception is swallowed, so callers cannot tell whether the tree was removed.
            try
            {
                internalKey.DeleteSubKeyTree(name);
            }
            catch (Exception)
            {
                // intentionally don't care
            }
        }

        public string[] GetValueNames()
        {
            // Returns an empty array rather than throwing when no key is wrapped.
            if (internalKey == null)
                return new string[0];

            return internalKey.GetValueNames();
        }

        /// <summary>
        /// Returns null for null input, which keeps "not found" visible through the wrapper layer.
        /// </summary>
        public static LiveRegistryKey Wrap(RegistryKey key)
        {
            if (key == null)
                return null;

            return new LiveRegistryKey(key);
        }

        public int ValueCount
        {
            get { return internalKey.ValueCount; }
        }

        public int SubKeyCount
        {
            get { return internalKey.SubKeyCount; }
        }

        public void DeleteSubKey(string p)
        {
            // This overload does not throw when the subkey is missing.
            internalKey.DeleteSubKey(p, false);
        }

        public void DeleteSubKey(string p, bool throwOnMissingSubKey)
        {
            internalKey.DeleteSubKey(p, throwOnMissingSubKey);
        }
        public string Name
        {
            get
            {
                return internalKey.Name;
            }
        }
    }
}
