using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Pridevo.HttpTransfer.Shared;
using Xunit;

namespace Pridevo.HttpTransfer.Tests;

public class HttpFileTransferClientTests
{
    private readonly HttpFileTransferClient _client = new();

    [Fact]
    public async Task ContentIsPostedAsTheRawBodyWithTheSourcesContentType()
    {
        using var source = new TestHttpServer(body: "day,amount\n14,3", contentType: "text/csv");
        using var destination = new TestHttpServer();

        await _client.TransferAsync(new Uri(source.Url + "report.csv"), new Uri(destination.Url), false, CancellationToken.None);

        Assert.Equal("day,amount\n14,3", destination.ReceivedBody);
        Assert.Equal("text/csv", destination.ReceivedContentType);
    }

    [Fact]
    public async Task ContentIsPostedAsAFileInAFormWhenAskedTo()
    {
        using var source = new TestHttpServer(body: "day,amount\n14,3", contentType: "text/csv");
        using var destination = new TestHttpServer();

        await _client.TransferAsync(new Uri(source.Url + "report.csv"), new Uri(destination.Url), true, CancellationToken.None);

        Assert.StartsWith("multipart/form-data; boundary=", destination.ReceivedContentType);
        Assert.Contains("Content-Type: text/csv\r\nContent-Disposition: form-data; name=file; filename=report.csv", destination.ReceivedBody);
        Assert.Contains("\r\n\r\nday,amount\n14,3\r\n--", destination.ReceivedBody);
    }

    [Fact]
    public async Task FailingServerRaisesHttpErrorWithItsAnswerAndThrows()
    {
        using var source = new TestHttpServer(body: "data");
        using var destination = new TestHttpServer(status: 500, body: "disk full");
        (string, Exception)? error = null;
        _client.HttpError += (_, e) => error = e;

        var thrown = await Assert.ThrowsAsync<HttpRequestException>(() =>
            _client.TransferAsync(new Uri(source.Url), new Uri(destination.Url), false, CancellationToken.None));

        Assert.Equal($"{destination.Url} answered 500 Internal Server Error", thrown.Message);
        Assert.Equal($"{destination.Url} answered 500 Internal Server Error: disk full", error?.Item1);
        Assert.Same(thrown, error?.Item2);
    }

    [Fact]
    public async Task CancellationSurfacesAsTaskCanceledException()
    {
        using var source = new TestHttpServer(body: "data", delayMilliseconds: 5000);
        using var destination = new TestHttpServer();
        using var cancellation = new CancellationTokenSource(200);

        await Assert.ThrowsAsync<TaskCanceledException>(() =>
            _client.TransferAsync(new Uri(source.Url), new Uri(destination.Url), false, cancellation.Token));
        Assert.Null(destination.ReceivedBody);
    }
}
