/*
 * Holds the version 1.1 style settings for an in-game chat-vote overlay as one position plus six
 * element groups. Each group is built from shared LayoutStyle, ColorStyle and TextStyle values.
 * The parameterless constructor fills every group with defaults, and the other constructor takes
 * all groups as given. UpdateFileVersion upgrades settings saved under an older version by writing
 * back several of the same strings the defaults use. It reads VoteWrapper.Layout.Border, so those
 * objects must already exist when it runs.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.Twitch;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "TwitchChatVote", Category = "Twitch", Format = StyleVariantFormat.Json)]
[ConfigFileVersion("1.1")]
public class TwitchChatVote : IStyleVariant
{
    public GlobalPosition Position { get; set; }
    public VoteWrapper VoteWrapper { get; set; }
    public Headline Headline { get; set; }
    public TotalBadge TotalBadge { get; set; }
    public OptionTitel OptionTitel { get; set; }
    public OptionVotes OptionVotes { get; set; }
    public OptionBar OptionBar { get; set; }

    /// <summary>
    /// Starts at 1.1, the same value given in the ConfigFileVersion attribute.
    /// </summary>
    public Version FileVersion { get; set; } = new Version(1, 1);

    public TwitchChatVote(GlobalPosition position, VoteWrapper voteWrapper, Headline headline, TotalBadge totalBadge, OptionTitel optionTitel, OptionVotes optionVotes, OptionBar optionBar)
    {
        Position = position;
        VoteWrapper = voteWrapper;
        Headline = headline;
        TotalBadge = totalBadge;
        OptionTitel = optionTitel;
        OptionVotes = optionVotes;
        OptionBar = optionBar;
    }

    public void UpdateFileVersion(Version previous)
    {
        // System.Version compares component by component. A file stamped 1.0 satisfies the check
        // and is reset, while 1.1 or anything later is left untouched.
        if (previous < new Version(1, 1))
        {
            Position = new GlobalPosition(ContentAlign.BottomLeft, "0px", "7.4375rem");
            // Edits the existing Layout and Border objects in place instead of replacing them, so
            // any layout values not named here keep what the file held. A null VoteWrapper, Layout
            // or Border throws at this point.
            VoteWrapper.Layout.Height = "136px";
            VoteWrapper.Layout.Width = "306px";
            VoteWrapper.Layout.Border.Radius = "0px";
            VoteWrapper.Background = new ColorStyle("#000000");
        }
    }

    /// <summary>
    /// Default values used when no saved settings are supplied. Position, size, radius and
    /// background match what the upgrade path writes.
    /// </summary>
    public TwitchChatVote()
    {
        Position = new GlobalPosition(ContentAlign.BottomLeft, "0px", "7.4375rem");
        VoteWrapper = new VoteWrapper(new LayoutStyle("14px", "", new BorderStyle("", "", "", "0px"), "136px", "306px", ""), new ColorStyle("#000000"));
        Headline = new Headline(new TextStyle("Arial", "700", "14px", "left", "#FFFFFFB3"), "Vote in the chat!");
        // Text is the badge label, "Total:" by default. TimerText holds the text style for that
        // label.
        TotalBadge = new TotalBadge(new LayoutStyle("2px 8px", "", new BorderStyle("", "", "", "4px"), "", "", ""), new ColorStyle("#FFFFFF1A"), new TextStyle("Arial", "700", "0.75rem", "center", "#FFFFFF"), "Total:");
        OptionTitel = new OptionTitel(new LayoutStyle("0px 0px 0px 4px", "", new BorderStyle("", "", "", ""), "", "", ""), new TextStyle("Arial", "900", "11px", "left", "#FFFFFF"));
        OptionVotes = new OptionVotes(new LayoutStyle("0px 4px 0px 0px", "", new BorderStyle("", "", "", ""), "", "", ""), new TextStyle("Arial", "900", "11px", "right", "#FFFFFF"));
        // OptionBar is the only group here with two colors, Background and BackgroundBar.
        OptionBar = new OptionBar(new LayoutStyle("", "4px 0px 0px 0px", new BorderStyle("1px", "solid", "#FFFFFF0D", "4px"), "12px", "100%", ""), new ColorStyle("#FFFFFF1A"), new ColorStyle("#9146FF"));

    }
}

public class VoteWrapper
{
    public VoteWrapper(LayoutStyle Layout, ColorStyle Background)
    {
        this.Layout = Layout;
        this.Background = Background;
    }

    public LayoutStyle Layout { get; set; }
    public ColorStyle Background { get; set; }
}

public class Headline
{
    public Headline(TextStyle HeadlineText, string Text)
    {
        this.HeadlineText = HeadlineText;
        this.Text = Text;
    }

    public TextStyle HeadlineText { get; set; }
    public string Text { get; set; }
}

/// <summary>
/// Pairs a layout and a background with a text style (TimerText) and a plain label string.
/// </summary>
public class TotalBadge
{
    public TotalBadge(LayoutStyle Layout, ColorStyle Background, TextStyle TimerText, string Text)
    {
        this.Layout = Layout;
        this.Background = Background;
        this.TimerText = TimerText;
        this.Text = Text;
    }

    public LayoutStyle Layout { get; set; }
    public ColorStyle Background { get; set; }
    public TextStyle TimerText { get; set; }
    public string Text { get; set; }
}

public class OptionTitel
{
    public OptionTitel(LayoutStyle Layout, TextStyle Text)
    {
        this.Layout = Layout;
        this.Text = Text;
    }

    public LayoutStyle Layout { get; set; }
    public TextStyle Text { get; set; }
}

public class OptionVotes
{
    public OptionVotes(LayoutStyle Layout, TextStyle Text)
    {
        this.Layout = Layout;
        this.Text = Text;
    }

    public LayoutStyle Layout { get; set; }
    public TextStyle Text { get; set; }
}

/// <summary>
/// Holds one layout and two colors, Background and BackgroundBar. The constructor sets them in that
/// order.
/// </summary>
public class OptionBar
{
    public OptionBar(LayoutStyle Layout, ColorStyle Background, ColorStyle BackgroundBar)
    {
        this.Layout = Layout;
        this.Background = Background;
        this.BackgroundBar = BackgroundBar;
    }

    public LayoutStyle Layout { get; set; }
    public ColorStyle Background { get; set; }
    public ColorStyle BackgroundBar { get; set; }
}
