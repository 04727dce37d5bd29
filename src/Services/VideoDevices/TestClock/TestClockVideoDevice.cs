/*
 * Produces frames in software when no capture card is found. Start publishes a locked status and
 * runs a loop on the thread pool that draws and publishes a frame on each timer tick. Cleanup
 * disposes the timer to end that loop, waits for it, and then publishes an unlocked status.
 */
using System.Drawing;
using MellaNo.ImageCaptureService.Interfaces;
using MellaNo.ImageCaptureService.PubSub;

namespace MellaNo.ImageCaptureService.Services.VideoDevices.TestClock;

/// <summary>
/// Software source used when no hardware is attached: draws the current time on each frame at a
/// steady rate. Always locked while running.
/// </summary>
public class TestClockVideoDevice : IVideoDevice
{
    private const int Width = 640;
    private const int Height = 480;
    /// <summary>
    /// 40 ms between ticks gives 25 frames per second.
    /// </summary>
    private static readonly TimeSpan FrameInterval = TimeSpan.FromMilliseconds(40);

    private readonly IDateTimeService _dateTimeService;
    private readonly IMessageBus _messageBus;
    private PeriodicTimer? _frameTimer;
    private Task? _frameLoop;

    public TestClockVideoDevice(IMessageBus messageBus, IDateTimeService dateTimeService)
    {
        _messageBus = messageBus;
        _dateTimeService = dateTimeService;
    }

    public CaptureDeviceType DeviceType => CaptureDeviceType.TestClock;
    public string DeviceName => "Test Clock";

    public void Start()
    {
        PublishStatus(true);
        // The loop captures this local timer rather than reading the field.
        var frameTimer = _frameTimer = new PeriodicTimer(FrameInterval);
        _frameLoop = Task.Run(async () =>
        {
            // Ends when Cleanup disposes the timer.
            while (await frameTimer.WaitForNextTickAsync())
            {
                PublishFrame();
            }
        });
    }

    public void Cleanup()
    {
        // Disposing the timer makes the pending WaitForNextTickAsync return false, so the loop
        // exits. If Start never ran, both fields are null and only the status below is published.
        _frameTimer?.Dispose();
        // Waiting for the loop ensures the unlocked status follows the last frame.
        _frameLoop?.Wait();
        PublishStatus(false);
    }

    private void PublishStatus(bool hasVideoSignalLock)
    {
        _messageBus.Publish(new SystemStatusMessage
        {
            CaptureDeviceType = DeviceType,
            CaptureDeviceName = DeviceName,
            IsSoftwareDevice = true,
            HasVideoSignalLock = hasVideoSignalLock
        });
    }

    private void PublishFrame()
    {
        // One reading serves both the drawn text and the frame's timestamp, so the two agree.
        var now = _dateTimeService.UtcNow;
        // The bitmap is disposed when Publish returns, so subscribers must finish with it before
        // returning.
        using var frame = new Bitmap(Width, Height);
        using (var graphics = Graphics.FromImage(frame))
        using (var font = new Font(FontFamily.GenericMonospace, 40))
        {
            graphics.Clear(Color.Black);
            graphics.DrawString(now.ToString("yyyy-MM-dd"), font, Brushes.White, 40, 140);
            graphics.DrawString(now.ToString("HH:mm:ss.fff"), font, Brushes.White, 40, 240);
        }

        _messageBus.Publish(new VideoFrameMessage(frame, now));
    }
}
