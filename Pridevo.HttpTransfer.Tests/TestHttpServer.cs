using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Pridevo.HttpTransfer.Tests;

/// <summary>
/// An HTTP server on 127.0.0.1 that gives every request the same answer and keeps the last
/// request's content type and body.
/// </summary>
public sealed class TestHttpServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly int _status;
    private readonly string _body;
    private readonly string _contentType;
    private readonly TimeSpan _delay;

    public TestHttpServer(int status = 200, string body = "", string contentType = "text/plain", int delayMilliseconds = 0)
    {
        _status = status;
        _body = body;
        _contentType = contentType;
        _delay = TimeSpan.FromMilliseconds(delayMilliseconds);

        // HttpListener cannot pick a port itself, so a free one is found first.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();

        _listener.Prefixes.Add(Url);
        _listener.Start();
        _ = ServeAsync();
    }

    public string Url { get; }

    public string? ReceivedContentType { get; private set; }

    public string? ReceivedBody { get; private set; }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            var context = await _listener.GetContextAsync();
            using var reader = new StreamReader(context.Request.InputStream);
            ReceivedBody = await reader.ReadToEndAsync();
            ReceivedContentType = context.Request.ContentType;

            await Task.Delay(_delay);
            context.Response.StatusCode = _status;
            context.Response.ContentType = _contentType;
            await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(_body));
            context.Response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}
