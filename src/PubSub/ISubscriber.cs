/*
 * Receiver that takes published messages through OnMessage.
 */
namespace MellaNo.ImageCaptureService.PubSub
{
    public interface ISubscriber
    {
        void OnMessage(IPublishedMessage message);
    }
}
