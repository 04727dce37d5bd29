/*
 * Thin wrapper over IEventPublisher: Publish forwards an event, and RegisterSubscription
 * subscribes a callback to that event type's stream and returns the handle that ends it.
 */
namespace MellaNo.ImageCaptureService.PubSub;

public class MessageBus : IMessageBus
{
    private readonly IEventPublisher _eventPublisher;

    public MessageBus(IEventPublisher eventPublisher)
    {
        _eventPublisher = eventPublisher;
    }

    public void Publish<T>(T anEvent)
    {
        _eventPublisher.Publish(anEvent);
    }

    public IDisposable RegisterSubscription<T>(Action<T> callback)
    {
        return _eventPublisher.GetEvent<T>().Subscribe(callback);
    }
}
