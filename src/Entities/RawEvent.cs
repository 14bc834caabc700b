/*
 * Persisted event record with a long key from its base type; Data holds an optional JSON payload
 * stored as a JsonDocument.
 */
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Schreiber.Abstractions;
using System.Text.Json;

namespace Melrinix.X.Schreiber.EFCore.Entities;

public class RawEvent : Entity<long>, IRawEvent
{
    public string Type {get; set; }=string.Empty;
    public Guid BusinessId {get;set;}
    public Guid UserId {get;set;}
    public Guid StreamId {get;set;}
    public JsonDocument? Data{get;set;}
    public DateTimeOffset CreatedAt { get; set; }
}
