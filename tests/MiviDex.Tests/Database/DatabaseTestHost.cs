using Farsight.Auth;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Services;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.Database;
using MiviDex.Common.JsonConverters;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Pregame.Data.Mocking;
using MiviDex.GameLib.Pregame.Lcu;
using MiviDex.GameLib.Pregame.State;
using MiviDex.Web.Controllers;

namespace MiviDex.Tests.Database;

/// <summary>
/// The web API on a test server over a fresh local database, with the database services
/// registered the way HostServiceExtensions registers them and a free account's features.
/// </summary>
public sealed class DatabaseTestHost : IAsyncDisposable
{
    private readonly WebApplication _app;

    /// <summary>
    /// The host is built only by StartAsync, so Client always belongs to a started app.
    /// </summary>
    private DatabaseTestHost(WebApplication app)
    {
        _app = app;
        Client = app.GetTestClient();
    }

    public HttpClient Client { get; }

    public IServiceProvider Services => _app.Services;

    public static async Task<DatabaseTestHost> StartAsync(Action<IServiceCollection>? configure = null)
    {
        // The database is reset before any service is built, so each host starts over a fresh
        // local database.
        DatabaseCollection.Reset();
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddControllers()
            .AddApplicationPart(typeof(TeamMetaDataController).Assembly)
            .AddJsonOptions(o =>
            {
                // The API reads and writes Color and Guid values through these converters.
                o.JsonSerializerOptions.Converters.Add(new JsonColorConverter());
                o.JsonSerializerOptions.Converters.Add(new GuidJsonConverter());
            });
        builder.Services.AddSingleton(new CredentialsConfig());
        // Features are read from CredentialsConfig. A new CredentialsConfig gives a free account's
        // features.
        builder.Services.AddTransient<IFeatureProvider>(sp => sp.GetRequiredService<CredentialsConfig>());
        // Entitlements are resolved once per request.
        builder.Services.AddScoped<IFeatureEntitlementService, FeatureEntitlementService>();
        builder.Services.AddSingleton<DatabaseController>();
        builder.Services.AddSingleton<GameDatabase>();
        builder.Services.AddSingleton<MatchDatabase>();
        builder.Services.AddSingleton<TeamDatabase>();
        builder.Services.AddSingleton<SeasonDatabase>();
        builder.Services.AddSingleton<AppStateContext>();
        builder.Services.AddSingleton(new IngameConfigFile());
        builder.Services.AddSingleton<IngameController>();
        builder.Services.AddSingleton(new LeagueClientConfig());
        builder.Services.AddSingleton<LeagueClientApi>();
        builder.Services.AddSingleton<LcuState>();
        builder.Services.AddSingleton<ChampSelectState>();
        builder.Services.AddSingleton<PreGameController>();
        builder.Services.AddSingleton<ChampSelectStateMock>();
        // The test's own registrations come after the defaults. A later registration wins when a
        // single service is resolved, so a test can replace any of these.
        configure?.Invoke(builder.Services);
        var app = builder.Build();
        app.MapControllers();
        await app.StartAsync();
        return new DatabaseTestHost(app);
    }

    public T Get<T>() where T : notnull => _app.Services.GetRequiredService<T>();

    public ValueTask DisposeAsync() => _app.DisposeAsync();
}
