/*
 * Mutable holder pairing a configuration's Guid with its name, both set at construction.
 */
using System;

namespace Pridevo.HttpTransfer.Gui.Models;

public class TransferConfigurationModel
{
    public TransferConfigurationModel(Guid configId, string configName)
    {
        ConfigId = configId;
        ConfigName = configName;
    }

    public Guid ConfigId { get; set; }

    public string ConfigName { get; set; }
}
