using System.Reactive.Subjects;

namespace MiviDex.Common.Data.AppState;

/// <summary>
/// Whether champion select and the in-game view are being mocked. The mocks push their state into
/// the subjects; readers take the current value or subscribe to changes.
/// </summary>
public class AppStateContext
{
    public BehaviorSubject<bool> MockingChampionSelect { get; } = new(false);

    public BehaviorSubject<bool> MockingIngame { get; } = new(false);

    public bool IsMockingChampionSelect() => MockingChampionSelect.Value;

    public bool IsMockingIngame() => MockingIngame.Value;
}
