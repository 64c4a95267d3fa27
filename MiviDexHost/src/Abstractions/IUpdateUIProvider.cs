using Velopack;

namespace MiviDex.Host.Abstractions;

/// <summary>
/// Shows an available update to the user, who decides there whether to apply it.
/// </summary>
public interface IUpdateUIProvider
{
    Task ShowUpdateWindowAsync(UpdateManager manager, UpdateInfo info, IReadOnlyList<UpdateReleaseNote> releaseNotes,
        CancellationToken ct);
    void UpdateProgress(int percent);
    Task HideUpdateWindowAsync(CancellationToken ct);
}
