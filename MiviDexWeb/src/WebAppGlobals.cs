/*
 * Holds shared web settings (port, endpoint paths, main-thread context, app version), a lookup of
 * display prices per plan, currency and payment interval, and a catalog of plans with their
 * feature names. LocalizedPrice is keyed first by plan name and then by currency code. Its plan
 * keys are the same four names PlanCatalog.All uses. LocalizedPriceData wraps the innermost map
 * and offers an indexer by PaymentInterval.
 */
using System.Collections.Generic;
using System.Threading;
using NordeTecIPC.LeagueBroadcast.Commands;
using NuGet.Versioning;
using Feature = NordeTecIPC.LeagueBroadcast.Commands.Feature;

namespace MiviDex.Web;

public static class WebAppGlobals
{
    public const uint DefaultPort = 58869;

    public const string CacheEndpoint = "/cache";
    public const string WebUIEndpoint = "/webui";
    public const string PreGameEndpoint = "/pregame";
    public const string InGameEndpoint = "/ingame";
    public const string PostGameEndpoint = "/postgame";
    public const string CustomOverlayEndpoint = "/custom";

    /// <summary>
    /// Starts at DefaultPort and is settable at run time, so code reading the active port should
    /// use this property rather than the constant.
    /// </summary>
    public static uint Port { get; set; } = DefaultPort;
    /// <summary>
    /// Has no initializer, so it stays null until something assigns it.
    /// </summary>
    public static SynchronizationContext MainThreadContext { get; set; }
    /// <summary>
    /// Reads as 0.0.0 until set.
    /// </summary>
    public static SemanticVersion AppVersion { get; set; } = new SemanticVersion(0, 0, 0);

    /// <summary>
    /// The outer key is the plan name and the inner key is "EUR" or "USD". A lookup such as
    /// LocalizedPrice["Pro"]["USD"][PaymentInterval.Yearly] gives "$999.95". The Free and
    /// Enterprise entries hold the strings "price.free" and "price.contact" instead of a formatted
    /// amount. A missing plan, currency or interval throws KeyNotFoundException from the dictionary
    /// indexers.
    /// </summary>
    public static readonly Dictionary<string, Dictionary<string, LocalizedPriceData>> LocalizedPrice = new()
    {
        ["Free"] = new Dictionary<string, LocalizedPriceData>
        {
            ["EUR"] = new()
            {
                LocalizedPriceByInterval = new Dictionary<PaymentInterval, string>
                {
                    [PaymentInterval.Monthly] = "price.free",
                    [PaymentInterval.Yearly] = "price.free",
                }
            },
            ["USD"] = new()
            {
                LocalizedPriceByInterval = new Dictionary<PaymentInterval, string>
                {
                    [PaymentInterval.Monthly] = "price.free",
                    [PaymentInterval.Yearly] = "price.free",
                }
            },
        },
        ["Basic"] = new Dictionary<string, LocalizedPriceData>
        {
            ["EUR"] = new()
            {
                LocalizedPriceByInterval = new Dictionary<PaymentInterval, string>
                {
                    [PaymentInterval.Monthly] = "29.95 €",
                    [PaymentInterval.Yearly] = "299.95 €",
                }
            },
            ["USD"] = new()
            {
                LocalizedPriceByInterval = new Dictionary<PaymentInterval, string>
                {
                    [PaymentInterval.Monthly] = "$29.95",
                    [PaymentInterval.Yearly] = "$299.95",
                }
            },
        },
        ["Pro"] = new Dictionary<string, LocalizedPriceData>
        {
            ["EUR"] = new()
            {
                LocalizedPriceByInterval = new Dictionary<PaymentInterval, string>
                {
                    [PaymentInterval.Monthly] = "99.95 €",
                    [PaymentInterval.Yearly] = "999.95 €",
                }
            },
            ["USD"] = new()
            {
                LocalizedPriceByInterval = new Dictionary<PaymentInterval, string>
                {
                    [PaymentInterval.Monthly] = "$99.95",
                    [PaymentInterval.Yearly] = "$999.95",
                }
            },
        },
        ["Enterprise"] = new Dictionary<string, LocalizedPriceData>
        {
            ["EUR"] = new()
            {
                LocalizedPriceByInterval = new Dictionary<PaymentInterval, string>
                {
                    [PaymentInterval.Monthly] = "price.contact",
                    [PaymentInterval.Yearly] = "price.contact",
                }
            },
            ["USD"] = new()
            {
                LocalizedPriceByInterval = new Dictionary<PaymentInterval, string>
                {
                    [PaymentInterval.Monthly] = "price.contact",
                    [PaymentInterval.Yearly] = "price.contact",
                }
            },
        },
    };
}

/// <summary>
/// Feature lists are stored as the enum names from Feature.ToString(). Each list contains every
/// feature of the plan listed before it: Basic has 2, Pro has 4 and Enterprise has 8, and Free has
/// none.
/// </summary>
public static class PlanCatalog
{
    private static readonly string[] _free = [];

    private static readonly string[] _basic =
    [
        Feature.Api.ToString(),
        Feature.ImpressumWatermark.ToString(),
    ];

    private static readonly string[] _pro =
    [
        Feature.Api.ToString(),
        Feature.LogoWatermark.ToString(),
        Feature.ImpressumWatermark.ToString(),
        Feature.LobbyObservation.ToString(),
    ];

    private static readonly string[] _enterprise =
    [
        Feature.Api.ToString(),
        Feature.LogoWatermark.ToString(),
        Feature.Totp.ToString(),
        Feature.StatsOverlays.ToString(),
        Feature.DecoratedOverlays.ToString(),
        Feature.CustomPatches.ToString(),
        Feature.ImpressumWatermark.ToString(),
        Feature.LobbyObservation.ToString(),
    ];

    /// <summary>
    /// Records are listed in the order Free, Basic, Pro, Enterprise, and only Pro has Hidden set to
    /// true. Each record's Features refers to the same array held in the matching private field,
    /// not a copy.
    /// </summary>
    public static readonly IReadOnlyList<PlanDescriptorRecord> All =
    [
        new PlanDescriptorRecord("Free", false, _free),
        new PlanDescriptorRecord("Basic", false, _basic),
        new PlanDescriptorRecord("Pro", true, _pro),
        new PlanDescriptorRecord("Enterprise", false, _enterprise)
    ];

    public record PlanDescriptorRecord(string Plan, bool Hidden, string[] Features);
}

/// <summary>
/// The empty primary constructor makes new LocalizedPriceData() run the property initializer, so
/// the map starts empty instead of null. A default(LocalizedPriceData) skips initializers and
/// leaves it null.
/// </summary>
public struct LocalizedPriceData()
{
    public Dictionary<PaymentInterval, string> LocalizedPriceByInterval { readonly get; set; } = new();

    /// <summary>
    /// Looks the interval up directly, so an interval with no entry throws KeyNotFoundException
    /// instead of returning null.
    /// </summary>
    public readonly string this[PaymentInterval interval] => LocalizedPriceByInterval[interval];
}
