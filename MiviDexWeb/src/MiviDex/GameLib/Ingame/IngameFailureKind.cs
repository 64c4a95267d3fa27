namespace MiviDex.GameLib.Ingame;

public enum IngameFailureKind
{
    /// <summary>This server mode registers no game data source, so no game can be read.</summary>
    DataSourceUnavailable,

    /// <summary>Building the state of a game that started failed.</summary>
    StateCreationFailed
}
