/*
 * Tests the native-backed parts of the library against the real system: branding read from an
 * install folder named in the registry, calls forwarded to the receiver, the file and metadata
 * store, the key pair behind the public JSON web key, the best network adapter, and keyboard and
 * mouse hooks. Several tests change process-wide state, such as environment variables, the current
 * folder and registry keys, and put it back afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Lanrora.BaseClassLibrary;
using Lanrora.BaseClassLibrary.AppReceiverWrapper;
using Lanrora.BaseClassLibrary.ConnectionLease;
using Lanrora.BaseClassLibrary.Net;
using Lanrora.BaseClassLibrary.UserActivityMonitor;
using Xunit;
using Branding = BrandingHelper.BrandingHelper;

public class BrandingHelperTests
{
    /// <summary>
    /// Per-user registry key where the test records the install folder; the finally block deletes
    /// it.
    /// </summary>
    const string InstallKey = @"Software\Obrotro\Install\ICA Client";

    [Fact]
    public void BrandingComesFromTheInstalledLibrary()
    {
        // A fresh empty folder gives a zero handle.
        Assert.Equal(IntPtr.Zero, Branding.GetBrandingDLLHandle(TestFiles.NewFolder()));

        string installFolder = AppDomain.CurrentDomain.BaseDirectory;
        // Branding.txt sits in a Receiver subfolder of the test's base folder and holds one
        // key=value setting per line.
        File.WriteAllLines(Path.Combine(installFolder, "Receiver", "Branding.txt"),
            new[] { "BrandName=Acme Workspace", "HelpURL=https://help.example/acme", "RebrandingType=1" });

        // With no install folder recorded, a library under the current folder is not loaded.
        string currentFolder = Environment.CurrentDirectory;
        Environment.CurrentDirectory = installFolder;
        Assert.Equal(Branding.STR_DEFAULT_BRAND_NAME, Branding.BrandName);
        Environment.CurrentDirectory = currentFolder;

        using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(InstallKey))
        {
            // TrimEnd plus one slash leaves exactly one trailing slash: both /app and /app/ become
            // /app/.
            key.SetValue("InstallFolder", installFolder.TrimEnd('/') + "/");
        }
        try
        {
            // The default brand name read earlier must not be kept, since the same property now
            // has to return the file's value; RebrandingType comes back as the number 1.
            Assert.Equal("Acme Workspace", Branding.BrandName);
            Assert.Equal("https://help.example/acme", Branding.HelpURL);
            Assert.Equal(1, Branding.RebrandingType);
        }
        finally
        {
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(InstallKey);
        }
    }
}

public class AppReceiverWrapperTests
{
    [Fact]
    public void EveryCallReachesTheReceiver()
    {
        string log = TestFiles.NewPath();
        // The variable names the file the receiver calls are logged to; it is cleared before the
        // log is read.
        Environment.SetEnvironmentVariable("RECEIVER_SHIM_LOG", log);
        IAppReceiverWrapper receiver = new AppReceiverWrapper();

        receiver.TrustAccount("account-1", true);
        receiver.ConfigureCR("https://store.example/", 2);
        receiver.SendNotificationToClients();
        receiver.CancelConfigureCR();
        receiver.AllowSetForegroundWindow(42);
        Environment.SetEnvironmentVariable("RECEIVER_SHIM_LOG", null);

        // Four lines are expected for five calls: AllowSetForegroundWindow leaves no line, true is
        // logged as 1, and ConfigureCR gets a trailing 0.
        Assert.Equal(new[] { "TrustAccount account-1 1", "ConfigureCR https://store.example/ 2 0", "SendNotificationToClients", "CancelConfigureCR" },
            File.ReadAllLines(log));
    }
}

public class CLStorageNativeHelperTests
{
    /// <summary>
    /// Reads a returned native string with the given reader, then frees it with FreeHGlobal. A zero
    /// pointer gives null, and FreeHGlobal does nothing for it.
    /// </summary>
    static string Take(int length, IntPtr text, Func<IntPtr, int, string> read)
    {
        string value = text == IntPtr.Zero ? null : read(text, length);
        Marshal.FreeHGlobal(text);
        return value;
    }

    [Fact]
    public void StoreKeepsFilesAndMetadata()
    {
        string root = TestFiles.NewFolder();
        ICLStorageNativeHelper store = new CLStorageNativeHelper();
        store.ShimStorageLibInit(root);

        // The é checks that file content keeps non-ASCII text; it is read back as UTF-16 using the
        // returned length.
        Assert.True(store.ShimSaveFile("user", "store", "leases", "a.json", "{\"lease\":\"é\"}"));
        Assert.True(store.ShimSaveFile("user", "store", "leases", "b.json", "b"));
        Assert.True(store.ShimSaveMetadata("user", "store", "leases", "etag", "v1", "a.json"));

        Assert.Equal("{\"lease\":\"é\"}", Take(store.ShimGetFile("user", "store", "leases", "a.json", out IntPtr file), file, Marshal.PtrToStringUni));
        Assert.Equal(2, store.ShimGetAllFiles("user", "store", "leases", out IntPtr list));
        // The list is one newline-separated string read up to its terminator, so the length is
        // ignored. It is sorted because the order of the files is not fixed.
        Assert.Equal(new[] { "a.json", "b.json" }, Take(-1, list, (p, n) => Marshal.PtrToStringUni(p)).Split('\n').OrderBy(s => s));
        // Metadata is read as ANSI text, unlike file content and paths, which are read as UTF-16.
        Assert.Equal("v1", Take(store.ShimGetMetadata("user", "store", "leases", "etag", "a.json", out IntPtr meta), meta, Marshal.PtrToStringAnsi));
        // The files for a given user, store and folder name live under root/user/store/folder.
        Assert.Equal(Path.Combine(root, "user", "store", "leases"), Take(store.ShimGetCLFolderPath("user", "store", "leases", out IntPtr folder), folder, Marshal.PtrToStringUni));

        Assert.True(store.ShimDeleteMetadata("user", "store", "leases", "etag", "a.json"));
        // Missing entries give a length of 0; for a file the pointer is also zero.
        Assert.Equal(0, store.ShimGetMetadata("user", "store", "leases", "etag", "a.json", out meta));
        Assert.True(store.ShimDeleteFile("user", "store", "leases", "b.json"));
        Assert.Equal(0, store.ShimGetFile("user", "store", "leases", "b.json", out file));
        Assert.Equal(IntPtr.Zero, file);
        Assert.True(store.ShimDeleteFolder("user", "store", "leases"));
        // Deleting a folder that is already gone returns false, and listing it gives 0.
        Assert.False(store.ShimDeleteFolder("user", "store", "leases"));
        Assert.Equal(0, store.ShimGetAllFiles("user", "store", "leases", out list));
    }

    [Fact]
    public void MetadataDumpIsReadBack()
    {
        ICLStorageNativeHelper store = new CLStorageNativeHelper();
        string path = TestFiles.NewPath();

        store.DumpStoreMetadata(path, "{\"stores\":[]}");

        Assert.Equal("{\"stores\":[]}", store.ReadMetadata(path));
        // A dump file that does not exist reads as an empty string.
        Assert.Equal("", store.ReadMetadata(TestFiles.NewPath()));
    }
}

public class CryptoLibConsumerTests
{
    [Fact]
    public void PublicKeyIsAJsonWebKeyUntilThePairIsDeleted()
    {
        var key = CryptoLibConsumer.GetPublicKey();
        // The same method is called by its short and its full name. Both calls must give the same
        // kid and modulus, so the pair is kept between calls.
        var again = Lanrora.BaseClassLibrary.Cryptography.CryptoLibConsumer.GetPublicKey();

        Assert.Equal(Environment.UserName, key.owningEntity);
        Assert.Equal("RSA", key.kty);
        Assert.Equal("AQAB", key.e);
        Assert.Equal("RS256", key.alg);
        Assert.Equal(342, key.n.Length);
        Assert.Equal(43, key.kid.Length);
        Assert.Equal(key.kid, again.kid);
        Assert.Equal(key.n, again.n);

        Assert.True(CryptoNativeMethods.DeleteCKeyPair());
        // After a delete, the next call creates a new pair with a new kid. The following delete
        // then succeeds again, and a third one, with no pair left, returns false.
        Assert.NotEqual(key.kid, CryptoLibConsumer.GetPublicKey().kid);
        Assert.True(Lanrora.BaseClassLibrary.Cryptography.CryptoNativeMethods.DeleteCKeyPair());
        Assert.False(CryptoNativeMethods.DeleteCKeyPair());
    }

    [Fact]
    public void TextWithoutEveryFieldGivesNoKey()
    {
        // Text lacking owningEntity gives null; with all six fields present a key is built.
        Assert.Null(CryptoLibConsumer.CreateJWKFromText("{\"kty\":\"RSA\",\"n\":\"x\",\"e\":\"AQAB\",\"alg\":\"RS256\",\"kid\":\"k\"}"));
        Assert.Equal("k", Lanrora.BaseClassLibrary.Cryptography.CryptoLibConsumer.CreateJWKFromText(
            "{\"owningEntity\":\"o\",\"kty\":\"RSA\",\"n\":\"x\",\"e\":\"AQAB\",\"alg\":\"RS256\",\"kid\":\"k\"}").kid);
    }
}

public class HostIPAddrTests
{
    [Fact]
    public void BestAdapterTowardALoopbackStoreIsTheLoopbackInterface()
    {
        // The loopback interface index is read from Linux sysfs.
        uint loopback = uint.Parse(File.ReadAllText("/sys/class/net/lo/ifindex").Trim());

        // Both the IPv4 and the IPv6 loopback store addresses must route through that interface.
        Assert.Equal(loopback, HostIPAddr.GetBestAdapter(new Uri("https://127.0.0.1/store")));
        Assert.Equal(loopback, HostIPAddr.GetBestAdapter(new Uri("https://[::1]/store")));
    }
}

public class UserActivityMonitorTests
{
    /// <summary>
    /// Win32 calls that inject a key press and a mouse event into the input stream, so the tests
    /// work on real input.
    /// </summary>
    [DllImport("user32.dll")]
    static extern void keybd_event(byte virtualKey, byte scanCode, uint flags, UIntPtr extraInfo);

    [DllImport("user32.dll")]
    static extern void mouse_event(uint flags, uint dx, uint dy, uint data, UIntPtr extraInfo);

    [Fact]
    public void InputWithinAnIntervalCallsTheHandler()
    {
        var called = new ManualResetEventSlim();
        var monitor = new UserActivityMonitor(delegate { called.Set(); }, true);
        monitor.Start();

        keybd_event(0x41, 0x1E, 0, UIntPtr.Zero);

        // The handler is expected within 7 seconds of the first key press.
        Assert.True(called.Wait(7000));
        called.Reset();
        keybd_event(0x41, 0x1E, 0, UIntPtr.Zero);
        monitor.Stop();

        // A key press made just before Stop must not lead to a call, even after 6 seconds.
        Assert.False(called.Wait(6000));
    }

    [Fact]
    public void HooksReportInputUntilDisposed()
    {
        var hook = new NativeWindowsHook();
        // Both hooks are installed for the test's own thread.
        int thread = (int)hook.GetCurrentThreadIdWrapper();
        var keyboard = new KeyboardInput(thread, hook);
        var mouse = new MouseInput(thread, hook);
        int keys = 0, moves = 0;
        keyboard.Activity += delegate { keys++; };
        mouse.Activity += delegate { moves++; };

        keybd_event(0x41, 0x1E, 0, UIntPtr.Zero);
        mouse_event(1, 10, 20, 0, UIntPtr.Zero);
        keyboard.Dispose();
        mouse.Dispose();
        keybd_event(0x41, 0x1E, 0, UIntPtr.Zero);
        mouse_event(1, 10, 20, 0, UIntPtr.Zero);

        // Each count is 1: the input sent after Dispose must not reach the handlers.
        Assert.Equal(1, keys);
        Assert.Equal(1, moves);
    }
}
