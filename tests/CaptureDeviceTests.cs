/*
 * Runs the built service with one capture SDK's library on its load path. Through a hub client and
 * the status endpoint, it checks that frames and status report that device. For the Sensoray, a
 * temporary file is handed to the service as the GPIO input and written to simulate button
 * presses. Each press must mark exactly one frame as triggered, however long it is held.
 */
using MellaNo.ImageCaptureService.Services.VideoDevices;

namespace MellaNo.ImageCaptureService.Tests;

public class CaptureDeviceTests
{
    [Fact]
    public async Task Sensoray2253_CapturesThroughTheSdk_AndEachGpioPressIsOneTrigger()
    {
        // The path reaches the service as S2253_GPIO_FILE, and the test writes "1" to press and
        // "0" to release.
        var gpioFile = Path.GetTempFileName();
        using var service = new ServiceProcess(new[] { "kernel32", "sensoray" }, gpioFile: gpioFile);
        var (hub, received) = await service.ConnectClient();
        await using var _ = hub;
        var frame = await received.Next();
        Assert.Equal(CaptureDeviceType.Sensoray2253, frame!.CaptureDeviceType);
        Assert.True(frame.IsVideoLocked && !frame.IsSoftwareDevice);
        var status = await service.Status();
        Assert.Equal("Sensoray2253", status.GetProperty("captureDeviceType").GetString());
        Assert.Equal("22530417", status.GetProperty("captureDeviceSerialNumber").GetString());

        for (var press = 0; press < 2; press++)
        {
            await File.WriteAllTextAsync(gpioFile, "1");
            // Reads past frames until the Trigger call arrives, which the channel delivers as
            // null.
            while (await received.Next() is not null)
            {
            }

            // Exactly one of the next two frames must carry IsResultOfTrigger.
            Assert.Single(new[] { await received.Next(), await received.Next() }, after => after!.IsResultOfTrigger);
            // Held for many poll intervals: still the one trigger.
            await Task.Delay(500);
            await File.WriteAllTextAsync(gpioFile, "0");
            await Task.Delay(200);
            // Everything that arrived during the hold and release must be a frame rather than
            // another Trigger (null), so a held input does not fire again.
            while (received.TryRead(out var held))
            {
                Assert.NotNull(held);
            }
        }

        File.Delete(gpioFile);
    }

    [Fact]
    public async Task MagewellXi100D_CapturesThroughTheSdk()
    {
        using var service = new ServiceProcess(new[] { "kernel32", "magewell" });
        var (hub, received) = await service.ConnectClient();
        await using var _ = hub;
        var frame = await received.Next();
        Assert.Equal(CaptureDeviceType.MagewellXi100D, frame!.CaptureDeviceType);
        Assert.True(frame.IsVideoLocked && !frame.IsSoftwareDevice);
        var status = await service.Status();
        Assert.Equal("XI100DUSB-SDI", status.GetProperty("captureDeviceName").GetString());
        Assert.Equal("B104171207003", status.GetProperty("captureDeviceSerialNumber").GetString());
    }
}
