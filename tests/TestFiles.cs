using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Temporary files and folders of the tests, and the analytics stand-in's records read back.
/// </summary>
static class TestFiles
{
    public static string NewPath(string name = "")
    {
        return Path.Combine(Path.GetTempPath(), "lanrora-tests-" + Guid.NewGuid().ToString("N") + name);
    }

    public static string NewFolder()
    {
        return Directory.CreateDirectory(NewPath()).FullName;
    }

    /// <summary>Waits up to five seconds for the file to hold count lines of JSON and returns them.</summary>
    public static JObject[] WaitForRecords(string path, int count)
    {
        for (int i = 0; i < 100 && (!File.Exists(path) || File.ReadAllLines(path).Length < count); i++)
        {
            Thread.Sleep(50);
        }
        return File.ReadAllLines(path).Select(JObject.Parse).ToArray();
    }
}
