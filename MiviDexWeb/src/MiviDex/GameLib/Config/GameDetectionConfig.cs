using MiviDex.Common.Config;

namespace MiviDex.GameLib.Config;

/// <summary>
/// How a detected game is matched to the stored teams: whether the team sides are detected and
/// whether unknown players are added to their team.
/// </summary>
[ConfigFile(FileName = "GameDetection")]
[ConfigFileVersion("1.0")]
public class GameDetectionConfig : IConfigFile
{
    public Version FileVersion { get; set; } = new(1, 0);

    public bool AutoDetectTeamSides { get; set; }

    public bool AutoAddPlayers { get; set; }

    public void UpdateFileVersion(Version previous)
    {
    }
}
