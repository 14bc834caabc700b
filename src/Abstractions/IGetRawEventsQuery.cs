/*
 * Empty marker type for the listing query given to IRawEventService.GetAsync.
 */
namespace Melrinix.X.Schreiber.Abstractions;

public interface IGetRawEventsQuery
{}
