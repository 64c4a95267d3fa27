using MiviDex.Common.Config;

namespace MiviDex.Common.Style.Set;

/// <summary>
/// The style set each phase's overlays show, by name. A change is written to the file at once.
/// </summary>
[ConfigFile(FileName = "ActiveStyleSets")]
[ConfigFileVersion("1.0")]
public class ActiveSet : ConfigFile
{
    /// <summary>
    /// A dictionary whose indexer reports each change.
    /// </summary>
    public class ActiveSetCollection : Dictionary<SetPhaseType, string>
    {
        internal event Action? Changed;

        public new string this[SetPhaseType phase]
        {
            get => base[phase];
            set
            {
                base[phase] = value;
                Changed?.Invoke();
            }
        }
    }

    private ActiveSetCollection _activeSets = new();

    public ActiveSet()
    {
        _activeSets.Changed += Save;
    }

    public ActiveSetCollection ActiveSets
    {
        get => _activeSets;
        set
        {
            _activeSets.Changed -= Save;
            _activeSets = value;
            _activeSets.Changed += Save;
        }
    }

    private void Save() => ConfigUtils.SaveConfig(this);

    public override void UpdateFileVersion(Version previous)
    {
    }
}
