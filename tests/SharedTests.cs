/*
 * Tests the event bus and the two analytics producers built on it. Events go through
 * EventManager.SendEvent to registered handlers; PerformanceInstrumentation listens for them,
 * times a launch flow and writes a record per finished flow to a temp JSON-lines file, which the
 * tests read back with TestFiles.WaitForRecords. SessionLaunchEvent writes its records through the
 * analytics object directly. The environment flag and the event registration are process-wide, so
 * each test sets them up and tears them down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Analytics;
using Lanrora.BaseClassLibrary.SessionLaunchEvent;
using Newtonsoft.Json.Linq;
using Shared;
using Xunit;

public class EventManagerTests
{
    [Fact]
    public void RegisteredHandlerGetsItsEventsUntilUnregistered()
    {
        var received = new List<string>();
        EventHandler handler = (sender, e) => received.Add(((BaseEventArgs)e).EventName);
        var names = new List<string> { "LoginStarted", "LoginFinished" };

        EventManager.Register(names, handler);
        EventManager.SendEvent("LoginStarted", this, new LoginStartedEventArgs(DateTime.Now, "https://ws"));
        // LoginFailed is not in the registered names, so the handler never sees it.
        EventManager.SendEvent("LoginFailed", this, new LoginFailedEventArgs(DateTime.Now));
        EventManager.Unregister(names, handler);
        // Sent after Unregister, so it is not delivered even though its name was registered.
        EventManager.SendEvent("LoginFinished", this, new LoginFinishedEventArgs(DateTime.Now));

        Assert.Equal(new[] { "LoginStarted" }, received);
    }
}

public class PerformanceInstrumentationTests : IDisposable
{
    const string Workspace = "https://workspace.example";
    readonly DateTime start = new DateTime(2026, 1, 1, 8, 0, 0);
    readonly string records = TestFiles.NewPath(".jsonl");

    public PerformanceInstrumentationTests()
    {
        // Each test gets a fresh records file, so record numbers count from 1 within a test.
        Assert.True(GalretiaAnalytics.GetAnalytics().Init(records));
        // Set before RegisterForEvents; the flag-off test clears it and registers again rather
        // than only clearing it.
        Environment.SetEnvironmentVariable("PERFORMANCE_INSTRUMENTATION_ENABLED", "true");
        PerformanceInstrumentation.RegisterForEvents();
    }

    public void Dispose()
    {
        PerformanceInstrumentation.UnregisterForEvents();
        Environment.SetEnvironmentVariable("PERFORMANCE_INSTRUMENTATION_ENABLED", null);
    }

    void Send(BaseEventArgs e)
    {
        EventManager.SendEvent(e.EventName, this, e);
    }

    /// <summary>
    /// All timestamps are offsets in seconds from one fixed start, so expected durations are plain
    /// differences: At(13) minus At(10) gives the 3.0 of timeToUsableWorkspace.
    /// </summary>
    DateTime At(double seconds)
    {
        return start.AddSeconds(seconds);
    }

    void Navigate(string url, ulong id, double from, double to)
    {
        Send(new UrlNavigationStartedEventArgs(At(from), url, id));
        Send(new UrlNavigationFinishedEventArgs(At(to), url, id));
    }

    JObject Record(int number, string action)
    {
        // Waits until at least number lines exist and takes the one at that position, since
        // earlier flows in the same test have already written theirs; the label is itself a JSON
        // string and is parsed again.
        JObject record = TestFiles.WaitForRecords(records, number)[number - 1];
        Assert.Equal("performance", (string)record["category"]);
        Assert.Equal(action, (string)record["action"]);
        Assert.Equal(Workspace, (string)record["properties"]["workspace_url"]);
        return JObject.Parse((string)record["label"]);
    }

    [Fact]
    public void FirstTimeUseFlowIsTimedFromItsEvents()
    {
        Send(new OnApplicationStartEventArgs(At(0)));
        Send(new AddAccountWindowDisplayedEventArgs(At(1)));
        Send(new AddAccountFlowStartedEventArgs(At(2)));
        Send(new LoginPageLoadedEventArgs(At(3)));
        Send(new AddAccountFlowFinishedEventArgs(At(4)));
        Send(new LoginStartedEventArgs(At(4), Workspace));
        // Two one-second navigations with a gap from 6 to 8 between them: their durations add up
        // to timeToFinishAuth 2.0, and the gap appears as estimatedIdleTime 2.0 and one URL with
        // high idle time.
        Navigate("https://idp/a", 1, 5, 6);
        Navigate("https://idp/b", 2, 8, 9);
        Send(new LoginFinishedEventArgs(At(9)));
        Send(new WorkspaceLoadStartedEventArgs(At(10)));
        Send(new WorkspaceLoadedEventArgs(Workspace, At(13)));

        JObject label = Record(1, "cwa_ftu");
        Assert.Equal(1.0, (double)label["timeToShowAddAccountWindow"]);
        Assert.Equal(2.0, (double)label["timeToLoginPage"]);
        Assert.Equal(2.0, (double)label["timeToFinishAuth"]);
        Assert.Equal(2.0, (double)label["estimatedIdleTime"]);
        Assert.Equal(3.0, (double)label["timeToUsableWorkspace"]);
        Assert.Equal(2, (int)label["numberOfUrlsNavigatedForAuth"]);
        Assert.Equal(1, (int)label["numberOfUrlsWithHighIdleTime"]);
        Assert.Equal(8.0, (double)label["totalTimeToWorkspace"]);
    }

    [Fact]
    public void ReturningUserFlowsAreToldApart()
    {
        Send(new OnApplicationStartEventArgs(At(0)));
        Send(new WorkspaceLoadedEventArgs(Workspace, At(4)));
        Assert.Equal(4.0, (double)Record(1, "cwa_rtu_login_not_needed")["totalTimeToWorkspace"]);

        // A second application start begins a new flow in the same records file, so its result is
        // the second record.
        Send(new OnApplicationStartEventArgs(At(0)));
        // The refresh finishes one second after start, giving timeToRefresh 1.0, and its presence
        // selects the token-refresh action.
        Send(new RefreshTokenFlowFinishedEventArgs(Workspace, At(1)));
        Send(new WorkspaceLoadStartedEventArgs(At(2)));
        Send(new WorkspaceLoadedEventArgs(Workspace, At(5)));
        JObject refresh = Record(2, "cwa_rtu_token_refresh_needed");
        Assert.Equal(1.0, (double)refresh["timeToRefresh"]);
        Assert.Equal(4.0, (double)refresh["totalTimeToWorkspace"]);

        Send(new OnApplicationStartEventArgs(At(0)));
        Send(new LoginPageLoadedEventArgs(At(2)));
        Send(new LoginStartedEventArgs(At(2), Workspace));
        Navigate("https://idp/a", 1, 3, 4);
        Send(new LoginFinishedEventArgs(At(4)));
        Send(new WorkspaceLoadStartedEventArgs(At(5)));
        Send(new WorkspaceLoadedEventArgs(Workspace, At(7)));
        JObject login = Record(3, "cwa_rtu_login_needed");
        Assert.Equal(2.0, (double)login["timeToLoginPage"]);
        Assert.Equal(1.0, (double)login["timeToFinishAuth"]);
        Assert.Equal(5.0, (double)login["totalTimeToWorkspace"]);
    }

    [Fact]
    public void RedirectEndsThePreviousUrlOfTheSameNavigation()
    {
        Send(new OnApplicationStartEventArgs(At(0)));
        Send(new LoginPageLoadedEventArgs(At(1)));
        // Both URLs share navigation id 7, so starting b at 3 ends a: a runs 1 to 3 and b 3 to 4,
        // and 2 plus 1 gives the expected timeToFinishAuth 3.0 over two URLs.
        Send(new UrlNavigationStartedEventArgs(At(1), "https://idp/a", 7));
        Send(new UrlNavigationStartedEventArgs(At(3), "https://idp/b", 7));
        Send(new UrlNavigationFinishedEventArgs(At(4), "https://idp/b", 7));
        Send(new WorkspaceLoadStartedEventArgs(At(4)));
        Send(new WorkspaceLoadedEventArgs(Workspace, At(5)));

        JObject label = Record(1, "cwa_rtu_login_needed");
        Assert.Equal(2, (int)label["numberOfUrlsNavigatedForAuth"]);
        Assert.Equal(3.0, (double)label["timeToFinishAuth"]);
    }

    [Fact]
    public void NothingIsReportedWhileTheFlagIsOff()
    {
        PerformanceInstrumentation.UnregisterForEvents();
        Environment.SetEnvironmentVariable("PERFORMANCE_INSTRUMENTATION_ENABLED", null);
        PerformanceInstrumentation.RegisterForEvents();

        Send(new OnApplicationStartEventArgs(At(0)));
        Send(new WorkspaceLoadedEventArgs(Workspace, At(4)));
        // Gives any asynchronous write time to land before the file is checked as empty.
        Thread.Sleep(500);

        Assert.Empty(File.ReadAllLines(records));
    }
}

public class SessionLaunchEventTests
{
    readonly string records = TestFiles.NewPath(".jsonl");
    readonly IGalretiaAnalytics analytics = GalretiaAnalytics.GetAnalytics();

    SessionLaunchAnalyticsProperties Launch(string transactionId, LaunchResult result = LaunchResult.Success)
    {
        // A successful End event with a user id is the case that reaches analytics; the other
        // tests vary only the transaction id or the result.
        return new SessionLaunchAnalyticsProperties { TransactionId = transactionId, LaunchResult = result, EventType = EventType.End, UserId = "u-1" };
    }

    [Fact]
    public void IcaDownloadStatusReachesAnalytics()
    {
        Assert.True(analytics.Init(records));
        var launch = new SessionLaunchEvent(analytics, "https://store/discovery", "sr-1", "alice");

        Assert.True(launch.SendIcaDownloadStatusCasEvent(Launch("tx-1")));

        JObject record = TestFiles.WaitForRecords(records, 1)[0];
        Assert.Equal("session", (string)record["category"]);
        Assert.Equal("ica_file_download", (string)record["action"]);
        JToken properties = record["properties"];
        Assert.Equal("tx-1", (string)properties["transaction_id"]);
        Assert.Equal("CWA-ICADOWNLOAD_SUCCESS", (string)properties["code"]);
        Assert.Equal("end", (string)properties["type"]);
        Assert.Equal("sr-1", (string)properties["store_id"]);
        Assert.Equal("u-1", (string)properties["user_id"]);
    }

    [Fact]
    public void SendFailsWithoutThrowing()
    {
        Assert.True(analytics.Init(records));
        var launch = new SessionLaunchEvent(analytics, "https://store/discovery", "sr-1", "alice");

        // Each send here fails by returning false: no analytics, a blank transaction id, no
        // properties, and a MissingSoftware result.
        Assert.False(new SessionLaunchEvent(null, null, null, null, false).SendIcaDownloadStatusCasEvent(Launch("tx-1")));
        Assert.False(launch.SendIcaDownloadStatusCasEvent(Launch(" ")));
        Assert.False(launch.SendIcaDownloadStatusCasEvent(null));
        Assert.False(launch.SendIcaDownloadStatusCasEvent(Launch("tx-1", LaunchResult.MissingSoftware)));
        // Unlike sending, construction with null analytics throws rather than reporting failure.
        Assert.Throws<ArgumentNullException>(() => new SessionLaunchEvent(null, "https://store", "sr-1", "alice"));
        Assert.Throws<ArgumentException>(() => new SessionLaunchEvent(analytics, "https://store", "sr-1", ""));
    }
}
