/*
 * Holds the version 1.1 style settings for an in-game poll overlay: a position, a wrapper, a
 * headline text style, a timer badge, and the title, vote count, bar and total-votes groups for
 * each choice. The parameterless constructor supplies every default, and the other constructor
 * takes all eight groups as given. UpdateFileVersion upgrades files older than 1.1 by resetting
 * position, wrapper size and background, and by setting both the wrapper and choice bar radius to
 * "0px".
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.Twitch;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "TwitchPoll", Category = "Twitch", Format = StyleVariantFormat.Json)]
[ConfigFileVersion("1.1")]
public class TwitchPoll : IStyleVariant
{
    public GlobalPosition Position { get; set; }
    public PollWrapper PollWrapper { get; set; }
    public TextStyle Headline { get; set; }
    public TimerBadgePoll TimerBadge { get; set; }
    public ChoiceTitel ChoiceTitel { get; set; }
    public ChoiceVotes ChoiceVotes { get; set; }
    public ChoiceBar ChoiceBar { get; set; }
    public TotalVotes TotalVotes { get; set; }

    /// <summary>
    /// Starts at 1.1, matching the ConfigFileVersion attribute on the class.
    /// </summary>
    public Version FileVersion { get; set; } = new Version(1, 1);

    public TwitchPoll(GlobalPosition position, PollWrapper pollWrapper, TextStyle headline, TimerBadgePoll timerBadge, ChoiceTitel choiceTitel, ChoiceVotes choiceVotes, ChoiceBar choiceBar, TotalVotes totalVotes)
    {
        Position = position;
        PollWrapper = pollWrapper;
        Headline = headline;
        TimerBadge = timerBadge;
        ChoiceTitel = choiceTitel;
        ChoiceVotes = choiceVotes;
        ChoiceBar = choiceBar;
        TotalVotes = totalVotes;
    }

    public void UpdateFileVersion(Version previous)
    {
        // Example: previous 1.0 is below 1.1, so every line in the block runs. Previous 1.1 skips
        // it.
        if (previous < new Version(1, 1))
        {
            Position = new GlobalPosition(ContentAlign.BottomLeft, "0px", "0px");
            PollWrapper.Layout.Height = "255px";
            PollWrapper.Layout.Width = "306px";
            PollWrapper.Layout.Border.Radius = "0px";
            // Unlike the chat-vote upgrade, this also edits the choice bar, so
            // ChoiceBar.Layout.Border must be non-null too or the upgrade throws.
            ChoiceBar.Layout.Border.Radius = "0px";
            PollWrapper.Background = new ColorStyle("#000000");
        }
    }

    public TwitchPoll()
    {
        Position = new GlobalPosition(ContentAlign.BottomLeft, "0px", "0px");
        // Defaults match the upgrade values: wrapper 255px and 306px, radius 0px, background
        // #000000.
        PollWrapper = new PollWrapper(new LayoutStyle("14px", "", new BorderStyle("", "", "", "0px"), "255px", "306px", ""), new ColorStyle("#000000"));
        // Headline is a bare TextStyle with no wrapper class and no text string of its own.
        Headline = new TextStyle("Arial", "700", "14px", "left", "#FFFFFF");
        TimerBadge = new TimerBadgePoll(new LayoutStyle("2px 8px", "", new BorderStyle("", "", "", "4px"), "", "", ""), new ColorStyle("#9146FF"), new TextStyle("Arial", "700", "0.75rem", "center", "#FFFFFF"));
        ChoiceTitel = new ChoiceTitel(new LayoutStyle("0px 0px 0px 4px", "", new BorderStyle("", "", "", ""), "", "", ""), new TextStyle("Arial", "900", "11px", "left", "#FFFFFF"));
        ChoiceVotes =  new ChoiceVotes(new LayoutStyle("0px 4px 0px 0px", "", new BorderStyle("", "", "", ""), "", "", ""), new TextStyle("Arial", "900", "11px", "right", "#FFFFFF"));
        // The bar border radius is "0px" here, while the chat-vote OptionBar default uses "4px".
        ChoiceBar = new ChoiceBar(new LayoutStyle("", "4px 0px 0px 0px", new BorderStyle("1px", "solid", "#FFFFFF0D", "0px"), "12px", "100%", ""), new ColorStyle("#FFFFFF1A"), new ColorStyle("#9146FF"));
        // The total-votes line is right-aligned at 9px with a 12px-top value in the second layout
        // string.
        TotalVotes = new TotalVotes(new LayoutStyle("", "12px 0px 0px 0px", new BorderStyle("", "", "", ""), "", "", ""), new TextStyle("Arial", "700", "9px", "right", "#FFFFFF99"));

    }
}

public class PollWrapper
{
    public PollWrapper(LayoutStyle Layout, ColorStyle Background)
    {
        this.Layout = Layout;
        this.Background = Background;
    }

    public LayoutStyle Layout { get; set; }
    public ColorStyle Background { get; set; }
}

/// <summary>
/// Badge style with layout, background and TimerText only; unlike TotalBadge it has no label
/// string.
/// </summary>
public class TimerBadgePoll
{
    public TimerBadgePoll(LayoutStyle Layout, ColorStyle Background, TextStyle TimerText)
    {
        this.Layout = Layout;
        this.Background = Background;
        this.TimerText = TimerText;
    }

    public LayoutStyle Layout { get; set; }
    public ColorStyle Background { get; set; }
    public TextStyle TimerText { get; set; }
}

/// <summary>
/// Same shape as ChoiceVotes: one layout and one text style, set directly from the constructor
/// arguments.
/// </summary>
public class ChoiceTitel
{
    public ChoiceTitel(LayoutStyle Layout, TextStyle Text)
    {

        this.Layout = Layout;
        this.Text = Text;
    }

    public LayoutStyle Layout { get; set; }
    public TextStyle Text { get; set; }
}

public class ChoiceVotes
{
    public ChoiceVotes(LayoutStyle Layout, TextStyle Text)
    {
        this.Layout = Layout;
        this.Text = Text;
    }

    public LayoutStyle Layout { get; set; }
    public TextStyle Text { get; set; }
}
