namespace MellaNo.ImageCaptureService.Services;

/// <summary>
/// Starts inactive. A wait completes at once when already in the awaited state, else on the change.
/// </summary>
public class ServiceActivityEvent : IServiceActivityEvent
{
    private readonly object _syncLock = new();
    private TaskCompletionSource _activated = NewSource();
    private TaskCompletionSource _deactivated = NewSource();

    public bool IsActive { get; private set; }

    public Task WaitForActivity(CancellationToken cancellationToken = default)
    {
        lock (_syncLock)
        {
            return IsActive ? Task.CompletedTask : _activated.Task.WaitAsync(cancellationToken);
        }
    }

    public Task WaitForInactivity(CancellationToken cancellationToken = default)
    {
        lock (_syncLock)
        {
            return IsActive ? _deactivated.Task.WaitAsync(cancellationToken) : Task.CompletedTask;
        }
    }

    public void SetActive()
    {
        lock (_syncLock)
        {
            if (IsActive) return;
            IsActive = true;
            _deactivated = NewSource();
            _activated.SetResult();
        }
    }

    public void SetInactive()
    {
        lock (_syncLock)
        {
            if (!IsActive) return;
            IsActive = false;
            _activated = NewSource();
            _deactivated.SetResult();
        }
    }

    // Waiters continue on the thread pool, not under the lock of the caller that changed the state.
    private static TaskCompletionSource NewSource() => new(TaskCreationOptions.RunContinuationsAsynchronously);
}
