/*
 * Builds the trigger device that goes with a given video device.
 */
using MellaNo.ImageCaptureService.Interfaces;

namespace MellaNo.ImageCaptureService.Services.TriggerDevices;

public interface ITriggerDeviceFactory
{
    ITriggerDevice Create(IVideoDevice videoDevice);
}
