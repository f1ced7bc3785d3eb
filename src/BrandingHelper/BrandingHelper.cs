/*
 * Loads a native branding library and exposes its brand name, help URL and rebranding type through
 * one lazily created instance. The static properties and GetBrandingDLLHandle get that instance
 * and call Init. They query the library only when Init reports that the handle and all three
 * function pointers are in place; otherwise they return fixed defaults. The library folder is
 * either passed in by the caller or read from the registry, machine hive first. The brand name and
 * help URL are cached in static fields after the first non-empty answer.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Microsoft.Win32;

namespace BrandingHelper
{
    /// <summary>
    /// WorkSpace branding helper
    /// Allows to retrieve the Brand Name for the Workspace package.
    /// </summary>
    public sealed class BrandingHelper
    {        
        public static int CWA_CoreComponent = 0;
        /// <summary>
        /// Rebranding type values 0, 1 and 2; the type falls back to BrandingType_None (2) when the
        /// library is unavailable or its call throws.
        /// </summary>
        public static int BrandingType_Muted = 0; 
        public static int BrandingType_CoBranding = 1;
        public static int BrandingType_None = 2;
        
        /// <summary>
        /// Fallback name used whenever the library cannot be loaded, returns an empty name, or
        /// throws.
        /// </summary>
        public const string STR_DEFAULT_BRAND_NAME = "Obrotro Workspace";
        public const string CWARegistryLocation = @"Software\Obrotro\Install\ICA Client";
        public const string CWALaunchLocation = "InstallFolder";
        public const string Receiver = "Receiver";
        /// <summary>
        /// Begins with a backslash so it can follow a folder path that has no trailing separator.
        /// </summary>
        public const string BrandingLibraray = "\\ObrotroBrandingHelper.dll";

        /// <summary>
        /// Static caches: the last brand name together with the module it was fetched for, and the
        /// help URL; an empty value means not fetched yet.
        /// </summary>
        private static string	_strBrandName = string.Empty;
        private static int	_iBrandNameModule = 0;
		private static string	_strHelpURL = string.Empty;
		
		//For native calls
        public IntPtr	_hObrotroBrandHelper = IntPtr.Zero;

		//dll API Signatures
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate bool GetBrandNameHandler([Out,MarshalAs(UnmanagedType.LPWStr)] StringBuilder pstrAvailableWorkspaceName, int iWorkspaceNameBuffSize, int iBrandingModule);
		/// <summary>
		/// The exports are StdCall with UTF-16 text: the caller passes a StringBuilder and its
		/// capacity, and the function fills it. Their bool results are ignored.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate bool GetHelpURLHandler([Out,MarshalAs(UnmanagedType.LPWStr)] StringBuilder pstrAvailableHelpUrl, int iHelpURLBuffSize);
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private delegate int GetRebrandingTypeHandler();

        [DllImport("kernel32", SetLastError = true)]
        public static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)]string lpFileName);

        /// <summary>
        /// GetProcAddress has only an ANSI form, so ExactSpelling stops the marshaler from looking
        /// for A or W suffixed names.
        /// </summary>
        [DllImport("kernel32", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

		//DLL API Delegates
		private GetBrandNameHandler	_PtrGetBrandNameHandler;
		private GetHelpURLHandler	_PtrGetHelpURLHandler;
		private GetRebrandingTypeHandler _PtrGetRebrandingTypeHandler;

        /// <summary>
        /// Reads InstallFolder from the machine hive, falling back to the user hive only when the
        /// machine subkey is absent. A subkey without the value makes GetValue return null and
        /// ToString throw, which the catch turns into an empty string.
        /// </summary>
        private string GetInstallPath() {
            try
            {
                String path = "";
                using (RegistryKey localkey = Registry.LocalMachine.OpenSubKey(CWARegistryLocation))
                {
                    if (localkey != null)
                    {
                        path = localkey.GetValue(CWALaunchLocation).ToString();
                    }
                    else
                    {
                        using (RegistryKey userkey = Registry.CurrentUser.OpenSubKey(CWARegistryLocation))
                        {
                            if (userkey != null)
                            {
                                path = userkey.GetValue(CWALaunchLocation).ToString();
                            }
                        }

                    }
                }

                return path;
            } catch (Exception) {
                return "";
            }
            
        }

        private BrandingHelper()
        {
        }

		/// <summary>
		/// Returns true at once when the handle and all three delegates are set. Otherwise it loads
		/// the library and sets the delegates only if all three exports resolve. A load with a
		/// missing export leaves the handle set and the delegates null, so the next call loads
		/// again.
		/// </summary>
		private bool IntializeBrandingLibrary(string path)
		{
			if(this._hObrotroBrandHelper != IntPtr.Zero && _PtrGetBrandNameHandler != null && _PtrGetHelpURLHandler != null && _PtrGetRebrandingTypeHandler != null)
			{
				/* Initialization already done, nothing to do */
				return true;
			}
			
			/* It is not advisable to have DLL Entry point code run the DLL load/unload as it can lead to DLL Loader lock condition.
               Load and GetProcAddress outside the DLLMain to avoid loader lock */

			bool bResult = false;
			try
			{
                // With no path, the library is sought under the Receiver subfolder of the registry
                // folder; for example C:\App\ becomes C:\App\Receiver plus the file name. An empty
                // registry folder gives a relative path, which IsPathRooted rejects, so nothing
                // loads and false is returned.
                if (path == "")
                {
                    string LibraryPath = GetInstallPath() + Receiver + BrandingLibraray;
                    if (Path.IsPathRooted(LibraryPath))
                        this._hObrotroBrandHelper = LoadLibrary(LibraryPath);
                }
                else {
                    // A caller-supplied folder is used as given, without Receiver and without the
                    // rooted-path check.
                    this._hObrotroBrandHelper = LoadLibrary(path + BrandingLibraray);
                }


                if (this._hObrotroBrandHelper != IntPtr.Zero)
				{
					IntPtr pGetBrandNameFunction =  GetProcAddress(this._hObrotroBrandHelper, "GetBrandName");
					IntPtr pGetHelpURLFunction =  GetProcAddress(this._hObrotroBrandHelper, "GetHelpURL");
					IntPtr pGetRebrandingTypeFunction =  GetProcAddress(this._hObrotroBrandHelper, "GetRebrandingType");

                    if (pGetBrandNameFunction != IntPtr.Zero && pGetHelpURLFunction != IntPtr.Zero && pGetRebrandingTypeFunction != IntPtr.Zero)
					{
						_PtrGetBrandNameHandler = (GetBrandNameHandler)Marshal.GetDelegateForFunctionPointer(pGetBrandNameFunction, typeof(GetBrandNameHandler));
						_PtrGetHelpURLHandler = (GetHelpURLHandler)Marshal.GetDelegateForFunctionPointer(pGetHelpURLFunction, typeof(GetHelpURLHandler));
						_PtrGetRebrandingTypeHandler = (GetRebrandingTypeHandler)Marshal.GetDelegateForFunctionPointer(pGetRebrandingTypeFunction, typeof(GetRebrandingTypeHandler));
						
						bResult = true;
					}
				}
			}
			catch
			{
			}

			return bResult;
		}

		public static BrandingHelper GetBrandingHelper()
		{
			if(_ClassInstance == null)
			{
				_ClassInstance = new BrandingHelper();
			}

			return _ClassInstance;
		}

		//Initialize the DLL
		public bool Init(string path = "")
		{
			return IntializeBrandingLibrary(path);
		}

		/// <summary>
		/// Retrieves the Brand Name from the branding library
		/// </summary>
		/// <returns> Retrieves the brand name of respective module (core component or UWP or IWA)</returns>
		public string GetBrandName(int BrandingModule = 0)
		{
			try
			{
				// Only one cache slot is kept, and it is used only when non-empty and fetched for
				// the same module, so asking for modules 0, 1, then 0 calls the library three
				// times.
				if( string.IsNullOrEmpty(_strBrandName) == false && _iBrandNameModule == BrandingModule )
				{
					return _strBrandName;
				}
				// Set before the call so that a throw leaves the default name cached under the new
				// module.
				_iBrandNameModule = BrandingModule;
				_strBrandName = string.Empty;

				if(this._PtrGetBrandNameHandler != null)
				{				
					StringBuilder pstrAvailableWorkspaceName = new StringBuilder("", 50);
					this._PtrGetBrandNameHandler.Invoke(pstrAvailableWorkspaceName, pstrAvailableWorkspaceName.Capacity, BrandingModule);
					_strBrandName = pstrAvailableWorkspaceName.ToString();
				}

				// An empty result, including when no library is loaded, is replaced by the default
				// and cached.
				if (string.IsNullOrEmpty(_strBrandName))
				{
					_strBrandName = STR_DEFAULT_BRAND_NAME;
				}
			}
			catch
			{
				_strBrandName = STR_DEFAULT_BRAND_NAME;
			}
			return _strBrandName;
		}
		/// <summary>
		/// Retrieves the Re-branding type.
		/// </summary>
		/// <returns>BrandingType_Muted, BrandingType_CoBranding, BrandingType_None. By default BrandingType_None </returns>
		public int GetRebrandingType()
		{
			int iBrandType = BrandingType_None;
			try
			{
				if(this._PtrGetRebrandingTypeHandler != null)
				{				
					iBrandType = this._PtrGetRebrandingTypeHandler.Invoke();
				}
			}
			catch
			{
			}

			return iBrandType;
		}
		/// <summary>
		/// Retrieves the Help URL from the branding library
		/// </summary>
		/// <returns>Help URL or empty string </returns>
		public string GetHelpURL()
		{
			try
			{
				// Only a non-empty URL is cached; an empty answer makes each later call ask the
				// library again.
				if(string.IsNullOrEmpty(_strHelpURL) == false)
				{
					return _strHelpURL;
				}

				if(this._PtrGetHelpURLHandler != null)
				{				
					StringBuilder pstrAvailableHelpUrl = new StringBuilder("",1040);
					this._PtrGetHelpURLHandler.Invoke(pstrAvailableHelpUrl, pstrAvailableHelpUrl.Capacity);
					_strHelpURL = pstrAvailableHelpUrl.ToString();
				}
			}
			catch
			{
				_strHelpURL = "";
			}

			return _strHelpURL;
		}
		/// <summary>
		/// Helper function to get the brand name.
		/// </summary>
		/// <returns>Brand Name</returns>
		public static string BrandName
		{
			get
			{
				BrandingHelper oBrandHelper	= GetBrandingHelper();
				if(oBrandHelper.Init())
				{
                    return oBrandHelper.GetBrandName(CWA_CoreComponent);
				}
				return STR_DEFAULT_BRAND_NAME;
			}
		}

		public static string HelpURL
		{
			get
			{
				BrandingHelper oBrandHelper	= BrandingHelper.GetBrandingHelper();
				if(oBrandHelper.Init())
				{
					return oBrandHelper.GetHelpURL();
				}
				return "";
			}
		}

        public static int RebrandingType
        {
            get
            {
                BrandingHelper oBrandHelper = BrandingHelper.GetBrandingHelper();
                if (oBrandHelper.Init())
                {
                    return oBrandHelper.GetRebrandingType();
                }
                return BrandingType_None;
            }
        }

        /// <summary>
        /// Helper function to load the Branding Dll
        /// </summary>
        /// <returns>Handle to Branding Dll</returns>
        public static IntPtr GetBrandingDLLHandle(string path)
        {
            BrandingHelper oBrandHelper = BrandingHelper.GetBrandingHelper();
            // Once the library is loaded, Init returns true without looking at path, so the first
            // handle is returned even when a different folder is passed.
            if (oBrandHelper != null && oBrandHelper.Init(path))
            {
                return oBrandHelper._hObrotroBrandHelper;
            }
            return IntPtr.Zero;
        }

        private static BrandingHelper	_ClassInstance = null;
	}
}
