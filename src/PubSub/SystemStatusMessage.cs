using MellaNo.ImageCaptureService.Services.VideoDevices;

namespace MellaNo.ImageCaptureService.PubSub;

/// <summary>
/// Published by a video device when it starts, when its signal lock changes and when it stops.
/// StatusAggregatorService adds the software version and the last trigger time.
/// </summary>
public record SystemStatusMessage : IPublishedMessage
{
    public Topic Topic => Topic.SystemStatus;
    public string SoftwareVersion { get; init; } = "";
    public CaptureDeviceType CaptureDeviceType { get; init; }
    public string? CaptureDeviceName { get; init; }
    public string? CaptureDeviceSerialNumber { get; init; }
    public bool IsSoftwareDevice { get; init; }
    public bool HasVideoSignalLock { get; init; }
    public DateTime? LastTriggerTimestamp { get; init; }
}
