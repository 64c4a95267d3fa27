/*
 * Declares two layout-tree overlay styles, PostgameFearlessDraftV2 and FearlessTreeV2, together
 * with the reusable champion, lane and game-group sub-styles they nest. Each element gets a node
 * whose id is formed by appending a dotted suffix to its parent's id, so every piece in the tree
 * has its own path-like id. All defaults come from the factory methods here, which call
 * FearlessStyleDefaultsV2. That helper in turn wraps StyleElementDefaultsV2 with fixed border,
 * background and padding choices. Text fields such as TitleTemplate keep double-brace tokens as
 * literal strings.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using NordeTecIPC.LeagueBroadcast.Commands;
using System.Drawing;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes;

[StyleVariant(OutDir = "postgame", MinimumFeature = Feature.FearlessTree, Uri = "/fearlessbans", TypeIdentifier = nameof(PostgameFearlessDraftV2), Category = "Fullscreen Overlays", Format = StyleVariantFormat.TsxCss)]
[StyleEditorV2("Post-game Fearless Draft", "FearlessDraft")]
[ConfigFileVersion("2.0")]
public class PostgameFearlessDraftV2 : IStyleVariant
{
	/// <summary>
	/// The node metadata is written to JSON under the key "_node" rather than "Node".
	/// </summary>
	[JsonPropertyName("_node")]
	public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node(
		"postgameFearlessDraft", "Post-game Fearless Draft", "container");

	/// <summary>
	/// The positional arguments map to width 100vw, height 100vh, flex layout, column direction,
	/// gap 1.5rem, padding 3rem and background #07101A. The border is left at its transparent
	/// default.
	/// </summary>
	public ContainerStyleV2 Container { get; set; } = FearlessStyleDefaultsV2.Box("100vw", "100vh", "flex", "column", "1.5rem", "3rem", "#07101A");
	public ContainerElementStyleV2 Header { get; set; } = FearlessStyleDefaultsV2.Element(
		"postgameFearlessDraft.header", "Header", FearlessStyleDefaultsV2.Box("100%", "auto", "flex", "column", ".4rem"));
	public TextElementStyleV2 Title { get; set; } = FearlessStyleDefaultsV2.Text(
		"postgameFearlessDraft.title", "Title", "#FFFFFF", "900", "3rem", "center");
	public TextElementStyleV2 Subtitle { get; set; } = FearlessStyleDefaultsV2.Text(
		"postgameFearlessDraft.subtitle", "Subtitle", "#AEBCCD", "700", "1rem", "center");
	/// <summary>
	/// Uses a grid with no direction and no padding. Only the 1rem gap is set by name.
	/// </summary>
	public ContainerElementStyleV2 Lanes { get; set; } = FearlessStyleDefaultsV2.Element(
		"postgameFearlessDraft.lanes", "Lane Grid",
		FearlessStyleDefaultsV2.Box("100%", "100%", "grid", gap: "1rem"));
	/// <summary>
	/// A single lane style object describes every lane card, its ban rows and its banned-champion
	/// cells.
	/// </summary>
	public FearlessLaneStyleV2 Lane { get; set; } = FearlessLaneStyleV2.Create("postgameFearlessDraft.lane", "Lane");
	public TextElementStyleV2 Status { get; set; } = FearlessStyleDefaultsV2.Text(
		"postgameFearlessDraft.status", "Loading and Empty State", "#AEBCCD", "700", "1.25rem", "center");

	public string TitleTemplate { get; set; } = "FEARLESS DRAFT";
	/// <summary>
	/// The title, subtitle and match-name tokens are stored unresolved in this string.
	/// </summary>
	public string SubtitleTemplate { get; set; } = "{{matchName}} • {{leftTeamName}} vs {{rightTeamName}}";
	public int GamesPerRow { get; set; } = 2;
	public int VisibleGames { get; set; } = 0;
	public string? CustomCss { get; set; }
	public System.Version FileVersion { get; set; } = new(2, 0);

	/// <summary>
	/// The body is empty, so loading any earlier version keeps its values exactly as read.
	/// </summary>
	public void UpdateFileVersion(System.Version previous)
	{
	}
}

/// <summary>
/// Uses the same Uri, "/fearless-tree", and the same OutDir as FearlessTree. The editor attribute's
/// second argument is nameof(FearlessTree), which is the string "FearlessTree".
/// </summary>
[StyleVariant(OutDir = "postgame", MinimumFeature = Feature.FearlessTree, Uri = "/fearless-tree", TypeIdentifier = nameof(FearlessTreeV2), Category = "Fullscreen Overlays", Format = StyleVariantFormat.TsxCss)]
[StyleEditorV2("Fearless Tree", nameof(FearlessTree))]
[ConfigFileVersion("2.0")]
public class FearlessTreeV2 : IStyleVariant
{
	[JsonPropertyName("_node")]
	public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node(
		"fearlessTree", "Fearless Tree", "container");

	public ContainerStyleV2 Container { get; set; } = FearlessStyleDefaultsV2.Box("100vw", "100vh", "flex", "column", "2rem", "3rem", "#07101A");
	public ContainerElementStyleV2 Header { get; set; } = FearlessStyleDefaultsV2.Element(
		"fearlessTree.header", "Header", FearlessStyleDefaultsV2.Box("100%", "auto", "flex", "column", ".4rem"));
	public TextElementStyleV2 Title { get; set; } = FearlessStyleDefaultsV2.Text(
		"fearlessTree.title", "Title", "#FFFFFF", "900", "3.25rem", "center");
	public TextElementStyleV2 Subtitle { get; set; } = FearlessStyleDefaultsV2.Text(
		"fearlessTree.subtitle", "Subtitle", "#AEBCCD", "700", "1rem", "center");
	public ContainerElementStyleV2 Tree { get; set; } = FearlessStyleDefaultsV2.Element(
		"fearlessTree.games", "Game Tree", FearlessStyleDefaultsV2.Box("100%", "100%", "flex", gap: "1rem"));
	/// <summary>
	/// The id "fearlessTree.game" is the prefix for every id in the group, for example
	/// "fearlessTree.game.currentChampion.banMark".
	/// </summary>
	public FearlessGameGroupStyleV2 Game { get; set; } = FearlessGameGroupStyleV2.Create("fearlessTree.game");
	/// <summary>
	/// Defaults to a block 2.5rem wide and 2px high whose background supplies the line color.
	/// </summary>
	public ContainerElementStyleV2 Connector { get; set; } = FearlessStyleDefaultsV2.Element(
		"fearlessTree.connector", "Game Connector", FearlessStyleDefaultsV2.Box("2.5rem", "2px", "block", background: "#F6C85F"));
	public TextElementStyleV2 Status { get; set; } = FearlessStyleDefaultsV2.Text(
		"fearlessTree.status", "Loading and Empty State", "#AEBCCD", "700", "1.25rem", "center");

	public string TitleTemplate { get; set; } = "{{leftTeamName}} vs {{rightTeamName}}";
	public string SubtitleTemplate { get; set; } = "FEARLESS BAN HISTORY";
	public string GameLabelTemplate { get; set; } = "GAME {{gameNumber}}";
	public int VisibleGames { get; set; } = 0;
	public string? CustomCss { get; set; }
	public System.Version FileVersion { get; set; } = new(2, 0);

	/// <summary>
	/// The body is empty, so no migration or reset happens for any previous version.
	/// </summary>
	public void UpdateFileVersion(System.Version previous)
	{
	}
}

/// <summary>
/// Groups the pieces that draw one champion cell: an outer box, an image, and a ban-mark bar.
/// </summary>
public class FearlessChampionStyleV2(StyleNodeMeta node, ContainerElementStyleV2 container,
	ImageElementStyleV2 image, ContainerElementStyleV2 banMark)
{
	[JsonPropertyName("_node")]
	public StyleNodeMeta Node { get; set; } = node;
	public ContainerElementStyleV2 Container { get; set; } = container;
	public ImageElementStyleV2 Image { get; set; } = image;
	public ContainerElementStyleV2 BanMark { get; set; } = banMark;

	/// <summary>
	/// The size argument sets both width and height, so the cell is square. For example,
	/// Create("x", "Current Ban", "3rem") yields ids "x", "x.container", "x.image", "x.image.asset"
	/// and "x.banMark", with a 3rem by 3rem box. The ban-mark label stays "Ban Mark" whatever label
	/// is passed.
	/// </summary>
	public static FearlessChampionStyleV2 Create(string id, string label, string size) => new(
		StyleElementDefaultsV2.Node(id, label, "container"),
		FearlessStyleDefaultsV2.Element(id + ".container", label + " Container",
			FearlessStyleDefaultsV2.Box(size, size, "block", background: "#182433", border: "#FFFFFF24")),
		StyleElementDefaultsV2.ImageElement(StyleElementDefaultsV2.Node(id + ".image", label + " Image", "container"),
			StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node(id + ".image.asset", label + " Image Asset", "image"),
				new("100%", height: "100%"))),
		FearlessStyleDefaultsV2.Element(id + ".banMark", "Ban Mark",
			FearlessStyleDefaultsV2.Box("100%", "2px", "block", background: "#F6C85F")));
}

public class FearlessLaneStyleV2(StyleNodeMeta node, ContainerElementStyleV2 container,
	ImageElementStyleV2 icon, TextElementStyleV2 heading,
	ContainerElementStyleV2 rows, ContainerElementStyleV2 row,
	FearlessChampionStyleV2 champion)
{
	[JsonPropertyName("_node")]
	public StyleNodeMeta Node { get; set; } = node;
	public ContainerElementStyleV2 Container { get; set; } = container;
	public ImageElementStyleV2 Icon { get; set; } = icon;
	public TextElementStyleV2 Heading { get; set; } = heading;
	public ContainerElementStyleV2 Rows { get; set; } = rows;
	public ContainerElementStyleV2 Row { get; set; } = row;
	public FearlessChampionStyleV2 Champion { get; set; } = champion;

	/// <summary>
	/// Produces a full-size column card with a 2.5rem lane icon scaled with contain, a centered
	/// heading, and a column of grid rows. Its champion cells use the square 3.25rem champion
	/// default.
	/// </summary>
	public static FearlessLaneStyleV2 Create(string id, string label) => new(
		StyleElementDefaultsV2.Node(id, label, "container"),
		FearlessStyleDefaultsV2.Element(id + ".container", "Lane Card",
			FearlessStyleDefaultsV2.Box("100%", "100%", "flex", "column", ".75rem", "1rem",
				background: "#0D1A28", border: "#FFFFFF18")),
		StyleElementDefaultsV2.ImageElement(StyleElementDefaultsV2.Node(id + ".icon", "Lane Icon", "container"),
			StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node(id + ".icon.asset", "Lane Icon Asset", "image"),
				new("2.5rem", height: "2.5rem"), fit: "contain")),
		FearlessStyleDefaultsV2.Text(id + ".heading", "Lane Heading", "#FFFFFF", "800", ".8rem", "center"),
		FearlessStyleDefaultsV2.Element(id + ".rows", "Ban Rows",
			FearlessStyleDefaultsV2.Box("100%", "auto", "flex", "column", ".3rem")),
		FearlessStyleDefaultsV2.Element(id + ".row", "Ban Row",
			FearlessStyleDefaultsV2.Box("100%", "auto", "grid", gap: ".3rem")),
		FearlessChampionStyleV2.Create(id + ".champion", "Banned Champion", "3.25rem"));
}

public class FearlessGameGroupStyleV2(StyleNodeMeta node, ContainerElementStyleV2 container,
	TextElementStyleV2 heading, ContainerElementStyleV2 teams,
	ContainerElementStyleV2 team, TextElementStyleV2 teamHeading,
	ContainerElementStyleV2 previous, ContainerElementStyleV2 current,
	FearlessChampionStyleV2 previousChampion, FearlessChampionStyleV2 currentChampion)
{
	[JsonPropertyName("_node")]
	public StyleNodeMeta Node { get; set; } = node;
	public ContainerElementStyleV2 Container { get; set; } = container;
	public TextElementStyleV2 Heading { get; set; } = heading;
	public ContainerElementStyleV2 Teams { get; set; } = teams;
	public ContainerElementStyleV2 Team { get; set; } = team;
	public TextElementStyleV2 TeamHeading { get; set; } = teamHeading;
	public ContainerElementStyleV2 Previous { get; set; } = previous;
	public ContainerElementStyleV2 Current { get; set; } = current;
	public FearlessChampionStyleV2 PreviousChampion { get; set; } = previousChampion;
	public FearlessChampionStyleV2 CurrentChampion { get; set; } = currentChampion;

	/// <summary>
	/// The previous-game and current-game ban rows get separate champion styles, 2rem and 3rem
	/// squares, so earlier bans render smaller than the current game's. Their gaps also differ:
	/// .2rem for previous and .25rem for current.
	/// </summary>
	public static FearlessGameGroupStyleV2 Create(string id) => new(
		StyleElementDefaultsV2.Node(id, "Game Group", "container"),
		FearlessStyleDefaultsV2.Element(id + ".container", "Game Card",
			FearlessStyleDefaultsV2.Box("100%", "auto", "flex", "column", ".8rem", "1rem",
				background: "#0D1A28", border: "#F6C85F66")),
		FearlessStyleDefaultsV2.Text(id + ".heading", "Game Heading", "#FFFFFF", "900", ".9rem", "center"),
		FearlessStyleDefaultsV2.Element(id + ".teams", "Team Groups",
			FearlessStyleDefaultsV2.Box("100%", "auto", "flex", "column", ".8rem")),
		FearlessStyleDefaultsV2.Element(id + ".team", "Team Group",
			FearlessStyleDefaultsV2.Box("100%", "auto", "flex", "column", ".3rem")),
		FearlessStyleDefaultsV2.Text(id + ".teamHeading", "Team Heading", "#AEBCCD", "700", ".7rem", "left"),
		FearlessStyleDefaultsV2.Element(id + ".previous", "Previous Game Bans",
			FearlessStyleDefaultsV2.Box("100%", "auto", "flex", gap: ".2rem")),
		FearlessStyleDefaultsV2.Element(id + ".current", "Current Game Bans",
			FearlessStyleDefaultsV2.Box("100%", "auto", "flex", gap: ".25rem")),
		FearlessChampionStyleV2.Create(id + ".previousChampion", "Previous Ban", "2rem"),
		FearlessChampionStyleV2.Create(id + ".currentChampion", "Current Ban", "3rem"));
}

/// <summary>
/// Shared shortcuts that fill in the same border, background and node-kind choices for every V2
/// fearless element.
/// </summary>
internal static class FearlessStyleDefaultsV2
{
	/// <summary>
	/// Every box gets a 1px solid border with .35rem rounding, and only its color varies,
	/// transparent by default. Padding defaults to an empty string, and direction and gap stay null
	/// unless given, for example in the grid and connector boxes.
	/// </summary>
	internal static ContainerStyleV2 Box(string width, string height, string layout,
		string? direction = null, string? gap = null, string padding = "",
		string background = "transparent", string border = "transparent")
	{
		return StyleElementDefaultsV2.Container(
			new LayoutStyleV2(layout, direction, gap: gap, padding: padding),
			new SizingStyleV2(width, height: height),
			background: new ColorStyleV2(background),
			border: new BorderStyleV2(new ColorStyleV2(border), "1px", "solid", ".35rem"));
	}

	/// <summary>
	/// Wraps a container in an element whose node kind is always "container".
	/// </summary>
	internal static ContainerElementStyleV2 Element(string id, string label, ContainerStyleV2 container)
	{
		return StyleElementDefaultsV2.ContainerElement(
			StyleElementDefaultsV2.Node(id, label, "container"), container);
	}

	/// <summary>
	/// Builds two nodes: an outer "container" node with the given id, and an inner "text" node
	/// whose id and label get ".text" and " Text" appended. For example, id "fearlessTree.title"
	/// also yields "fearlessTree.title.text". Alignment defaults to left.
	/// </summary>
	internal static TextElementStyleV2 Text(string id, string label, string color,
		string weight, string size, string align = "left")
	{
		return StyleElementDefaultsV2.TextElement(
			StyleElementDefaultsV2.Node(id, label, "container"),
			StyleElementDefaultsV2.Text(
				StyleElementDefaultsV2.Node(id + ".text", label + " Text", "text"),
				new ColorStyleV2(color), fontWeight: weight, fontSize: size, textAlign: align));
	}
}
