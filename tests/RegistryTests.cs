/*
 * Exercises the registry wrappers against the real current-user hive, creating test keys and
 * deleting their whole tree afterwards. The activity handler test reads the values the handler
 * writes under its key, once right after Reset and again after its timer has had time to fire.
 */
using System.Threading;
using Lanrora.BaseClassLibrary.Registry;
using Lanrora.BaseClassLibrary.UserActivityMonitor;
using Xunit;

public class LiveRegistryTests
{
    [Fact]
    public void KeysAndValuesThroughTheWrappers()
    {
        IRegistryKey hive = LiveRegistry.Static.CurrentUser;
        using (IRegistryKey key = hive.CreateSubKey(@"Software\LanroraTests\Live"))
        {
            key.SetValue("Name", "value");
            key.SetValue("Count", 3);
            // A null value deletes the existing entry, so Count falls back to "fallback" and only
            // Name is listed.
            key.SetOrDeleteValue("Count", null);
            key.CreateSubKey("child").Close();

            Assert.Equal("value", key.GetValue("Name"));
            Assert.Equal("fallback", key.GetValue("Count", "fallback"));
            Assert.Equal(new[] { "Name" }, key.GetValueNames());
            Assert.Equal(new[] { "child" }, key.GetSubKeyNames());
            Assert.True(key.HasSubKey("child"));
        }

        hive.DeleteSubKeyTree(@"Software\LanroraTests");
        // The second delete of an already removed tree is expected not to throw.
        hive.DeleteSubKeyTree(@"Software\LanroraTests");
        Assert.Null(hive.OpenSubKey(@"Software\LanroraTests\Live"));
        Assert.False(hive.HasSubKey(@"Software\LanroraTests"));
    }
}

public class AutoUpdateInActivityHandlerTests
{
    const string LanroraKey = @"Software\Obrotro\Lanrora";

    [Fact]
    public void ActivityIsWrittenOnResetAndClearedWhenTheTimerElapses()
    {
        IRegistryKey hive = LiveRegistry.Static.CurrentUser;
        hive.CreateSubKey(LanroraKey).Close();
        try
        {
            var handler = new AutoUpdateInActivityHandler(300);
            handler.Reset();
            using (IRegistryKey key = hive.OpenSubKey(LanroraKey))
            {
                Assert.Equal(300, key.GetValue("ActivityTimerCheckInMs"));
                Assert.Equal("True", key.GetValue("UserActivity"));
            }

            // Three times the 300 ms period, leaving margin for the timer to fire and write False.
            Thread.Sleep(900);
            using (IRegistryKey key = hive.OpenSubKey(LanroraKey))
            {
                Assert.Equal("False", key.GetValue("UserActivity"));
            }
        }
        finally
        {
            hive.DeleteSubKeyTree(LanroraKey);
        }
    }
}
