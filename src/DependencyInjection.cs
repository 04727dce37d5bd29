/*
 * Extension methods that group the service registrations, so that Startup adds each feature area
 * with one call. Singletons are shared by every consumer for the life of the process. Transients
 * give a new instance on each resolve. Hosted services are started and stopped by the host
 * together with the web server.
 */
using MellaNo.ImageCaptureService.Exceptions;
using MellaNo.ImageCaptureService.Interfaces;
using MellaNo.ImageCaptureService.PubSub;
using MellaNo.ImageCaptureService.Services;
using MellaNo.ImageCaptureService.Services.PowerSaving;
using MellaNo.ImageCaptureService.Services.TriggerDevices;
using MellaNo.ImageCaptureService.Services.VideoDevices;
using MellaNo.ImageCaptureService.Services.VideoDevices.Magewell;
using MellaNo.ImageCaptureService.Services.VideoDevices.Sensoray;
using MellaNo.ImageCaptureService.Services.VideoDevices.TestClock;
using MellaNo.ImageCaptureService.SignalR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace MellaNo.ImageCaptureService;

public static class DependencyInjection
{

    /// <summary>
    /// Registers the pieces that protect the SignalR hub. The handler is a singleton, so it reads
    /// the current request through IHttpContextAccessor, which is registered here for that reason.
    /// </summary>
    public static IServiceCollection AddSignalRAuthorization(this IServiceCollection services)
    {
        services.AddSingleton<IHttpContextAccessor, HttpContextAccessor>();
        services.AddSingleton<IAuthorizationRequirement, SignalRAuthorizationRequirement>();
        services.AddSingleton<IAuthorizationHandler, SignalRAuthorizationHandler>();

        services.AddAuthorization(options =>
        {
            // This name must match the Authorize attribute on CommsHub. The policy has one
            // requirement, which SignalRAuthorizationHandler decides.
            options.AddPolicy("SignalRHubAuthorizationPolicy", policy =>
            {
                policy.Requirements.Add(new SignalRAuthorizationRequirement());
            });
        });

        return services;
    }


    /// <summary>
    /// The three hosted services run in the background for the life of the host. Power saving,
    /// status, activity and connection tracking are singletons, so the hub's connection coordinator
    /// and any service that reads activity share one state.
    /// </summary>
    public static IServiceCollection AddHostedServices(this IServiceCollection services)
    {
        services.AddHostedService<TriggerDeviceService>();
        services.AddHostedService<FrameCaptureService>();
        services.AddHostedService<VideoDeviceCoordinatorService>();
        services.AddSingleton<IControlSystemPowerSaving, ControlSystemPowerSaving>();
        services.AddSingleton<IStatusAggregatorService, StatusAggregatorService>();
        services.AddSingleton<IServiceActivityEvent, ServiceActivityEvent>();
        services.AddSingleton<IUserConnectionListCoordinator, UserConnectionListCoordinator>();
        return services;
    }

    public static IServiceCollection AddVideoServices(this IServiceCollection services)
    {
        // The device classes below are registered under their concrete types, so each resolve
        // creates a separate device object.
        services.AddTransient<IVideoDeviceFactory, VideoDeviceFactory>();
        services.AddTransient<IVideoDeviceInformation, VideoDeviceInformationService>();

        //Hardware video devices
        services.AddTransient<MagewellXi100DUsbSdi>();
        services.AddTransient<Sensoray2253>();

        //Software video devices
        services.AddTransient<TestClockVideoDevice>();
        services.AddTransient<IDateTimeService, DateTimeService>();

        return services;
    }

    public static IServiceCollection AddTriggerServices(this IServiceCollection services)
    {
        //Trigger device
        services.AddSingleton<ITriggerDeviceFactory, TriggerDeviceFactory>();
        return services;
    }


    /// <summary>
    /// There is one publisher and one bus for the whole process, so a message the hub publishes
    /// reaches subscribers registered anywhere in the service.
    /// </summary>
    public static IServiceCollection AddPublishSubscribe(this IServiceCollection services)
    {
        services.AddSingleton<IEventPublisher, EventPublisher>();
        services.AddSingleton<IMessageBus, MessageBus>();
        return services;
    }

}
