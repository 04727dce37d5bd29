namespace MellaNo.ImageCaptureService.Services.PowerSaving;

/// <summary>
/// Resolved once by Program; from then on it keeps the system awake while the service is active.
/// </summary>
public interface IControlSystemPowerSaving
{
}
