/*
 * Starts the compiled service with dotnet as a child process and gives tests a handle to it. The
 * handle offers an HTTP client on its port, hub connections and captured output. The constructor
 * picks a port and puts the chosen directories under stubs/out on LD_LIBRARY_PATH. It collects
 * stdout and stderr lines, then blocks until /api/status answers. Dispose kills the process tree.
 * ConnectClient, Status, Until and Next are the helpers the tests combine.
 */
using System.Diagnostics;
using System.Text.Json;
using MellaNo.ImageCaptureService.SignalR;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using System.Threading.Channels;

namespace MellaNo.ImageCaptureService.Tests;

/// <summary>
/// The built service run as its own process, as the README starts it, with the named stand-ins from
/// stubs/out on LD_LIBRARY_PATH.
/// </summary>
public sealed class ServiceProcess : IDisposable
{
    /// <summary>
    /// Read once from the appsettings.json in the output directory the service also runs from, so
    /// hub clients send the token the service expects.
    /// </summary>
    public static readonly string Token = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")))
        .RootElement.GetProperty("ExpectedToken").GetString()!;

    /// <summary>
    /// Each test process starts in its own block of ports derived from its id. For example, id 1234
    /// gives 30000 + (1234 % 500) * 40 = 39360, and NextPort counts up from there.
    /// </summary>
    private static int _lastPort = 30000 + Environment.ProcessId % 500 * 40;
    private readonly Process _process;
    private readonly List<string> _output = new();

    public ServiceProcess(string[] stubs, int? port = null, string? portsToUse = null, string? gpioFile = null)
    {
        Port = port ?? NextPort();
        var stubsOut = Path.Combine(FindRepositoryRoot(), "stubs", "out");
        var start = new ProcessStartInfo("dotnet", "ImageCaptureService.dll")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            Environment =
            {
                ["PortsToUse"] = portsToUse ?? Port.ToString(),
                ["LD_LIBRARY_PATH"] = string.Join(':', stubs.Select(stub => Path.Combine(stubsOut, stub))),
                ["S2253_GPIO_FILE"] = gpioFile ?? ""
            }
        };
        _process = Process.Start(start)!;
        // The handlers run on other threads, so _output is locked here and in HasOutput. A null
        // Data (end of stream) is stored as an empty line.
        _process.OutputDataReceived += (_, line) => { lock (_output) _output.Add(line.Data ?? ""); };
        _process.ErrorDataReceived += (_, line) => { lock (_output) _output.Add(line.Data ?? ""); };
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
        Http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{Port}") };
        // Any HTTP response counts as ready, while a failed request yields false instead of
        // throwing, so startup is polled until the server listens.
        Until(() => Http.GetAsync("/api/status").ContinueWith(t => t.IsCompletedSuccessfully).Result);
    }

    public int Port { get; }
    public HttpClient Http { get; }

    /// <summary>
    /// Interlocked keeps ports distinct when tests run in parallel.
    /// </summary>
    public static int NextPort() => Interlocked.Increment(ref _lastPort);

    public bool HasOutput(string text)
    {
        lock (_output) return _output.Any(line => line.Contains(text));
    }

    /// <summary>
    /// Negotiation is skipped, so the client opens the WebSocket directly with the token in the
    /// query string.
    /// </summary>
    public HubConnection Hub(string? token = null) => new HubConnectionBuilder()
        .WithUrl($"http://127.0.0.1:{Port}/commshub?access_token={token ?? Token}", HttpTransportType.WebSockets,
            options => options.SkipNegotiation = true)
        .Build();

    /// <summary>
    /// A started hub connection whose CommsStatus frames and Trigger calls arrive, in order, in the
    /// returned channel (a trigger as null).
    /// </summary>
    public async Task<(HubConnection, ChannelReader<CommsStatusDto?>)> ConnectClient()
    {
        var received = Channel.CreateUnbounded<CommsStatusDto?>();
        var hub = Hub();
        // Frames and Trigger calls share one unbounded channel, so their relative order is kept,
        // with null marking a trigger.
        hub.On<CommsStatusDto>("CommsStatus", frame => received.Writer.TryWrite(frame));
        hub.On("Trigger", () => received.Writer.TryWrite(null));
        await hub.StartAsync();
        return (hub, received.Reader);
    }

    public async Task<JsonElement> Status() => JsonDocument.Parse(await Http.GetStringAsync("/api/status")).RootElement;

    public static void Until(Func<bool> condition)
    {
        // Polls every 100 ms and fails with an assertion once 30 seconds pass.
        var deadline = DateTime.UtcNow.AddSeconds(30);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < deadline, "condition not met in time");
            Thread.Sleep(100);
        }
    }

    public void Dispose()
    {
        // Kills the whole process tree and waits for it to exit before releasing the client.
        _process.Kill(true);
        _process.WaitForExit();
        Http.Dispose();
    }

    private static string FindRepositoryRoot()
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the output directory to the first ancestor that contains a stubs folder.
        while (!Directory.Exists(Path.Combine(directory.FullName, "stubs")))
        {
            directory = directory.Parent!;
        }

        return directory.FullName;
    }
}

public static class ReceivedExtensions
{
    /// <summary>
    /// Each read waits at most 30 seconds and then throws TimeoutException, so a missing frame
    /// fails the test instead of hanging it.
    /// </summary>
    public static Task<CommsStatusDto?> Next(this ChannelReader<CommsStatusDto?> received) =>
        received.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(30));
}
