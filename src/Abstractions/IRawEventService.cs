/*
 * Event store behind the controllers. The tests call SaveChangesAsync after adding and before
 * reading from another scope, and a lookup of an unknown id gives null.
 */
namespace Melrinix.X.Schreiber.Abstractions;

public interface IRawEventService
{
    Task<IRawEventResponse> AddAsync(IAddRawEventRequest request, CancellationToken cancellationToken = default);
    Task AddAsync(IRawEvent request, CancellationToken cancellationToken = default);
    Task<IRawEventResponse[]> GetAsync(IGetRawEventsQuery getRawEventsQuery, CancellationToken cancellationToken = default);
    Task<IRawEventResponse?> GetAsync(long id, CancellationToken cancellationToken = default);
    Task SaveChangesAsync(CancellationToken cancellationToken = default);
}
