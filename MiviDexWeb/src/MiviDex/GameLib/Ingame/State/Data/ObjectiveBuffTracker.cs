using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.GameLib.Ingame.State.Data;

/// <summary>
/// Whether a hero holds the Baron or Elder dragon buff at a game time, from the buffs the snapshot
/// lists on the hero.
/// </summary>
public class ObjectiveBuffTracker
{
    public const string BaronBuffName = "exaltedwithbaronnashor";
    public const string ElderBuffName = "elderdragonbuff";

    public bool HasBaron(AIHeroClient hero, float gameTime) => HasBuff(hero, BaronBuffName, gameTime);

    public bool HasElder(AIHeroClient hero, float gameTime) => HasBuff(hero, ElderBuffName, gameTime);

    private static bool HasBuff(AIHeroClient hero, string buffName, float gameTime) =>
        hero.Buffs?.Any(buff => string.Equals(buff.Name, buffName, StringComparison.OrdinalIgnoreCase) && buff.EndTime > gameTime) == true;
}
