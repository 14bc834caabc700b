/*
 * Copies the configured "Secret" value into HttpContext.Items for later pipeline components, then
 * passes the request on.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Melrinix.X.Schreiber.EFCore.Middlewares;

public class ServiceSecretInjectorMiddleware
{
    readonly RequestDelegate _next;

    public ServiceSecretInjectorMiddleware(RequestDelegate next)
    {
        _next = next;
    }

    public async Task Invoke(HttpContext context, IConfiguration configuration)
    {
        // Null when the key is not configured.
        context.Items["Secret"] = configuration.GetValue<string>("Secret");

        await _next(context);
    }
}
