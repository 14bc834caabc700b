using System.Text.Json;
using Melrinix.X.Schreiber.Abstractions;
using Melrinix.X.Schreiber.EFCore.Attributes;
using Melrinix.X.Schreiber.EFCore.Controllers;
using Melrinix.X.Schreiber.EFCore.DTOs;
using Microsoft.AspNetCore.Mvc;

namespace Example;

[ApiController]
[Route("v1/events")]
public class EventsController : RawEventController
{
    public EventsController(ILogger<EventsController> logger, IRawEventService rawEventService) : base(logger, rawEventService)
    {}

    [HttpPost]
    public Task<ActionResult<RawEventResponse>> Add(AddRawEventRequest request) => AddAsync(request);

    [HttpGet, ServiceAuthorize]
    public Task<ActionResult<RawEventResponse[]>> GetMany([FromQuery] GetRawEventsQuery query) => GetManyAsync(query);

    [HttpGet("{id}"), ServiceAuthorize]
    public Task<ActionResult<RawEventResponse>> GetOne(long id) => GetOneAsync(id);

    /// <summary>Records the body as an event of the given type, in a new stream or the given one.</summary>
    [HttpPost("record/{type}/{streamId?}")]
    public Task<ActionResult> Record(string type, Guid? streamId, [FromBody] JsonElement body) =>
        PerformAsync(body, type, streamId, rawEvent => Task.FromResult<ActionResult>(Ok(new { rawEvent.StreamId })));

    /// <summary>As Record, and answers with the caller's role in the business too.</summary>
    [HttpPost("record-with-role/{type}/{streamId?}")]
    public Task<ActionResult> RecordWithRole(string type, Guid? streamId, [FromBody] JsonElement body) =>
        PerformAsync(body, type, streamId, (rawEvent, role) => Task.FromResult<ActionResult>(Ok(new { rawEvent.StreamId, role })));
}
