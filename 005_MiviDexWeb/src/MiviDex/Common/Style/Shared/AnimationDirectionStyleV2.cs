namespace MiviDex.Common.Style.Shared;

/// <summary>
/// One direction (enter or exit) of an element's animation: its kind ("fade", "slide", "scale"),
/// direction, timing, repeat count and the distance, scale and opacity it starts from.
/// </summary>
public record AnimationDirectionStyleV2(
    bool Enabled = false,
    string Type = "",
    string Direction = "",
    string Duration = "",
    string Delay = "",
    string Easing = "",
    string Distance = "",
    string Scale = "",
    string InitialScale = "",
    string InitialOpacity = "",
    string TransformOrigin = "",
    string StaggerDelay = "",
    string IterationCount = "")
{
    public bool Enabled { get; set; } = Enabled;
    public string Type { get; set; } = Type;
    public string Direction { get; set; } = Direction;
    public string Duration { get; set; } = Duration;
    public string Delay { get; set; } = Delay;
    public string Easing { get; set; } = Easing;
    public string Distance { get; set; } = Distance;
    public string Scale { get; set; } = Scale;
    public string InitialScale { get; set; } = InitialScale;
    public string InitialOpacity { get; set; } = InitialOpacity;
    public string TransformOrigin { get; set; } = TransformOrigin;
    public string StaggerDelay { get; set; } = StaggerDelay;
    public string IterationCount { get; set; } = IterationCount;
}
