/*
 * SignalR hub guarded by the token policy. It records each connection ID in the shared coordinator
 * on connect and disconnect, and lets clients request a trigger by publishing on the message bus.
 * A hub instance is created for each call, so connection state lives in the singleton coordinator
 * and not in the hub.
 */
using MellaNo.ImageCaptureService.PubSub;
using MellaNo.ImageCaptureService.Services.VideoDevices;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;

namespace MellaNo.ImageCaptureService.SignalR;

[Authorize(Policy = "SignalRHubAuthorizationPolicy")]
public class CommsHub : Hub<ICommsHub>
{
    private readonly ILogger<CommsHub> _logger;
    private readonly IMessageBus _messageBus;
    private readonly IUserConnectionListCoordinator _userConnections;

    public CommsHub(ILogger<CommsHub> logger, IMessageBus messageBus, IUserConnectionListCoordinator userConnectionListCoordinator)
    {
        _logger = logger;
        _messageBus = messageBus;
        _userConnections = userConnectionListCoordinator;
    }

    public override Task OnConnectedAsync()
    {
        _userConnections.ClientConnected(Context.ConnectionId);

        // The count is read after the ID is added, so it already includes this client.
        _logger.LogInformation("New SignalR client connected. Now {UserCount} clients connected.", _userConnections.ConnectedUserCount);

        return base.OnConnectedAsync();
    }

    public override Task OnDisconnectedAsync(Exception? exception)
    {
        _userConnections.ClientDisconnected(Context.ConnectionId);

        _logger.LogInformation("SignalR client disconnected. Now {UserCount} clients connected.", _userConnections.ConnectedUserCount);

        return base.OnDisconnectedAsync(exception);
    }

    public void RequestTrigger()
    {
        _logger.LogInformation("Received trigger request from client {ConnectionId}", Context.ConnectionId);
        // The hub only publishes the message. Any action on it is taken by TriggerMessage
        // subscribers on the shared bus.
        _messageBus.Publish(new TriggerMessage(0));
    }
}
