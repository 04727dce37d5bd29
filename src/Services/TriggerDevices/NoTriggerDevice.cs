namespace MellaNo.ImageCaptureService.Services.TriggerDevices;

/// <summary>
/// For a video device without a trigger input: it never fires.
/// </summary>
public class NoTriggerDevice : ITriggerDevice
{
    public int PollInterval => 1000;
    public string Name => "None";

    public void CheckPoll()
    {
    }

    public void Dispose()
    {
    }
}
