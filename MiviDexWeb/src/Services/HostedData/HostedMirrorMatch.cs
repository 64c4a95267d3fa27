using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Services.HostedData;

/// <summary>
/// Mirrored BP match row. A match with <see cref="IsActive"/> == true
/// is the one currently open.
/// </summary>
public readonly record struct HostedMirrorMatch(
    uint MatchId,
    string Name,
    bool Completed,
    bool IsActive);
