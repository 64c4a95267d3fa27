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

    public AnimationStyleV2(AnimationDirectionStyleV2 enter, AnimationDirectionStyleV2 exit)
    {
        Enter = enter;
        Exit = exit;
    }
}
