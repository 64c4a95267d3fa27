using Farsight.Auth;
using MiviDex.Common.Dtos;
using MiviDex.Common.Hotkey;
using NordeTecIPC.LeagueBroadcast.Commands;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.Tests.Hotkey;

public class CasterHotkeySourceTests
{
    /// <summary>
    /// Every binding needs Ctrl, so the same key pressed without Ctrl must match nothing.
    /// </summary>
    private static HotkeyBinding Key(string code) => new() { Hotkey = code, HotkeyCode = code, Modifiers = ["Ctrl"] };

    [Fact]
    public void Bound_caster_buttons_fire_their_action_when_their_feature_is_held()
    {
        var config = new CastermodeConfig
        {
            IngameOverlayConfigs =
            [
                new() { Id = "score", OverlayName = "Scoreboard", Hotkey = Key("F1") },
                new() { Id = "side", OverlayName = "SideInfoGold", Hotkey = Key("F2") },
                new() { Id = "next", ActionType = "page-switch", TargetPageId = "page-2", Hotkey = Key("F3") },
                new()
                {
                    Id = "detail", OverlayName = "ChampionDetail", Hotkey = Key("F4"),
                    Players = [new PlayerHotkeyDto { Team = Team.Chaos, Role = MiviDex.Common.Lane.Mid }],
                },
            ],
        };
        // The licence holds the statistics overlays but not the side info overlay's feature.
        var licence = new Licence();
        IHotkeySource[] sources = [new CasterOverlayHotkeySource(config, licence), new ChampionDetailHotkeySource(config, licence)];
        var fired = new List<string>();
        Action<CastermodeConfig.OverlayButtonConfig, bool> onOverlay = (button, _) => fired.Add(button.Id);
        CasterPageSwitchHotkeyEventHandler onPage = page => fired.Add(page);
        Action<int> onDetail = player => fired.Add($"player {player}");
        // The bus events are static, so these handlers are removed in the finally block and later
        // tests don't record into this list.
        HotkeyEventBus.IngameHotkeyEvent += onOverlay;
        HotkeyEventBus.CasterPageSwitchEvent += onPage;
        HotkeyEventBus.ChampionDetailHotkeyEvent += onDetail;
        try
        {
            Assert.All(sources, source => Assert.True(source.HasBindings));
            // ToList makes every source see the key before Contains checks; Any would stop at the
            // first source that handles it.
            bool Press(string code, bool ctrl = true) =>
                sources.Select(source => source.HandleKeyDown(new KeyWithModifiers(code, Ctrl: ctrl))).ToList().Contains(true);

            Assert.True(Press("F1"));
            Assert.False(Press("F1", ctrl: false));
            // F2 is still reported as handled, but the licence lacks its feature, so nothing fires
            // and "side" is missing from the expected list.
            Assert.True(Press("F2"));
            Assert.True(Press("F3"));
            Assert.True(Press("F4"));

            // The Chaos mid binding resolves to player index 7.
            Assert.Equal(["score", "page-2", "player 7"], fired);
        }
        finally
        {
            HotkeyEventBus.IngameHotkeyEvent -= onOverlay;
            HotkeyEventBus.CasterPageSwitchEvent -= onPage;
            HotkeyEventBus.ChampionDetailHotkeyEvent -= onDetail;
        }
    }

    private sealed class Licence : IFeatureProvider
    {
        public FeatureSet GetCurrentFeatures() => new([Feature.StatsOverlays]);

        public bool HasFeature(Feature feature) => feature == Feature.StatsOverlays;
    }
}
