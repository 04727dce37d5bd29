using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace MellaNo.ImageCaptureService.PubSub;

/// <summary>
/// One subject per event type. Subscribers run on the publishing thread, before Publish returns.
/// </summary>
public class EventPublisher : IEventPublisher
{
    private readonly ConcurrentDictionary<Type, object> _subjects = new();

    public void Publish<T>(T anEvent)
    {
        if (_subjects.TryGetValue(typeof(T), out var subject))
        {
            ((ISubject<T>)subject).OnNext(anEvent);
        }
    }

    public IObservable<T> GetEvent<T>()
    {
        return ((ISubject<T>)_subjects.GetOrAdd(typeof(T), _ => new Subject<T>())).AsObservable();
    }
}
