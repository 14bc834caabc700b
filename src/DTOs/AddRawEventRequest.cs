/*
 * Carries the input for recording one event, with validation attributes on its properties, and
 * turns it into a new RawEvent entity stamped with the current UTC time.
 */
using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Schreiber.Abstractions;
using Melrinix.X.Schreiber.EFCore.Entities;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;

namespace Melrinix.X.Schreiber.EFCore.DTOs;

public class AddRawEventRequest: AddRequest<RawEvent>, IAddRawEventRequest
{
    [Required]
    [MaxLength(100)]
    public string Type {get; set; }=string.Empty;
    [Required]
    public Guid BusinessId {get;set;}
    public Guid? StreamId {get;set;}
    public Dictionary<string,object>? Data{get;set;}
    [Required]
    public Guid UserId {get; set; }

    public override RawEvent GetEntity()
    {
        return new RawEvent
        {
            Type=this.Type,
            BusinessId=this.BusinessId,
            StreamId=(this.StreamId.HasValue)?this.StreamId.Value:Guid.NewGuid(),
            Data=(this.Data is not null)?JsonDocument.Parse(JsonSerializer.Serialize(this.Data)):null,
            UserId=this.UserId,
            CreatedAt=DateTimeOffset.UtcNow
        };
    }
}
