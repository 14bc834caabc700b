/*
 * An event as read back, with the numeric id it was stored under.
 */
namespace Melrinix.X.Schreiber.Abstractions;

public interface IRawEventResponse : IRawEvent
{
    long Id {get; }
}
