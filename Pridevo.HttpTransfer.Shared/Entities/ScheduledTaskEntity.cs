using System;

namespace Pridevo.HttpTransfer.Shared.Entities;

/// <summary>
/// Links a transfer configuration to the scheduled task named after its id.
/// </summary>
public class ScheduledTaskEntity
{
    public Guid TransferConfigId { get; set; }
}
