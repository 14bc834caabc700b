/*
 * Checks the bearer token in the Authorization header against the value stored under
 * HttpContext.Items["Secret"]. It answers 401 when the header is missing or malformed and 403 when
 * the token differs. Setting context.Result stops the action from running.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Melrinix.X.Schreiber.EFCore.Attributes;

/// <summary>
/// Use this attribute at the controller level to protect it inside the connected service
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
public class ServiceAuthorizeAttribute : Attribute, IAuthorizationFilter
{
    public void OnAuthorization(AuthorizationFilterContext context)
    {
        var isToken = context.HttpContext.Request.Headers.TryGetValue("Authorization", out var authorizationHeader);
        // Exactly one Authorization value is accepted; several values are rejected like a missing
        // header.
        if(!isToken || authorizationHeader.Count != 1 || string.IsNullOrWhiteSpace(authorizationHeader[0]) || !authorizationHeader[0]!.StartsWith("Bearer "))
        {
            context.Result = new ObjectResult(new { Message = "Unauthorized" }) { StatusCode = StatusCodes.Status401Unauthorized };
            return;
        }

        // Splitting on spaces and taking the last piece turns "Bearer abc" into "abc".
        var secretToken = authorizationHeader[0]!.Split(' ').LastOrDefault();
        var secretPrivate = context.HttpContext.Items["Secret"]?.ToString();
        if (secretToken != secretPrivate)
            context.Result = new ObjectResult(new { Message = "Forbidden" }) { StatusCode = StatusCodes.Status403Forbidden };
    }
}
