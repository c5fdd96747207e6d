using System.Collections.Generic;
using System.Threading.Tasks;
using Pridevo.HttpTransfer.Shared.Entities;

namespace Pridevo.HttpTransfer.Shared;

/// <summary>
/// The configuration file: the transfer configurations and the scheduled tasks linked to them.
/// </summary>
public interface IAppConfig
{
    List<TransferConfigEntity> TransferConfigs { get; set; }

    List<ScheduledTaskEntity> ScheduledTasks { get; }

    Task InitializeAsync();

    Task SaveAsync();

    /// <summary>
    /// True when the given configurations equal the stored ones field by field.
    /// </summary>
    bool AreEqual(List<TransferConfigEntity> transferConfigs);
}
