/*
 * Adds three middlewares to the request pipeline.
 */
using Microsoft.AspNetCore.Builder;
using Melrinix.X.Common.RESTAPI.Middlewares;
using Melrinix.X.Schreiber.EFCore.Middlewares;

namespace Melrinix.X.Schreiber.EFCore.Extensions;

public static class ApplicationBuilderExtensions
{
    public static IApplicationBuilder UseSchreiber(this IApplicationBuilder applicationBuilder)
    {
        // Middlewares run in registration order, so the token middleware sees each request before
        // the user and secret injectors.
        applicationBuilder.UseMiddleware<BasicTokenMiddleware>();
        applicationBuilder.UseMiddleware<UserInjectorMiddleware>();
        applicationBuilder.UseMiddleware<ServiceSecretInjectorMiddleware>();
        return applicationBuilder;
    }
}
