/*
 * An active/inactive flag that callers can read or set, or await asynchronously until it becomes
 * active or inactive, with optional cancellation.
 */
namespace MellaNo.ImageCaptureService.Services;

public interface IServiceActivityEvent
{
    bool IsActive { get; }
    Task WaitForActivity(CancellationToken cancellationToken = default);
    Task WaitForInactivity(CancellationToken cancellationToken = default);
    void SetActive();
    void SetInactive();
}
