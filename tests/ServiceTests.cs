/*
 * Runs the service process with only the kernel32 library on its path, so no capture SDK reports
 * hardware. It checks startup on the listed ports, the status page and API, and hub token checks.
 * It also checks TestClock frames with a client trigger, and the SetThreadExecutionState calls
 * that follow client connections.
 */
using System.Net;
using System.Net.Sockets;
using MellaNo.ImageCaptureService.Services.VideoDevices;
using Microsoft.AspNetCore.SignalR.Client;

namespace MellaNo.ImageCaptureService.Tests;

public class ServiceTests
{
    private static readonly string[] Kernel32 = { "kernel32" };

    [Fact]
    public async Task Start_ListensOnTheNextListedPort_WhenTheFirstIsTaken_AndServesTheStatus()
    {
        // Two consecutive ports are reserved. A listener holds the first, so the service must move
        // on to the second in PortsToUse.
        var takenPort = ServiceProcess.NextPort();
        var freePort = ServiceProcess.NextPort();
        var listener = new TcpListener(IPAddress.Loopback, takenPort);
        listener.Start();
        try
        {
            using var service = new ServiceProcess(Kernel32, freePort, $"{takenPort},{freePort}");
            var status = await service.Status();
            // No client has connected, so no device has been started and the type reads NotFound.
            Assert.Equal("NotFound", status.GetProperty("captureDeviceType").GetString());
            Assert.Equal(typeof(Program).Assembly.GetName().Version!.ToString(), status.GetProperty("softwareVersion").GetString());
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public async Task StatusPage_ShowsTheStatusGridInTheLayout()
    {
        using var service = new ServiceProcess(Kernel32);
        var page = await service.Http.GetStringAsync("/");
        Assert.Contains("<title>EMS Image Capture</title>", page);
        // The grid is matched as a label link followed by a value link, with any whitespace
        // between them.
        Assert.Matches(@"Device Type\s*</a>\s*<a[^>]*>\s*NotFound", page);
    }

    [Fact]
    public async Task Hub_AcceptsOnlyTheExpectedToken()
    {
        using var service = new ServiceProcess(Kernel32);
        await using var accepted = service.Hub();
        await accepted.StartAsync();
        Assert.Equal(HubConnectionState.Connected, accepted.State);
        await using var wrong = service.Hub("wrong-token");
        await Assert.ThrowsAnyAsync<Exception>(() => wrong.StartAsync());
        // An empty token must be refused as well as a wrong one.
        await using var none = service.Hub("");
        await Assert.ThrowsAnyAsync<Exception>(() => none.StartAsync());
    }

    [Fact]
    public async Task TestClock_FramesReachHubClients_AndAClientTriggerMarksTheNextFrame()
    {
        using var service = new ServiceProcess(Kernel32);
        var (hub, received) = await service.ConnectClient();
        var frame = await received.Next();
        Assert.Equal(CaptureDeviceType.TestClock, frame!.CaptureDeviceType);
        Assert.True(frame.IsSoftwareDevice && frame.IsVideoLocked && !frame.IsResultOfTrigger);
        // 0xFF 0xD8 is the JPEG start-of-image marker.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, frame.ImageBinary![..2]);
        Assert.Equal("TestClock", (await service.Status()).GetProperty("captureDeviceType").GetString());

        await hub.InvokeAsync("RequestTrigger");
        // Reads frames until the Trigger call arrives as null, and none of those earlier frames
        // may be marked.
        while (await received.Next() is { } before)
        {
            Assert.False(before.IsResultOfTrigger);
        }

        // Only one frame is marked: the one that the frame thread sends next, right after Trigger().
        Assert.Single(new[] { await received.Next(), await received.Next(), await received.Next() }, after => after!.IsResultOfTrigger);
        Assert.NotEqual(System.Text.Json.JsonValueKind.Null, (await service.Status()).GetProperty("lastTriggerTimestamp").ValueKind);

        await hub.DisposeAsync();
        // Once the last client leaves, the status must stop reporting signal lock.
        ServiceProcess.Until(() => !service.Status().Result.GetProperty("hasVideoSignalLock").GetBoolean());
    }

    [Fact]
    public async Task PowerSaving_KeepsTheSystemAwakeWhileAClientIsConnected()
    {
        using var service = new ServiceProcess(Kernel32);
        var (hub, _) = await service.ConnectClient();
        // Each SetThreadExecutionState call shows up in the process output. 0x80000001 is
        // ES_CONTINUOUS with ES_SYSTEM_REQUIRED while a client is connected, and 0x80000000 is
        // ES_CONTINUOUS alone after it leaves.
        ServiceProcess.Until(() => service.HasOutput("SetThreadExecutionState: 0x80000001"));
        await hub.DisposeAsync();
        ServiceProcess.Until(() => service.HasOutput("SetThreadExecutionState: 0x80000000"));
    }
}
