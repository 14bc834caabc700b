/*
 * Getter-only shape of one event, whose JSON payload may be absent.
 */
using System.Text.Json;

namespace Melrinix.X.Schreiber.Abstractions;

public interface IRawEvent
{
    string Type {get; }
    Guid BusinessId {get; }
    Guid UserId {get; }
    Guid StreamId {get; }
    JsonDocument? Data {get; }
    DateTimeOffset CreatedAt {get; }
}
