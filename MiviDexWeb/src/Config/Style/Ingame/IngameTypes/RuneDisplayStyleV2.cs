/*
 * Builds the default style tree for a two-team rune display panel and exposes it as a JSON style
 * variant. The root grid holds the blue team, a 2px divider and the red team. Each team nests a
 * name text and a roster, and the roster's one player card holds a champion portrait, a player
 * name, a keystone icon and three perk rows. Every part gets a node meta whose id adds a dotted
 * segment to its parent's id, for example runeDisplay.blue.roster.player.keystone, plus an order
 * that ranks it among its siblings. All defaults come from static factories called by the property
 * initializers, so a new instance is fully populated with no further call.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes {
	[StyleVariant(OutDir = "ingame", TypeIdentifier = "RuneDisplayV2", Category = "Graphs", Format = StyleVariantFormat.Json)]
	[StyleEditorV2("Rune Display", ["Runedisplay"], ReleaseReady = true)]
	[ConfigFileVersion("1.0")]
	public class RuneDisplayStyleV2 : IStyleVariant {
		/// <summary>
		/// Leaves the object unchanged for any previous version; 1.0 is the only version declared
		/// by the attribute and by FileVersion.
		/// </summary>
		public void UpdateFileVersion(Version previous) { }

		/// <summary>
		/// Serialized under the key "_node" rather than "Node"; the root meta has id runeDisplay
		/// and order 0.
		/// </summary>
		[System.Text.Json.Serialization.JsonPropertyName("_node")]
		public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node(
			"runeDisplay",
			"Rune Display",
			"container",
			0);

		/// <summary>
		/// The root grid's middle 2px track holds Divider, and BlueTeam and RedTeam take the equal
		/// 1fr tracks on either side.
		/// </summary>
		public ContainerStyleV2 Container { get; set; } = CreateRootContainer();

		/// <summary>
		/// Order 0 puts it before the divider (1) and the red team (2); the accent is a CSS
		/// variable, so the colour follows whatever the page defines for --lb-side-blue.
		/// </summary>
		public RuneDisplayTeamStyleV2 BlueTeam { get; set; } = CreateTeam("blue", "Blue Team", "var(--lb-side-blue)", 0);

		public ContainerElementStyleV2 Divider { get; set; } = CreateDivider();

		/// <summary>
		/// Made by the same factory as BlueTeam, but because its id is not "blue", its name text is
		/// right-aligned.
		/// </summary>
		public RuneDisplayTeamStyleV2 RedTeam { get; set; } = CreateTeam("red", "Red Team", "var(--lb-side-red)", 2);

		public Version FileVersion { get; set; } = new(1, 0);

		/// <summary>
		/// Panel is 1312px by 272px, pinned to the top and centred horizontally from left 50% with
		/// a -50% X transform.
		/// </summary>
		private static ContainerStyleV2 CreateRootContainer() {
			// Each team column gets half of the width left after the two 1rem gaps and the 2px
			// divider track.
			return StyleElementDefaultsV2.Container(
				layout: new LayoutStyleV2(
					display: "grid",
					gridTemplateColumns: "1fr 2px 1fr",
					gap: "1rem",
					justifyContent: "center",
					alignItems: "stretch",
					padding: "12px"
				),
				sizing: new SizingStyleV2(
					width: "1312px",
					height: "272px"
				),
				positionTransform: new PositionTransformStyleV2(
					position: "absolute",
					left: "50%",
					top: "0px",
					translateX: "-50%"
				),
				background: new ColorStyleV2("#07101AF2"),
				border: new BorderStyleV2(
					color: new ColorStyleV2("#FFFFFF26"),
					width: "1px",
					style: "solid",
					radius: "0px"
				),
				shadow: new ShadowStyleV2(
					enabled: true,
					color: new ColorStyleV2("#00000080"),
					offsetX: "0px",
					offsetY: "12px",
					blur: "32px",
					spread: "0px"
				)
			);
		}

		/// <summary>
		/// Builds one team under the node id runeDisplay.{id}, e.g. runeDisplay.red: a column flex
		/// container with the name text at order 0 and the roster at order 1; order places the
		/// whole team among the root's children.
		/// </summary>
		private static RuneDisplayTeamStyleV2 CreateTeam(string id, string label, string accent, int order) {
			var prefix = $"runeDisplay.{id}";
			var container = StyleElementDefaultsV2.Container(
				layout: new LayoutStyleV2(
					display: "flex",
					flexDirection: "column",
					gap: "8px",
					justifyContent: "flex-start",
					alignItems: "flex-start"
				),
				sizing: new SizingStyleV2(width: "100%", height: "100%")
			);

			// Only the exact id "blue" gets left alignment and any other id aligns right, so each
			// team name sits toward the outer edge of its half.
			var name = StyleElementDefaultsV2.Text(
				node: StyleElementDefaultsV2.Node($"{prefix}.name", $"{label} Name", "text", 0),
				color: new ColorStyleV2(accent),
				fontFamily: "var(--lb-global-font)",
				fontWeight: "800",
				fontSize: "14px",
				textAlign: id == "blue" ? "left" : "right",
				lineHeight: "1"
			);

			var rosterPrefix = $"{prefix}.roster";
			// Gives five equal columns; minmax(0, 1fr) lets a column shrink below its content's
			// minimum width, and the height leaves 1.75rem of the team column for the name above
			// it.
			var rosterContainer = StyleElementDefaultsV2.Container(
				layout: new LayoutStyleV2(
					display: "grid",
					gridTemplateColumns: "repeat(5, minmax(0, 1fr))",
					gap: "0.4rem"
				),
				sizing: new SizingStyleV2(width: "100%", height: "calc(100% - 1.75rem)")
			);

			// The roster holds a single player style rather than one per grid column.
			var roster = new RuneDisplayRosterStyleV2(
				StyleElementDefaultsV2.Node(rosterPrefix, $"{label} Players", "container", 1),
				rosterContainer,
				CreatePlayer(rosterPrefix, label, accent)
			);
			return new RuneDisplayTeamStyleV2(
				StyleElementDefaultsV2.Node(prefix, label, "container", order),
				container,
				name,
				roster
			);
		}

		/// <summary>
		/// Builds the player card under {prefix}.player with child orders champion 0, name 1,
		/// keystone 2, primary 3, secondary 4 and shards 5 inside a centred column flex container.
		/// </summary>
		private static RuneDisplayPlayerStyleV2 CreatePlayer(string prefix, string teamLabel, string accent) {
			var playerPrefix = $"{prefix}.player";
			var container = StyleElementDefaultsV2.Container(
				layout: new LayoutStyleV2(
					display: "flex",
					flexDirection: "column",
					gap: "0.3rem",
					alignItems: "center",
					padding: "0.4rem"
				),
				sizing: new SizingStyleV2(width: "100%", height: "100%"),
				background: new ColorStyleV2("#0D1A28"),
				border: new BorderStyleV2(
					color: new ColorStyleV2("#FFFFFF1F"),
					width: "1px",
					style: "solid",
					radius: "0px"
				)
			);

			// The 3.5rem portrait is centred in a 3.75rem frame whose 50% radius and 2px accent
			// border form a ring; objectFit cover crops the image rather than letterboxing it.
			var champion = StyleElementDefaultsV2.ImageElement(
				StyleElementDefaultsV2.Node($"{playerPrefix}.champion", $"{teamLabel} Champion", "container", 0),
				StyleElementDefaultsV2.Image(
					StyleElementDefaultsV2.Node($"{playerPrefix}.champion.image", "Champion Portrait", "image", 0),
					sizing: new SizingStyleV2(width: "3.5rem", height: "3.5rem"),
					objectFit: "cover",
					objectPosition: "center"
				),
				StyleElementDefaultsV2.Container(
					layout: new LayoutStyleV2(
						display: "flex",
						justifyContent: "center",
						alignItems: "center"
					),
					sizing: new SizingStyleV2(width: "3.75rem", height: "3.75rem"),
					border: new BorderStyleV2(
						color: new ColorStyleV2(accent),
						width: "2px",
						style: "solid",
						radius: "50%"
					)
				)
			);

			// The colour is passed as null, unlike the team name, which takes the accent.
			var name = StyleElementDefaultsV2.Text(
				node: StyleElementDefaultsV2.Node($"{playerPrefix}.name", "Player Name", "text", 1),
				color: null,
				fontFamily: "var(--lb-global-font)",
				fontWeight: "700",
				fontSize: "0.65rem",
				textAlign: "center",
				lineHeight: "1"
			);

			// Icon sizes shrink down the card, from 2rem for the keystone through 1.45rem and
			// 1.35rem to 1rem for the shards; the column counts 3, 2 and 3 set the tracks in each
			// row.
			var keystone = CreatePerkImageElement(playerPrefix, "keystone", "Keystone", 2, "2rem");
			var primary = CreatePerkRow(playerPrefix, "primary", "Primary Rune Path", 3, 3, "1.45rem");
			var secondary = CreatePerkRow(playerPrefix, "secondary", "Secondary Rune Path", 4, 2, "1.35rem");
			var statShards = CreatePerkRow(playerPrefix, "shards", "Stat Shards", 5, 3, "1rem");

			return new RuneDisplayPlayerStyleV2(
				StyleElementDefaultsV2.Node(playerPrefix, $"{teamLabel} Player Card", "container", 0),
				container,
				champion,
				name,
				keystone,
				primary,
				secondary,
				statShards
			);
		}

		/// <summary>
		/// Wraps one icon in a full-width frame as tall as size, with objectFit contain so the
		/// whole icon stays visible; for the keystone this gives the nodes {prefix}.keystone and
		/// {prefix}.keystone.image.
		/// </summary>
		private static ImageElementStyleV2 CreatePerkImageElement(
				string prefix,
				string id,
				string label,
				int order,
				string size) {
			return StyleElementDefaultsV2.ImageElement(
				StyleElementDefaultsV2.Node($"{prefix}.{id}", label, "container", order),
				StyleElementDefaultsV2.Image(
					StyleElementDefaultsV2.Node($"{prefix}.{id}.image", $"{label} Icon", "image", 0),
					sizing: new SizingStyleV2(width: size, height: size),
					objectFit: "contain",
					objectPosition: "center"
				),
				StyleElementDefaultsV2.Container(
					layout: new LayoutStyleV2(
						display: "flex",
						justifyContent: "center",
						alignItems: "center"
					),
					sizing: new SizingStyleV2(width: "100%", height: size)
				)
			);
		}

		/// <summary>
		/// Builds a grid row of fixed icon tracks, e.g. columns 3 and size "1.45rem" give
		/// "repeat(3, 1.45rem)"; the row's height equals size, one icon tall.
		/// </summary>
		private static RuneDisplayPerkRowStyleV2 CreatePerkRow(
				string prefix,
				string id,
				string label,
				int order,
				int columns,
				string size) {
			var rowPrefix = $"{prefix}.{id}";
			var container = StyleElementDefaultsV2.Container(
				layout: new LayoutStyleV2(
					display: "grid",
					gridTemplateColumns: $"repeat({columns}, {size})",
					gap: "0.2rem",
					justifyContent: "center",
					alignItems: "center"
				),
				sizing: new SizingStyleV2(width: "100%", height: size)
			);
			// One image style covers every icon in the row, with node id {rowPrefix}.icon and a
			// label such as "Stat Shards Icons".
			var icon = StyleElementDefaultsV2.Image(
				StyleElementDefaultsV2.Node($"{rowPrefix}.icon", $"{label} Icons", "image", 0),
				sizing: new SizingStyleV2(width: size, height: size),
				objectFit: "contain",
				objectPosition: "center"
			);

			return new RuneDisplayPerkRowStyleV2(
				StyleElementDefaultsV2.Node(rowPrefix, label, "container", order),
				container,
				icon
			);
		}

		/// <summary>
		/// Order 1 places it between the teams, its 2px width matches the root grid's middle track,
		/// and its colour matches the root border.
		/// </summary>
		private static ContainerElementStyleV2 CreateDivider() {
			return StyleElementDefaultsV2.ContainerElement(
				StyleElementDefaultsV2.Node("runeDisplay.divider", "Team Divider", "container", 1),
				StyleElementDefaultsV2.Container(
					sizing: new SizingStyleV2(width: "2px", height: "100%"),
					background: new ColorStyleV2("#FFFFFF26")
				)
			);
		}
	}

	/// <summary>
	/// Constructor parameter names match the property names, which lets System.Text.Json bind this
	/// parameterized constructor, since the type has no parameterless one.
	/// </summary>
	public class RuneDisplayTeamStyleV2 {
		public RuneDisplayTeamStyleV2(StyleNodeMeta node, ContainerStyleV2 container, TextStyleV2 name,
				RuneDisplayRosterStyleV2 roster) {
			Node = node;
			Container = container;
			Name = name;
			Roster = roster;
		}

		[System.Text.Json.Serialization.JsonPropertyName("_node")]
		public StyleNodeMeta Node { get; set; }
		public ContainerStyleV2 Container { get; set; }
		public TextStyleV2 Name { get; set; }
		public RuneDisplayRosterStyleV2 Roster { get; set; }
	}

	/// <summary>
	/// Pairs the roster grid container with the single player card style.
	/// </summary>
	public class RuneDisplayRosterStyleV2 {
		public RuneDisplayRosterStyleV2(StyleNodeMeta node, ContainerStyleV2 container, RuneDisplayPlayerStyleV2 player) {
			Node = node;
			Container = container;
			Player = player;
		}

		[System.Text.Json.Serialization.JsonPropertyName("_node")]
		public StyleNodeMeta Node { get; set; }
		public ContainerStyleV2 Container { get; set; }
		public RuneDisplayPlayerStyleV2 Player { get; set; }
	}

	public class RuneDisplayPlayerStyleV2 {
		public RuneDisplayPlayerStyleV2(
				StyleNodeMeta node,
				ContainerStyleV2 container,
				ImageElementStyleV2 champion,
				TextStyleV2 name,
				ImageElementStyleV2 keystone,
				RuneDisplayPerkRowStyleV2 primaryRunes,
				RuneDisplayPerkRowStyleV2 secondaryRunes,
				RuneDisplayPerkRowStyleV2 statShards) {
			Node = node;
			Container = container;
			Champion = champion;
			Name = name;
			Keystone = keystone;
			PrimaryRunes = primaryRunes;
			SecondaryRunes = secondaryRunes;
			StatShards = statShards;
		}

		[System.Text.Json.Serialization.JsonPropertyName("_node")]
		public StyleNodeMeta Node { get; set; }
		public ContainerStyleV2 Container { get; set; }
		public ImageElementStyleV2 Champion { get; set; }
		public TextStyleV2 Name { get; set; }
		public ImageElementStyleV2 Keystone { get; set; }
		public RuneDisplayPerkRowStyleV2 PrimaryRunes { get; set; }
		public RuneDisplayPerkRowStyleV2 SecondaryRunes { get; set; }
		public RuneDisplayPerkRowStyleV2 StatShards { get; set; }
	}

	/// <summary>
	/// Pairs a perk row's grid container with the one image style used for each of its icons.
	/// </summary>
	public class RuneDisplayPerkRowStyleV2 {
		public RuneDisplayPerkRowStyleV2(StyleNodeMeta node, ContainerStyleV2 container, ImageStyleV2 icon) {
			Node = node;
			Container = container;
			Icon = icon;
		}

		[System.Text.Json.Serialization.JsonPropertyName("_node")]
		public StyleNodeMeta Node { get; set; }
		public ContainerStyleV2 Container { get; set; }
		public ImageStyleV2 Icon { get; set; }
	}
}
