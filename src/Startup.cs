/*
 * Registers the grouped services and adds CORS, controllers, SignalR, Razor Pages and MVC. It then
 * builds the request pipeline. The order matters: authentication and authorization sit between
 * UseRouting and UseEndpoints, so the policy on the hub endpoint is enforced.
 */
using MellaNo.ImageCaptureService.PubSub;
using MellaNo.ImageCaptureService.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace MellaNo.ImageCaptureService;

public class Startup
{
    public Startup(IConfiguration configuration)
    {
        Configuration = configuration;
    }

    public IConfiguration Configuration { get; }

    public void ConfigureServices(IServiceCollection services)
    {
        services.AddLogging();
        services.AddVideoServices();
        services.AddHostedServices();
        services.AddTriggerServices();
        services.AddPublishSubscribe();
        // Any origin and header is allowed, but only the GET and POST methods.
        services.AddCors(options =>
        {
            options.AddPolicy("NotificationsCorsPolicy", builder =>
            {
                builder
                    .AllowAnyOrigin()
                    .AllowAnyHeader()
                    .WithMethods("GET", "POST");
            });
        });
        services.AddControllers();
        services.AddSignalRAuthorization();
        services.AddSignalR();
        services.AddRazorPages();
        services.AddMvc();
    }

    public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
    {
        if (env.IsDevelopment())
        {
            app.UseDeveloperExceptionPage();
        }
        else
        {
            // Outside development, unhandled exceptions re-run the request against this error
            // path.
            app.UseExceptionHandler("/Home/Error");
        }

        app.UseCors("NotificationsCorsPolicy");
        app.UseWebSockets();
        app.UseRouting();
        app.UseAuthentication();
        app.UseAuthorization();
        app.UseEndpoints(endpoints =>
        {
            endpoints.MapControllers();
            endpoints.MapRazorPages();
            // The hub accepts WebSocket connections only, with no fallback to other transports.
            endpoints.MapHub<CommsHub>("/commshub", options =>
            {
                options.Transports = Microsoft.AspNetCore.Http.Connections.HttpTransportType.WebSockets;
                options.TransportMaxBufferSize = 10 * 1024 * 1024; // set the maximum WebSocket buffer size to 10 MB
            });
        });

        // This runs after UseEndpoints, so it sees only requests that no endpoint matched.
        app.UseStaticFiles();
    }
}
