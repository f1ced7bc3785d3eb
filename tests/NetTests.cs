/*
 * Tests the networking helpers, mostly against a local TestHttpServer whose echo of method, body
 * and User-Agent shows what each client sent. Each HTTPFetch test gets its own server, disposed
 * when the test ends. The proxy test changes environment variables and static authentication state
 * and restores them in a finally block, relying on tests running one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Lanrora.BaseClassLibrary.Net;
using Lanrora.BaseClassLibrary.Utility;
using Xunit;

public class CookieSameSiteTests
{
    [Fact]
    public void NamesRoundTripAndUnknownNamesAreUnspecified()
    {
        // Every enum value must survive ToString followed by FromString, so each Kind needs both a
        // name and a matching parse case.
        foreach (CookieSameSite.Kind kind in Enum.GetValues(typeof(CookieSameSite.Kind)))
        {
            Assert.Equal(kind, CookieSameSite.FromString(new CookieSameSite(kind).ToString()).SameSiteKind);
        }
        Assert.Equal("no_restriction", new CookieSameSite(CookieSameSite.Kind.None).ToString());
        // The capitalised "Lax" is expected to parse as Unspecified rather than throw, so
        // FromString falls back instead of failing on names it does not match.
        Assert.Equal(CookieSameSite.Kind.Unspecified, CookieSameSite.FromString("Lax").SameSiteKind);
        // A value outside the enum reaches ToString's unhandled case and is expected to throw
        // NotImplementedException.
        Assert.Throws<NotImplementedException>(() => new CookieSameSite((CookieSameSite.Kind)9).ToString());
    }
}

public class HttpResponseHeaderExTests
{
    [Fact]
    public void HeadersAreNamedAsInHttp()
    {
        Assert.Equal("Content-Type", HttpResponseHeader.ContentType.ToHttpString());
        Assert.Equal("WWW-Authenticate", HttpResponseHeader.WwwAuthenticate.ToHttpString());
        Assert.Equal("Location", HttpResponseHeader.Location.ToHttpString());
    }
}

public class HTTPFetchTests : IDisposable
{
    readonly TestHttpServer server = new TestHttpServer();

    public HTTPFetchTests()
    {
        // The version set here reappears in both halves of the expected X-User-Agent value, so the
        // two must change together.
        HTTPFetch.Version = "24.1.0";
    }

    public void Dispose()
    {
        server.Dispose();
    }

    static Task<Dictionary<string, object>> Fetch(string json)
    {
        // Lets the JSON be written with single quotes inside C# strings; the swap is blind, so
        // payloads here must not contain apostrophes.
        return HTTPFetch.Fetch(json.Replace('\'', '"'));
    }

    [Fact]
    public async Task FetchSendsTheRequestAndAnswersStatusBodyAndHeaders()
    {
        var text = await Fetch("{'url':'" + server.Url + "echo','method':'POST','body':'hello','headers':{'Content-Type':'text/plain; charset=utf-8','X-Test':'1'}}");
        var lowerCase = await Fetch("{'url':'" + server.Url + "echo','method':'PUT','body':'hi','headers':{'content-type':'text/plain'}}");
        var binary = await Fetch("{'url':'" + server.Url + "binary','method':'GET','id':'7'}");

        Assert.Equal(200, text["statusCode"]);
        Assert.Equal("POST hello", text["body"]);
        var headers = (Dictionary<string, string>)text["headers"];
        Assert.StartsWith("ObrotroReceiver/24.1.0 (", headers["X-User-Agent"]);
        Assert.EndsWith(" SelfService/24.1.0 (Release) X1Class CWACapable", headers["X-User-Agent"]);
        Assert.Equal("text/plain; charset=utf-8", headers["Content-Type"]);
        Assert.Equal("PUT hi", lowerCase["body"]);
        Assert.Equal("AAEC/w==", binary["body"]);
    }

    [Fact]
    public async Task FetchErrors()
    {
        // FreePort releases its port before returning, so nothing listens there and the connection
        // is refused.
        var refused = await Fetch("{'url':'http://127.0.0.1:" + TestHttpServer.FreePort() + "/','method':'GET'}");

        // Mono reports a refused connection as a SocketException, which Fetch answers with 1000 (1001 on Windows).
        Assert.Equal(HTTPFetchConstants.HTTPFetchExceptionCode, refused["errorCode"]);
        Assert.Equal("Invalid input", (await Assert.ThrowsAsync<Exception>(() => Fetch("{'method':'GET'}"))).Message);
        Assert.Equal("Invalid input", (await Assert.ThrowsAsync<Exception>(() => Fetch("not json"))).Message);
    }

    [Fact]
    public void SimpleRequestsAnswerTextOrStream()
    {
        Assert.Equal("GET ", HTTPFetch.SendSimpleRequest(server.Url));
        using (var reader = new StreamReader(HTTPFetch.SendSimpleRequestWithStreamResponse(server.Url)))
        {
            Assert.Equal("GET ", reader.ReadToEnd());
        }

        string closed = "http://127.0.0.1:" + TestHttpServer.FreePort() + "/";
        // On a refused connection the text variant answers an empty string while the stream
        // variant answers null.
        Assert.Equal("", HTTPFetch.SendSimpleRequest(closed));
        Assert.Null(HTTPFetch.SendSimpleRequestWithStreamResponse(closed));
    }

    [Fact]
    public async Task ProxyCredentialsAreAskedForStoredAndFound()
    {
        Environment.SetEnvironmentVariable("CREDENTIAL_STORE", TestFiles.NewPath());
        try
        {
            // The prompt answer is split at the first colon only, giving user "proxy-user" and
            // password "s3cret:x".
            Environment.SetEnvironmentVariable("CREDUI_ANSWER", "proxy-user:s3cret:x");
            HTTPFetch.ProxyAuthManager.ProxyAuthenticationRequest("127.0.0.1");
            Assert.Equal(ProxyAuthState.Unlocked, ProxyAuthManager.proxyAuthState);

            NetworkCredential credential = HTTPFetch.GetCredentials(new Uri(server.Url));
            Assert.Equal("proxy-user", credential.UserName);
            Assert.Equal("s3cret:x", credential.Password);

            Environment.SetEnvironmentVariable("CREDUI_ANSWER", null);
            // With no prompt answer the request ends as Cancelled, and a cancelled state means no
            // further prompt is asked for.
            HTTPFetch.ProxyAuthManager.ProxyAuthenticationRequest("127.0.0.1");
            Assert.Equal(ProxyAuthState.Cancelled, ProxyAuthManager.proxyAuthState);
            Assert.False(await HTTPFetch.ProxyAuthManager.IsProxyAuthPromptRequired());
            Assert.Empty(HTTPFetch.CredentialManager.Find("elsewhere"));
        }
        finally
        {
            // The state is static and shared by every test, so it is put back to Locked even when
            // an assertion fails.
            HTTPFetch.ProxyAuthManager.SetProxyAuthState(ProxyAuthState.Locked);
            Environment.SetEnvironmentVariable("CREDENTIAL_STORE", null);
        }
    }
}

public class LiveHttpWebRequestTests
{
    [Fact]
    public void WrappersForwardToTheRequestAndResponse()
    {
        using (var server = new TestHttpServer())
        {
            IHttpWebRequest request = LiveHttpWebRequest.Wrap(WebRequest.CreateHttp(server.Url));
            request.Method = "PUT";
            request.UserAgent = "wrapper-test";
            // Disposing the writer closes the request stream, so the whole body is written before
            // GetHttpResponse sends the request.
            using (var writer = new StreamWriter(request.GetRequestStream()))
            {
                writer.Write("data");
            }

            using (IHttpWebResponse response = request.GetHttpResponse())
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                // The server copies the request's User-Agent into X-User-Agent, so this shows the
                // wrapper's UserAgent setter reached the real request.
                Assert.Equal("wrapper-test", response.Headers["X-User-Agent"]);
                Assert.Equal("PUT data", new StreamReader(response.GetResponseStream()).ReadToEnd());
            }
            Assert.Null(LiveHttpWebRequest.Wrap(null));
        }
    }
}
