/*
 * Maps a stored RawEvent onto a response object with the same seven fields, either by filling an
 * existing instance through Set or by building new ones through the From overloads.
 */
using Melrinix.X.Common.Core.DTOs.Responses;
using Melrinix.X.Schreiber.Abstractions;
using Melrinix.X.Schreiber.EFCore.Entities;
using System.Text.Json;

namespace Melrinix.X.Schreiber.EFCore.DTOs;

public class RawEventResponse : BaseResponse<RawEvent>, IRawEventResponse
{
    public long Id {get; set; }
    public string Type {get;set; }= string.Empty;
    public Guid BusinessId {get;set;}
    public Guid UserId {get;set;}
    public Guid StreamId {get;set;}
    public JsonDocument? Data{get;set;}
    public DateTimeOffset CreatedAt { get; set; }

    public override void Set(RawEvent rawEvent)
    {
        this.Id=rawEvent.Id;
        this.Type=rawEvent.Type;
        this.BusinessId=rawEvent.BusinessId;
        this.UserId=rawEvent.UserId;
        this.StreamId=rawEvent.StreamId;
        // Receives the entity's JsonDocument reference itself, not a copy.
        this.Data=rawEvent.Data;
        this.CreatedAt=rawEvent.CreatedAt;
    }

    public static RawEventResponse From(RawEvent rawEvent)
    {
        return new RawEventResponse
        {
            Id=rawEvent.Id,
            Type=rawEvent.Type,
            BusinessId=rawEvent.BusinessId,
            UserId=rawEvent.UserId,
            StreamId=rawEvent.StreamId,
            Data=rawEvent.Data,
            CreatedAt=rawEvent.CreatedAt
        };
    }

    public static RawEventResponse[] From(IEnumerable<RawEvent> rawEvents)
    {
        // Maps each entity through the single-item From and materializes the result into an array,
        // so the sequence is enumerated once here.
        return rawEvents.Select(From).ToArray();
    }
}
