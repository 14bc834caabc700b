// Stand-in for the unpublished Melrinix.X.Common.Core package: a repository that creates and reads.
using System.Linq.Expressions;
using Melrinix.X.Common.Infrastructure.EFCoreAdapter.Dtos.Queries;

namespace Melrinix.X.Common.Core.Repositories;

/// <summary>
/// Implemented over an XDbContext by CRRepository, where adds wait for SaveChangesAsync.
/// </summary>
public interface ICRRepository<TEntity> where TEntity : class
{
    Task AddAsync(TEntity entity, CancellationToken cancellationToken = default);
    Task<TEntity[]> GetAsync<TKey>(GetQuery<TEntity, TKey> query, CancellationToken cancellationToken = default);
    Task<TEntity?> FindAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default);
    Task SaveChangesAsync(CancellationToken cancellationToken = default);
}
