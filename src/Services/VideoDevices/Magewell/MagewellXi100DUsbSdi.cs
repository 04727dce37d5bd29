/*
 * Drives a Magewell XI100D through LibMWCapture. Start initialises the SDK, finds the first
 * matching channel, opens it and publishes the initial status. It then creates a capture whose
 * callback passes each BGRA frame to HardwareVideoDevice.PublishFrame. Cleanup releases these in
 * reverse order and publishes an unlocked status. IsAttached does a separate init, lookup and
 * exit, so it leaves no SDK instance open.
 */
using System.Runtime.InteropServices;
using MellaNo.ImageCaptureService.Interfaces;
using MellaNo.ImageCaptureService.PubSub;

namespace MellaNo.ImageCaptureService.Services.VideoDevices.Magewell;

/// <summary>
/// Magewell XI100D USB SDI capture through the Magewell capture SDK library LibMWCapture.
/// </summary>
public class MagewellXi100DUsbSdi : HardwareVideoDevice
{
    /// <summary>
    /// Matched as a substring of the SDK's product name, so longer product names that contain it
    /// also match.
    /// </summary>
    private const string ProductName = "XI100D";
    private const int Width = 1920;
    private const int Height = 1080;
    private const int FrameDuration = 400000; // 100 ns units: 25 frames per second
    /// <summary>
    /// Packs the four letters B, G, R, A into one int, lowest byte first. This gives 4 bytes per
    /// pixel, matching the stride of width × 4 that PublishFrame uses: 1920 × 4 = 7680 bytes per
    /// row.
    /// </summary>
    private const int FourccBgra = 'B' | 'G' << 8 | 'R' << 16 | 'A' << 24;
    /// <summary>
    /// Compared with the State field read by ReadVideoSignalLock; any other value counts as
    /// unlocked.
    /// </summary>
    private const int SignalLocked = 3;

    // Held in a field so the delegate is not collected while the SDK can still call it.
    private readonly VideoCaptureCallback _frameCallback;
    private IntPtr _channel;
    private IntPtr _videoCapture;
    /// <summary>
    /// Replaced by the product name the SDK reports when Start finds the device.
    /// </summary>
    private string _deviceName = "Magewell XI100D USB SDI";

    public MagewellXi100DUsbSdi(IMessageBus messageBus, IDateTimeService dateTimeService) : base(messageBus, dateTimeService)
    {
        _frameCallback = OnFrame;
    }

    public override CaptureDeviceType DeviceType => CaptureDeviceType.MagewellXi100D;
    public override string DeviceName => _deviceName;

    /// <summary>
    /// Whether the SDK lists an XI100D. Without the SDK library no device is attached.
    /// </summary>
    public static bool IsAttached()
    {
        // The first call into the library throws DllNotFoundException if the library is absent,
        // which is caught below.
        try
        {
            MWCaptureInitInstance();
            try
            {
                return FindXi100D(out _);
            }
            finally
            {
                // Runs whether or not a device is found, pairing the init above.
                MWCaptureExitInstance();
            }
        }
        catch (DllNotFoundException)
        {
            return false;
        }
    }

    public override void Start()
    {
        // Init comes first because the lookup and every later call need an SDK instance.
        MWCaptureInitInstance();
        if (!FindXi100D(out var channelInfo))
        {
            throw new InvalidOperationException("No Magewell XI100D found");
        }

        _deviceName = channelInfo.ProductName;
        SerialNumber = channelInfo.BoardSerialNo;
        _channel = MWOpenChannel(channelInfo.BoardIndex, channelInfo.ChannelIndex);
        // Status goes out before the capture is created, so subscribers hold the device's name and
        // lock state before the first frame.
        PublishStatus(ReadVideoSignalLock());
        // The capture is made at a fixed 1920 × 1080. Frames then arrive on an SDK thread through
        // _frameCallback.
        _videoCapture = MWCreateVideoCapture(_channel, Width, Height, FourccBgra, FrameDuration, _frameCallback, IntPtr.Zero);
    }

    public override void Cleanup()
    {
        // The capture is destroyed before its channel is closed and before the SDK instance exits.
        MWDestoryVideoCapture(_videoCapture);
        MWCloseChannel(_channel);
        MWCaptureExitInstance();
        PublishStatus(false);
    }

    /// <summary>
    /// Refreshes the SDK's device list, then scans the channels. It returns the first one whose
    /// info call succeeds (returns 0) and whose product name contains ProductName.
    /// </summary>
    private static bool FindXi100D(out MWCAP_CHANNEL_INFO channelInfo)
    {
        MWRefreshDevice();
        // The channel count is read again on each iteration.
        for (var index = 0; index < MWGetChannelCount(); index++)
        {
            if (MWGetChannelInfoByIndex(index, out channelInfo) == 0 && channelInfo.ProductName.Contains(ProductName))
            {
                return true;
            }
        }

        // The out parameter must be assigned on every path; callers ignore it when false is
        // returned.
        channelInfo = default;
        return false;
    }

    /// <summary>
    /// A failed status call counts as unlocked.
    /// </summary>
    private bool ReadVideoSignalLock()
    {
        return MWGetVideoSignalStatus(_channel, out var status) == 0 && status.State == SignalLocked;
    }

    /// <summary>
    /// Called for each frame. The SDK's size and timestamp are not used, and PublishFrame stamps
    /// the frame with the service clock. Reading the lock state on every frame lets a change be
    /// published before that frame.
    /// </summary>
    private void OnFrame(IntPtr frameBuffer, int frameSize, ulong timestamp, IntPtr context)
    {
        PublishFrame(frameBuffer, Width, Height, ReadVideoSignalLock());
    }

    /// <summary>
    /// Sequential Ansi layout with fixed inline character arrays of 64 and 16, so marshalling reads
    /// the SDK's structure field by field in this order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    private struct MWCAP_CHANNEL_INFO
    {
        public ushort FamilyId;
        public ushort ProductId;
        public sbyte HardwareVersion;
        public byte FirmwareId;
        public uint FirmwareVersion;
        public uint DriverVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string FamilyName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string ProductName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string FirmwareName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)] public string BoardSerialNo;
        public byte BoardIndex;
        public byte ChannelIndex;
    }

    // Only the signal state is read; Size covers the rest of the SDK's structure.
    [StructLayout(LayoutKind.Sequential, Size = 64)]
    private struct MWCAP_VIDEO_SIGNAL_STATUS
    {
        public int State;
    }

    /// <summary>
    /// Cdecl makes the marshalled function pointer use the calling convention the SDK calls with.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void VideoCaptureCallback(IntPtr frameBuffer, int frameSize, ulong timestamp, IntPtr context);

    [DllImport("LibMWCapture")] private static extern bool MWCaptureInitInstance();
    [DllImport("LibMWCapture")] private static extern void MWCaptureExitInstance();
    [DllImport("LibMWCapture")] private static extern int MWRefreshDevice();
    [DllImport("LibMWCapture")] private static extern int MWGetChannelCount();
    [DllImport("LibMWCapture")] private static extern int MWGetChannelInfoByIndex(int index, out MWCAP_CHANNEL_INFO channelInfo);
    [DllImport("LibMWCapture")] private static extern IntPtr MWOpenChannel(int boardValue, int channelIndex);
    [DllImport("LibMWCapture")] private static extern void MWCloseChannel(IntPtr channel);
    [DllImport("LibMWCapture")] private static extern int MWGetVideoSignalStatus(IntPtr channel, out MWCAP_VIDEO_SIGNAL_STATUS status);
    [DllImport("LibMWCapture")] private static extern IntPtr MWCreateVideoCapture(IntPtr channel, int width, int height, int fourcc, int frameDuration, VideoCaptureCallback callback, IntPtr context);
    [DllImport("LibMWCapture")] private static extern int MWDestoryVideoCapture(IntPtr videoCapture);
}
