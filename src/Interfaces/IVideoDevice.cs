/*
 * Capture device contract: reports its type and name, and can be started and cleaned up.
 */
using MellaNo.ImageCaptureService.Services.VideoDevices;

namespace MellaNo.ImageCaptureService.Interfaces;

public interface IVideoDevice
{
    CaptureDeviceType DeviceType { get; }
    string DeviceName { get; }
    void Start();
    void Cleanup();
}
