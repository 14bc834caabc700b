/*
 * Base for controllers that store and read raw events through IRawEventService, running each
 * action inside BaseController's PerformAsync overloads. Writes add an event, then call
 * SaveChangesAsync, then build the response. Reads pass through AuthorizeReadAsync, which checks
 * the business only when a user is signed in.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Melrinix.X.Common.RESTAPI.Auth.Controllers;
using Melrinix.X.Schreiber.Abstractions;
using Melrinix.X.Schreiber.EFCore.Attributes;
using Melrinix.X.Schreiber.EFCore.DTOs;
using Melrinix.X.Schreiber.EFCore.Entities;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;

namespace Melrinix.X.Schreiber.EFCore.Controllers;

/// <summary>
/// Actions are protected virtual, so a derived class chooses which to expose and may override them.
/// </summary>
public abstract class RawEventController : BaseController
{
    protected readonly IRawEventService RawEventService;

    protected RawEventController(ILogger logger, IRawEventService rawEventService) : base(logger) => RawEventService = rawEventService;

    protected virtual async Task<ActionResult<RawEventResponse>> AddAsync([FromBody] AddRawEventRequest addRawEventRequest)
    {
        return await PerformAsync(async (businessIds, isAdmin) =>
        {
            // A non-admin may only add events for a business in the caller's business id list.
            if (!isAdmin && !businessIds.Contains(addRawEventRequest.BusinessId))
                throw new BadHttpRequestException("You are not authorized to add events for this business.", StatusCodes.Status403Forbidden);

            // If Items["User"] is absent, the cast gives null and reading user.Id throws. Any
            // UserId sent in the body is overwritten here.
            var user = (Auth.Contracts.UserModel)HttpContext.Items["User"]!;
            addRawEventRequest.UserId = user.Id;

            var response = await RawEventService.AddAsync(addRawEventRequest).ConfigureAwait(false);
            await RawEventService.SaveChangesAsync();
            // Answers 201 with a Location header built from the new id, so id 42 gives
            // "/v1/events/42".
            return Created($"/v1/events/{response.Id}", response);
        });
    }

    protected virtual async Task<ActionResult<RawEventResponse[]>> GetManyAsync([FromQuery] GetRawEventsQuery getRawEventsQuery)
    {
        // The business filter comes from the query. A non-admin user with no BusinessId is
        // refused, because the null check in AuthorizeReadAsync fails.
        return await PerformAsync(() => AuthorizeReadAsync(getRawEventsQuery.BusinessId, async () =>
        {
            var rawEvents = await RawEventService.GetAsync(getRawEventsQuery);
            return Ok(rawEvents);
        }));

    }

    protected virtual async Task<ActionResult<RawEventResponse>> GetOneAsync([FromRoute] long id)
    {
        return await PerformAsync(async() =>
        {
            // The event is loaded before authorization, so a missing id returns 404 without any
            // business check.
            var rawEvent = await RawEventService.GetAsync(id);
            if (rawEvent == null)
                return NotFound();
            return await AuthorizeReadAsync(rawEvent.BusinessId, () => Task.FromResult<ActionResult>(Ok(rawEvent)));
        });
    }

    /// <summary>
    /// Runs the read, unless a signed-in user who is not an admin reads a business that is not the user's.
    /// A service that passed ServiceAuthorize has no user and reads every business.
    /// </summary>
    private Task<ActionResult> AuthorizeReadAsync(Guid? businessId, Func<Task<ActionResult>> read)
    {
        if (HttpContext.Items["User"] is null)
            return read();
        // For a non-admin whose business list is {A}, businessId A runs the read. Another
        // business, or null, throws 403.
        return PerformAsync((businessIds, isAdmin) => isAdmin || businessId is { } id && businessIds.Contains(id) ? read()
            : throw new BadHttpRequestException("You are not authorized to read events of this business.", StatusCodes.Status403Forbidden));
    }

    /// <summary>
    /// Stores the request as an event before running task, which receives the saved event. A null
    /// streamId gets a new Guid, so each such call starts its own stream.
    /// </summary>
    protected virtual async Task<ActionResult> PerformAsync<TRequest>(TRequest request, string eventType, Guid? streamId, Func<IRawEvent, Task<ActionResult>> task)
    {
        return await PerformAsync(async (user, businessId) =>
        {
            var rawEvent = GetRawEvent(request, user.Id, businessId, eventType, streamId ?? Guid.NewGuid());
            await RawEventService.AddAsync(rawEvent);
            await RawEventService.SaveChangesAsync();

            return await task(rawEvent);
        });
    }

    /// <summary>
    /// Same flow as the overload above, but task also receives the role string supplied by the base
    /// PerformAsync.
    /// </summary>
    protected virtual async Task<ActionResult> PerformAsync<TRequest>(TRequest request, string eventType, Guid? streamId, Func<IRawEvent, string, Task<ActionResult>> task)
    {
        return await PerformAsync(async (user, businessId, role) =>
        {
            var rawEvent = GetRawEvent(request, user.Id, businessId, eventType, streamId ?? Guid.NewGuid());
            await RawEventService.AddAsync(rawEvent);
            await RawEventService.SaveChangesAsync();

            return await task(rawEvent, role);
        });
    }

    protected virtual IRawEvent GetRawEvent<TRequest>(TRequest request, Guid userId, Guid businessId, string eventType, Guid? streamId = default) 
    {
        // The request is serialized to JSON text and parsed back into a JsonDocument. CreatedAt is
        // stamped in UTC at creation.
        return new RawEvent
        {
            BusinessId = businessId,
            Data = JsonDocument.Parse(JsonSerializer.Serialize(request)),
            CreatedAt = DateTimeOffset.UtcNow,
            StreamId = streamId ?? Guid.NewGuid(),
            Type = eventType,
            UserId = userId
        };
    }
}
