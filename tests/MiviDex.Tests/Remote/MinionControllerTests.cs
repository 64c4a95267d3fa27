using System.Net;
using Farsight.Auth;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;
using MiviDex.Common.Auth.Services;
using MiviDex.Web.Controllers;
using MiviDex.Web.Middleware;
using MiviDex.Web.Services;

namespace MiviDex.Tests.Remote;

public class MinionControllerTests
{
    [Fact]
    public async Task A_minion_registers_by_its_address_only_with_the_replay_feature()
    {
        // The slim builder with TestServer serves requests in memory, with no real socket.
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        // The controllers live in the web assembly, so it is added as an application part for them
        // to be discovered.
        builder.Services.AddControllers().AddApplicationPart(typeof(NordeTecMinionController).Assembly);
        builder.Services.AddSingleton(new CredentialsConfig());
        builder.Services.AddTransient<IFeatureProvider>(sp => sp.GetRequiredService<CredentialsConfig>());
        builder.Services.AddScoped<IFeatureEntitlementService, FeatureEntitlementService>();
        builder.Services.AddSingleton<NordeTecMinionManager>();
        await using var app = builder.Build();
        // UseTierContext is registered before MapControllers, so it runs ahead of the controller
        // endpoints.
        app.UseTierContext();
        app.MapControllers();
        await app.StartAsync();
        var server = app.GetTestServer();
        var manager = app.Services.GetRequiredService<NordeTecMinionManager>();

        Task<HttpContext> Post(string action) => server.SendAsync(context =>
        {
            context.Request.Method = HttpMethods.Post;
            context.Request.Path = "/api/minion/" + action;
            // Minions are keyed by the caller's address, so every request comes from loopback.
            context.Connection.RemoteIpAddress = IPAddress.Loopback;
        });

        // A free account is refused and nothing is registered.
        Assert.Equal(StatusCodes.Status403Forbidden, (await Post("register")).Response.StatusCode);
        Assert.Empty(manager.Minions);

        var credentials = app.Services.GetRequiredService<CredentialsConfig>();
        // This signs a session in, valid for one hour, and grants only REPLAY.
        credentials.SetSession(EmailPasswordAuth.ProviderName, "id", "access", "refresh", DateTime.UtcNow.AddHours(1), null);
        credentials.SetFeatures(["REPLAY"]);

        Assert.Equal(StatusCodes.Status200OK, (await Post("register")).Response.StatusCode);
        // The registered minion is the address of the request that registered it.
        Assert.Equal([IPAddress.Loopback], manager.Minions);
        Assert.Equal(StatusCodes.Status200OK, (await Post("deregister")).Response.StatusCode);
        Assert.Empty(manager.Minions);
    }
}
