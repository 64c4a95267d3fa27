using System.Text.Json;
using Farsight.Auth;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;
using MiviDex.Web.Extensions;

namespace MiviDex.Tests.Auth;

/// <summary>
/// The controllers' JSON (AddFeatureGatedJson) leaves [Tier]-marked members out above the
/// account's tier, read at each write.
/// </summary>
public class TierJsonTests
{
    public class Overview
    {
        public string Name { get; set; } = "";

        [Tier(Tier.Pro)]
        public string? Insight { get; set; }
    }

    [Fact]
    public void A_pro_member_is_written_only_while_the_account_holds_the_pro_plan()
    {
        var credentials = new CredentialsConfig();
        // IFeatureProvider resolves to this same credentials object, so a session started after
        // the options are built still changes the output.
        using var services = new ServiceCollection()
            .AddSingleton(credentials)
            .AddTransient<IFeatureProvider>(sp => sp.GetRequiredService<CredentialsConfig>())
            .AddFeatureGatedJson()
            .BuildServiceProvider();
        // The options are read once and reused for both writes. The second output differs only
        // because the tier is checked at each write.
        var options = services.GetRequiredService<IOptions<JsonOptions>>().Value.JsonSerializerOptions;
        var overview = new Overview { Name = "game", Insight = "pro only" };

        // A free account.
        Assert.Equal("""{"name":"game"}""", JsonSerializer.Serialize(overview, options));

        credentials.SetSession(EmailPasswordAuth.ProviderName, "id", "access", "refresh", DateTime.UtcNow.AddHours(1), null);
        // "Pro" is granted inside a live session. Without SetSession first, the feature would not
        // hold and Insight would stay omitted.
        credentials.SetFeatures(["Pro"]);
        Assert.Equal("""{"name":"game","insight":"pro only"}""", JsonSerializer.Serialize(overview, options));
    }
}
