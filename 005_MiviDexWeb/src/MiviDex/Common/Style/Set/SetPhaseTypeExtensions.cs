namespace MiviDex.Common.Style.Set;

public static class SetPhaseTypeExtensions
{
    /// <summary>
    /// The phase's name ("PreGame", "InGame", "PostGame"), which matches the StyleVariant OutDir
    /// of its variants ignoring case.
    /// </summary>
    public static string ToFriendlyString(this SetPhaseType phase)
    {
        return phase switch
        {
            SetPhaseType.PreGame => "PreGame",
            SetPhaseType.InGame => "InGame",
            SetPhaseType.PostGame => "PostGame",
            _ => phase.ToString()
        };
    }
}
