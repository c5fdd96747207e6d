using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pridevo.HttpTransfer.Shared;

public interface IHttpFileTransferClient
{
    /// <summary>
    /// Reports each step of a transfer.
    /// </summary>
    event EventHandler<string>? HttpInfo;

    /// <summary>
    /// Carries what a failing server answered, and the exception the transfer then throws.
    /// </summary>
    event EventHandler<(string, Exception)>? HttpError;

    /// <summary>
    /// Downloads the source and posts its content to the destination. Cancellation surfaces as
    /// <see cref="TaskCanceledException"/>.
    /// </summary>
    Task TransferAsync(Uri source, Uri destination, bool attachDestinationContentToForm,
        CancellationToken cancellationToken);
}
