/*
 * Adapts the interface-typed event API onto the generic CRService base by casting inputs to the
 * concrete DTO and entity types, delegating storage to the injected repository, and wrapping
 * results as RawEventResponse objects.
 */
using Melrinix.X.Common.Core.Services;
using Melrinix.X.Schreiber.Abstractions;
using Melrinix.X.Schreiber.EFCore.DTOs;
using Melrinix.X.Schreiber.EFCore.Entities;
using Melrinix.X.Schreiber.EFCore.Repositories;

namespace Melrinix.X.Schreiber.EFCore.Services;

public class RawEventService : CRService<RawEvent>, IRawEventService
{

    public RawEventService(IRawEventRepository repo) : base(repo)
    {}


    public async virtual Task<IRawEventResponse> AddAsync(IAddRawEventRequest request, CancellationToken cancellationToken = default)
    {
        // The request must be an AddRawEventRequest; any other implementation makes this cast
        // throw InvalidCastException.
        var addRequest= (AddRawEventRequest)request;
        var rawEvent=addRequest.GetEntity();
        await base.AddAsync(rawEvent,cancellationToken);

        // Built from the same entity instance after the add completes, so it reflects any values
        // that call set on it.
        return RawEventResponse.From(rawEvent);
    }

    public Task AddAsync(IRawEvent request, CancellationToken cancellationToken = default)
    {
        RawEvent? rawEvent=request as RawEvent;
        
        if(rawEvent is null)
        {
            throw new ArgumentException("request must be of type RawEvent");
        }

        return base.AddAsync(rawEvent,cancellationToken);
    }

    public async virtual Task<IRawEventResponse[]> GetAsync(IGetRawEventsQuery getRawEventsQuery, CancellationToken cancellationToken = default)
    {
        var rawEvents=await this.Repository.GetAsync((GetRawEventsQuery)getRawEventsQuery,cancellationToken);
        return  RawEventResponse.From(rawEvents);
    }


    public async Task<IRawEventResponse?> GetAsync(long id, CancellationToken cancellationToken = default)
    {
        var rawEvent=await this.Repository.FindAsync(x=>x.Id==id,cancellationToken);
        // Returns null rather than throwing when no event has the given Id.
        return rawEvent is null?null:RawEventResponse.From(rawEvent);
    }
}
