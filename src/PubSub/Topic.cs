/*
 * The topics a message can report through IPublishedMessage.Topic.
 */
namespace MellaNo.ImageCaptureService.PubSub
{
    public enum Topic
    {
        TriggerButton,
        VideoFrame,
        UsbDeviceChange,
        SystemStatus,
        VideoLocked
    }
}
