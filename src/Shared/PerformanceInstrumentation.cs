/*
 * Measures the time from application start to a usable workspace and reports the timings to an
 * analytics client as JSON. PerformanceInstrumentation registers one handler with EventManager
 * when a feature flag allows it. After application start it routes each event to one of two
 * trackers: the first-time-use flow once the add-account window or flow starts, otherwise the
 * returning-user flow. Each tracker records event times by name and per-URL navigation spans. A
 * WorkspaceLoaded event makes the tracker build its report on a worker thread and then clear both
 * trackers' maps. A LoginFailed event clears them too and switches routing back to the
 * returning-user flow.
 */
using Analytics;
using FeatureFlagDotNetHelper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Instrumentation;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;


namespace Shared
{
    /// <summary>
    /// Fields of the first-time-use report, in seconds except the two counts; Newtonsoft serializes
    /// the public fields under these names.
    /// </summary>
    public class FTUActionLabel
    {
        public Double timeToShowAddAccountWindow;
        public Double timeToLoginPage;
        public Double timeToFinishAuth;
        public Double estimatedIdleTime;
        public Double timeToUsableWorkspace;
        public int numberOfUrlsNavigatedForAuth;
        public int numberOfUrlsWithHighIdleTime;
        public Double totalTimeToWorkspace;
    }

    public class RTULoginNeededActionLabel {
        public Double timeToLoginPage;
        public Double timeToFinishAuth;
        public Double estimatedIdleTime;
        public Double timeToUsableWorkspace;
        public int numberOfUrlsNavigatedForAuth;
        public int numberOfUrlsWithHighIdleTime;
        public Double totalTimeToWorkspace;
    }

    public class RTULoginNotNeededActionLabel {
        public Double totalTimeToWorkspace;
    }

    public class RTUTokenRefreshNeededActionLabel {
        public Double timeToRefresh;
        public Double timeToWorkspace;
        public Double totalTimeToWorkspace;
    }

    public abstract class BaseLoginFlow
    {
        /// <summary>
        /// Event time by event name, plus one entry per URL keyed as the URL followed by
        /// UrlNavigationStarted; a later event of the same name overwrites the earlier time.
        /// </summary>
        protected Dictionary<string, DateTime> _eventsMap;
        protected string _workspaceUrl;
        /// <summary>
        /// Per URL, the start and end time of its navigation; these spans feed the auth time, the
        /// idle time and the URL counts.
        /// </summary>
        protected Dictionary<string, Tuple<DateTime, DateTime>> _timeTakenToNavigateUrls;
        /// <summary>
        /// Navigation id to the URL it is currently loading; an id is removed once its finish is
        /// recorded.
        /// </summary>
        protected Dictionary<ulong, string> _navigationIdToUrlMap;

        public BaseLoginFlow()
        {
            _eventsMap = new Dictionary<string, DateTime>();
            _timeTakenToNavigateUrls = new Dictionary<string, Tuple<DateTime, DateTime>>();
            _navigationIdToUrlMap = new Dictionary<ulong, string>();
        }

        public void ClearMaps()
        {
            _eventsMap?.Clear();
            _timeTakenToNavigateUrls?.Clear();
            _navigationIdToUrlMap?.Clear();
        }

        public virtual void ProcessEvent(BaseEventArgs e)
        {
            if (e is UrlNavigationStartedEventArgs)
            {
                var e1 = e as UrlNavigationStartedEventArgs;
                // A new start under an id already in flight means the navigation moved to another
                // URL, so the previous URL's span closes at this start. Example: id 7 starts at A
                // at 0 s, then at B at 2 s; A gets (0, 2) and B's start is 2.
                if (_navigationIdToUrlMap.ContainsKey(e1.NavigationId))
                {
                    var url = _navigationIdToUrlMap[e1.NavigationId];
                    if (_eventsMap.ContainsKey($"{url}UrlNavigationStarted"))
                    {
                        _timeTakenToNavigateUrls[url] = Tuple.Create(_eventsMap[$"{url}UrlNavigationStarted"], e1.EventDateTime);
                    }
                }
                _eventsMap[$"{e1.Url}UrlNavigationStarted"] = e1.EventDateTime;
                _navigationIdToUrlMap[e1.NavigationId] = e1.Url;
            }
            else if (e is UrlNavigationFinishedEventArgs)
            {
                var e1 = e as UrlNavigationFinishedEventArgs;
                // The span is keyed by the finish event's own URL and is recorded only when that
                // URL has a start time and the id is still in flight; a repeated finish for the
                // same id is ignored.
                if (_navigationIdToUrlMap.ContainsKey(e1.NavigationId) && _eventsMap.ContainsKey($"{e1.Url}UrlNavigationStarted"))
                {
                    _timeTakenToNavigateUrls[e1.Url] = Tuple.Create(_eventsMap[$"{e1.Url}UrlNavigationStarted"], e1.EventDateTime);
                    _navigationIdToUrlMap.Remove(e1.NavigationId);
                }
            }
            else if(e is AddAccountFlowFinishedEventArgs || e is LoginPageLoadedEventArgs) {
                if (!_eventsMap.ContainsKey("AddAccountFlowFinished") || !_eventsMap.ContainsKey("LoginPageLoaded"))
                {
                    _eventsMap[e.EventName] = e.EventDateTime;
                }
            }
            else
            {
                _eventsMap[e.EventName] = e.EventDateTime;
                if (e is LoginStartedEventArgs)
                {
                    _workspaceUrl = (e as LoginStartedEventArgs).WorkspaceUrl;
                }
                else if (e is RefreshTokenFlowFinishedEventArgs)
                {
                    _workspaceUrl = (e as RefreshTokenFlowFinishedEventArgs).WorkspaceUrl;
                } else if(e is LoginFailedEventArgs)
                {
                    // Login failure clears both trackers, including the time just stored, and
                    // routes later events to the returning-user flow.
                    PerformanceInstrumentation.ClearMaps();
                    PerformanceInstrumentation.FTUFlowFinished();
                } else if (e is WorkspaceLoadedEventArgs)
                {
                    _workspaceUrl = (e as WorkspaceLoadedEventArgs).WorkspaceUrl;
                    // The loaded event ends a flow: its URL replaces any earlier one and the
                    // report is started.
                    SendGAPayload();
                }
            }
        }

        /// <summary>
        /// Sums the lengths of all recorded spans, counting overlapping spans in full. Example: (0,
        /// 2) and (3, 5) give 4 seconds; with no spans the result is 0.
        /// </summary>
        public Double CalculateTimeToFinishAuth()
        {
            Double timeToFinishAuth = 0.0;
            foreach (var kvp in _timeTakenToNavigateUrls)
            {
                timeToFinishAuth += (kvp.Value.Item2 - kvp.Value.Item1).TotalSeconds;
            }

            return timeToFinishAuth;
        }

        public (double, int) CalculateIdleTimeAndUrlsWithHighIdleTime()
        {
            // Orders spans by start and adds each gap from the previous span's end to the next
            // span's start; a gap above one second counts as high idle. Example: (0, 2), (3, 5),
            // (5.5, 6) give gaps of 1 and 0.5, so 1.5 seconds with a count of 0, since 1 is not
            // above 1. Overlaps give negative gaps that lower the total.
            var sortedValues = _timeTakenToNavigateUrls.Values.OrderBy(v => v.Item1).ToList();
            Double estimatedIdleTime = 0.0;
            int numberOfUrlsWithHighIdleTime = 0;
            for (int i = 1; i < sortedValues.Count; i++)
            {
                estimatedIdleTime += (sortedValues[i].Item1 - sortedValues[i - 1].Item2).TotalSeconds;
                if ((sortedValues[i].Item1 - sortedValues[i - 1].Item2).TotalSeconds > 1)
                {
                    numberOfUrlsWithHighIdleTime++;
                }
            }
            return (estimatedIdleTime, numberOfUrlsWithHighIdleTime);
        }

        public abstract void SendGAPayload();

    }

    public class FTUFlow : BaseLoginFlow
    {
        public override void SendGAPayload()
        {
            Task.Run(() =>
            {
                try
                {
                    var idleTimeData = CalculateIdleTimeAndUrlsWithHighIdleTime();

                    FTUActionLabel actionLabel = new FTUActionLabel();
                    // Each lookup throws KeyNotFoundException if that event was never recorded,
                    // and the catch then drops the report without logging.
                    actionLabel.timeToShowAddAccountWindow = (_eventsMap["AddAccountWindowDisplayed"] - _eventsMap["OnApplicationStart"]).TotalSeconds;
                    actionLabel.timeToLoginPage = (_eventsMap["AddAccountFlowFinished"] - _eventsMap["AddAccountFlowStarted"]).TotalSeconds;
                    actionLabel.timeToFinishAuth = CalculateTimeToFinishAuth();
                    actionLabel.estimatedIdleTime = idleTimeData.Item1;
                    actionLabel.timeToUsableWorkspace = (_eventsMap["WorkspaceLoaded"] - _eventsMap["WorkspaceLoadStarted"]).TotalSeconds;
                    actionLabel.numberOfUrlsNavigatedForAuth = _timeTakenToNavigateUrls.Count;
                    actionLabel.numberOfUrlsWithHighIdleTime = idleTimeData.Item2;
                    // The total adds the four phase times; idle time is reported separately and is
                    // not added.
                    actionLabel.totalTimeToWorkspace = (actionLabel.timeToShowAddAccountWindow + actionLabel.timeToLoginPage + actionLabel.timeToFinishAuth + actionLabel.timeToUsableWorkspace);

                    AnalyticsProperty[] properties = new AnalyticsProperty[1];
                    properties[0].propertyName = GalretiaAnalyticsConst.CUSTOM_DIMENSION_WORKSPACE_URL;
                    properties[0].propertyValue = _workspaceUrl;
                    PerformanceInstrumentation._galretiaAnalytics.LogEventWithProperties(GalretiaAnalyticsConst.CATEGORY_PERFORMANCE, GalretiaAnalyticsConst.ACTION_CWA_FTU, JsonConvert.SerializeObject(actionLabel), 1, properties, properties.Length, true);
                }
                catch (Exception)
                {
                }
                finally {
                    // Whether or not the report was sent, routing returns to the returning-user
                    // flow and both trackers' maps are cleared.
                    PerformanceInstrumentation.FTUFlowFinished();
                    PerformanceInstrumentation.ClearMaps();
                }
            });
            
        }
    }

    public class RTUFlow : BaseLoginFlow
    {
        public override void SendGAPayload()
        {
            Task.Run(() =>
            {
                try
                {
                    AnalyticsProperty[] properties = new AnalyticsProperty[1];
                    properties[0].propertyName = GalretiaAnalyticsConst.CUSTOM_DIMENSION_WORKSPACE_URL;
                    properties[0].propertyValue = _workspaceUrl;
                    // Exactly the start and loaded times means no login or refresh took place. Any
                    // navigation adds URL-keyed entries to this map, which raises the count and
                    // leads to the last branch.
                    if (_eventsMap.Count == 2 && _eventsMap.ContainsKey("OnApplicationStart") && _eventsMap.ContainsKey("WorkspaceLoaded"))
                    {
                        RTULoginNotNeededActionLabel actionLabel = new RTULoginNotNeededActionLabel();
                        actionLabel.totalTimeToWorkspace = (_eventsMap["WorkspaceLoaded"] - _eventsMap["OnApplicationStart"]).TotalSeconds;
                        PerformanceInstrumentation._galretiaAnalytics.LogEventWithProperties(GalretiaAnalyticsConst.CATEGORY_PERFORMANCE, GalretiaAnalyticsConst.ACTION_CWA_RTU_LOGIN_NOT_NEEDED, JsonConvert.SerializeObject(actionLabel), 1, properties, properties.Length, true);
                    } else if (_eventsMap.Count == 4 && _eventsMap.ContainsKey("RefreshTokenFlowFinished") && _eventsMap.ContainsKey("OnApplicationStart") && _eventsMap.ContainsKey("WorkspaceLoadStarted")&& _eventsMap.ContainsKey("WorkspaceLoaded"))
                    {
                        // Reached only when exactly the start, refresh-finished,
                        // workspace-load-start and loaded times are stored; refresh time runs from
                        // application start.
                        RTUTokenRefreshNeededActionLabel rTUTokenRefreshNeeded = new RTUTokenRefreshNeededActionLabel();
                        rTUTokenRefreshNeeded.timeToRefresh = (_eventsMap["RefreshTokenFlowFinished"] - _eventsMap["OnApplicationStart"]).TotalSeconds;
                        rTUTokenRefreshNeeded.timeToWorkspace = (_eventsMap["WorkspaceLoaded"] - _eventsMap["WorkspaceLoadStarted"]).TotalSeconds;
                        rTUTokenRefreshNeeded.totalTimeToWorkspace = rTUTokenRefreshNeeded.timeToRefresh + rTUTokenRefreshNeeded.timeToWorkspace;
                        PerformanceInstrumentation._galretiaAnalytics.LogEventWithProperties(GalretiaAnalyticsConst.CATEGORY_PERFORMANCE, GalretiaAnalyticsConst.ACTION_CWA_RTU_TOKEN_REFRESH_NEEDED, JsonConvert.SerializeObject(rTUTokenRefreshNeeded), 1,properties,properties.Length, true);
                    } else
                    { 
                        // Otherwise a login is assumed; a missing LoginPageLoaded or workspace
                        // time throws, and the catch drops the report.
                        var idleTimeData = CalculateIdleTimeAndUrlsWithHighIdleTime();

                        RTULoginNeededActionLabel actionLabel = new RTULoginNeededActionLabel();
                        // Unlike the first-time-use report, the login-page time here is measured
                        // from application start.
                        actionLabel.timeToLoginPage = (_eventsMap["LoginPageLoaded"] - _eventsMap["OnApplicationStart"]).TotalSeconds;
                        actionLabel.timeToFinishAuth = CalculateTimeToFinishAuth();
                        actionLabel.estimatedIdleTime = idleTimeData.Item1;
                        actionLabel.timeToUsableWorkspace = (_eventsMap["WorkspaceLoaded"] - _eventsMap["WorkspaceLoadStarted"]).TotalSeconds;
                        actionLabel.numberOfUrlsNavigatedForAuth = _timeTakenToNavigateUrls.Count;
                        actionLabel.numberOfUrlsWithHighIdleTime = idleTimeData.Item2;
                        actionLabel.totalTimeToWorkspace = (actionLabel.timeToLoginPage + actionLabel.timeToFinishAuth + actionLabel.timeToUsableWorkspace);
                        PerformanceInstrumentation._galretiaAnalytics.LogEventWithProperties(GalretiaAnalyticsConst.CATEGORY_PERFORMANCE, GalretiaAnalyticsConst.ACTION_CWA_RTU_LOGIN_NEEDED, JsonConvert.SerializeObject(actionLabel), 1, properties, properties.Length, true);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    PerformanceInstrumentation.ClearMaps();
                }
            });

        }
    }

    public class PerformanceInstrumentation
    {
        public static FeatureFlagDotNetHelper.FeatureFlagDotNetHelper ldFeatureFlagHelper = FeatureFlagDotNetHelper.FeatureFlagDotNetHelper.GetFeatureFlagHelper();
        private static bool IsPerformanceInstrumentationEnabled = false;
        /// <summary>
        /// Names registered with EventManager; they match the EventName values of the
        /// event-argument types.
        /// </summary>
        static List<string> _eventsOfInterest = new List<string>() { "OnApplicationStart",
                                                                    "AddAccountWindowDisplayed",
                                                                    "AddAccountFlowStarted",
                                                                    "AddAccountFlowFinished",
                                                                    "LoginPageLoadStarted",
                                                                    "LoginPageLoaded",
                                                                    "LoginStarted",
                                                                    "LoginFinished",
                                                                    "WorkspaceLoadStarted",
                                                                    "WorkspaceLoaded",
                                                                    "UrlNavigationStarted",
                                                                    "UrlNavigationFinished",
                                                                    "LoginFailed",
                                                                    "RefreshTokenFlowFinished"
                                                                    };

        public static IGalretiaAnalytics _galretiaAnalytics = Analytics.GalretiaAnalytics.GetAnalytics();

        private FTUFlow _FTUFlow;
        private RTUFlow _RTUFlow;
        private static PerformanceInstrumentation _instance;

        /// <summary>
        /// Routing flag: true sends events to the first-time-use tracker, false to the
        /// returning-user tracker.
        /// </summary>
        private bool isFTUFlow;

        /// <summary>
        /// Needs the instance that RegisterForEvents creates; called from the first-time-use report
        /// and on login failure.
        /// </summary>
        public static void FTUFlowFinished() {
            _instance.isFTUFlow = false;
        }

        /// <summary>
        /// When the flag is off, only the flag is read. Each call adds the handler again, so
        /// calling twice without UnregisterForEvents makes every event be processed twice.
        /// </summary>
        public static void RegisterForEvents()
        {
            ldFeatureFlagHelper.Init("");
            IsPerformanceInstrumentationEnabled= ldFeatureFlagHelper.isPerformanceInstrumentationEnabled();
            if (IsPerformanceInstrumentationEnabled) {
                    if (_instance == null)
                    {
                        _instance = new PerformanceInstrumentation();
                    }
                EventManager.Register(_eventsOfInterest, _instance.OnEventReceived);
            }
        }

        public static void UnregisterForEvents()
        {
            if (_instance != null)
            {
                EventManager.Unregister(_eventsOfInterest, _instance.OnEventReceived);
            }
        }

        public static void ClearMaps() {
            _instance?._FTUFlow?.ClearMaps();
            _instance?._RTUFlow?.ClearMaps();
        }

        private PerformanceInstrumentation() { }

        /// <summary>
        /// OnApplicationStart must arrive first, because it creates the trackers, and any other
        /// event before it would call a method on a null tracker. It goes to both trackers so that
        /// either report can measure from it.
        /// </summary>
        public void OnEventReceived(object sender, EventArgs e)
        {
            if (e is OnApplicationStartEventArgs)
            {
                // Existing trackers are kept, so their maps survive a repeated start event.
                _instance._FTUFlow = _instance._FTUFlow ?? new FTUFlow();
                _instance._RTUFlow = _instance._RTUFlow ?? new RTUFlow();
                _instance._FTUFlow.ProcessEvent(e as BaseEventArgs);
                _instance._RTUFlow.ProcessEvent(e as BaseEventArgs);
                return;
            }
            else if (e is AddAccountFlowStartedEventArgs || e is AddAccountWindowDisplayedEventArgs)
            {
                // The add-account events switch routing for themselves and for every later event
                // until FTUFlowFinished resets it.
                _instance.isFTUFlow = true;
            }
            if (_instance.isFTUFlow)
            {
                _instance._FTUFlow.ProcessEvent(e as BaseEventArgs);
            }
            else {
                _instance._RTUFlow.ProcessEvent(e as BaseEventArgs);
            }

        }
    }
}
