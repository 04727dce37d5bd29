/*
 * Gives the current UTC time from the system clock through IDateTimeService.
 */
using MellaNo.ImageCaptureService.Interfaces;

namespace MellaNo.ImageCaptureService.Services;

public class DateTimeService : IDateTimeService
{
    public DateTime UtcNow => DateTime.UtcNow;
}
