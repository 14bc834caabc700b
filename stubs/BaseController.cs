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
        PerformWithUserAsync(user => task(user.Businesses.Select(business => business.Id), user.IsAdmin));

    protected Task<ActionResult> PerformAsync(Func<UserModel, Guid, Task<ActionResult>> task) =>
        PerformAsync((user, businessId, role) => task(user, businessId));

    /// <summary>Gives the task the user, the current business (the BusinessId header) and the user's role in it.</summary>
    protected Task<ActionResult> PerformAsync(Func<UserModel, Guid, string, Task<ActionResult>> task) =>
        PerformWithUserAsync(async user =>
        {
            if (!Guid.TryParse(Request.Headers["BusinessId"], out var businessId) || user.Businesses.FirstOrDefault(business => business.Id == businessId)?.Role is not { } role)
                return StatusCode(StatusCodes.Status403Forbidden, new { Message = "Forbidden" });
            return await task(user, businessId, role);
        });

    /// <summary>Gives the task the request's user, or answers 401 when there is none.</summary>
    Task<ActionResult> PerformWithUserAsync(Func<UserModel, Task<ActionResult>> task) =>
        PerformAsync(async () => HttpContext.Items["User"] is UserModel user ? await task(user) : Unauthorized(new { Message = "Unauthorized" }));
}
