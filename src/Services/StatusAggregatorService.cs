using MellaNo.ImageCaptureService.Interfaces;
using MellaNo.ImageCaptureService.PubSub;

namespace MellaNo.ImageCaptureService.Services;

/// <summary>
/// Keeps the latest device status from the bus, with the software version and the last trigger time.
/// </summary>
public class StatusAggregatorService : IStatusAggregatorService
{
    private readonly object _syncLock = new();
    private readonly IDateTimeService _dateTimeService;
    private SystemStatusMessage _systemStatus = new()
    {
        SoftwareVersion = typeof(StatusAggregatorService).Assembly.GetName().Version?.ToString() ?? ""
    };

    public StatusAggregatorService(IMessageBus messageBus, IDateTimeService dateTimeService)
    {
        _dateTimeService = dateTimeService;
        // Singleton for the life of the service, so the subscriptions are never released.
        messageBus.RegisterSubscription<SystemStatusMessage>(OnSystemStatus);
        messageBus.RegisterSubscription<TriggerMessage>(OnTrigger);
    }

    public SystemStatusMessage SystemStatus
    {
        get
        {
            lock (_syncLock)
            {
                return _systemStatus;
            }
        }
    }

    private void OnSystemStatus(SystemStatusMessage message)
    {
        lock (_syncLock)
        {
            _systemStatus = message with
            {
                SoftwareVersion = _systemStatus.SoftwareVersion,
                LastTriggerTimestamp = _systemStatus.LastTriggerTimestamp
            };
        }
    }

    private void OnTrigger(TriggerMessage message)
    {
        lock (_syncLock)
        {
            _systemStatus = _systemStatus with { LastTriggerTimestamp = _dateTimeService.UtcNow };
        }
    }
}
