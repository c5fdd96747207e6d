using System;
using System.Threading.Tasks;
using Pridevo.HttpTransfer.ConsoleTransfer;
using Pridevo.HttpTransfer.Shared;
using Pridevo.HttpTransfer.Shared.Entities;
using Xunit;

namespace Pridevo.HttpTransfer.Tests;

/// <summary>
/// Runs the console program as a scheduled task does, on the configuration file beside it; the
/// tests of one class run one at a time, so they do not share that file.
/// </summary>
public class ConsoleTransferTests
{
    private static readonly Guid ConfigId = Guid.NewGuid();

    private static async Task SaveConfigAsync(string sourceUrl, string destinationUrl)
    {
        var config = new AppConfig(AppConstants.ConfigFilePath)
        {
            TransferConfigs =
            {
                new TransferConfigEntity
                {
                    Id = ConfigId,
                    Name = "Report",
                    SourceHttpConfig = new HttpConnectionEntity { UrlTemplate = sourceUrl },
                    DestinationHttpConfig = new HttpConnectionEntity { UrlTemplate = destinationUrl },
                },
            },
        };
        await config.SaveAsync();
    }

    [Fact]
    public async Task TransferMovesTheSourcesContentToTheDestination()
    {
        using var source = new TestHttpServer(body: "report");
        using var destination = new TestHttpServer();
        await SaveConfigAsync(source.Url, destination.Url);

        Assert.Equal(0, await Program.Main(new[] { ConfigId.ToString() }));
        Assert.Equal("report", destination.ReceivedBody);
    }

    [Fact]
    public async Task FailingDestinationGivesTransferFailed()
    {
        using var source = new TestHttpServer(body: "report");
        using var destination = new TestHttpServer(status: 503);
        await SaveConfigAsync(source.Url, destination.Url);

        Assert.Equal(-1, await Program.Main(new[] { ConfigId.ToString() }));
    }

    [Fact]
    public async Task UnknownIdGivesConfigurationError()
    {
        await SaveConfigAsync("http://127.0.0.1/", "http://127.0.0.1/");

        Assert.Equal(-2, await Program.Main(new[] { Guid.NewGuid().ToString() }));
    }

    [Theory]
    [InlineData("not-a-guid")]
    [InlineData("8f0a3c6e-8a8e-4a55-9d3a-0d6f1b7c2e11", "extra")]
    public async Task ArgumentsOtherThanOneIdGiveInvalidParameters(params string[] args)
    {
        Assert.Equal(-3, await Program.Main(args));
    }
}
