/*
 * Drives the example host over HTTP with clients for an ordinary user, an admin and the service
 * secret, each sending the fixed BusinessId header. The tests rely on the host mapping the user
 * token to a fixed user id with the Owner role in that business. Rows persist in the shared
 * database across tests and runs, so filters key on fresh type names.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Melrinix.X.Schreiber.EFCore.DTOs;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Tests;

/// <summary>The jobs, through the example host on the PostgreSQL that .ci/run starts.</summary>
public class JobTests : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// Business that every client names in the BusinessId header; the recorded events are checked
    /// to carry it.
    /// </summary>
    const string Business = "aaaaaaaa-aaaa-aaaa-aaaa-aaaaaaaaaaaa";
    readonly WebApplicationFactory<Program> factory;
    readonly HttpClient user, admin, service;

    /// <summary>
    /// xUnit shares one factory, and so one host and database, among this class's tests, and builds
    /// a new instance with its own clients for each test.
    /// </summary>
    public JobTests(WebApplicationFactory<Program> factory)
    {
        this.factory = factory;
        user = Client("user-token");
        admin = Client("admin-token");
        service = Client("example-service-secret");
    }

    /// <summary>
    /// A null token leaves the Authorization header off, which the read tests expect to answer 401.
    /// </summary>
    HttpClient Client(string? token)
    {
        var client = factory.CreateClient();
        if (token is not null)
            client.DefaultRequestHeaders.Authorization = new("Bearer", token);
        client.DefaultRequestHeaders.Add("BusinessId", Business);
        return client;
    }

    /// <summary>
    /// The businessId defaults to the header's business, and the payload's total of 12.5 is read
    /// back in GetsOneEvent.
    /// </summary>
    static Task<HttpResponseMessage> Add(HttpClient client, string type, string business = Business) =>
        client.PostAsJsonAsync("/v1/events", new { type, businessId = business, data = new { total = 12.5 } });

    static async Task<RawEventResponse> Added(HttpClient client, string type) => (await (await Add(client, type)).Content.ReadFromJsonAsync<RawEventResponse>())!;

    [Fact]
    public async Task AddsAnEvent()
    {
        var response = await Add(user, "OrderPlaced");
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        var added = (await response.Content.ReadFromJsonAsync<RawEventResponse>())!;
        // Location points at the read-by-id route of the new event.
        Assert.Equal($"/v1/events/{added.Id}", response.Headers.Location!.OriginalString);
        // The body sends no user id, so it comes from the user the token maps to.
        Assert.Equal(Guid.Parse("11111111-1111-1111-1111-111111111111"), added.UserId);
        Assert.NotEqual(Guid.Empty, added.StreamId);

        var other = Guid.NewGuid().ToString();
        // An ordinary user adding for a business outside their list gets 403, while an admin may
        // add for any business.
        Assert.Equal(HttpStatusCode.Forbidden, (await Add(user, "OrderPlaced", other)).StatusCode);
        Assert.Equal(HttpStatusCode.Created, (await Add(admin, "OrderPlaced", other)).StatusCode);
        // An empty type is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await Add(user, "")).StatusCode);
    }

    [Fact]
    public async Task ListsFilteredEventsSortedByIdInPages()
    {
        // A fresh tag keeps rows from earlier tests and runs out of the filter.
        var tag = Guid.NewGuid().ToString("N");
        var first = await Added(user, $"a{tag}");
        var second = await Added(user, $"B{tag}");
        var third = await Added(user, $"{tag}c");
        await Added(user, "Other");
        // Late on the day of the first event: the time is dropped, so the day's events stay.
        var bound = Uri.EscapeDataString(first.CreatedAt.UtcDateTime.Date.AddHours(23.9).ToString("O"));
        // The upper-case tag still matches the lower-case types, and "Other" fails to match.
        // PageSize 2 splits the three matches into a page of two and a page of one.
        var url = $"/v1/events?ContainsType={tag.ToUpper()}&CreatedAtGTE={bound}&CompareDatesOnly=true&PageSize=2";

        var pageOne = (await service.GetFromJsonAsync<RawEventResponse[]>(url + "&Page=1"))!;
        var pageTwo = (await service.GetFromJsonAsync<RawEventResponse[]>(url + "&Page=2"))!;
        // Read in page order, the matches come back in the order they were added.
        Assert.Equal(new[] { first.Id, second.Id, third.Id }, pageOne.Concat(pageTwo).Select(e => e.Id));
        Assert.True(first.Id < second.Id && second.Id < third.Id);
    }

    [Fact]
    public async Task GetsOneEvent()
    {
        var added = await Added(user, "OrderPlaced");
        // Reads go through the service client, because reads require the service secret.
        var found = (await service.GetFromJsonAsync<RawEventResponse>($"/v1/events/{added.Id}"))!;
        Assert.Equal((added.Type, added.StreamId), (found.Type, found.StreamId));
        Assert.Equal(12.5, found.Data!.RootElement.GetProperty("total").GetDouble());
        // No event has id -1, so the lookup answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await service.GetAsync("/v1/events/-1")).StatusCode);
    }

    [Fact]
    public async Task GetsNeedTheServiceSecret()
    {
        var added = await Added(user, "OrderPlaced");
        // The list route and the single-event route are guarded alike.
        foreach (var url in new[] { "/v1/events", $"/v1/events/{added.Id}" })
        {
            // No token gives 401, a user token that is not the secret gives 403, and the secret
            // gives 200.
            Assert.Equal(HttpStatusCode.Unauthorized, (await Client(null).GetAsync(url)).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, (await user.GetAsync(url)).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await service.GetAsync(url)).StatusCode);
        }
    }

    [Fact]
    public async Task RecordsARequestAsAnEvent()
    {
        var type = $"CartChecked{Guid.NewGuid():N}";
        // The raw JSON body is stored as the event's data. With no stream id in the route, the
        // answer carries a new stream's id.
        var recorded = await (await user.PostAsJsonAsync($"/v1/events/record/{type}", new { items = 3 })).Content.ReadFromJsonAsync<JsonElement>();
        var stream = recorded.GetProperty("streamId").GetGuid();
        // Passing that stream id puts the second record in the same stream, and the role is the
        // user's role in the header's business.
        var withRole = await (await user.PostAsJsonAsync($"/v1/events/record-with-role/{type}/{stream}", new { items = 4 })).Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal(stream, withRole.GetProperty("streamId").GetGuid());
        Assert.Equal("Owner", withRole.GetProperty("role").GetString());

        // Filtering by exact type and stream leaves just the two records, in the order they were
        // recorded.
        var stored = (await service.GetFromJsonAsync<RawEventResponse[]>($"/v1/events?ExactType={type}&StreamId={stream}"))!;
        Assert.Equal(new[] { 3, 4 }, stored.Select(e => e.Data!.RootElement.GetProperty("items").GetInt32()));
        // Recorded events take their business from the BusinessId header, since the body carries
        // none.
        Assert.All(stored, e => Assert.Equal(Guid.Parse(Business), e.BusinessId));

        // Recording needs the header's business among the caller's own, so even the admin gets 403
        // here. The changed header stays with this test's instance.
        admin.DefaultRequestHeaders.Remove("BusinessId");
        admin.DefaultRequestHeaders.Add("BusinessId", Guid.NewGuid().ToString());
        Assert.Equal(HttpStatusCode.Forbidden, (await admin.PostAsJsonAsync($"/v1/events/record/{type}", new { items = 5 })).StatusCode);
    }
}
