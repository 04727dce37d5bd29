/*
 * Keeps one trigger device that matches the video device most recently published on the bus,
 * replacing and disposing the old one. A background loop polls it only while the service is
 * active. A lock is shared by the bus callback and the loop, so a device is never disposed during
 * a poll.
 */
using MellaNo.ImageCaptureService.Interfaces;
using MellaNo.ImageCaptureService.PubSub;

namespace MellaNo.ImageCaptureService.Services.TriggerDevices;

/// <summary>
/// Holds the trigger device of the latest started video device and polls it while the service is
/// active.
/// </summary>
public class TriggerDeviceService : BackgroundService
{
    private readonly object _syncLock = new();
    private readonly ILogger<TriggerDeviceService> _logger;
    private readonly IServiceActivityEvent _serviceActivityEvent;
    private readonly ITriggerDeviceFactory _triggerDeviceFactory;
    private ITriggerDevice? _triggerDevice;

    public TriggerDeviceService(ILogger<TriggerDeviceService> logger, IMessageBus messageBus,
        IServiceActivityEvent serviceActivityEvent, ITriggerDeviceFactory triggerDeviceFactory)
    {
        _logger = logger;
        _serviceActivityEvent = serviceActivityEvent;
        _triggerDeviceFactory = triggerDeviceFactory;
        // The subject is keyed by the static type, so this only sees devices published as
        // IVideoDevice, as the coordinator does.
        messageBus.RegisterSubscription<IVideoDevice>(OnVideoDevice);
    }

    /// <summary>
    /// Runs on the publisher's thread. The old trigger device is disposed before its replacement is
    /// created.
    /// </summary>
    private void OnVideoDevice(IVideoDevice videoDevice)
    {
        lock (_syncLock)
        {
            _triggerDevice?.Dispose();
            _triggerDevice = _triggerDeviceFactory.Create(videoDevice);
            _logger.LogInformation("Trigger device {Name} for {DeviceName}", _triggerDevice.Name, videoDevice.DeviceName);
        }
    }

    /// <summary>
    /// Each pass waits for activity, so polling pauses while no client is connected. Cancellation
    /// ends the loop through the exception thrown by either await.
    /// </summary>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            await _serviceActivityEvent.WaitForActivity(stoppingToken);
            int pollInterval;
            lock (_syncLock)
            {
                _triggerDevice?.CheckPoll();
                // Until a video device has been published there is no trigger device, and the loop
                // idles at 100 ms. NoTriggerDevice asks for 1000 ms and the Sensoray GPIO for 50
                // ms.
                pollInterval = _triggerDevice?.PollInterval ?? 100;
            }

            await Task.Delay(pollInterval, stoppingToken);
        }
    }
}
