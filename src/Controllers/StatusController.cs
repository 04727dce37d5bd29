/*
 * Serves the current system status over HTTP. A GET reads the aggregator's latest
 * SystemStatusMessage and returns it flattened into SystemStatusDto, with the device type turned
 * into text and a flag for the software test source.
 */
using MellaNo.ImageCaptureService.Interfaces;
using MellaNo.ImageCaptureService.PubSub;
using MellaNo.ImageCaptureService.Services.VideoDevices;
using Microsoft.AspNetCore.Mvc;

namespace MellaNo.ImageCaptureService.Controllers;

[ApiController]
[Route("api/[controller]")]
public class StatusController : ControllerBase
{
    private readonly IStatusAggregatorService _statusAggregatorService;

    public StatusController(IStatusAggregatorService statusAggregatorService)
    {
        _statusAggregatorService = statusAggregatorService;
    }

    [HttpGet]
    [ProducesResponseType(typeof(SystemStatusDto), StatusCodes.Status200OK)]
    public IActionResult Status()
    {
        // SystemStatus is read once per request. A null message would throw NullReferenceException
        // in the DTO constructor.
        return Ok(new SystemStatusDto(_statusAggregatorService.SystemStatus));
    }
}

public class SystemStatusDto
{
    public SystemStatusDto(SystemStatusMessage systemStatus)
    {
        SoftwareVersion = systemStatus.SoftwareVersion;
        // The enum name becomes text, e.g. Sensoray2253 is sent as "Sensoray2253".
        CaptureDeviceType = systemStatus.CaptureDeviceType.ToString();
        // Only TestClock counts as a software device, so FilesystemVideo, for example, gives
        // false.
        IsSoftwareDevice = systemStatus.CaptureDeviceType == Services.VideoDevices.CaptureDeviceType.TestClock;
        CaptureDeviceName = systemStatus.CaptureDeviceName;
        CaptureDeviceSerialNumber = systemStatus.CaptureDeviceSerialNumber;
        HasVideoSignalLock = systemStatus.HasVideoSignalLock;
        LastTriggerTimestamp = systemStatus.LastTriggerTimestamp;
    }

    public string SoftwareVersion { get; }
    public string CaptureDeviceType { get; }
    public string CaptureDeviceName { get; }
    public string CaptureDeviceSerialNumber { get; }
    public bool HasVideoSignalLock { get; }
    public bool IsSoftwareDevice { get; }
    public DateTime? LastTriggerTimestamp { get; }
}
