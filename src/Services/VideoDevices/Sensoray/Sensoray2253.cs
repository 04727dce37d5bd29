/*
 * Drives the Sensoray 2253 as device 0 through mid2253. Start opens it, reads its serial number
 * and publishes the initial status. It then selects an RGB32 stream, registers the frame callback
 * and starts capture, and each callback passes a 640 × 480 frame to PublishFrame. Cleanup stops
 * capture, closes the device and publishes an unlocked status. The same open device also serves
 * IsTriggerInputHigh, which SensorayGpioTriggerDevice polls.
 */
using System.Runtime.InteropServices;
using MellaNo.ImageCaptureService.Interfaces;
using MellaNo.ImageCaptureService.PubSub;

namespace MellaNo.ImageCaptureService.Services.VideoDevices.Sensoray;

/// <summary>
/// Sensoray 2253 USB capture through its SDK library mid2253 (Program's resolver picks the file that
/// matches the process bitness). Its GPIO input is read by SensorayGpioTriggerDevice.
/// </summary>
public class Sensoray2253 : HardwareVideoDevice
{
    /// <summary>
    /// Public because SensorayGpioTriggerDevice uses it for its name and as the InputNumber of each
    /// TriggerMessage.
    /// </summary>
    public const int TriggerInput = 1;
    private const int DeviceId = 0;
    private const int Stream = 0;
    private const int StreamTypeRgb32 = 8;
    /// <summary>
    /// The frame size is fixed here. PublishFrame uses width × 4 as the stride: 640 × 4 = 2560
    /// bytes per row.
    /// </summary>
    private const int Width = 640;
    private const int Height = 480;

    // Held in a field so the delegate is not collected while the SDK can still call it.
    private readonly FrameCallback _frameCallback;

    public Sensoray2253(IMessageBus messageBus, IDateTimeService dateTimeService) : base(messageBus, dateTimeService)
    {
        _frameCallback = OnFrame;
    }

    public override CaptureDeviceType DeviceType => CaptureDeviceType.Sensoray2253;
    public override string DeviceName => "Sensoray 2253";

    /// <summary>
    /// Whether a 2253 can be opened. Without the SDK library no device is attached.
    /// </summary>
    public static bool IsAttached()
    {
        try
        {
            // Any non-zero result from the open call means no usable device. A successful open is
            // closed at once.
            if (S2253_Open(DeviceId) != 0) return false;
            S2253_Close(DeviceId);
            return true;
        }
        catch (DllNotFoundException)
        {
            return false;
        }
    }

    public override void Start()
    {
        if (S2253_Open(DeviceId) != 0)
        {
            throw new InvalidOperationException("Sensoray 2253 could not be opened");
        }

        // The serial number is a uint, turned into its decimal text for status messages.
        S2253_GetSerialNumber(DeviceId, out var serialNumber);
        SerialNumber = serialNumber.ToString();
        PublishStatus(ReadVideoSignalLock());
        // The stream type and callback are set before capture starts, so the first frame arrives
        // as RGB32 to a registered handler.
        S2253_SetStreamType(DeviceId, StreamTypeRgb32, Stream);
        S2253_RegisterCallback(DeviceId, _frameCallback, Stream, IntPtr.Zero);
        S2253_StartCapture(DeviceId, Stream);
    }

    public override void Cleanup()
    {
        S2253_StopCapture(DeviceId, Stream);
        S2253_Close(DeviceId);
        PublishStatus(false);
    }

    /// <summary>
    /// Returns false when the read fails as well as when the level is zero, so a failed read looks
    /// like a released input. It is polled every 50 ms from the trigger service's loop.
    /// </summary>
    public bool IsTriggerInputHigh()
    {
        return S2253_GetGpioInput(DeviceId, TriggerInput, out var level) == 0 && level != 0;
    }

    private bool ReadVideoSignalLock()
    {
        // Locked only when the status call succeeds and reports a non-zero value.
        return S2253_GetVidStatus(DeviceId, out var locked, Stream) == 0 && locked != 0;
    }

    /// <summary>
    /// The SDK's size and stream arguments are not used. The lock state is read per frame, so a
    /// change publishes a status before the frame.
    /// </summary>
    private int OnFrame(IntPtr data, int size, int stream, IntPtr context)
    {
        PublishFrame(data, Width, Height, ReadVideoSignalLock());
        return 0;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int FrameCallback(IntPtr data, int size, int stream, IntPtr context);

    [DllImport("mid2253")] private static extern int S2253_Open(int devId);
    [DllImport("mid2253")] private static extern int S2253_Close(int devId);
    [DllImport("mid2253")] private static extern int S2253_GetSerialNumber(int devId, out uint serialNumber);
    [DllImport("mid2253")] private static extern int S2253_GetVidStatus(int devId, out int locked, int strm);
    [DllImport("mid2253")] private static extern int S2253_SetStreamType(int devId, int streamType, int strm);
    [DllImport("mid2253")] private static extern int S2253_RegisterCallback(int devId, FrameCallback callback, int strm, IntPtr context);
    [DllImport("mid2253")] private static extern int S2253_StartCapture(int devId, int strm);
    [DllImport("mid2253")] private static extern int S2253_StopCapture(int devId, int strm);
    [DllImport("mid2253")] private static extern int S2253_GetGpioInput(int devId, int input, out int level);
}
