/*
 * Disposable trigger source that is polled through CheckPoll, with a PollInterval and a Name.
 */
namespace MellaNo.ImageCaptureService.Services.TriggerDevices;

public interface ITriggerDevice : IDisposable
{
    int PollInterval { get; }
    string Name { get; }
    void CheckPoll();
}
