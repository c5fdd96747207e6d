using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Pridevo.HttpTransfer.Shared;

/// <summary>
/// Awaits keep the caller's context, so the events reach the GUI on its own thread, where the
/// handlers write to the log control.
/// </summary>
public class HttpFileTransferClient : IHttpFileTransferClient
{
    private readonly HttpClient _httpClient = new();

    public event EventHandler<string>? HttpInfo;

    public event EventHandler<(string, Exception)>? HttpError;

    public async Task TransferAsync(Uri source, Uri destination, bool attachDestinationContentToForm,
        CancellationToken cancellationToken)
    {
        HttpInfo?.Invoke(this, $"Downloading from {source}...");
        using var download = await _httpClient.GetAsync(source, cancellationToken);
        await EnsureSuccessAsync(download, source, cancellationToken);

        var data = await download.Content.ReadAsByteArrayAsync(cancellationToken);
        HttpInfo?.Invoke(this, $"Downloaded {data.Length} bytes from {source}");

        var body = new ByteArrayContent(data);
        body.Headers.ContentType = download.Content.Headers.ContentType;
        using HttpContent content = attachDestinationContentToForm
            ? new MultipartFormDataContent { { body, "file", FileName(source) } }
            : body;

        HttpInfo?.Invoke(this, $"Uploading to {destination}...");
        using var upload = await _httpClient.PostAsync(destination, content, cancellationToken);
        await EnsureSuccessAsync(upload, destination, cancellationToken);
        HttpInfo?.Invoke(this, $"Uploaded {data.Length} bytes to {destination}");
    }

    /// <summary>
    /// The form names the file after the last segment of the source's path.
    /// </summary>
    private static string FileName(Uri source)
    {
        var name = Path.GetFileName(source.AbsolutePath);
        return string.IsNullOrEmpty(name) ? "file" : name;
    }

    private async Task EnsureSuccessAsync(HttpResponseMessage response, Uri url, CancellationToken cancellationToken)
    {
        if (response.IsSuccessStatusCode)
        {
            return;
        }

        var status = $"{url} answered {(int)response.StatusCode} {response.ReasonPhrase}";
        var answer = await response.Content.ReadAsStringAsync(cancellationToken);
        var exception = new HttpRequestException(status, null, response.StatusCode);
        HttpError?.Invoke(this, ($"{status}: {answer}", exception));
        throw exception;
    }
}
