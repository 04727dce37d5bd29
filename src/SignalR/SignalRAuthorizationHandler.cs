/*
 * Authorizes hub requests by comparing the access_token query parameter with the ExpectedToken
 * configuration value. The value is read once in the constructor. A missing or blank value throws
 * MissingConfigValueException when the singleton handler is first resolved. The token comes from
 * the query string because that is how SignalR WebSocket clients send it.
 */
using MellaNo.ImageCaptureService.Exceptions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace MellaNo.ImageCaptureService.SignalR;

public class SignalRAuthorizationHandler : AuthorizationHandler<SignalRAuthorizationRequirement>
{
    private const string ExpectedToken = "ExpectedToken";
    private readonly string? _expectedAccessToken;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public SignalRAuthorizationHandler(IHttpContextAccessor httpContextAccessor, IConfiguration configuration)
    {
        _httpContextAccessor = httpContextAccessor;

        _expectedAccessToken = configuration[ExpectedToken];       //Proper way to read appsettings configuration

        if (string.IsNullOrWhiteSpace(_expectedAccessToken))
        {
            throw new MissingConfigValueException(ExpectedToken);
        }
    }

    protected override Task HandleRequirementAsync(
        AuthorizationHandlerContext context,
        SignalRAuthorizationRequirement requirement)
    {
        // The comparison is exact and case-sensitive. A repeated access_token parameter holds more
        // than one value and does not match.
        if (_httpContextAccessor.HttpContext!.Request.Query.TryGetValue("access_token",
                out var accessToken) && accessToken == _expectedAccessToken)
        {
            context.Succeed(requirement);
        }
        else
        {
            // Fail makes the whole policy fail, even if another handler succeeds.
            context.Fail();
        }

        return Task.CompletedTask;
    }
}
