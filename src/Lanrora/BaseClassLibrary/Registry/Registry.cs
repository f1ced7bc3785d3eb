using System;
using System.Linq;
using Microsoft.Win32;
using Lanrora.Logger;

namespace Lanrora.BaseClassLibrary.Registry
{
    /// <summary>
    /// Allows to access <see cref="IRegistryKey"/> and consists of mapping to 
    /// <see cref="RegistryKey.CurrentUser"/> to <see cref="IRegistry.CurrentUser"/> and
    /// <see cref="RegistryKey.LocalMachine"/> to <see cref="IRegistry.LocalMachine"/>
    /// </summary>
    public interface IRegistry
    {
        // The HKEY_CURRENT_USER.
        IRegistryKey CurrentUser { get; }

        // The HKEY_LOCAL_MACHINE.
        IRegistryKey LocalMachine { get; }
    }

    //Wrapper interface on top of RegistryKey with a subset of all the RegistryKey
    //methods and its variations.
    /// <summary>
    /// Abstraction layer on top of Microsoft.win32.Registrykey
    /// </summary>
    public interface IRegistryKey : IDisposable
    {
        /// <summary>
        /// Retrieves the count of subkeys of the current key
        /// </summary>
        int SubKeyCount { get; }

        IRegistryKey CreateSubKey(string subkey); // Creates a new subkey or opens an existing subkey.
        IRegistryKey OpenSubKey(string name); // Opens a subkey with read only access.
        IRegistryKey OpenSubKey(string name, bool writeable); // Opens a subkey with write access.

        /// <summary>
        /// Retrieves the count of values in the key.
        /// </summary>
        int ValueCount { get; }

        /// <summary>
        /// Sets the specified name/value pair.
        /// </summary>
        /// <param name="name">Name of value to store.</param>
        /// <param name="value">Data to store.</param>
        void SetValue(string name, object value);

        /// <summary>
        /// Sets the specified name/value pair.
        /// </summary>
        /// <param name="name">The name of the value to be set or removed.</param>
        ///<param name="value">The value to be stored after removal which is done based on whether the 
        /// value is null/empty or not. Passing null will delete the value irrespective
        /// of the existence</param>
        void SetOrDeleteValue(string name, object value);

        /// <summary>
        /// Sets the specified name/value pair on the specified registry key. If the registry key does not 
        /// exist, it is created. If the registry key already exists its values are overwritten.
        /// </summary>
        /// <param name="name">The name of the value to be set.</param>
        /// <param name="value">The value to be stored.</param>
        /// <param name="valueKind">The registry data type to use when storing the data.</param>
        void SetValue(string name, object value, RegistryValueKind valueKind);

        /// <summary>
        /// This method is used to get the registry value for the given name.
        /// </summary>
        /// <param name="name">The name of the value to be retrieved.</param>
        /// <returns>If the value is not set, then this method will return null.</returns>
        object GetValue(string name);

        /// <summary>
        /// Retrieves the specified value. If not found, the defaultValue is returned.
        /// </summary>
        object GetValue(string name, object defaultValue);

        /// <summary>
        /// Retrieves the specified value.  If the key does not exist, the defaultValue is returned.
        /// EXCEPTIONS
        /// Please refer: https://msdn.microsoft.com/en-us/library/microsoft.win32.registrykey.getvalue(v=vs.110).aspx
        /// If the RegistryOptions enumeration contains an invalid value.
        /// -or-
        /// The RegistryOptions.DoNotExpandEnvironmentNames value is specified when querying non-string registry data...
        /// </summary>
        /// <param name="name">The name of the value to retrieve.</param>
        /// <returns>The value associated with name, with any embedded environment variables left unexpanded, or defaultValue if no value is found.</returns>
        object GetValue(string name, object defaultValue, RegistryValueOptions options);

        /// <summary>
        /// Retrieves the type of the value for a specified key name.
        /// </summary>
        /// <param name="name">The key name to check</param>
        /// <returns>
        /// RegistryValueKind is associated with the property of the <see cref="IRegistryKey"/>. It will retrieve the type of the value for 
        /// the given key name. Method will raise an exception if value is not available. By default it is Unknown for all missing values.
        /// IMPORTANT: when the enum is not supported by WPF portal SDK - Microsoft.Win32.RegistryValueKind is returned in its place.
        /// </returns>
        RegistryValueKind GetValueKind(string name);

        /// <summary>
        /// Deletes the specified value from this key.
        /// </summary>
        /// <param name="name">The name of the value to delete.</param>
        void DeleteValue(string name);

        /// <summary>
        /// Deletes the specified value from this key.
        /// </summary>
        /// <param name="name">Name of the value to delete.</param>
        void DeleteValue(string name, bool throwOnMissingValue);

        /// <summary>
        /// Retrieves an array of strings that contains all the subkey names.
        /// </summary>
        /// <returns></returns>
        string[] GetSubKeyNames();

        /// <summary>
        /// Retrieves an array of strings that contains all the value names.
        /// </summary>
        /// <returns></returns>
        string[] GetValueNames();

        /// <summary>
        /// Closes the key and flushes it to disk if the contents have been modified.
        /// ctxregsrv.dll maintians a cache of open registry handles. This helps in
        /// maintaing a cache of open keys. To ensure that the changes to this private
        /// cache in memory is flushed to registry and so that the handle is closed,
        /// this method needs to be explictly called by the consumer of this interface.
        /// </summary>
        void Close();

        /// <summary>
        /// Deletes the specified subkey.
        /// </summary>
        /// <param name="p">The name of the subkey to delete.</param>
        void DeleteSubKey(string p); // Deletes the specified subkey.

        /// <summary>
        /// Deletes the specified subkey and indicates whether an exception should be raised if the specified subkey is not found.
        /// </summary>
        /// <param name="p">The name of the subkey to delete.</param>
        /// <param name="throwOnMissingSubKey">This method will not throw any exceptions if the <paramref name="throwOnMissingSubKey"/>
        /// is false. This base interface indirrectly consumes .Net Framework APIs. 
        /// Read papameter description to set the value.</param>
        void DeleteSubKey(string p, bool throwOnMissingSubKey); // Deletes the specified subkey.

        /// <summary>
        /// Recursively deletes the specified subkey and any child subkeys.
        /// </summary>
        /// <param name="name">The name of the subkey to delete.</param>
        void DeleteSubKeyTree(string name);

        /// <summary>
        /// This method determines the existance of sub-key in the current key object.
        /// </summary>
        bool HasSubKey(string name);

        /// <summary>
        /// Retrieves the full path of the key.
        /// </summary>
        /// <remarks>
        /// Sounds like an idenpotent Getter, but it is not really idenmpotent. The caller environment
        /// has to be aware of Registry.CurrentUser object. If the caller environment's CurrentUser is not the
        /// actual User then this property will not return the correct value.
        /// For clarity,
        /// Scenario
        /// Assume any entity Impersonates and goes through the Web Launch App process. Here in the eventual OpenFile invocation
        /// the Name of the Registry key will be of that of the Current User.
        /// Now any consuming code which closes the key and then invokes this property will not return
        /// the correct name of the key, but will return that of the Web Launch App's UserName (commonly Local System). This 
        /// is because by then local system had taken over as Current User
        /// 
        /// Currently, this property is being used only by the Logging bounded contexts and since this is an improbable scenario, 
        /// its not been handled as of now.
        /// </remarks>
        string Name { get; }
    }
}
