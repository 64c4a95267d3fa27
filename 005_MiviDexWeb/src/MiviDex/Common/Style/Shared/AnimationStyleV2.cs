namespace MiviDex.Common.Style.Shared;

/// <summary>
/// How an element enters and leaves the screen.
/// </summary>
public class AnimationStyleV2
{
    public AnimationDirectionStyleV2 Enter { get; set; } = new(false, "fade");
    public AnimationDirectionStyleV2 Exit { get; set; } = new(false, "fade");

    public AnimationStyleV2()
    {
    }

    // visible and hidden are the other spellings the style files use for enter and exit.
    public AnimationStyleV2(AnimationDirectionStyleV2? enter = null, AnimationDirectionStyleV2? exit = null,
        AnimationDirectionStyleV2? visible = null, AnimationDirectionStyleV2? hidden = null)
    {
        Enter = enter ?? visible ?? Enter;
        Exit = exit ?? hidden ?? Exit;
    }
}
