/*
 * Entry point for the service. It installs a native-library resolver and starts NLog, then builds
 * configuration from environment variables, the command line and appsettings.json. It picks a port
 * from a configured list that no local TCP listener holds and runs the web host bound to loopback
 * on that port. A failure to bind is logged and rethrown. Any failure is logged by the outer
 * handler, and NLog is shut down on every exit path.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using MellaNo.ImageCaptureService.Services.PowerSaving;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using NLog.Web;

namespace MellaNo.ImageCaptureService;

public static class Program
{
    private const string ServiceName = "EMS Image Capture";

    public static async Task Main(string[] args)
    {
        // Installed first, so the resolver is already in place before any service makes its first
        // call into the native driver.
        ConfigureDllLoadForSensoray();
        var logger = NLogBuilder.ConfigureNLog("nlog.config").GetCurrentClassLogger();
        try
        {
            logger.Debug("Starting EMS Image Capture");
            // Later sources take precedence, so a key in appsettings.json overrides an environment
            // variable or command-line argument with the same name.
            var configuration = new ConfigurationBuilder()
                .AddEnvironmentVariables()
                .AddCommandLine(args)
                .AddJsonFile("appsettings.json")
                .Build();

            var ports = configuration["PortsToUse"];
            if (string.IsNullOrWhiteSpace(ports))
            {
                ports = "5643,15643";
            }
            // Each comma-separated entry must parse as an int. A non-numeric entry throws, and the
            // outer catch logs and rethrows it. The default gives [5643, 15643].
            var portList = ports.Split(",").Select(int.Parse).ToList();
            var validPort = FindValidListenPort(portList, logger);
            if (!validPort.HasValue)
            {
                // With every port taken it still tries the first one, so Kestrel's bind error
                // surfaces in the catches below.
                validPort = portList.First();
                logger.Fatal($"No valid ports available, trying to bind on first listed ({validPort}) anyway...");
            }

            try
            {
                logger.Info($"Starting app on port {validPort}.");
                var host = BuildHostForPort(args, configuration, validPort.Value);
                await host.RunAsync();
            }
            catch (System.Net.Sockets.SocketException s)
            {
                // Rethrown so the outer handler also logs it and the process ends with the error,
                // instead of running with no listener.
                logger.Warn(s, $"Port {validPort} is not available.");
                throw;
            }
            catch (IOException e)
            {
                logger.Warn(e, $"Port {validPort} is already in use.");
                throw;
            }
        }
        catch (Exception e)
        {
            // NLog: catch setup errors
            logger.Error(e, "Stopped program because of exception");
            throw;
        }
        finally
        {
            // Ensure to flush and stop internal timers/threads before application-exit (Avoid segmentation fault on Linux)
            NLog.LogManager.Shutdown();
        }
    }

    private static int? FindValidListenPort(List<int> ports, NLog.Logger logger)
    {
        var ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
        var tcpEndPoints = ipGlobalProperties.GetActiveTcpListeners();
        var availabilityPorts = ports.ToDictionary(port => port, _ => true);

        void MarkUnavailablePort(int port)
        {
            // The guard keeps ports outside the configured list from being added to the
            // dictionary.
            if (availabilityPorts.ContainsKey(port))
            {
                availabilityPorts[port] = false;
            }
        }

        foreach (var tcpEndPoint in tcpEndPoints)
        {
            if (tcpEndPoint.Address.Equals(IPAddress.Any) || IPAddress.IsLoopback(tcpEndPoint.Address))
            {
                MarkUnavailablePort(tcpEndPoint.Port);
            }
        }

        foreach (var unavailablePort in availabilityPorts.Where(unavailablePort => !unavailablePort.Value))
        {
            logger.Warn($"Port {unavailablePort.Key} is not available.");
        }

        // Returns null only when every configured port is marked taken.
        if (availabilityPorts.ContainsValue(true))
        {
            return availabilityPorts.First(o => o.Value).Key;
        }

        return null;
    }

    /// <summary>
    /// The default configuration sources are cleared and replaced by the configuration already
    /// built, so the host and Startup see the same values used for port selection.
    /// UseWindowsService has an effect only when the process runs as a Windows service. Kestrel
    /// listens only on loopback. The power-saving singleton is resolved right after Build, so it
    /// exists before the host runs and not on first use.
    /// </summary>
    private static IHost BuildHostForPort(string[] args, IConfigurationRoot configuration, int port)
    {
        var host = Host.CreateDefaultBuilder(args)
            .ConfigureAppConfiguration(builder =>
            {
                builder.Sources.Clear();
                builder.AddConfiguration(configuration);
            })
            .ConfigureLogging(logging =>
            {
                logging.ClearProviders();
                logging.AddDebug();
                logging.AddEventSourceLogger();
                if (OperatingSystem.IsWindows()) logging.AddEventLog(evl => { evl.SourceName = "BRAVEVEX EMS Capture Tools"; });
            })
            .UseWindowsService(options => { options.ServiceName = ServiceName; })
            .ConfigureWebHostDefaults(webBuilder =>
            {
                webBuilder.UseStartup<Startup>().UseKestrel(options =>
                {
                    options.Listen(IPAddress.Loopback, port);
                });
            })
            .UseNLog()
            .Build();

        //Create Singleton Instance of PowerSaving control
        host.Services.GetService(typeof(IControlSystemPowerSaving));

        return host;
    }



    /// <summary>
    ///     Set up a resolver for the Sensoray driver file.
    ///     The driver comes as separate x86 and x64 files; this function loads the file matching the bitness
    ///     so that callers can just refer to it as mid2253.dll
    /// </summary>
    private static void ConfigureDllLoadForSensoray()
    {
        // The resolver is bound to this assembly, so only its own DllImport declarations pass
        // through it.
        NativeLibrary.SetDllImportResolver(System.Reflection.Assembly.GetExecutingAssembly(), DllImportResolver);
    }

    /// <summary>
    /// Returning IntPtr.Zero for any other name makes the runtime fall back to its normal library
    /// probing.
    /// </summary>
    private static IntPtr DllImportResolver(string libraryName, System.Reflection.Assembly assembly,
        DllImportSearchPath? searchPath)
    {
        if (libraryName == "mid2253")
        {
            // On x86 processes dll name is 'mid2253', on x64 processes dll name is 'mid2253_x64'
            return NativeLibrary.Load(Environment.Is64BitProcess ? "mid2253_x64" : "mid2253", assembly,
                searchPath);
        }

        // return default handle
        return IntPtr.Zero;
    }
}
