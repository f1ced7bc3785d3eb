/*
 * Builds and sends one analytics event describing the outcome of an ICA file download for a
 * session launch. A SessionLaunchEvent is built once with the store's identifiers. Each send takes
 * a SessionLaunchAnalyticsProperties, turns its LaunchResult into a code and message from
 * LaunchResultInfo's fixed table, and merges them with the store and per-launch fields into a
 * name/value list. It then traces that payload and hands it to ICtxAnalytics. Validator supplies
 * the argument checks; failures inside a send are traced and reported as false rather than thrown.
 */
using Analytics;
using Lanrora.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ICtxAnalytics = Analytics.IGalretiaAnalytics;
using CtxAnalyticsConst = Analytics.GalretiaAnalyticsConst;

namespace Lanrora.BaseClassLibrary.SessionLaunchEvent
{
    /// <summary>
    /// Code and message pair reported for one LaunchResult. The fields are internal, so only this
    /// assembly fills or reads them.
    /// </summary>
    public class LaunchResultInfo
    {
        internal string Code;
        internal string Message;


        /// <summary>
        /// Fixed lookup from LaunchResult to its reported code and message. A result missing from
        /// the table makes the indexer throw KeyNotFoundException, which the send method catches
        /// and turns into false.
        /// </summary>
        internal static IReadOnlyDictionary<LaunchResult, LaunchResultInfo> LaunchResultDictionary =
            new Dictionary<LaunchResult, LaunchResultInfo>
            {
                {
                    LaunchResult.Success, new LaunchResultInfo
                    {
                        Code = "CWA-ICADOWNLOAD_SUCCESS",
                        Message = "ICA file downloaded successfully."
                    }
                },
                {
                    LaunchResult.CouldNotContactStore, new LaunchResultInfo
                    {
                        Code = "CWA-ICADOWNLOAD_ERR_00001",
                        Message = "Unable to connect to store due to no response."
                    }
                },
                {
                    LaunchResult.Cancelled, new LaunchResultInfo
                    {
                        Code = "CWA-ICADOWNLOAD_ERR_00002",
                        Message = "User has cancelled the session launch."
                    }
                },
                {
                    LaunchResult.CertificateError, new LaunchResultInfo
                    {
                        Code = "CWA-ICADOWNLOAD_ERR_00003",
                        Message = "Unable to connect to store. Ensure that the server certificates are valid."
                    }
                },
                {
                    LaunchResult.AppRemoved, new LaunchResultInfo
                    {
                        Code = "CWA-ICADOWNLOAD_ERR_00004",
                        Message = "The resource to launch either does not exist, not enabled or not visible to user."
                    }
                },
                {
                    LaunchResult.UnavailableDesktop, new LaunchResultInfo
                    {
                        Code = "CWA-ICADOWNLOAD_ERR_00005",
                        Message = "No workstations are available for this request."
                    }
                },
                {
                    LaunchResult.NotLicensed, new LaunchResultInfo
                    {
                        Code = "CWA-ICADOWNLOAD_ERR_00006",
                        Message = "The server does not have the required license to perform the requested activity."
                    }
                },
                {
                    LaunchResult.CouldNotConnectToWorkstation, new LaunchResultInfo
                    {
                        Code = "CWA-ICADOWNLOAD_ERR_00007",
                        Message = "Server has refused connection to workstation."
                    }
                },
                {
                    LaunchResult.WorkstationInMaintenance, new LaunchResultInfo
                    {
                        Code = "CWA-ICADOWNLOAD_ERR_00008",
                        Message = "The requested workstation is under maintenance and is unavailable for use."
                    }
                },
                {
                    LaunchResult.SessionLimitExceeded, new LaunchResultInfo
                    {
                        Code = "CWA-ICADOWNLOAD_ERR_00009",
                        Message = "Maximum session limit reached."
                    }
                },
                {
                    LaunchResult.Error, new LaunchResultInfo
                    {
                        Code = "CWA-ICADOWNLOAD_ERR_00010",
                        Message = "General error that cannot be further specified."
                    }
                },
                {
                    LaunchResult.IcaFileDownloadStart, new LaunchResultInfo
                    {
                        Code = "CWA-ICADOWNLOAD_START",
                        Message = "ICA file download started."
                    }
                }
            };
        }

    public class SessionLaunchEvent
    {
        private readonly ICtxAnalytics analytics = null;
        private readonly string configUrl;
        private readonly string serviceRecordId;
        private readonly string username;
        private readonly bool isStoreCASEnabled;

        /// <summary>
        /// Constant values sent in every event for the session-launch flag, the sending component
        /// and the destination component.
        /// </summary>
        private const string SessionLaunch = "yes";
        private const string DestinationComponent = "WSP";
        private const string LaunchComponent = "CWA_Native";

        public SessionLaunchEvent(ICtxAnalytics analytics, string configUrl, string serviceRecordId, string username, bool isCASEnabled = true)
        {
            // With CAS disabled the object does nothing: validation is skipped, all fields stay
            // null and every send returns false.
            isStoreCASEnabled = isCASEnabled;
            if(!isStoreCASEnabled)
            {
                return;
            }

            // Nothing catches these checks here, so a null analytics object or a blank URL, record
            // id or username throws out of the constructor.
            Validator.ValidateObject(analytics, nameof(analytics));
            Validator.ValidateString(configUrl, nameof(configUrl));
            Validator.ValidateString(serviceRecordId, nameof(serviceRecordId));
            Validator.ValidateString(username, nameof(username));

            this.analytics = analytics;
            this.configUrl = configUrl;
            this.serviceRecordId = serviceRecordId;
            this.username = username;
        }

        /// <summary>
        /// Returns true only when the analytics call reports success. It returns false when CAS is
        /// disabled or anything fails, and never throws.
        /// </summary>
        public bool SendIcaDownloadStatusCasEvent(SessionLaunchAnalyticsProperties sessionLaunchAnalyticsProperties)
        {
            if(!isStoreCASEnabled)
            {
                return false;
            }

            try
            {
                // These throw on a null properties object or a blank TransactionId; the catch
                // below turns that into false.
                Validator.ValidateObject(sessionLaunchAnalyticsProperties, nameof(sessionLaunchAnalyticsProperties));
                Validator.ValidateString(sessionLaunchAnalyticsProperties.TransactionId, "TransactionId");

                // The collection initializer calls Add, so two equal keys would throw
                // ArgumentException, which also ends as false. EventType is sent as its
                // lower-cased enum name and the time as an XML UTC timestamp ending in Z. Optional
                // fields such as ResourceId or UserUPN are passed through as is, null included.
                var properties = new Dictionary<string, string>
                {
                    {CtxAnalyticsConst.PROPERTIES_LAUNCH_SOURCE, CtxAnalyticsConst.PROPERTIES_INAPP_LAUNCH},
                    {"store_id", serviceRecordId},
                    {"store_url", configUrl},
                    {"store_username", username},
                    {CtxAnalyticsConst.PROPERTIES_TRANSACTION_ID, sessionLaunchAnalyticsProperties.TransactionId},
                    {CtxAnalyticsConst.PROPERTIES_SESSION_LAUNCH, SessionLaunch},
                    {CtxAnalyticsConst.PROPERTIES_COMPONENT, LaunchComponent},
                    {CtxAnalyticsConst.PROPERTIES_TYPE, sessionLaunchAnalyticsProperties.EventType.ToString().ToLower()},
                    {CtxAnalyticsConst.PROPERTIES_DESTINATION_COMPONENT, DestinationComponent},
                    {CtxAnalyticsConst.PROPERTIES_TIME, XmlConvert.ToString(DateTime.UtcNow,XmlDateTimeSerializationMode.Utc)},
                    {CtxAnalyticsConst.PROPERTIES_CODE, LaunchResultInfo.LaunchResultDictionary[sessionLaunchAnalyticsProperties.LaunchResult].Code},
                    {CtxAnalyticsConst.PROPERTIES_MESSAGE, LaunchResultInfo.LaunchResultDictionary[sessionLaunchAnalyticsProperties.LaunchResult].Message},
                    {CtxAnalyticsConst.PROPERTIES_USER_SAM_ACCOUNT_NAME, sessionLaunchAnalyticsProperties.UserSAMAccountName},
                    {CtxAnalyticsConst.PROPERTIES_RESOURCE_ID, sessionLaunchAnalyticsProperties.ResourceId},
                    {CtxAnalyticsConst.PROPERTIES_SENDER_VERSION, sessionLaunchAnalyticsProperties.CwaVersion },
                    {CtxAnalyticsConst.PROPERTIES_SENDER_PLATFORM, sessionLaunchAnalyticsProperties.WindowsVersion },
                    {CtxAnalyticsConst.PROPERTIES_RESOURCE_NAME, sessionLaunchAnalyticsProperties.ResourceName },
                    {CtxAnalyticsConst.PROPERTIES_USER_UPN, sessionLaunchAnalyticsProperties.UserUPN },
                };

                // User id and SID are added only when non-blank. They go through the indexer, so
                // they overwrite an existing key instead of throwing.
                if (!string.IsNullOrWhiteSpace(sessionLaunchAnalyticsProperties.UserId))
                {
                    properties[CtxAnalyticsConst.PROPERTIES_USER_ID] = sessionLaunchAnalyticsProperties.UserId;
                }

                if (!string.IsNullOrWhiteSpace(sessionLaunchAnalyticsProperties.UserSID))
                {
                    properties[CtxAnalyticsConst.PROPERTIES_USER_SID] = sessionLaunchAnalyticsProperties.UserSID;
                }

                // Flattened into the array shape LogEventWithProperties takes; its Length is
                // passed as the property count.
                var analyticsProperties = properties.Select(pd => new AnalyticsProperty
                {
                    propertyName = pd.Key,
                    propertyValue = pd.Value
                }).ToArray();

                // The whole payload, including the username and account names, is written to the
                // launch trace.
                Tracer.Launch.Trace("Ica file download status event payload: " + string.Join(", ", properties.Select(p => p.Key + " : " + p.Value)));

                // Only a return value of exactly 1 counts as success; any other value gives false.
                return analytics.LogEventWithProperties(CtxAnalyticsConst.CATEGORY_SESSION,//Category
                                            CtxAnalyticsConst.ACTION_ICA_FILE_DOWNLOAD,//Action
                                            string.Empty,//Label
                                            1,//Value
                                            analyticsProperties,//User defined properties
                                            analyticsProperties.Length,//Property count
                                            true//Record Metrix
                                            ) == 1;
            }
            catch (Exception ex)
            {
                // Any exception from validation, the table lookup or the analytics call ends here,
                // so callers only ever see true or false.
                Tracer.Launch.Error(ex, "Error occurred while sending ica file download failure CAS event.");
                return false;
            }
        }
    }

    /// <summary>
    /// Per-launch input to the send method. TransactionId must be non-blank, UserId and UserSID are
    /// optional, and the remaining strings are copied into the payload unchecked.
    /// </summary>
    public class SessionLaunchAnalyticsProperties
    {
        public string TransactionId;
        public LaunchResult LaunchResult;
        public EventType EventType;
        public string UserId;
        public string UserSID;
        public string UserSAMAccountName;
        public string ResourceId;
        public string CwaVersion;
        public string WindowsVersion;
        public string ResourceName;
        public string UserUPN;
    }

    /// <summary>
    /// Argument checks that write their message to the launch trace before throwing.
    /// </summary>
    public static class Validator
    {
        public static void ValidateObject(object inputValue, string inputName)
        {
            if (inputValue == null)
            {
                string exceptionMessage = $"Value of {inputName} is null.";
                Tracer.Launch.Trace(exceptionMessage);
                throw new ArgumentNullException(exceptionMessage);
            }
        }

        public static bool ValidateString(string inputValue, string inputName, bool suppressException = false)
        {
            // Null, empty and whitespace-only strings all fail. A null value prints as nothing,
            // for example "Value of TransactionId is ."; with suppressException the failure is
            // returned as false instead of thrown.
            if (string.IsNullOrWhiteSpace(inputValue))
            {
                string exceptionMessage = $"Value of {inputName} is {inputValue}.";
                Tracer.Launch.Trace(exceptionMessage);
                
                if (!suppressException)
                    throw new ArgumentException(exceptionMessage);

                return false;
            }

            return true;
        }
    }
}
