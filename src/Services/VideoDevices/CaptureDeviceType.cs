/*
 * Kinds of capture source. NotFound is the first value, so default(CaptureDeviceType) is NotFound;
 * StatusController treats TestClock as the software source.
 */
namespace MellaNo.ImageCaptureService.Services.VideoDevices;

public enum CaptureDeviceType
{
    NotFound,
    TestClock,
    FilesystemVideo,
    Sensoray2253,
    MagewellXi100D
}
