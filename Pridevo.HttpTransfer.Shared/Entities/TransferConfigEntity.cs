using System;

namespace Pridevo.HttpTransfer.Shared.Entities;

public class TransferConfigEntity
{
    public Guid? Id { get; set; }

    public string? Name { get; set; }

    public HttpConnectionEntity? SourceHttpConfig { get; set; }

    public HttpConnectionEntity? DestinationHttpConfig { get; set; }

    /// <summary>
    /// Sends the source's content to the destination as a file in a multipart form instead of as
    /// the raw body.
    /// </summary>
    public bool AttachDestinationContentToForm { get; set; }
}
