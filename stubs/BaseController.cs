// Stand-in for the unpublished Melrinix.X.Common.RESTAPI package: runs a controller's work and turns its failures into answers.
using Melrinix.X.Auth.Contracts;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace Melrinix.X.Common.RESTAPI.Auth.Controllers;

public abstract class BaseController : ControllerBase
{
    protected readonly ILogger Logger;

    protected BaseController(ILogger logger) => Logger = logger;

    protected async Task<ActionResult> PerformAsync(Func<Task<ActionResult>> task)
    {
        try
        {
            return await task();
        }
        catch (BadHttpRequestException exception)
        {
            return StatusCode(exception.StatusCode, new { exception.Message });
        }
        catch (Exception exception)
        {
            Logger.LogError(exception, "The request failed");
            return StatusCode(StatusCodes.Status500InternalServerError, new { Message = "Internal server error" });
        }
    }

    /// <summary>Gives the task the user's business ids and whether the user is an admin.</summary>
    protected Task<ActionResult> PerformAsync(Func<IEnumerable<Guid>, bool, Task<ActionResult>> task) =>
        PerformAsync(async () => HttpContext.Items["User"] is UserModel user ? await task(user.Businesses.Select(business => business.Id), user.IsAdmin) : Unauthorized(new { Message = "Unauthorized" }));

    protected Task<ActionResult> PerformAsync(Func<UserModel, Guid, Task<ActionResult>> task) =>
        PerformAsync((user, businessId, role) => task(user, businessId));

    /// <summary>Gives the task the user, the current business (the BusinessId header) and the user's role in it.</summary>
    protected Task<ActionResult> PerformAsync(Func<UserModel, Guid, string, Task<ActionResult>> task) =>
        PerformAsync(async () =>
        {
            if (HttpContext.Items["User"] is not UserModel user)
                return Unauthorized(new { Message = "Unauthorized" });
            if (!Guid.TryParse(Request.Headers["BusinessId"], out var businessId) || user.Businesses.FirstOrDefault(business => business.Id == businessId)?.Role is not { } role)
                return StatusCode(StatusCodes.Status403Forbidden, new { Message = "Forbidden" });
            return await task(user, businessId, role);
        });
}
