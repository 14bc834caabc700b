/*
 * Binds the generic CRRepository base to RawEvent over XDbContext; all storage behaviour is
 * inherited and the constructor only forwards the context.
 */
using Melrinix.X.Common.Core.Repositories;
using Melrinix.X.Common.Infrastructure.EFCoreAdapter;
using Melrinix.X.Common.Infrastructure.EFCoreAdapter.Repositories;
using Melrinix.X.Schreiber.EFCore.Entities;

namespace Melrinix.X.Schreiber.EFCore.Repositories;

public class RawEventRepository : CRRepository<RawEvent>, IRawEventRepository
{
    public RawEventRepository(XDbContext dbContext) : base(dbContext)
    {}
}
