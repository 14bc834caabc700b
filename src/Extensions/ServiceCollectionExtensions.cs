/*
 * Registers the raw event repository and service with scoped lifetime, one instance per scope.
 */
using Microsoft.Extensions.DependencyInjection;
using Melrinix.X.Schreiber.Abstractions;
using Melrinix.X.Schreiber.EFCore.Repositories;
using Melrinix.X.Schreiber.EFCore.Services;

namespace Melrinix.X.Schreiber.EFCore.Extensions;

public static class ServiceCollectionExtensions 
{
    public static IServiceCollection AddSchreiber(this IServiceCollection services)
    {
        // Skipped when the service type is already registered, so a host's earlier registration
        // wins and repeated calls add no duplicates.
        if (!services.Any(x => x.ServiceType == typeof(IRawEventRepository)))
        {
            services = services.AddScoped<IRawEventRepository, RawEventRepository>();
        }

        if (!services.Any(x => x.ServiceType == typeof(IRawEventService)))
        {
            services = services.AddScoped<IRawEventService, RawEventService>();
        }


        return services;
    }
}
