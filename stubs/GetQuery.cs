// Stand-in for the unpublished Melrinix.X.Common.Infrastructure.EFCoreAdapter package: a filtered, sorted page, bound from the query string.
using System.ComponentModel.DataAnnotations;

namespace Melrinix.X.Common.Infrastructure.EFCoreAdapter.Dtos.Queries;

public abstract class GetQuery<TEntity, TKey>
{
    [Range(1, int.MaxValue)]
    public int Page {get; set; } = 1;
    [Range(1, 1000)]
    public int PageSize {get; set; } = 100;

    public virtual IQueryable<TEntity> GetFiltered(IQueryable<TEntity> queryable) => queryable;

    protected abstract IOrderedQueryable<TEntity> InitialSort(IQueryable<TEntity> queryable);

    public IQueryable<TEntity> Apply(IQueryable<TEntity> queryable) => InitialSort(GetFiltered(queryable)).Skip((Page - 1) * PageSize).Take(PageSize);
}
