/*
 * Hosts the example on PostgreSQL, using the Schreiber connection string with Schreiber's services
 * and controllers. It creates any missing tables at startup, then adds Schreiber's pipeline ahead
 * of controller routing.
 */
using Melrinix.X.Common.Infrastructure.EFCoreAdapter;
using Melrinix.X.Schreiber.EFCore.Extensions;
using Microsoft.EntityFrameworkCore;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddDbContext<XDbContext>(options => options.UseNpgsql(builder.Configuration.GetConnectionString("Schreiber")));
builder.Services.AddSchreiber();
builder.Services.AddControllers();

var app = builder.Build();
using (var scope = app.Services.CreateScope())
    scope.ServiceProvider.GetRequiredService<XDbContext>().Database.EnsureCreated();

app.UseSchreiber();
app.MapControllers();
app.Run();

public partial class Program;
