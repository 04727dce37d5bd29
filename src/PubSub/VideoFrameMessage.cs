using System.Drawing;

namespace MellaNo.ImageCaptureService.PubSub;

/// <summary>
/// One captured frame. The publishing device disposes the frame once Publish returns.
/// </summary>
public record VideoFrameMessage(Image Frame, DateTime Timestamp) : IPublishedMessage
{
    public Topic Topic => Topic.VideoFrame;
}
