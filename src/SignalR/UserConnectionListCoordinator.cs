/*
 * Keeps the set of connected hub connection IDs behind one lock and drives the shared activity
 * event from it. Every connect sets the service active, and it goes inactive once the set becomes
 * empty. A duplicate ID is stored once. Removing an unknown ID changes nothing, but it still sets
 * inactive if the set is empty.
 */
using MellaNo.ImageCaptureService.Services;

namespace MellaNo.ImageCaptureService.SignalR;

public class UserConnectionListCoordinator : IUserConnectionListCoordinator
{
    private readonly IServiceActivityEvent _serviceActivityEvent;
    private readonly object _syncLock = new();
    private readonly HashSet<string> _connectedIds = new();

    public UserConnectionListCoordinator(IServiceActivityEvent serviceActivityEvent)
    {
        _serviceActivityEvent = serviceActivityEvent;
    }
    
    /// <summary>
    /// The count is taken under the lock, but it can change as soon as it is returned.
    /// </summary>
    public bool HasConnectedUsers => ConnectedUserCount > 0;

    public int ConnectedUserCount
    {
        get
        {
            lock (_syncLock)
            {
                return _connectedIds.Count;
            }
        }
    }

    public void ClientConnected(string connectionId)
    {
        lock (_syncLock)
        {
            _connectedIds.Add(connectionId);
            // Called inside the lock, so across threads the activity calls happen in the same
            // order as the set changes.
            _serviceActivityEvent.SetActive();
        }
    }

    public void ClientDisconnected(string connectionId)
    {
        lock (_syncLock)
        {
            _connectedIds.Remove(connectionId);
            if (!_connectedIds.Any())
            {
                _serviceActivityEvent.SetInactive();
            }
        }
    }
}
