// A caller of the library: times a first-time-use login flow, reports a session launch and
// prints what reached the analytics client, then the brand name.
using System;
using System.IO;
using System.Threading;
using Analytics;
using Lanrora.BaseClassLibrary.SessionLaunchEvent;
using Shared;

static class Program
{
    /// <summary>
    /// Dispatches each event under its own EventName, with no sender object.
    /// </summary>
    static void Send(BaseEventArgs e)
    {
        EventManager.SendEvent(e.EventName, null, e);
    }

    static void Main()
    {
        string records = Path.Combine(Path.GetTempPath(), "lanrora-example-analytics.jsonl");
        // Starting with no file matters: the wait below treats any nonzero length as the login
        // record, and every line printed at the end then comes from this run. File.Delete does not
        // throw when the file is absent.
        File.Delete(records);
        IGalretiaAnalytics analytics = GalretiaAnalytics.GetAnalytics();
        analytics.Init(records);
        // Set before registering; the feature-flag helper reads this variable when asked whether
        // performance instrumentation is on.
        Environment.SetEnvironmentVariable("PERFORMANCE_INSTRUMENTATION_ENABLED", "true");
        PerformanceInstrumentation.RegisterForEvents();

        const string workspace = "https://workspace.example";
        // Every event time is an offset from one start, so the durations are fixed: login runs
        // from 3.5 s to 8.5 s, which is 5 seconds, and the workspace is loaded 11 seconds after
        // start.
        DateTime start = DateTime.Now;
        Send(new OnApplicationStartEventArgs(start));
        Send(new AddAccountWindowDisplayedEventArgs(start.AddSeconds(1.5)));
        Send(new AddAccountFlowStartedEventArgs(start.AddSeconds(2)));
        Send(new LoginPageLoadedEventArgs(start.AddSeconds(3)));
        Send(new AddAccountFlowFinishedEventArgs(start.AddSeconds(3.5)));
        Send(new LoginStartedEventArgs(start.AddSeconds(3.5), workspace));
        // The start and finish of one navigation share its URL and number: navigation 1 takes 1
        // second and navigation 2 takes 1.5 seconds.
        Send(new UrlNavigationStartedEventArgs(start.AddSeconds(4), "https://idp.example/login", 1));
        Send(new UrlNavigationFinishedEventArgs(start.AddSeconds(5), "https://idp.example/login", 1));
        Send(new UrlNavigationStartedEventArgs(start.AddSeconds(7), "https://idp.example/mfa", 2));
        Send(new UrlNavigationFinishedEventArgs(start.AddSeconds(8.5), "https://idp.example/mfa", 2));
        Send(new LoginFinishedEventArgs(start.AddSeconds(8.5)));
        Send(new WorkspaceLoadStartedEventArgs(start.AddSeconds(9)));
        Send(new WorkspaceLoadedEventArgs(workspace, start.AddSeconds(11)));
        PerformanceInstrumentation.UnregisterForEvents();

        // The login flow is reported in the background: wait for its record before the launch's.
        for (int i = 0; i < 100 && new FileInfo(records).Length == 0; i++)
        {
            // At most 100 waits of 50 ms, about 5 seconds; after that the launch is sent even if
            // nothing has been written.
            Thread.Sleep(50);
        }

        var launch = new SessionLaunchEvent(analytics, "https://store.example/discovery", "store-1", "alice");
        // Its record is appended to the same records file.
        launch.SendIcaDownloadStatusCasEvent(new SessionLaunchAnalyticsProperties
        {
            TransactionId = Guid.NewGuid().ToString(),
            LaunchResult = LaunchResult.Success,
            EventType = EventType.End,
            ResourceName = "Notepad"
        });

        // Each line is one JSON record written by the analytics client.
        foreach (string record in File.ReadAllLines(records))
        {
            Console.WriteLine(record);
        }
        Console.WriteLine("Brand name: " + BrandingHelper.BrandingHelper.BrandName);
    }
}
