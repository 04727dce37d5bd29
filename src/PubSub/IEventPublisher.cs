/*
 * Publish/subscribe contract in which events are published, and observed as IObservable streams,
 * by their type T.
 */
using System;

namespace MellaNo.ImageCaptureService.PubSub
{
    public interface IEventPublisher
    {
        void Publish<T>(T anEvent);
        IObservable<T> GetEvent<T>();
    }
}
