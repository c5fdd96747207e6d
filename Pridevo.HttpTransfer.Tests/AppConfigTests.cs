using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Pridevo.HttpTransfer.Shared;
using Pridevo.HttpTransfer.Shared.Entities;
using Xunit;

namespace Pridevo.HttpTransfer.Tests;

public sealed class AppConfigTests : IDisposable
{
    private readonly string _path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.json");

    public void Dispose() => File.Delete(_path);

    private static List<TransferConfigEntity> Configs() => new()
    {
        new TransferConfigEntity
        {
            Id = Guid.Parse("8f0a3c6e-8a8e-4a55-9d3a-0d6f1b7c2e11"),
            Name = "Daily report",
            AttachDestinationContentToForm = true,
            SourceHttpConfig = new HttpConnectionEntity
            {
                UrlTemplate = "http://127.0.0.1/{day}",
                DateTimeParameters = { new DateTimeUrlParameter { Name = "{day}", Value = "2026-12-14", DateTimeFormat = "yyyy-MM-dd" } },
            },
            DestinationHttpConfig = new HttpConnectionEntity
            {
                UrlTemplate = "http://127.0.0.1/?at={at}",
                DateTimeMacroParameters =
                {
                    new DateTimeMacroUrlParameter
                    {
                        Name = "{at}", Value = "Date Local", DateTimeFormat = "HHmm",
                        DaysOffset = 1, HoursOffset = 2, MinutesOffset = 3,
                    },
                },
            },
        },
    };

    [Fact]
    public async Task SavedFileReadsBackAsItWasSaved()
    {
        var saved = new AppConfig(_path) { TransferConfigs = Configs() };
        saved.ScheduledTasks.Add(new ScheduledTaskEntity { TransferConfigId = Guid.NewGuid() });
        await saved.SaveAsync();

        var read = new AppConfig(_path);
        await read.InitializeAsync();

        Assert.True(read.AreEqual(Configs()));
        Assert.Equal(saved.ScheduledTasks[0].TransferConfigId, Assert.Single(read.ScheduledTasks).TransferConfigId);
    }

    [Fact]
    public async Task MissingFileReadsAsEmpty()
    {
        var config = new AppConfig(_path);
        await config.InitializeAsync();

        Assert.Empty(config.TransferConfigs);
        Assert.Empty(config.ScheduledTasks);
    }

    [Fact]
    public void AreEqualTellsAChangedConfigurationFromAnUnchangedOne()
    {
        var config = new AppConfig(_path) { TransferConfigs = Configs() };
        var changed = Configs();
        changed[0].DestinationHttpConfig!.DateTimeMacroParameters[0].MinutesOffset = 4;

        Assert.True(config.AreEqual(Configs()));
        Assert.False(config.AreEqual(changed));
    }
}
