using MiviDex.Common.Config;
using MiviDex.Rpc;
using NordeTecIPC.LeagueBroadcast.Common;

namespace MiviDex.Web.Dtos;

/// <summary>
/// Full drawing-tool property bag served to local telestrator tool
/// clients.
/// </summary>
public partial class DrawingPropertiesDto : IRpcSerializable<DrawingPropertiesDto>
{
    /// <summary>
    /// Ignores the config for everything except the vanish time and time mode, so a fresh tool
    /// client always starts inactive with a 3-wide opaque white stroke on the game layer and no
    /// tips.
    /// </summary>
    public static DrawingPropertiesDto FromConfiguredDefaults(TelestratorConfig config) => new()
    {
        Active = false,
        Color = "#FFFFFFFF",
        Layer = StrokeLayer.Game.ToString(),
        Width = 3f,
        StartTip = StrokeTipStyle.None.ToString(),
        EndTip = StrokeTipStyle.None.ToString(),
        VanishTime = config.ResolvedDefaultVanishTime,
        TimeMode = config.ResolvedDefaultTimeMode.ToString(),
    };

    /// <summary>
    /// False in the defaults, so the tool starts with drawing switched off until a client turns it
    /// on.
    /// </summary>
    public bool Active { get; set; }
    /// <summary>
    /// An eight-digit hex string. The defaults use all F's, which is white with full alpha if the
    /// last pair is alpha.
    /// </summary>
    public string Color { get; set; } = string.Empty;
    public float Width { get; set; }
    /// <summary>
    /// Layer, StartTip, EndTip and TimeMode travel as enum names from ToString() rather than
    /// numbers, so renaming an enum member changes the wire value.
    /// </summary>
    public string Layer { get; set; } = string.Empty;
    public string StartTip { get; set; } = string.Empty;
    public string EndTip { get; set; } = string.Empty;
    public float VanishTime { get; set; }
    public string TimeMode { get; set; } = string.Empty;

    /// <summary>
    /// True when <see cref="VanishTime"/> is an anchored elapsed-scalar
    /// rather than a wall-clock dwell duration.
    /// </summary>
    public bool AnchorMode { get; set; }

    /// <summary>
    /// Entity NetworkId of the strokes' "main" anchor target, or 0 for
    /// unanchored strokes.
    /// </summary>
    public uint SelectedAnchorNetworkId { get; set; }

    /// <summary>
    /// Starts as an empty list rather than null, so serializing a fresh instance never yields a
    /// missing list.
    /// </summary>
    public IList<DrawingAnchorTargetDto> AnchorTargets { get; set; } = new List<DrawingAnchorTargetDto>();

    /// <summary>
    /// NetworkId of the currently-locked "Look at" camera target, or
    /// 0 when free-roam is active.
    /// </summary>
    public uint CameraLockNetworkId { get; set; }
}

/// <summary>
/// One candidate anchor/look-at target listed in
/// <see cref="DrawingPropertiesDto.AnchorTargets"/>.
/// </summary>
public partial class DrawingAnchorTargetDto : IRpcSerializable<DrawingAnchorTargetDto>
{
    /// <summary>
    /// Matched against SelectedAnchorNetworkId and CameraLockNetworkId, where 0 means no target.
    /// </summary>
    public uint NetworkId { get; set; }
    public string DisplayName { get; set; } = string.Empty;
    public int Team { get; set; }
    public int Slot { get; set; }
    public string ChampionName { get; set; } = string.Empty;
    /// <summary>
    /// Can be built with RemoteChampionIconUrl from ChampionAlias. An empty alias gives an empty
    /// URL, so no image is drawn.
    /// </summary>
    public string ChampionImageUrl { get; set; } = string.Empty;
    public string ChampionAlias { get; set; } = string.Empty;
    public bool IsAlive { get; set; }

    /// <summary>
    /// Community Dragon CDN URL for a champion's round portrait. Every champion appears at the same
    /// versioned path – <c>latest</c> already tracks whatever the live patch is – so the frontend
    /// can build this with no per-patch maintenance, unlike a Data Dragon version URL. Returns an
    /// empty string for an empty alias, which renders no image.
    /// </summary>
    public static string RemoteChampionIconUrl(string alias)
        => alias.Length == 0 ? string.Empty : $"https://cdn.communitydragon.org/latest/champion/{alias}/square";
}
