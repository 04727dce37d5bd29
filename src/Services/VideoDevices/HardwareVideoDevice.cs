using System.Drawing;
using System.Drawing.Imaging;
using MellaNo.ImageCaptureService.Interfaces;
using MellaNo.ImageCaptureService.PubSub;

namespace MellaNo.ImageCaptureService.Services.VideoDevices;

/// <summary>
/// Shared by the capture cards: publishes the device's status, and each frame that its SDK delivers.
/// </summary>
public abstract class HardwareVideoDevice : IVideoDevice
{
    private readonly IDateTimeService _dateTimeService;
    private readonly IMessageBus _messageBus;
    private bool _hasVideoSignalLock;

    protected HardwareVideoDevice(IMessageBus messageBus, IDateTimeService dateTimeService)
    {
        _messageBus = messageBus;
        _dateTimeService = dateTimeService;
    }

    public abstract CaptureDeviceType DeviceType { get; }
    public abstract string DeviceName { get; }
    protected string? SerialNumber { get; set; }

    public abstract void Start();
    public abstract void Cleanup();

    protected void PublishStatus(bool hasVideoSignalLock)
    {
        _hasVideoSignalLock = hasVideoSignalLock;
        _messageBus.Publish(new SystemStatusMessage
        {
            CaptureDeviceType = DeviceType,
            CaptureDeviceName = DeviceName,
            CaptureDeviceSerialNumber = SerialNumber,
            HasVideoSignalLock = hasVideoSignalLock
        });
    }

    /// <summary>
    /// Publishes a frame of 32-bit pixels that stays in the SDK's buffer; a change of signal lock
    /// publishes the status first.
    /// </summary>
    protected void PublishFrame(IntPtr pixels, int width, int height, bool hasVideoSignalLock)
    {
        if (hasVideoSignalLock != _hasVideoSignalLock)
        {
            PublishStatus(hasVideoSignalLock);
        }

        using var frame = new Bitmap(width, height, width * 4, PixelFormat.Format32bppRgb, pixels);
        _messageBus.Publish(new VideoFrameMessage(frame, _dateTimeService.UtcNow));
    }
}
