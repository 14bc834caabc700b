// Stand-in for the unpublished Melrinix.X.Common.Core package: a service over an ICRRepository.
using Melrinix.X.Common.Core.Repositories;

namespace Melrinix.X.Common.Core.Services;

/// <summary>
/// Add and save both pass straight to the given repository.
/// </summary>
public abstract class CRService<TEntity> where TEntity : class
{
    protected readonly ICRRepository<TEntity> Repository;

    protected CRService(ICRRepository<TEntity> repository) => Repository = repository;

    public virtual Task AddAsync(TEntity entity, CancellationToken cancellationToken = default) => Repository.AddAsync(entity, cancellationToken);

    public virtual Task SaveChangesAsync(CancellationToken cancellationToken = default) => Repository.SaveChangesAsync(cancellationToken);
}
