namespace MellaNo.ImageCaptureService.PubSub;

/// <summary>
/// InputNumber is 0 for a hub client's request, else the trigger device's input that fired.
/// </summary>
public record TriggerMessage(int InputNumber) : IPublishedMessage
{
    public Topic Topic => Topic.TriggerButton;
}
