// Stand-in for the unpublished Melrinix.X.Common.Infrastructure.EFCoreAdapter package: the EF Core context, on PostgreSQL through Npgsql.
using Melrinix.X.Common.Core.Entities;
using Microsoft.EntityFrameworkCore;

namespace Melrinix.X.Common.Infrastructure.EFCoreAdapter;

public class XDbContext : DbContext
{
    public XDbContext(DbContextOptions<XDbContext> options) : base(options)
    {}

    /// <summary>
    /// Maps every concrete Entity&lt;&gt; type of the loaded assemblies that use this one, so a host names none;
    /// HiLo keys are given out when an entity is added, before the save.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        var name = typeof(XDbContext).Assembly.GetName().Name;
        var types = AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == name))
            .SelectMany(a => a.GetTypes())
            .Where(t => t is { IsClass: true, IsAbstract: false, ContainsGenericParameters: false } && IsEntity(t));
        foreach (var type in types)
            modelBuilder.Entity(type);
        modelBuilder.UseHiLo();
    }

    static bool IsEntity(Type type)
    {
        for (var baseType = type.BaseType; baseType is not null; baseType = baseType.BaseType)
            if (baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(Entity<>))
                return true;
        return false;
    }
}
