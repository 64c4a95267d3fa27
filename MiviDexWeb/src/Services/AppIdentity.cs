using System.Diagnostics.CodeAnalysis;

namespace MiviDex.Web.Services;

/// <summary>
/// A record used to encapsulate the concept data about an app identity, record also provides easy access to enumerate and work with the underlying string based identity
/// </summary>
public sealed record AppIdentity(string Id)
{
    public const string LeagueBroadcast = "leaguebroadcast";
    public const string RiftBrush = "riftbrush";
    public const string Coaching = "coaching";

    /// <summary>
    /// Every identifier constant above must also be listed here, or anything enumerating All skips
    /// it.
    /// </summary>
    public static readonly string[] All = [LeagueBroadcast, RiftBrush, Coaching];
}
