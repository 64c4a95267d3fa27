/*
 * Defines the fixed-layout Fearless Tree overlay style and its nested header, game-node, connector
 * and ban-row parts, each holding CSS-like value strings and color styles. The parameterless
 * FearlessTree constructor builds every default value in one place. UpdateFileVersion reuses that
 * constructor: when the stored version differs, it throws away all loaded values and puts the
 * defaults back. The second constructor takes ready-made parts and assigns them without copying,
 * so the parts stay shared with the caller.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes;

[StyleVariant(
	OutDir = "postgame",
	MinimumFeature = NordeTecIPC.LeagueBroadcast.Commands.Feature.FearlessTree,
	Uri = "/fearless-tree",
	TypeIdentifier = nameof(FearlessTree),
	Category = "Fullscreen Overlays",
	Format = StyleVariantFormat.TsxCss)]
[ConfigFileVersion("1.0")]
public class FearlessTree : IStyleVariant
{
	/// <summary>
	/// Layout style
	/// </summary>
	public LayoutStyle Layout { get; set; }

	/// <summary>
	/// Color style
	/// </summary>
	public ColorStyle Background { get; set; }

	/// <summary>
	/// Header style
	/// </summary>
	public FearlessTreeHeaderStyle Header { get; set; }

	/// <summary>
	/// Game node style
	/// </summary>
	public FearlessTreeGameNodeStyle GameNode { get; set; }

	/// <summary>
	/// Connector style
	/// </summary>
	public FearlessTreeConnectorStyle Connector { get; set; }

	/// <summary>
	/// Ban row style
	/// </summary>
	public FearlessTreeBanRowStyle BanRow { get; set; }

	/// <summary>
	/// Version semantics
	/// </summary>
	public void UpdateFileVersion(Version previous)
	{
		// Version equality compares Major, Minor, Build and Revision, so only an exact 1.0 keeps
		// the loaded values. For example, 1.0.0 has Build 0 while new Version(1, 0) has Build -1,
		// so 1.0.0 still counts as different and triggers a reset. A null previous also differs
		// from the non-null FileVersion, which likewise triggers a reset.
		if (previous != FileVersion)
		{
			// Builds a throwaway default instance so that this reset and the parameterless
			// constructor always produce the same values.
			var defaults = new FearlessTree();

			Layout = defaults.Layout;
			Background = defaults.Background;
			Header = defaults.Header;
			GameNode = defaults.GameNode;
			Connector = defaults.Connector;
			BanRow = defaults.BanRow;
			// Sets the version last, so a later call with 1.0 leaves the freshly reset values
			// alone.
			FileVersion = defaults.FileVersion;
		}
	}

	/// <summary>
	/// File version
	/// </summary>
	public Version FileVersion { get; set; } = new Version(1, 0);

	/// <summary>
	/// Holds the single source of default values, both for new instances and for the reset in
	/// UpdateFileVersion.
	/// </summary>
	public FearlessTree()
	{
		#region Default Style Values

		// Sets a 35-degree linear gradient with two fully opaque stops, at positions 0 and 100.
		Background = new(new ColorGradientData(35f, GradientType.Linear, [
			new(Color.FromArgb(255, 0, 0, 0), 0f),
			new(Color.FromArgb(255, 96, 81, 255), 100f)
		]));

		Layout = new("10vh 3vw",
			"0px",
			new("0px", "solid", "transparent", "0px"),
			"100vh", "100%", "");

		// The double-brace tokens are stored as literal text. Nothing in this class substitutes
		// them.
		Header = new FearlessTreeHeaderStyle(
			titleText: "{{leftTeamName}} vs {{rightTeamName}}",
			title: new("Arial", "900", "6vh", "center", "#ededf0ff", null),
			subtitleText: "fearless bans",
			subtitle: new("Arial", "700", "3vh", "center", "#f4f4f4ff", null),
			layout: new("5vh 0vw 0vh 0vw",
				"0px",
				new("0px", "solid", "transparent", "0px"),
				"auto", "100%", "center"));

		// The radial gradient runs from a semi-transparent stop at 0 to a fully transparent stop
		// at 80.
		GameNode = new FearlessTreeGameNodeStyle(
			background: new(new ColorGradientData(90f, GradientType.Radial, [
				new(Color.FromArgb(77, 255, 255, 255), 0f),
				new(Color.FromArgb(0, 0, 0, 255), 80f)
			])),
			labelText: "GAME {{gameNumber}}", labelStyle: new("Arial", "700", "2vh", "center", "#ededf0ff", null),
			layout: new("1vh 1.5vh 3.5vh 1.5vh",
				"0px",
				new("5px", "solid", "#f1ff51ff", "15px"),
				"auto", "auto", "center"),
			currentIconSize: "5vh", previousIconSize: "4vh",
			banMarkColor: new("#FF6B00"),
			banMarkSize: "1.8vh",
			teamRowGap: "0.6vh",
			iconGap: "0.3vh");

		// Passes values that replace the connector's own property defaults: 1px instead of 2px,
		// and a different line color.
		Connector = new FearlessTreeConnectorStyle(
			lineColor: new("#f1ff51ff"),
			lineWidth: "1px",
			offsetLeft: 0,
			offsetRight: 0);

		BanRow = new FearlessTreeBanRowStyle(
			background: new("#00000000"),
			layout: new("10vh 2vh 0vh 2vh",
				"0px",
				new("px", "solid", "transparent", "15px"),
				"auto", "100%", "center"));

		#endregion
	}

	/// <summary>
	/// Does not set FileVersion, so an instance built this way keeps the initializer value 1.0.
	/// </summary>
	public FearlessTree(LayoutStyle layout, ColorStyle background,
		FearlessTreeHeaderStyle header,
		FearlessTreeGameNodeStyle gameNode,
		FearlessTreeConnectorStyle connector,
		FearlessTreeBanRowStyle banRow)
	{
		Layout = layout;
		Background = background;

		Header = header;
		GameNode = gameNode;
		Connector = connector;
		BanRow = banRow;
	}
}

/// <summary>
/// Each primary-constructor parameter is copied once into a settable property. The class has no
/// parameterless constructor.
/// </summary>
public class FearlessTreeHeaderStyle(
	string titleText, TextStyle title,
	string subtitleText, TextStyle subtitle,
	LayoutStyle layout)
{
	public string TitleText { get; set; } = titleText;

	public TextStyle Title { get; set; } = title;

	public string SubtitleText { get; set; } = subtitleText;
	public TextStyle Subtitle { get; set; } = subtitle;

	public LayoutStyle Layout { get; set; } = layout;
}

/// <summary>
/// Game node style
/// </summary>
/// <param name="labelText">May contain <c>{{gameNumber}}</c>.</param>
/// <param name="currentIconSize">Icon size value, e.g. <c>5vh</c> (current game).</param>
/// <param name="previousIconSize">Icon size value, e.g. <c>4vh</c> (previous games).</param>
/// <param name="banMarkSize">Ban mark size value, e.g. <c>2vh</c>.</param>
public class FearlessTreeGameNodeStyle(
	ColorStyle background,
	string labelText, TextStyle labelStyle,
	LayoutStyle layout,
	string currentIconSize, string previousIconSize,
	ColorStyle banMarkColor, string banMarkSize,
	string teamRowGap, string iconGap)
{
	public ColorStyle Background { get; set; } = background;

	public string LabelText { get; set; } = labelText;
	public TextStyle LabelStyle { get; set; } = labelStyle;

	public LayoutStyle Layout { get; set; } = layout;

	public string CurrentIconSize { get; set; } = currentIconSize;
	public string PreviousIconSize { get; set; } = previousIconSize;

	public ColorStyle BanMarkColor { get; set; } = banMarkColor;
	public string BanMarkSize { get; set; } = banMarkSize;

	public string TeamRowGap { get; set; } = teamRowGap;

	public string IconGap { get; set; } = iconGap;
}

public class FearlessTreeConnectorStyle()
{
	/// <summary>
	/// Color of the bracket lines
	/// </summary>
	public ColorStyle LineColor { get; set; } = new("#B0A8A0");

	/// <summary>
	/// Bracket line width
	/// </summary>
	public string LineWidth { get; set; } = "2px";

	/// <summary>
	/// Declared uint, so negative offsets cannot be stored.
	/// </summary>
	public uint OffsetLeft { get; set; } = 0;

	public uint OffsetRight { get; set; } = 0;

	/// <summary>
	/// Chaining to this() runs the property initializers first, and the assignments below then
	/// overwrite all four values.
	/// </summary>
	public FearlessTreeConnectorStyle(ColorStyle lineColor,
		string lineWidth,
		uint offsetLeft,
		uint offsetRight)
		: this()
	{
		LineColor = lineColor;
		LineWidth = lineWidth;
		OffsetLeft = offsetLeft;
		OffsetRight = offsetRight;
	}
}

public class FearlessTreeBanRowStyle(
	ColorStyle background,
	LayoutStyle layout)
{
	/// <summary>
	/// Background color
	/// </summary>
	public ColorStyle Background { get; set; } = background;

	/// <summary>
	/// Layout style
	/// </summary>
	public LayoutStyle Layout { get; set; } = layout;
}
