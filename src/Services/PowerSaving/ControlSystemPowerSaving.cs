using System.Runtime.InteropServices;

namespace MellaNo.ImageCaptureService.Services.PowerSaving;

/// <summary>
/// Keeps the system from sleeping while hub clients are connected, and lets it sleep again when
/// the last one leaves.
/// </summary>
public class ControlSystemPowerSaving : IControlSystemPowerSaving
{
    private const uint EsContinuous = 0x80000000;
    private const uint EsSystemRequired = 0x00000001;

    private readonly ILogger<ControlSystemPowerSaving> _logger;
    private readonly IServiceActivityEvent _serviceActivityEvent;

    public ControlSystemPowerSaving(ILogger<ControlSystemPowerSaving> logger, IServiceActivityEvent serviceActivityEvent)
    {
        _logger = logger;
        _serviceActivityEvent = serviceActivityEvent;
        // The execution state belongs to the calling thread, so one thread sets and clears it.
        new Thread(FollowActivity) { IsBackground = true, Name = nameof(ControlSystemPowerSaving) }.Start();
    }

    private void FollowActivity()
    {
        while (true)
        {
            _serviceActivityEvent.WaitForActivity().Wait();
            SetExecutionState(EsContinuous | EsSystemRequired);
            _serviceActivityEvent.WaitForInactivity().Wait();
            SetExecutionState(EsContinuous);
        }
    }

    private void SetExecutionState(uint state)
    {
        var previous = SetThreadExecutionState(state);
        _logger.LogInformation("Execution state set to 0x{State:X8} (was 0x{Previous:X8})", state, previous);
    }

    [DllImport("kernel32")]
    private static extern uint SetThreadExecutionState(uint esFlags);
}
