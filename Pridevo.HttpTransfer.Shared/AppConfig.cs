using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Pridevo.HttpTransfer.Shared.Entities;

namespace Pridevo.HttpTransfer.Shared;

/// <summary>
/// Keeps the configuration file in memory; one instance serves the whole program.
/// </summary>
public class AppConfig : IAppConfig
{
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    private readonly string _filePath;
    private ConfigFile _file = new();

    public AppConfig(string filePath)
    {
        _filePath = filePath;
    }

    public List<TransferConfigEntity> TransferConfigs
    {
        get => _file.TransferConfigs;
        set => _file.TransferConfigs = value;
    }

    public List<ScheduledTaskEntity> ScheduledTasks => _file.ScheduledTasks;

    /// <summary>
    /// A missing file reads as no configurations and no tasks; it is written on the first save.
    /// </summary>
    public async Task InitializeAsync()
    {
        if (!File.Exists(_filePath))
        {
            _file = new ConfigFile();
            return;
        }

        await using var stream = File.OpenRead(_filePath);
        _file = await JsonSerializer.DeserializeAsync<ConfigFile>(stream, JsonOptions) ?? new ConfigFile();
    }

    public async Task SaveAsync()
    {
        await using var stream = File.Create(_filePath);
        await JsonSerializer.SerializeAsync(stream, _file, JsonOptions);
    }

    /// <summary>
    /// Both sides are compared as they would be written, which covers every field.
    /// </summary>
    public bool AreEqual(List<TransferConfigEntity> transferConfigs) =>
        JsonSerializer.Serialize(transferConfigs, JsonOptions) == JsonSerializer.Serialize(TransferConfigs, JsonOptions);

    private class ConfigFile
    {
        public List<TransferConfigEntity> TransferConfigs { get; set; } = new();

        public List<ScheduledTaskEntity> ScheduledTasks { get; set; } = new();
    }
}
