/*
 * A message that reports which Topic it belongs to.
 */
namespace MellaNo.ImageCaptureService.PubSub
{
    public interface IPublishedMessage
    {
        Topic Topic { get; }
    }
}
