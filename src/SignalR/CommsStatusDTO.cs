/*
 * Data carrier for a status update to clients: frame image bytes and timestamp, frame rate as
 * text, device type and name, flags, and the time of the last trigger.
 */
using MellaNo.ImageCaptureService.Services.VideoDevices;

namespace MellaNo.ImageCaptureService.SignalR;

public class CommsStatusDto
{
    public DateTime FrameTimestamp { get; set; }

    public string? FrameRate { get; set; }

    public byte[]? ImageBinary { get; set; }

    public CaptureDeviceType CaptureDeviceType { get; set; }

    public string? CaptureDeviceName { get; set; }

    /// <summary>
    /// Nullable, unlike FrameTimestamp, so it can carry "no trigger time".
    /// </summary>
    public DateTime? LastTriggerTimestamp { get; set; }

    public bool IsResultOfTrigger { get; set; }

    public bool IsSoftwareDevice { get; set; }

    public bool IsVideoLocked { get; set; }
}
