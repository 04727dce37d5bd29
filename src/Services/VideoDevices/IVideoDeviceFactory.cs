/*
 * Returns an initialised IVideoDevice for the requested capture device type.
 */
using MellaNo.ImageCaptureService.Interfaces;

namespace MellaNo.ImageCaptureService.Services.VideoDevices;

public interface IVideoDeviceFactory
{
    IVideoDevice GetInitialisedDevice(CaptureDeviceType deviceType);
}
