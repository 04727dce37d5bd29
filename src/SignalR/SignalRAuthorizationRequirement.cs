/*
 * Marker requirement with no data. It links the hub policy to SignalRAuthorizationHandler.
 */
using Microsoft.AspNetCore.Authorization;

namespace MellaNo.ImageCaptureService.SignalR;

public class SignalRAuthorizationRequirement : IAuthorizationRequirement
{
}
