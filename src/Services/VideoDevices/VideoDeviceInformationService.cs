/*
 * Reports which capture hardware is attached by asking each device SDK in turn. It yields the
 * Sensoray before the Magewell, so a caller that takes the first result gets the Sensoray when
 * both are present.
 */
using MellaNo.ImageCaptureService.Interfaces;
using MellaNo.ImageCaptureService.Services.VideoDevices.Magewell;
using MellaNo.ImageCaptureService.Services.VideoDevices.Sensoray;

namespace MellaNo.ImageCaptureService.Services.VideoDevices;

/// <summary>
/// The hardware device types whose SDK reports an attached device.
/// </summary>
public class VideoDeviceInformationService : IVideoDeviceInformation
{
    /// <summary>
    /// The SDK checks run lazily, and run again on every enumeration. With nothing attached, the
    /// sequence is empty.
    /// </summary>
    public IEnumerable<CaptureDeviceType> ConnectedDevices()
    {
        if (Sensoray2253.IsAttached())
        {
            yield return CaptureDeviceType.Sensoray2253;
        }

        if (MagewellXi100DUsbSdi.IsAttached())
        {
            yield return CaptureDeviceType.MagewellXi100D;
        }
    }
}
