using Melrinix.X.Schreiber.Abstractions;
using Melrinix.X.Schreiber.EFCore.Attributes;
using Melrinix.X.Schreiber.EFCore.DTOs;
using Melrinix.X.Schreiber.EFCore.Extensions;
using Melrinix.X.Schreiber.EFCore.Repositories;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace Tests;

public class LibraryTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    [Fact]
    public void AddSchreiberKeepsAnEarlierRegistration()
    {
        var services = new ServiceCollection();
        services.AddScoped<IRawEventService>(_ => null!);
        services.AddSchreiber();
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
        http.Items["Secret"] = "secret";
        if (authorization is not null)
            http.Request.Headers.Authorization = authorization;
        var context = new AuthorizationFilterContext(new ActionContext(http, new RouteData(), new ActionDescriptor()), new List<IFilterMetadata>());
        new ServiceAuthorizeAttribute().OnAuthorization(context);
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
            added = await service.AddAsync(request);
            await service.SaveChangesAsync();
            await Assert.ThrowsAsync<ArgumentException>(() => service.AddAsync((IRawEvent)added));
        }

        using (var scope = factory.Services.CreateScope())
        {
            var service = scope.ServiceProvider.GetRequiredService<IRawEventService>();
            var found = await service.GetAsync(added.Id);
            Assert.Equal((request.BusinessId, request.UserId, added.StreamId), (found!.BusinessId, found.UserId, found.StreamId));
            Assert.Equal(1, found.Data!.RootElement.GetProperty("n").GetInt32());
            Assert.Null(await service.GetAsync(-1));
        }
    }
}
