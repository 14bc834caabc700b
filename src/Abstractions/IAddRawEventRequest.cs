/*
 * Empty marker type that IRawEventService.AddAsync takes to add one event.
 */
namespace Melrinix.X.Schreiber.Abstractions;

public interface IAddRawEventRequest
{}
