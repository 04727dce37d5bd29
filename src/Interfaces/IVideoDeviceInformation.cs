/*
 * Lists the capture device types currently reported as connected.
 */
using MellaNo.ImageCaptureService.Services.VideoDevices;

namespace MellaNo.ImageCaptureService.Interfaces;

public interface IVideoDeviceInformation
{
    IEnumerable<CaptureDeviceType> ConnectedDevices();
}
