using MellaNo.ImageCaptureService.PubSub;
using MellaNo.ImageCaptureService.Services.VideoDevices.Sensoray;

namespace MellaNo.ImageCaptureService.Services.TriggerDevices;

/// <summary>
/// Publishes one TriggerMessage per press of the 2253's GPIO input: on the rising edge, not while
/// held.
/// </summary>
public class SensorayGpioTriggerDevice : ITriggerDevice
{
    private readonly IMessageBus _messageBus;
    private readonly Sensoray2253 _sensoray;
    private bool _wasPressed;

    public SensorayGpioTriggerDevice(Sensoray2253 sensoray, IMessageBus messageBus)
    {
        _sensoray = sensoray;
        _messageBus = messageBus;
    }

    public int PollInterval => 50;
    public string Name => $"Sensoray 2253 GPIO input {Sensoray2253.TriggerInput}";

    public void CheckPoll()
    {
        var pressed = _sensoray.IsTriggerInputHigh();
        if (pressed && !_wasPressed)
        {
            _messageBus.Publish(new TriggerMessage(Sensoray2253.TriggerInput));
        }

        _wasPressed = pressed;
    }

    public void Dispose()
    {
        // The GPIO belongs to the video device, which closes it in Cleanup.
    }
}
