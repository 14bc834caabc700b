// Stand-in for the unpublished Melrinix.X.Common.Infrastructure.EFCoreAdapter package: ICRRepository on an XDbContext.
using System.Linq.Expressions;
using Melrinix.X.Common.Core.Repositories;
using Melrinix.X.Common.Infrastructure.EFCoreAdapter.Dtos.Queries;
using Microsoft.EntityFrameworkCore;

namespace Melrinix.X.Common.Infrastructure.EFCoreAdapter.Repositories;

/// <summary>
/// Reads run untracked and paged by the query's Apply, while adds stay pending until
/// SaveChangesAsync.
/// </summary>
public class CRRepository<TEntity> : ICRRepository<TEntity> where TEntity : class
{
    protected readonly XDbContext DbContext;

    public CRRepository(XDbContext dbContext) => DbContext = dbContext;

    public async Task AddAsync(TEntity entity, CancellationToken cancellationToken = default) => await DbContext.Set<TEntity>().AddAsync(entity, cancellationToken);

    public Task<TEntity[]> GetAsync<TKey>(GetQuery<TEntity, TKey> query, CancellationToken cancellationToken = default) => query.Apply(DbContext.Set<TEntity>().AsNoTracking()).ToArrayAsync(cancellationToken);

    public Task<TEntity?> FindAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default) => DbContext.Set<TEntity>().FirstOrDefaultAsync(predicate, cancellationToken);

    public Task SaveChangesAsync(CancellationToken cancellationToken = default) => DbContext.SaveChangesAsync(cancellationToken);
}
