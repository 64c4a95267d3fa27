/*
 * Defines the stored style for the pregame pick-and-ban bottom row, along with the nested size,
 * team, ban and team-info types it is built from. The constructor fills in a complete default
 * layout in which the two teams differ only in their team color. UpdateFileVersion receives the
 * version a file was written at and brings it forward one step at a time. Anything older than 2.0
 * is reset to fresh defaults.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using Version = System.Version;

namespace MiviDex.Web.Config.Style.Pregame;

[StyleVariant(OutDir = "pregame",
	          TypeIdentifier = "BottomRow",
	          Category = "Base",
	          Format = StyleVariantFormat.Component,
	          Uri = "/bottom-row")]
[ConfigFileVersion("2.3")]
public class BottomRowPickBanStyle : IStyleVariant
{
	/// <summary>
	/// Matches the 2.3 in the attribute, so a newly built object passes none of the checks in
	/// UpdateFileVersion.
	/// </summary>
	public Version FileVersion { get; set; } = new Version(2, 3);
	
	public ColorStyle Background { get; set; } = new ColorStyle("#1f1f1f");
	public BottomRowSizeStyle Size { get; set; } = new BottomRowSizeStyle();
	public BottomRowTournamentData TournamentData { get; set; } = new BottomRowTournamentData();
	/// <summary>
	/// The neutral color comes from the snapshot's Unknown team value, just as the team colors
	/// below come from Blue and Red.
	/// </summary>
	public ColorStyle NeutralColor { get; set; } = new ColorStyle(NordeTecIPC.LeagueBroadcast.Snapshot.Team.Unknown);
	public BottomRowTeamStyle LeftTeam { get; set; } = new BottomRowTeamStyle();
	public BottomRowTeamStyle RightTeam { get; set; } = new BottomRowTeamStyle();
	
	/// <summary>
	/// Hero stats use a sample threshold of 5 games and a duration of 6 seconds, and both their
	/// display mode and value mode default to None.
	/// </summary>
	public int HeroStatsMinSampleGames { get; set; } = 5;
	public float HeroStatDurationSeconds { get; set; } = 6f;
	public HeroStatsDisplayMode HeroStats { get; set; } = HeroStatsDisplayMode.None;
	public HeroStatsValueDisplay HeroStatsValue { get; set; } = HeroStatsValueDisplay.None;

	/// <summary>
	/// Property initializers run first, so these assignments rebuild the same defaults and then
	/// replace the plain team styles with fully populated ones. Assigning a string to Background
	/// relies on ColorStyle converting implicitly from a string.
	/// </summary>
	public BottomRowPickBanStyle()
	{
		Background = "#1f1f1f";
		Size = new BottomRowSizeStyle();
		NeutralColor = new ColorStyle(NordeTecIPC.LeagueBroadcast.Snapshot.Team.Unknown);
		TournamentData = new BottomRowTournamentData();
		LeftTeam = new BottomRowTeamStyle
		{
			Color = new ColorStyle(NordeTecIPC.LeagueBroadcast.Snapshot.Team.Blue),
			BanStyle = new BanStyle
			{
				BackgroundColor = "#1f1f1f",
				IconColor = new ColorStyle(NordeTecIPC.LeagueBroadcast.Snapshot.Team.Blue)
			},
			TeamInfo = new TeamInfoStyle
			{
				BackgroundColor = "#1f1f1f",
				ScoreStyle = new ScoreStyle
				{
					BackgroundColor = "#6B7280",
					Layout = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "1.5vw", "1.5vw", ""),
					TextStyle = new TextStyle("Arial", "", "12px", "", "#FFFFFF", "", false)
				},
				Layout = new LayoutStyle("4px 0px 0px 0px", "", new BorderStyle("", "", "", ""), "", "", ""),
				TextStyle = new TextStyle("Arial", "700", "30px", "", "#FFFFFF", "", false)
			},
			PlayerSlotPickingStyle = new PlayerSlotPickingStyle
			{
				TextStyle = new TextStyle("Arial", "", "", "", "#FFFFFF", "", false),
				BackgroundColor = "#000000",
				HoverColor = "#C0C0C0"
			},
			PlayerSlotStyle = new PlayerSlotStyle
			{
				BackgroundColor = "#1f1f1f",
				TextStyle = new TextStyle("Arial", "400", "16px", "", "#FFFFFF", "", false),
				Layout = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "100%", "100%", "")
			}
		};
		// Mirrors LeftTeam, except that the team and ban icon colors come from Red and the score
		// text sets no font family.
		RightTeam = new BottomRowTeamStyle
		{
			Color = new ColorStyle(NordeTecIPC.LeagueBroadcast.Snapshot.Team.Red),
			BanStyle = new BanStyle
			{
				BackgroundColor = "#1f1f1f",
				IconColor = new ColorStyle(NordeTecIPC.LeagueBroadcast.Snapshot.Team.Red)
			},
			TeamInfo = new TeamInfoStyle
			{
				BackgroundColor = "#1f1f1f",
				ScoreStyle = new ScoreStyle
				{
					BackgroundColor = "#6B7280",
					Layout = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "1.5vw", "1.5vw", ""),
					TextStyle = new TextStyle("", "", "12px", "", "#FFFFFF", "", false)
				},
				Layout = new LayoutStyle("4px 0px 0px 0px", "", new BorderStyle("", "", "", ""), "", "", ""),
				TextStyle = new TextStyle("Arial", "700", "30px", "", "#FFFFFF", "", false)
			},
			PlayerSlotPickingStyle = new PlayerSlotPickingStyle
			{
				TextStyle = new TextStyle("Arial", "", "", "", "#FFFFFF", "", false),
				BackgroundColor = "#000000",
				HoverColor = "#C0C0C0"
			},
			PlayerSlotStyle = new PlayerSlotStyle
			{
				BackgroundColor = "#1f1f1f",
				TextStyle = new TextStyle("Arial", "400", "16px", "", "#FFFFFF", "", false),
				Layout = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "100%", "100%", "")
			}
		};
		HeroStats = HeroStatsDisplayMode.None;
		HeroStatsValue = HeroStatsValueDisplay.None;
	}

	/// <summary>
	/// Runs only the steps whose threshold is above the stored version. A file saved at 2.1 only
	/// has its video backgrounds turned off. A file saved at 1.5 enters all three blocks and ends
	/// up with the last block's defaults, because that block swaps in new team objects after the
	/// earlier edits.
	/// </summary>
	public void UpdateFileVersion(Version previous)
	{
		if (previous < new Version(2, 2))
		{
			LeftTeam.PlayerSlotStyle.UseVideoBackground = false;
			RightTeam.PlayerSlotStyle.UseVideoBackground = false;
		}

		if (previous < new Version(2, 1))
		{
			// Files from before 2.1 get the default name templates: the team tag for team info and
			// the player name for each player slot.
			LeftTeam.TeamInfo.NameTemplate = "{{teamTag}}";
			RightTeam.TeamInfo.NameTemplate = "{{teamTag}}";
			LeftTeam.PlayerSlotStyle.NameTemplate = "{{playerName}}";
			RightTeam.PlayerSlotStyle.NameTemplate = "{{playerName}}";
		}

		if (previous < new Version(2, 0))
		{
			// Copies every value from a fresh default instance except HeroStatsMinSampleGames,
			// which keeps its loaded value.
			var defaults = new BottomRowPickBanStyle();
			Background = defaults.Background;
			Size = defaults.Size;
			TournamentData = defaults.TournamentData;
			NeutralColor = defaults.NeutralColor;
			LeftTeam = defaults.LeftTeam;
			RightTeam = defaults.RightTeam;
			HeroStatDurationSeconds = defaults.HeroStatDurationSeconds;
			HeroStats = defaults.HeroStats;
			HeroStatsValue = defaults.HeroStatsValue;
		}
	}
}

/// <summary>
/// Style for one side of the bottom row. Its initializers hold plain defaults, which the parent
/// constructor replaces.
/// </summary>
public class BottomRowTeamStyle
{
	public ColorStyle Color { get; set; } = new ColorStyle("#FFFFFF");

	public BanStyle BanStyle { get; set; } = new BanStyle();
	public TeamInfoStyle TeamInfo { get; set; } = new TeamInfoStyle();
	public PlayerSlotPickingStyle PlayerSlotPickingStyle { get; set; } = new PlayerSlotPickingStyle();
	public PlayerSlotStyle PlayerSlotStyle { get; set; } = new PlayerSlotStyle();
}

/// <summary>
/// Heights are CSS lengths in viewport-height units, while PickActiveWidthMultiplier is a plain
/// factor with a default of 1.5.
/// </summary>
public class BottomRowSizeStyle
{
	public string BanHeight { get; set; } = "5vh";

	public string TimerHeight { get; set; } = "1vh";

	public string PickHeight { get; set; } = "25vh";

	public float PickActiveWidthMultiplier { get; set; } = 1.5f;
}

public class BanStyle
{
	public ColorStyle BackgroundColor { get; set; } = new ColorStyle("#1f1f1f");

	public ColorStyle IconColor { get; set; } = new ColorStyle("#FFFFFF");
}

public class TeamInfoStyle
{
	public string NameTemplate { get; set; } = "{{teamTag}}";

	public ColorStyle BackgroundColor { get; set; } = new ColorStyle("#1f1f1f");
	public ScoreStyle ScoreStyle { get; set; } = new ScoreStyle();
	public LayoutStyle Layout { get; set; } = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "", "", "");
	public TextStyle TextStyle { get; set; } = new TextStyle("", "", "", "", "", null, false);
}
