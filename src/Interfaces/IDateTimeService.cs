/*
 * Abstracts the current UTC time behind an injectable service.
 */
namespace MellaNo.ImageCaptureService.Interfaces;

public interface IDateTimeService
{
    DateTime UtcNow { get; }
}
