// Stand-in for the unpublished Melrinix.X.Common.Core package: a request that builds the entity it adds.
namespace Melrinix.X.Common.Core.DTOs.Requests;

public abstract class AddRequest<TEntity>
{
    public abstract TEntity GetEntity();
}
