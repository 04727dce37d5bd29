/*
 * Tracks connection ids as clients connect and disconnect, and exposes the connected user count
 * and whether any user is connected.
 */
namespace MellaNo.ImageCaptureService.SignalR
{
    public interface IUserConnectionListCoordinator
    {
        bool HasConnectedUsers { get; }
        int ConnectedUserCount { get; }
        void ClientConnected(string connectionId);
        void ClientDisconnected(string connectionId);
    }
}
