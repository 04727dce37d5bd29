/*
 * Exposes the latest aggregated SystemStatusMessage, which StatusController reads for its
 * response.
 */
using MellaNo.ImageCaptureService.PubSub;

namespace MellaNo.ImageCaptureService.Interfaces;

public interface IStatusAggregatorService
{
    SystemStatusMessage SystemStatus { get; }
}
