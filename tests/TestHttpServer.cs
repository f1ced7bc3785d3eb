/*
 * Serves HTTP on a loopback port for the tests: the constructor picks a free port, starts the
 * listener and runs Serve in the background, and Dispose closes the listener, which makes Serve's
 * pending wait throw and end the loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// A small HTTP server on 127.0.0.1: "/binary" answers four bytes; every other path answers
/// "METHOD body" as text, with the request's User-Agent in the X-User-Agent header.
/// </summary>
sealed class TestHttpServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    public readonly string Url;

    public TestHttpServer()
    {
        Url = "http://127.0.0.1:" + FreePort() + "/";
        listener.Prefixes.Add(Url);
        listener.Start();
        Task.Run(Serve);
    }

    public static int FreePort()
    {
        // Port 0 lets the system choose an unused port; the probe is stopped so the listener can
        // bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            // The body is read in full first so it can be echoed back.
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            byte[] answer = context.Request.Url.AbsolutePath == "/binary"
                ? new byte[] { 0, 1, 2, 255 }
                : Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + body);
            // Set on every answer, including the binary one.
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.Headers["X-User-Agent"] = context.Request.UserAgent;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
    }
}
