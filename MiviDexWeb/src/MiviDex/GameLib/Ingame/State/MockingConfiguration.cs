namespace MiviDex.GameLib.Ingame.State;

/// <summary>
/// Which simulated features a mocked game shows, so each overlay can be previewed with data.
/// </summary>
public class MockingConfiguration
{
    /// <summary>
    /// Every flag starts off, so a new configuration mocks nothing until flags are set.
    /// </summary>
    public bool DualInhibitors { get; set; }
    public bool Runes { get; set; }
    public bool Teamfight { get; set; }
    public bool GoldGraph { get; set; }
    public bool DamageGraph { get; set; }
    public bool SideInfoPage { get; set; }
    public bool DamageComposition { get; set; }
    public bool DamageFlow { get; set; }
    public bool DamageRecap { get; set; }
    public bool DamageSplit { get; set; }
    public bool GoldEfficiency { get; set; }
    public bool ObjectiveDamagePerTeam { get; set; }
    public bool ObjectiveRecap { get; set; }
    public bool SkinDisplay { get; set; }
    public bool ChampionDetail { get; set; }
    public bool SmiteReaction { get; set; }
    public bool TwitchChatVote { get; set; }
    public bool TwitchPoll { get; set; }
    public bool TwitchPrediction { get; set; }
    public bool TeamfightTimeline { get; set; }
    public bool KillParticipation { get; set; }
    public bool PlayerCamera { get; set; }

    /// <summary>
    /// A memberwise copy is enough because every member is a bool, so the clone shares nothing and
    /// can be changed on its own.
    /// </summary>
    public MockingConfiguration Clone() => (MockingConfiguration)MemberwiseClone();
}
