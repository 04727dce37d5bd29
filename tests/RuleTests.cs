/*
 * Builds service parts directly in the test process and checks the rules they keep. It covers the
 * activity event and its waits, and the connection list that sets it. It also covers the hub
 * authorization handler, the device coordinator's choice and lifecycle, and the trigger device
 * factory. The private fakes at the end record calls and return fixed device lists, so the
 * coordinator's decisions can be observed without hardware.
 */
using System.Security.Claims;
using MellaNo.ImageCaptureService.Exceptions;
using MellaNo.ImageCaptureService.Interfaces;
using MellaNo.ImageCaptureService.PubSub;
using MellaNo.ImageCaptureService.Services;
using MellaNo.ImageCaptureService.Services.TriggerDevices;
using MellaNo.ImageCaptureService.Services.VideoDevices;
using MellaNo.ImageCaptureService.Services.VideoDevices.Sensoray;
using MellaNo.ImageCaptureService.Services.VideoDevices.TestClock;
using MellaNo.ImageCaptureService.SignalR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;

namespace MellaNo.ImageCaptureService.Tests;

public class RuleTests
{
    [Fact]
    public async Task ActivityEvent_WaitsCompleteInTheirStateOrOnTheChange_OrAreCancelled()
    {
        var activity = new ServiceActivityEvent();
        // Before anything is set active, a wait for inactivity is already complete, while a wait
        // for activity stays pending until SetActive.
        Assert.True(activity.WaitForInactivity().IsCompleted);
        var active = activity.WaitForActivity();
        Assert.False(active.IsCompleted);
        activity.SetActive();
        await active.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.True(activity.WaitForActivity().IsCompleted);

        var inactive = activity.WaitForInactivity();
        Assert.False(inactive.IsCompleted);
        activity.SetInactive();
        await inactive.WaitAsync(TimeSpan.FromSeconds(5));

        // A pending wait whose token is cancelled must end with an OperationCanceledException or a
        // subclass of it instead of hanging.
        using var cancellation = new CancellationTokenSource();
        var cancelled = activity.WaitForActivity(cancellation.Token);
        cancellation.Cancel();
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancelled);
    }

    [Fact]
    public void ConnectionList_CountsEachIdOnce_AndIsInactiveOnlyWhenTheLastLeaves()
    {
        var activity = new ServiceActivityEvent();
        var connections = new UserConnectionListCoordinator(activity);
        connections.ClientConnected("a");
        // Connecting "a" twice still counts once, and a single disconnect of "a" removes it, so
        // users are counted by distinct id.
        connections.ClientConnected("a");
        connections.ClientConnected("b");
        Assert.Equal(2, connections.ConnectedUserCount);
        Assert.True(activity.IsActive);
        connections.ClientDisconnected("a");
        Assert.True(activity.IsActive);
        connections.ClientDisconnected("b");
        Assert.False(connections.HasConnectedUsers);
        Assert.False(activity.IsActive);
    }

    [Fact]
    public async Task TokenHandler_NeedsTheExpectedTokenSetting_AndRefusesARepeatedToken()
    {
        // The query string repeats access_token. Even though both values match the configured
        // token, the handler must fail the context.
        var httpContext = new DefaultHttpContext { Request = { QueryString = new QueryString("?access_token=secret&access_token=secret") } };
        var accessor = new HttpContextAccessor { HttpContext = httpContext };
        IConfiguration Settings(string? token) => new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?> { ["ExpectedToken"] = token }).Build();

        // A whitespace-only ExpectedToken counts as missing, so construction throws.
        Assert.Throws<MissingConfigValueException>(() => new SignalRAuthorizationHandler(accessor, Settings(" ")));
        var context = new AuthorizationHandlerContext(new[] { new SignalRAuthorizationRequirement() }, new ClaimsPrincipal(), null);
        await new SignalRAuthorizationHandler(accessor, Settings("secret")).HandleAsync(context);
        Assert.True(context.HasFailed);
    }

    [Theory]
    [InlineData(new CaptureDeviceType[0], CaptureDeviceType.TestClock)]
    [InlineData(new[] { CaptureDeviceType.MagewellXi100D, CaptureDeviceType.Sensoray2253 }, CaptureDeviceType.MagewellXi100D)]
    public async Task Coordinator_StartsTheFirstConnectedDeviceWhileActive_AndCleansItUp(
        CaptureDeviceType[] connected, CaptureDeviceType expected)
    {
        var activity = new ServiceActivityEvent();
        var bus = new MessageBus(new EventPublisher());
        var published = new List<IVideoDevice>();
        bus.RegisterSubscription<IVideoDevice>(published.Add);
        var device = new FakeVideoDevice();
        var coordinator = new VideoDeviceCoordinatorService(NullLogger<VideoDeviceCoordinatorService>.Instance, bus,
            activity, new FakeVideoDeviceFactory(device), new FakeVideoDeviceInformation(connected));
        await coordinator.StartAsync(default);

        activity.SetActive();
        // The coordinator reacts asynchronously to the activity change, so the test polls instead
        // of asserting at once.
        ServiceProcess.Until(() => published.Count == 1);
        Assert.Equal(expected, device.DeviceType);
        Assert.Equal(new[] { "Start" }, device.Calls);
        // Going inactive must call Cleanup on the same device instance that was started.
        activity.SetInactive();
        ServiceProcess.Until(() => device.Calls.Count == 2);
        Assert.Equal("Cleanup", device.Calls[1]);
        await coordinator.StopAsync(default);
    }

    [Fact]
    public void TriggerDevices_OnlyTheSensorayHasAGpioTrigger_AndNoSdkMeansNoHardware()
    {
        var bus = new MessageBus(new EventPublisher());
        var factory = new TriggerDeviceFactory(bus);
        Assert.IsType<SensorayGpioTriggerDevice>(factory.Create(new Sensoray2253(bus, new DateTimeService())));
        Assert.IsType<NoTriggerDevice>(factory.Create(new TestClockVideoDevice(bus, new DateTimeService())));
        // With no SDK available to this test process, neither IsAttached check finds hardware, so
        // the list is empty.
        Assert.Empty(new VideoDeviceInformationService().ConnectedDevices());
    }

    private class FakeVideoDevice : IVideoDevice
    {
        public readonly List<string> Calls = new();
        public CaptureDeviceType DeviceType { get; set; }
        public string DeviceName => "Fake";
        public void Start() => Calls.Add("Start");
        public void Cleanup() => Calls.Add("Cleanup");
    }

    /// <summary>
    /// Returns the one shared fake and records the type the coordinator asked for, so the test
    /// reads the choice from DeviceType.
    /// </summary>
    private class FakeVideoDeviceFactory(FakeVideoDevice device) : IVideoDeviceFactory
    {
        public IVideoDevice GetInitialisedDevice(CaptureDeviceType deviceType)
        {
            device.DeviceType = deviceType;
            return device;
        }
    }

    private class FakeVideoDeviceInformation(CaptureDeviceType[] connected) : IVideoDeviceInformation
    {
        public IEnumerable<CaptureDeviceType> ConnectedDevices() => connected;
    }
}
