/*
 * Tests three IO helpers: ByteStreamReader reading a whole stream, GateKeeper holding a named lock
 * across threads, and PathEx canonicalizing, relating and checking paths.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Lanrora.BaseClassLibrary.IO;
using Xunit;

public class ByteStreamReaderTests
{
    [Fact]
    public void ReadsTheWholeStream()
    {
        // The cast wraps, so the 10000 bytes run from 0 to 255 over and over.
        byte[] data = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();

        using (var reader = new ByteStreamReader(new MemoryStream(data)))
        {
            Assert.Equal(data, reader.ReadToEnd());
        }
        // A null stream reads as empty, not as an exception.
        Assert.Empty(new ByteStreamReader(null).ReadToEnd());
    }
}

public class GateKeeperTests
{
    [Fact]
    public void SecondKeeperWaitsUntilTheFirstIsDisposed()
    {
        string name = "lanrora-gate-" + Guid.NewGuid().ToString("N");
        var first = new GateKeeper(name);
        var second = new Thread(() => new GateKeeper(name).Dispose());
        second.Start();

        // The second keeper uses the same name. It must still be blocked after 300 ms and must
        // finish within 5 seconds once the first is disposed.
        Assert.False(second.Join(300));
        first.Dispose();
        Assert.True(second.Join(5000));
    }
}

public class PathExTests
{
    [Fact]
    public void RelativeAndCanonicalPaths()
    {
        Assert.Equal("/data/store/b", PathEx.Canonicalize("/data/./store/a/../b"));
        Assert.Equal("..\\x\\z", PathEx.Canonicalize("..\\x\\y\\..\\.\\z"));
        // Both paths are canonicalized and compared without regard to case: /data/b and /DATA/b
        // match, which leaves c/d.txt.
        Assert.Equal("c/d.txt", PathEx.RelativeTo("/data/a/../b", "/DATA/b/./c/d.txt"));
    }

    [Fact]
    public void PathErrors()
    {
        Assert.Throws<ArgumentException>(() => PathEx.RelativeTo("alpha/x", "beta/y"));
        Assert.Throws<ArgumentNullException>(() => PathEx.RelativeTo(null, "beta/y"));
        Assert.Throws<IOException>(() => PathEx.Canonicalize("/" + new string('a', 300)));
        Assert.True(PathEx.ContainsInvalidPathChars("a\0b"));
        Assert.True(PathEx.ContainsInvalidFileNameChars("a/b"));
        Assert.False(PathEx.ContainsInvalidFileNameChars("ab.txt"));
    }
}
