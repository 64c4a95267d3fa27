namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The box of a V2 element: layout, size, position, background, border, shadow, animation and the
/// user's own CSS.
/// </summary>
public class ContainerStyleV2
{
    /// <summary>
    /// These five start non-null. Shadows, Animation and CustomCss may stay null.
    /// </summary>
    public LayoutStyleV2 Layout { get; set; } = new();
    public SizingStyleV2 Sizing { get; set; } = new();
    public PositionTransformStyleV2 PositionTransform { get; set; } = new();
    public BackgroundStyleV2 Background { get; set; } = new();
    public BorderStyleV2 Border { get; set; } = new();
    public ShadowStyleV2? Shadows { get; set; }
    public AnimationStyleV2? Animation { get; set; }
    public string? CustomCss { get; set; }

    public ContainerStyleV2()
    {
    }

    /// <summary>
    /// The arguments are stored as given. Nothing here replaces a null layout, sizing, position,
    /// background or border.
    /// </summary>
    public ContainerStyleV2(LayoutStyleV2 layout, SizingStyleV2 sizing, PositionTransformStyleV2 positionTransform,
        BackgroundStyleV2 background, BorderStyleV2 border, ShadowStyleV2? shadow = null, AnimationStyleV2? animation = null,
        string? customCss = null)
    {
        Layout = layout;
        Sizing = sizing;
        PositionTransform = positionTransform;
        Background = background;
        Border = border;
        Shadows = shadow;
        Animation = animation;
        CustomCss = customCss;
    }
}
