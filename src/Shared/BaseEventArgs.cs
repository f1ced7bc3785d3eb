/*
 * Defines the event-argument types raised through EventManager during application start, account
 * adding, login, workspace loading and page navigation. Each subclass fixes EventName in its
 * constructor. For all but ProviderChanged, that name matches an entry in
 * PerformanceInstrumentation's list of events of interest. The login-flow trackers store each
 * event's time under that name. Some types also carry a workspace URL, a navigation URL and id, or
 * an entitlement flag.
 */
using System;

namespace Shared
{
    public class BaseEventArgs : EventArgs
    {
        public DateTime EventDateTime { get; set; }
        public string EventName { get; set; }
        /// <summary>
        /// Sets EventName to empty; each subclass constructor runs after this and overwrites it
        /// with its own name.
        /// </summary>
        public BaseEventArgs(DateTime eventDateTime)
        {
            this.EventDateTime = eventDateTime;
            EventName = string.Empty;
        }
    }

    public class OnApplicationStartEventArgs : BaseEventArgs
    {
        /// <summary>
        /// Its time is the start point for the add-account window time and several totals, and its
        /// arrival creates both flow trackers.
        /// </summary>
        public OnApplicationStartEventArgs(DateTime eventDateTime):base(eventDateTime) {
            EventName = "OnApplicationStart";
        }
    }

    public class AddAccountWindowDisplayedEventArgs : BaseEventArgs
    {
        /// <summary>
        /// Receiving this or AddAccountFlowStartedEventArgs switches event routing to the
        /// first-time-use tracker.
        /// </summary>
        public AddAccountWindowDisplayedEventArgs(DateTime eventDateTime) : base(eventDateTime) {
            EventName = "AddAccountWindowDisplayed";
        }
    }

    public class AddAccountFlowStartedEventArgs : BaseEventArgs
    {
        public AddAccountFlowStartedEventArgs(DateTime eventDateTime) : base(eventDateTime) {
            EventName = "AddAccountFlowStarted";
        }
    }

    public class AddAccountFlowFinishedEventArgs : BaseEventArgs
    {
        public AddAccountFlowFinishedEventArgs(DateTime eventDateTime) : base(eventDateTime) {
            EventName = "AddAccountFlowFinished";
        }
    }

    public class LoginStartedEventArgs : BaseEventArgs
    {
        public string WorkspaceUrl { get; set; }
        /// <summary>
        /// This URL is attached to the analytics report unless a later event replaces it.
        /// </summary>
        public LoginStartedEventArgs(DateTime eventDateTime, string workspaceUrl) : base(eventDateTime) {
            WorkspaceUrl = workspaceUrl;
            EventName = "LoginStarted";
        }
    }

    public class LoginFinishedEventArgs : BaseEventArgs
    {
        public LoginFinishedEventArgs(DateTime eventDateTime) : base(eventDateTime) {
            EventName = "LoginFinished";
        }
    }

    public class LoginFailedEventArgs : BaseEventArgs
    {
        public LoginFailedEventArgs(DateTime eventDateTime) : base(eventDateTime) {
            EventName = "LoginFailed";
        }
    }

    public class WorkspaceLoadStartedEventArgs : BaseEventArgs
    {
        public WorkspaceLoadStartedEventArgs(DateTime eventDateTime) : base(eventDateTime) {
            EventName = "WorkspaceLoadStarted";
        }
    }

    public  class WorkspaceLoadedEventArgs : BaseEventArgs
    {
        public string WorkspaceUrl { get; set; }
        /// <summary>
        /// Takes the URL before the time; its arrival makes the tracker build and send its report.
        /// </summary>
        public WorkspaceLoadedEventArgs(string workspaceUrl, DateTime eventDateTime) : base(eventDateTime) {
            WorkspaceUrl = workspaceUrl;
            EventName = "WorkspaceLoaded";
            EventDateTime = eventDateTime;
        }
    }

    public class LoginPageLoadStartedEventArgs : BaseEventArgs
    {
        public LoginPageLoadStartedEventArgs(DateTime eventDateTime) : base(eventDateTime) {
            EventName = "LoginPageLoadStarted";
        }
    }

    public class LoginPageLoadedEventArgs : BaseEventArgs
    {
        public LoginPageLoadedEventArgs(DateTime eventDateTime) : base(eventDateTime) {
            EventName = "LoginPageLoaded";
        }
    }

    public class UrlNavigationStartedEventArgs : BaseEventArgs {
        public string Url { get; set; }
        /// <summary>
        /// Pairs the start and finish of one navigation; a second start under the same id closes
        /// the span of the URL it replaces.
        /// </summary>
        public UInt64 NavigationId { get; set; }
        public UrlNavigationStartedEventArgs(DateTime eventDateTime,string url, UInt64 navigationId) : base(eventDateTime)
        {
            EventName = "UrlNavigationStarted";
            Url = url;
            NavigationId = navigationId;
        }
    }

    public class UrlNavigationFinishedEventArgs : BaseEventArgs
    {
        public string Url { get; set; }
        public UInt64 NavigationId { get; set; }
        public UrlNavigationFinishedEventArgs(DateTime eventDateTime, string url, UInt64 navigationId) : base(eventDateTime)
        {
            EventName = "UrlNavigationFinished";
            Url = url;
            NavigationId = navigationId;
        }
    }

    public class RefreshTokenFlowFinishedEventArgs : BaseEventArgs
    {
        public string WorkspaceUrl { get; set; }
        /// <summary>
        /// Takes the URL first; only the token-refresh returning-user report reads this time.
        /// </summary>
        public RefreshTokenFlowFinishedEventArgs(string workspaceUrl, DateTime eventDateTime) : base(eventDateTime)
        {
            EventName = "RefreshTokenFlowFinished";
            WorkspaceUrl = workspaceUrl;
        }
    }

    public class ProviderChangedEventArgs : BaseEventArgs
    {
        public bool IsWebSaasAppEntitlement { get; set; }
        /// <summary>
        /// Not among the event names the performance tracker registers for.
        /// </summary>
        public ProviderChangedEventArgs(bool isWebSaasAppEntitlement, DateTime eventDateTime) : base(eventDateTime)
        {
            IsWebSaasAppEntitlement = isWebSaasAppEntitlement;
            EventName = "ProviderChanged";
        }
    }
}
