/*
 * Create-and-read repository for RawEvent entities, adding nothing to the base contract.
 */
using Melrinix.X.Common.Core.Repositories;
using Melrinix.X.Schreiber.EFCore.Entities;

namespace Melrinix.X.Schreiber.EFCore.Repositories;

public interface IRawEventRepository : ICRRepository<RawEvent>
{}
