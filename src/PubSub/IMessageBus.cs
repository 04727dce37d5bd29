/*
 * Message bus that publishes typed events and registers callbacks, returning an IDisposable handle
 * for each subscription.
 */
using System;

namespace MellaNo.ImageCaptureService.PubSub
{
    public interface IMessageBus
    {
        void Publish<T>(T anEvent);

        IDisposable RegisterSubscription<T>(Action<T> callback);
    }
}
