/*
 * Holds the defaults for a skin display panel as a JSON style variant; the constructors set every
 * value, so each nested style object starts fully populated.
 */
using System.Drawing;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes {
	[StyleVariant(OutDir = "ingame", TypeIdentifier = "SkinDisplay", Category = "Graphs", Format = StyleVariantFormat.Json)]
	[ConfigFileVersion("1.0")]
	public class SkinDisplayStyle : IStyleVariant {
		public GlobalPosition Position { get; set; }
		public LayoutStyle Layout { get; set; }
		public ColorStyle Background { get; set; }
		public ColorStyle Overlay { get; set; }
		public SkinDisplayInfoStyle Info { get; set; }
		public SkinDisplayRoleIconStyle RoleIcon { get; set; }
		public SkinDisplayPoweredByStyle PoweredBy { get; set; }
		public string Width { get; set; }
		public int RotationIntervalMs { get; set; }

		/// <summary>
		/// No migration is done: the object stays unchanged for any previous version.
		/// </summary>
		public void UpdateFileVersion(Version previous) {
		}

		public Version FileVersion { get; set; } = new(1, 0);

		public SkinDisplayStyle() {
			// Anchored bottom-middle with a 0px first offset and offsetY set to 110px.
			Position = new GlobalPosition(
				Common.Style.Shared.ContentAlign.BottomMiddle,
				"0px",
				offsetY: "110px"
			);
			Layout = new LayoutStyle(
				"0px",
				"0px",
				new BorderStyle("0px", "none", "#000", "0px"),
				"600px",
				"280px"
			);
			Background = new ColorStyle("#000000");
			// A linear gradient at 90 degrees, running from fully transparent at stop 0 to black
			// with alpha 217 of 255 (about 85% opaque) at stop 100.
			Overlay = new ColorStyle(new ColorGradientData(
				angle: 90f,
				type: GradientType.Linear,
				colorStops: new List<ColorStop>(2) {
					new(Color.Transparent, 0f),
					new(Color.FromArgb(217, 0, 0, 0), 100f)
				}
			));
			Info = new SkinDisplayInfoStyle();
			RoleIcon = new SkinDisplayRoleIconStyle();
			PoweredBy = new SkinDisplayPoweredByStyle();
			// Kept apart from the sizes passed to Layout, as a CSS length string.
			Width = "280px";
			// In milliseconds, so 3500 is 3.5 seconds.
			RotationIntervalMs = 3500;
		}
	}

	public class SkinDisplayInfoStyle {
		public TextStyle PlayerNameText { get; set; }
		public TextStyle SkinNameText { get; set; }
		public string Padding { get; set; }

		public SkinDisplayInfoStyle() {
			PlayerNameText = new TextStyle(
				"Arial",
				"600",
				"0.875rem",
				"left",
				"rgba(255,255,255,0.8)"
			);
			SkinNameText = new TextStyle(
				"Arial",
				"700",
				"1.3rem",
				"left",
				"#ffffff"
			);
			Padding = "12px";
		}
	}

	public class SkinDisplayRoleIconStyle {
		public string BaseSize { get; set; }
		public string LargerRoleScale { get; set; }

		public SkinDisplayRoleIconStyle() {
			BaseSize = "64px";
			// Stored as a string, like the CSS lengths around it, not as a number.
			LargerRoleScale = "1.25";
		}
	}

	public class SkinDisplayPoweredByStyle {
		public bool Show { get; set; }
		public ColorStyle Background { get; set; }
		public string Height { get; set; }

		public SkinDisplayPoweredByStyle() {
			Show = true;
			Background = new ColorStyle("#000000");
			Height = "40px";
		}
	}
}
