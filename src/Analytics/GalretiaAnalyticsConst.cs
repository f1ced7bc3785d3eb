/*
 * Holds the fixed strings that name analytics events and their data: two categories, five actions,
 * one custom dimension and the keys of event properties. Callers pass these as plain strings, so
 * changing a value changes the data they send, while renaming a constant only changes code.
 */
namespace Analytics
{
    /// <summary>
    /// Categories, actions, custom dimensions and property names of the analytics events
    /// </summary>
    public static class GalretiaAnalyticsConst
    {
        /// <summary>
        /// C# copies const values into the code that uses them, so a changed value reaches other
        /// assemblies only after they are recompiled.
        /// </summary>
        public const string CATEGORY_PERFORMANCE = "performance";
        public const string CATEGORY_SESSION = "session";

        /// <summary>
        /// Actions for the login and launch flows; the three cwa_rtu ones differ by whether a
        /// login, a token refresh or neither is needed.
        /// </summary>
        public const string ACTION_CWA_FTU = "cwa_ftu";
        public const string ACTION_CWA_RTU_LOGIN_NOT_NEEDED = "cwa_rtu_login_not_needed";
        public const string ACTION_CWA_RTU_TOKEN_REFRESH_NEEDED = "cwa_rtu_token_refresh_needed";
        public const string ACTION_CWA_RTU_LOGIN_NEEDED = "cwa_rtu_login_needed";
        public const string ACTION_ICA_FILE_DOWNLOAD = "ica_file_download";

        public const string CUSTOM_DIMENSION_WORKSPACE_URL = "workspace_url";

        public const string PROPERTIES_LAUNCH_SOURCE = "launch_source";
        public const string PROPERTIES_INAPP_LAUNCH = "inapp_launch";
        public const string PROPERTIES_TRANSACTION_ID = "transaction_id";
        public const string PROPERTIES_SESSION_LAUNCH = "session_launch";
        public const string PROPERTIES_COMPONENT = "component";
        public const string PROPERTIES_TYPE = "type";
        public const string PROPERTIES_DESTINATION_COMPONENT = "destination_component";
        public const string PROPERTIES_TIME = "time";
        public const string PROPERTIES_CODE = "code";
        public const string PROPERTIES_MESSAGE = "message";
        public const string PROPERTIES_USER_SAM_ACCOUNT_NAME = "user_sam_account_name";
        public const string PROPERTIES_RESOURCE_ID = "resource_id";
        public const string PROPERTIES_SENDER_VERSION = "sender_version";
        public const string PROPERTIES_SENDER_PLATFORM = "sender_platform";
        public const string PROPERTIES_RESOURCE_NAME = "resource_name";
        public const string PROPERTIES_USER_UPN = "user_upn";
        public const string PROPERTIES_USER_ID = "user_id";
        public const string PROPERTIES_USER_SID = "user_sid";
    }
}
