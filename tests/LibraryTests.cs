/*
 * Tests Schreiber's pieces directly rather than over HTTP: registration, the service-secret
 * filter, the event service, and the controller's business checks for users who are not admins.
 * The service tests resolve IRawEventService from fresh scopes of the example host and so share
 * its database.
 */
using Melrinix.X.Auth.Contracts;
using Melrinix.X.Schreiber.Abstractions;
using Melrinix.X.Schreiber.EFCore.Attributes;
using Melrinix.X.Schreiber.EFCore.Controllers;
using Melrinix.X.Schreiber.EFCore.DTOs;
using Melrinix.X.Schreiber.EFCore.Extensions;
using Melrinix.X.Schreiber.EFCore.Repositories;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;

namespace Tests;

public class LibraryTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    [Fact]
    public void AddSchreiberKeepsAnEarlierRegistration()
    {
        var services = new ServiceCollection();
        // A registration made before AddSchreiber must survive it.
        services.AddScoped<IRawEventService>(_ => null!);
        services.AddSchreiber();
        // A factory registration has no ImplementationType, so null shows the earlier one stayed
        // and no second was added, while the repository is still registered.
        Assert.Null(Assert.Single(services, d => d.ServiceType == typeof(IRawEventService)).ImplementationType);
        Assert.Equal(typeof(RawEventRepository), Assert.Single(services, d => d.ServiceType == typeof(IRawEventRepository)).ImplementationType);
    }

    [Theory]
    [InlineData(null, 401)]
    [InlineData("Bearer wrong", 403)]
    [InlineData("Bearer secret", null)]
    public void ServiceAuthorizeComparesTheBearerTokenWithTheSecret(string? authorization, int? status)
    {
        var http = new DefaultHttpContext();
        // The filter gets its secret from HttpContext.Items, set here by hand.
        http.Items["Secret"] = "secret";
        if (authorization is not null)
            http.Request.Headers.Authorization = authorization;
        var context = new AuthorizationFilterContext(new ActionContext(http, new RouteData(), new ActionDescriptor()), new List<IFilterMetadata>());
        new ServiceAuthorizeAttribute().OnAuthorization(context);
        // A passing check leaves Result unset, so the expected status is null.
        Assert.Equal(status, (context.Result as ObjectResult)?.StatusCode);
    }

    [Fact]
    public async Task RawEventServiceAddsFindsAndRejectsWhatIsNoRawEvent()
    {
        var request = new AddRawEventRequest { Type = "ServiceTest", BusinessId = Guid.NewGuid(), UserId = Guid.NewGuid(), Data = new() { ["n"] = 1 } };
        IRawEventResponse added;
        using (var scope = factory.Services.CreateScope())
        {
            var service = scope.ServiceProvider.GetRequiredService<IRawEventService>();
            // The id from this result is used after the save to read the event back.
            added = await service.AddAsync(request);
            await service.SaveChangesAsync();
            // An event passed back as an IRawEvent is refused with ArgumentException.
            await Assert.ThrowsAsync<ArgumentException>(() => service.AddAsync((IRawEvent)added));
        }

        // A new scope brings a new context, so the read comes from the database rather than from
        // entities tracked by the first scope.
        using (var scope = factory.Services.CreateScope())
        {
            var service = scope.ServiceProvider.GetRequiredService<IRawEventService>();
            var found = await service.GetAsync(added.Id);
            Assert.Equal((request.BusinessId, request.UserId, added.StreamId), (found!.BusinessId, found.UserId, found.StreamId));
            Assert.Equal(1, found.Data!.RootElement.GetProperty("n").GetInt32());
            // An unknown id gives null here and 404 over HTTP.
            Assert.Null(await service.GetAsync(-1));
        }
    }

    /// <summary>
    /// Calls the protected read methods directly, with no routing or service-secret filter in the
    /// way.
    /// </summary>
    class Reader(IRawEventService service) : RawEventController(NullLogger.Instance, service)
    {
        public Task<ActionResult<RawEventResponse[]>> List(GetRawEventsQuery query) => GetManyAsync(query);
        public Task<ActionResult<RawEventResponse>> One(long id) => GetOneAsync(id);
    }

    [Fact]
    public async Task AUserWhoIsNotAnAdminReadsOnlyTheUsersBusinesses()
    {
        using var scope = factory.Services.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IRawEventService>();
        var own = Guid.NewGuid();
        // Both events share one scope and are saved together before the reads.
        var mine = await service.AddAsync(new AddRawEventRequest { Type = "ReadTest", BusinessId = own, UserId = Guid.NewGuid() });
        var theirs = await service.AddAsync(new AddRawEventRequest { Type = "ReadTest", BusinessId = Guid.NewGuid(), UserId = Guid.NewGuid() });
        await service.SaveChangesAsync();
        var http = new DefaultHttpContext();
        // A non-admin whose only business is own.
        http.Items["User"] = new UserModel { Businesses = [new() { Id = own, Role = "Owner" }] };
        var reader = new Reader(service) { ControllerContext = new() { HttpContext = http } };
        static int? Status(IActionResult? result) => (result as IStatusCodeActionResult)?.StatusCode;

        Assert.Equal(200, Status((await reader.List(new() { BusinessId = own })).Result));
        // A non-admin must name one of their own businesses: leaving BusinessId out or naming
        // another business answers 403.
        Assert.Equal(403, Status((await reader.List(new())).Result));
        Assert.Equal(403, Status((await reader.List(new() { BusinessId = theirs.BusinessId })).Result));
        Assert.Equal(200, Status((await reader.One(mine.Id)).Result));
        // A single event is checked against its business as well.
        Assert.Equal(403, Status((await reader.One(theirs.Id)).Result));
        // An admin with no businesses can still read another business's event.
        http.Items["User"] = new UserModel { IsAdmin = true };
        Assert.Equal(200, Status((await reader.One(theirs.Id)).Result));
    }
}
