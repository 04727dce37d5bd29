/*
 * Maps a CaptureDeviceType to its concrete device class, resolved from the service provider. There
 * is one branch per supported type.
 */
using MellaNo.ImageCaptureService.Interfaces;
using MellaNo.ImageCaptureService.Services.VideoDevices.Magewell;
using MellaNo.ImageCaptureService.Services.VideoDevices.Sensoray;
using MellaNo.ImageCaptureService.Services.VideoDevices.TestClock;

namespace MellaNo.ImageCaptureService.Services.VideoDevices;

/// <summary>
/// Resolves the class that DependencyInjection registers for the device type.
/// </summary>
public class VideoDeviceFactory : IVideoDeviceFactory
{
    private readonly IServiceProvider _serviceProvider;

    public VideoDeviceFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public IVideoDevice GetInitialisedDevice(CaptureDeviceType deviceType)
    {
        // GetRequiredService throws if the class is not registered. A type with no branch here
        // throws ArgumentOutOfRangeException, which would end the coordinator's loop.
        return deviceType switch
        {
            CaptureDeviceType.TestClock => _serviceProvider.GetRequiredService<TestClockVideoDevice>(),
            CaptureDeviceType.Sensoray2253 => _serviceProvider.GetRequiredService<Sensoray2253>(),
            CaptureDeviceType.MagewellXi100D => _serviceProvider.GetRequiredService<MagewellXi100DUsbSdi>(),
            _ => throw new ArgumentOutOfRangeException(nameof(deviceType), deviceType, "No video device class for this type")
        };
    }
}
