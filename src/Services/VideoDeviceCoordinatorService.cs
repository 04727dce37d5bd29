/*
 * Each time the service becomes active, picks a video device afresh, starts it and announces it on
 * the bus. When the service goes inactive it cleans the device up and waits for the next activity.
 * Picking afresh means a card connected while idle is used on the next activation.
 */
using MellaNo.ImageCaptureService.Interfaces;
using MellaNo.ImageCaptureService.PubSub;
using MellaNo.ImageCaptureService.Services.VideoDevices;

namespace MellaNo.ImageCaptureService.Services;

/// <summary>
/// Runs the first connected video device, or TestClock when none is, while the service is active.
/// </summary>
public class VideoDeviceCoordinatorService : BackgroundService
{
    private readonly ILogger<VideoDeviceCoordinatorService> _logger;
    private readonly IMessageBus _messageBus;
    private readonly IServiceActivityEvent _serviceActivityEvent;
    private readonly IVideoDeviceFactory _videoDeviceFactory;
    private readonly IVideoDeviceInformation _videoDeviceInformation;

    public VideoDeviceCoordinatorService(ILogger<VideoDeviceCoordinatorService> logger, IMessageBus messageBus,
        IServiceActivityEvent serviceActivityEvent, IVideoDeviceFactory videoDeviceFactory,
        IVideoDeviceInformation videoDeviceInformation)
    {
        _logger = logger;
        _messageBus = messageBus;
        _serviceActivityEvent = serviceActivityEvent;
        _videoDeviceFactory = videoDeviceFactory;
        _videoDeviceInformation = videoDeviceInformation;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            // Throws OperationCanceledException on shutdown, which ends the loop.
            await _serviceActivityEvent.WaitForActivity(stoppingToken);

            // Takes the first entry in the order ConnectedDevices returns them. An empty list
            // yields TestClock.
            var deviceType = _videoDeviceInformation.ConnectedDevices()
                .DefaultIfEmpty(CaptureDeviceType.TestClock).First();
            var videoDevice = _videoDeviceFactory.GetInitialisedDevice(deviceType);
            _logger.LogInformation("Starting video device {DeviceType} ({DeviceName})", deviceType, videoDevice.DeviceName);
            try
            {
                // Start sits inside the try, so Cleanup still runs if Start throws partway.
                videoDevice.Start();
                // Published through the variable's declared type IVideoDevice, because subscribers
                // register for IVideoDevice and the publisher keys on the static type.
                _messageBus.Publish(videoDevice);
                // Cancellation during this wait throws, and the finally block still cleans up the
                // device.
                await _serviceActivityEvent.WaitForInactivity(stoppingToken);
            }
            finally
            {
                _logger.LogInformation("Cleaning up video device {DeviceType}", deviceType);
                videoDevice.Cleanup();
            }
        }
    }
}
