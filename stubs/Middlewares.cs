// Stand-in for the unpublished Melrinix.X.Common.RESTAPI package. In place of the sign-in service, a Bearer token
// is looked up in the configuration section "Users", whose keys are tokens and values UserModels.
using Melrinix.X.Auth.Contracts;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Melrinix.X.Common.RESTAPI.Middlewares;

public class BasicTokenMiddleware
{
    readonly RequestDelegate _next;

    public BasicTokenMiddleware(RequestDelegate next) => _next = next;

    public async Task Invoke(HttpContext context)
    {
        string? header = context.Request.Headers.Authorization;
        if (header is null || !header.StartsWith("Bearer "))
        {
            context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            await context.Response.WriteAsJsonAsync(new { Message = "Unauthorized" });
            return;
        }

        context.Items["Token"] = header["Bearer ".Length..];
        await _next(context);
    }
}

public class UserInjectorMiddleware
{
    readonly RequestDelegate _next;

    public UserInjectorMiddleware(RequestDelegate next) => _next = next;

    public async Task Invoke(HttpContext context, IConfiguration configuration)
    {
        var user = configuration.GetSection("Users").GetSection((string)context.Items["Token"]!).Get<UserModel>();
        if (user is not null)
            context.Items["User"] = user;

        await _next(context);
    }
}
