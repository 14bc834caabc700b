/*
 * Builds a filtered, Id-ordered query over raw events: the base filtering runs first, then each
 * filter property that is set adds a Where clause, so all set filters combine with AND and unset
 * ones have no effect.
 */
using Melrinix.X.Common.Infrastructure.EFCoreAdapter.Dtos.Queries;
using Melrinix.X.Schreiber.Abstractions;
using Melrinix.X.Schreiber.EFCore.Entities;

namespace Melrinix.X.Schreiber.EFCore.DTOs;

public class GetRawEventsQuery:GetQuery<RawEvent,long>, IGetRawEventsQuery
{
    public long? IdLTE {get;set;}
    public long? IdGTE {get;set;}
    public Guid? StreamId {get;set;}
    public Guid? BusinessId {get;set;}
    public string? ContainsType {get;set;}
    public string? ExactType {get;set;}
    public DateTimeOffset? CreatedAtGTE {get;set;}
    public DateTimeOffset? CreatedAtLTE {get;set;}
    /// <summary>
    /// When true, the CreatedAt bounds compare only the Date part, so an event late on the bound's
    /// day still passes CreatedAtLTE even if the bound's time of day is earlier.
    /// </summary>
    public bool CompareDatesOnly {get;set;}


    public override IQueryable<RawEvent> GetFiltered(IQueryable<RawEvent> queryable)
    {
        queryable = base.GetFiltered(queryable);

        if(IdLTE.HasValue)
        {
            queryable=queryable.Where(e=>e.Id<=IdLTE.Value);
        }

        if(IdGTE.HasValue)
        {
            queryable=queryable.Where(e=>e.Id>=IdGTE.Value);
        }
        
        if(this.StreamId.HasValue)
        {
            queryable=queryable.Where(x=>x.StreamId==StreamId.Value);
        }

        if(!String.IsNullOrWhiteSpace(ContainsType))
        {
            // Only the search term is trimmed; both sides are lowered so the match ignores case.
            string trimmed=ContainsType.ToLower().Trim();
            queryable=queryable.Where(x=>x.Type.ToLower().Contains(trimmed));
        }

        if(string.IsNullOrEmpty(ExactType)==false)
        {
            // Matches the stored Type exactly as given, without trimming or lowering.
            queryable=queryable.Where(x=>x.Type==ExactType);
        }

        if(BusinessId.HasValue)
        {
            queryable=queryable.Where(x=>x.BusinessId==BusinessId.Value);
        }


        if(CreatedAtGTE.HasValue)
        {
            if(CompareDatesOnly)
            {
                queryable=queryable.Where(e=>e.CreatedAt.Date>=CreatedAtGTE.Value.Date);
            }
            else
            {
                queryable=queryable.Where(e=>e.CreatedAt>=CreatedAtGTE.Value);
            }
        }

        if(CreatedAtLTE.HasValue)
        {
            if(CompareDatesOnly)
            {
                queryable=queryable.Where(e=>e.CreatedAt.Date<=CreatedAtLTE.Value.Date);
            }
            else
            {
                queryable=queryable.Where(e=>e.CreatedAt<=CreatedAtLTE.Value);
            }
        }

        return queryable;
    }

    protected override IOrderedQueryable<RawEvent> InitialSort(IQueryable<RawEvent> queryable)
    {
        // Default order is ascending Id.
        return queryable.OrderBy(x=>x.Id);
    }

    public override string ToString()
    {
        // Lists every public property as Name=Value joined with '&'; a null value appears as an
        // empty value.
        return string.Join('&',this.GetType().GetProperties().Select(p=>$"{p.Name}={p.GetValue(this)}"));
    }
}
