// Stand-in for the unpublished Melrinix.X.Common.Core package: a response filled from an entity.
namespace Melrinix.X.Common.Core.DTOs.Responses;

public abstract class BaseResponse<TEntity>
{
    public abstract void Set(TEntity entity);
}
