using MellaNo.ImageCaptureService.Helpers;
using MellaNo.ImageCaptureService.Interfaces;
using MellaNo.ImageCaptureService.PubSub;
using MellaNo.ImageCaptureService.SignalR;
using Microsoft.AspNetCore.SignalR;

namespace MellaNo.ImageCaptureService.Services;

/// <summary>
/// Sends each video frame, as a JPEG with the device status, and each trigger to every hub client.
/// </summary>
public class FrameCaptureService : IHostedService
{
    private const long JpegQuality = 80;
    private const int FrameRateWindow = 10;

    private readonly IHubContext<CommsHub, ICommsHub> _hubContext;
    private readonly IMessageBus _messageBus;
    private readonly IStatusAggregatorService _statusAggregatorService;
    private readonly Queue<DateTime> _frameTimestamps = new();
    private readonly List<IDisposable> _subscriptions = new();
    private int _triggerPending;

    public FrameCaptureService(IHubContext<CommsHub, ICommsHub> hubContext, IMessageBus messageBus,
        IStatusAggregatorService statusAggregatorService)
    {
        _hubContext = hubContext;
        _messageBus = messageBus;
        _statusAggregatorService = statusAggregatorService;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        _subscriptions.Add(_messageBus.RegisterSubscription<VideoFrameMessage>(OnVideoFrame));
        _subscriptions.Add(_messageBus.RegisterSubscription<TriggerMessage>(OnTrigger));
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _subscriptions.ForEach(subscription => subscription.Dispose());
        return Task.CompletedTask;
    }

    private void OnTrigger(TriggerMessage message)
    {
        // Trigger goes out first, so that clients see it before the frame that it marks.
        _hubContext.Clients.All.Trigger();
        Interlocked.Exchange(ref _triggerPending, 1);
    }

    // Runs on the device's thread: the frame is disposed as soon as this returns.
    private void OnVideoFrame(VideoFrameMessage message)
    {
        using var jpeg = new MemoryStream();
        message.Frame.SaveJpeg(jpeg, JpegQuality);
        var status = _statusAggregatorService.SystemStatus;
        _hubContext.Clients.All.CommsStatus(new CommsStatusDto
        {
            FrameTimestamp = message.Timestamp,
            FrameRate = FrameRate(message.Timestamp),
            ImageBinary = jpeg.ToArray(),
            CaptureDeviceType = status.CaptureDeviceType,
            CaptureDeviceName = status.CaptureDeviceName,
            LastTriggerTimestamp = status.LastTriggerTimestamp,
            IsResultOfTrigger = Interlocked.Exchange(ref _triggerPending, 0) == 1,
            IsSoftwareDevice = status.IsSoftwareDevice,
            IsVideoLocked = status.HasVideoSignalLock
        });
    }

    /// <summary>
    /// Frames per second over the last few frame intervals; null until there are two frames.
    /// </summary>
    private string? FrameRate(DateTime frameTimestamp)
    {
        lock (_frameTimestamps)
        {
            _frameTimestamps.Enqueue(frameTimestamp);
            if (_frameTimestamps.Count > FrameRateWindow)
            {
                _frameTimestamps.Dequeue();
            }

            var elapsed = frameTimestamp - _frameTimestamps.Peek();
            return elapsed > TimeSpan.Zero ? ((_frameTimestamps.Count - 1) / elapsed.TotalSeconds).ToString("F1") : null;
        }
    }
}
