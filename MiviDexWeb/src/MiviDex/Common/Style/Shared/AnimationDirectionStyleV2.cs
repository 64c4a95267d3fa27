namespace MiviDex.Common.Style.Shared;

/// <summary>
/// One direction (enter or exit) of an element's animation: its kind ("fade", "slide", "scale"),
/// direction, timing, repeat count and the distance, scale and opacity it starts from.
/// </summary>
public record AnimationDirectionStyleV2
{
    public bool Enabled { get; set; }
    public string Type { get; set; } = "";
    public string Direction { get; set; } = "";
    public string Duration { get; set; } = "";
    public string Delay { get; set; } = "";
    public string Easing { get; set; } = "";
    public string Distance { get; set; } = "";
    public string Scale { get; set; } = "";
    public string InitialScale { get; set; } = "";
    public string InitialOpacity { get; set; } = "";
    public string TransformOrigin { get; set; } = "";
    public string StaggerDelay { get; set; } = "";
    public string IterationCount { get; set; } = "";

    public AnimationDirectionStyleV2()
    {
    }

    /// <summary>
    /// Each alternate spelling wins over the canonical parameter. The canonical one applies only
    /// when every alternate for that value is null. TransformOrigin and StaggerDelay have no
    /// alternate.
    /// </summary>
    public AnimationDirectionStyleV2(bool Enabled = false, string Type = "", string Direction = "", string Duration = "",
        string Delay = "", string Easing = "", string Distance = "", string Scale = "", string InitialScale = "",
        string InitialOpacity = "", string TransformOrigin = "", string StaggerDelay = "", string IterationCount = "",
        // The other spellings the style files use for the same values.
        bool? enabled = null, bool? fade = null, bool? ExpandedByDefault = null, string? type = null, string? name = null,
        string? animation = null, string? direction = null, string? duration = null, string? delay = null,
        string? easing = null, string? Timing = null, string? timingFunction = null, string? offset = null, string? distance = null, string? scale = null,
        string? scaleEnd = null, string? scaleStart = null, string? opacity = null, string? iterationCount = null)
    {
        // The first non-null wins. For example, fade: true with enabled: null gives Enabled true,
        // whatever Enabled says.
        this.Enabled = enabled ?? fade ?? ExpandedByDefault ?? Enabled;
        this.Type = type ?? name ?? animation ?? Type;
        this.Direction = direction ?? Direction;
        this.Duration = duration ?? Duration;
        this.Delay = delay ?? Delay;
        this.Easing = easing ?? Timing ?? timingFunction ?? Easing;
        this.Distance = offset ?? distance ?? Distance;
        // scaleEnd feeds Scale and scaleStart feeds InitialScale. opacity sets only the starting
        // opacity.
        this.Scale = scale ?? scaleEnd ?? Scale;
        this.InitialScale = scaleStart ?? InitialScale;
        this.InitialOpacity = opacity ?? InitialOpacity;
        this.TransformOrigin = TransformOrigin;
        this.StaggerDelay = StaggerDelay;
        this.IterationCount = iterationCount ?? IterationCount;
    }
}
