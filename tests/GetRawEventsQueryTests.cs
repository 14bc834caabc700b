/*
 * Checks GetRawEventsQuery's filtering alone by applying GetFiltered to four in-memory events, so
 * paging, sorting and a database take no part. Each test sets one filter and compares the ids that
 * remain. The assembly attribute makes xUnit run every test class of the assembly one after
 * another.
 */
using Melrinix.X.Schreiber.EFCore.DTOs;
using Melrinix.X.Schreiber.EFCore.Entities;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

public class GetRawEventsQueryTests
{
    static readonly DateTimeOffset Noon = new(2026, 12, 1, 12, 0, 0, TimeSpan.Zero);

    static readonly RawEvent[] Events =
    {
        new() { Id = 10, Type = "NewORDER", CreatedAt = Noon.AddHours(-4) },
        new() { Id = 15, Type = " ", CreatedAt = Noon },
        new() { Id = 20, Type = "order", CreatedAt = Noon.AddDays(1) },
        new() { Id = 21, Type = "Paid", CreatedAt = Noon.AddDays(2) },
    };

    /// <summary>
    /// Only the filter step runs, so the ids keep the array's order.
    /// </summary>
    static long[] Ids(GetRawEventsQuery query) => query.GetFiltered(Events.AsQueryable()).Select(e => e.Id).ToArray();

    [Fact]
    public void IdBoundsAreInclusive() => Assert.Equal(new long[] { 10, 15, 20 }, Ids(new() { IdGTE = 10, IdLTE = 20 }));

    [Fact]
    public void ContainsTypeIsTrimmedAndCaseInsensitive()
    {
        // " Order " trims to "Order" and matches "NewORDER" and "order" regardless of case, but
        // not "Paid" or the blank type.
        Assert.Equal(new long[] { 10, 20 }, Ids(new() { ContainsType = " Order " }));
        // An all-whitespace ContainsType filters nothing, so all four events come back.
        Assert.Equal(4, Ids(new() { ContainsType = " " }).Length);
    }

    [Fact]
    public void ExactTypeIsCaseSensitiveAndFiltersOnWhitespace()
    {
        Assert.Equal(new long[] { 20 }, Ids(new() { ExactType = "order" }));
        // Unlike ContainsType, a blank ExactType is applied and matches only the event whose type
        // is a single space.
        Assert.Equal(new long[] { 15 }, Ids(new() { ExactType = " " }));
    }

    [Fact]
    public void CompareDatesOnlyDropsTheTimeOnBothBounds()
    {
        // By full time, the bounds of two hours after Noon and eight the next morning leave no
        // event. By date they span Noon's day and the next, which keeps 10, 15 and 20 and drops
        // 21.
        var query = new GetRawEventsQuery { CreatedAtGTE = Noon.AddHours(2), CreatedAtLTE = Noon.AddHours(20) };
        Assert.Empty(Ids(query));
        query.CompareDatesOnly = true;
        Assert.Equal(new long[] { 10, 15, 20 }, Ids(query));
    }
}
