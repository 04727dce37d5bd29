using MellaNo.ImageCaptureService.Interfaces;
using MellaNo.ImageCaptureService.PubSub;
using MellaNo.ImageCaptureService.Services.VideoDevices.Sensoray;

namespace MellaNo.ImageCaptureService.Services.TriggerDevices;

/// <summary>
/// The Sensoray 2253's GPIO input triggers; other video devices have no trigger input.
/// </summary>
public class TriggerDeviceFactory : ITriggerDeviceFactory
{
    private readonly IMessageBus _messageBus;

    public TriggerDeviceFactory(IMessageBus messageBus)
    {
        _messageBus = messageBus;
    }

    public ITriggerDevice Create(IVideoDevice videoDevice)
    {
        return videoDevice is Sensoray2253 sensoray
            ? new SensorayGpioTriggerDevice(sensoray, _messageBus)
            : new NoTriggerDevice();
    }
}
