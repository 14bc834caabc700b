// Stand-in for the unpublished Melrinix.X.Common.Core package: the base of every stored entity.
namespace Melrinix.X.Common.Core.Entities;

public abstract class Entity<TKey>
{
    public TKey Id {get; set; } = default!;
}
