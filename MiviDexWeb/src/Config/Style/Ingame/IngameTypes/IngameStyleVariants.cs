  /*
   * Defines serializable style trees for an in-game overlay: a top bar built from TopContentV2 and
   * a bottom bar built from BottomContentV2, each made of nested nodes. Each node pairs a
   * StyleNodeMeta written under the JSON key "_node" with a ContainerStyleV2 and its child
   * elements, and callers assemble a tree by passing finished children into each constructor. Only
   * the two roots set their own metadata; every inner node takes its metadata from the caller,
   * which is how two nodes of the same type, such as the left and right team sections, can be told
   * apart. GoldEfficiencyStyle is a separate style variant whose parameterless constructors fill
   * in every default value themselves.
   */
  using MiviDex.Common.Config;
  using MiviDex.Common.Style;
  using MiviDex.Common.Style.Attributes;
  using MiviDex.Common.Style.Shared;
  using System.Text.Json.Serialization;

  namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

  /// <summary>
  /// Root of the top bar. Its Node comes from a property initializer rather than a constructor
  /// argument, so every instance starts with the fixed "topContent" metadata, which the caller can
  /// still replace through the setter afterwards.
  /// </summary>
  public class TopContentV2
  {
      /// <summary>
      /// The parameters share their names with the properties, so the `this.` qualifier is
      /// required; without it each line would assign a parameter to itself and leave the property
      /// null.
      /// </summary>
      public TopContentV2(ContainerStyleV2 Container, TeamSectionV2 LeftTeam, TournamentIconV2 TournamentIcon, TeamSectionV2 RightTeam)
      {
          this.Container = Container;
          this.LeftTeam = LeftTeam;
          this.TournamentIcon = TournamentIcon;
          this.RightTeam = RightTeam;
      }
      /// <summary>
      /// Makes System.Text.Json read and write this property as "_node" instead of "Node"; every
      /// node class in this tree carries the same mapping, so the metadata key is uniform across
      /// all levels.
      /// </summary>
      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; } = new("topContent", "Top Content", "container");
      public ContainerStyleV2 Container { get; set; }
      public TeamSectionV2 LeftTeam { get; set; }
      public TournamentIconV2 TournamentIcon { get; set; }
      public TeamSectionV2 RightTeam { get; set; }
  }

  /// <summary>
  /// Used for both LeftTeam and RightTeam on TopContentV2; the Node passed in is the only thing
  /// that distinguishes the two sides in serialized output.
  /// </summary>
  public class TeamSectionV2
  {
      public TeamSectionV2(StyleNodeMeta Node, ContainerStyleV2 Container, TeamInfoV2 TeamInfo, ObjectiveTimerV2 PitTimer, TeamScoreV2 TeamScore)
      {
          this.Node = Node;
          this.Container = Container;
          this.TeamInfo = TeamInfo;
          this.PitTimer = PitTimer;
          this.TeamScore = TeamScore;
      }

      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; }
      public ContainerStyleV2 Container { get; set; }
      public TeamInfoV2 TeamInfo { get; set; }
      /// <summary>
      /// The pit timer reuses the general ObjectiveTimerV2 shape, so it gets an icon, a text
      /// container and a timer bar like any other objective timer.
      /// </summary>
      public ObjectiveTimerV2 PitTimer { get; set; }
      public TeamScoreV2 TeamScore { get; set; }
  }

  public class TeamInfoV2
  {
      /// <summary>
      /// Groups the team icon, the active/inactive indicator and the text block for one team under
      /// a single container.
      /// </summary>
      public TeamInfoV2(StyleNodeMeta Node, ContainerStyleV2 Container, TeamIconV2 TeamIcon, BooleanIndicatorV2 BooleanIndicator, TeamInfosV2 TeamInfos)
      {
          this.Node = Node;
          this.Container = Container;
          this.TeamIcon = TeamIcon;
          this.BooleanIndicator = BooleanIndicator;
          this.TeamInfos = TeamInfos;
      }
      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; }
      public ContainerStyleV2 Container { get; set; }
      public TeamIconV2 TeamIcon { get; set; }
      public BooleanIndicatorV2 BooleanIndicator { get; set; }
      public TeamInfosV2 TeamInfos { get; set; }
  }

  public class TeamIconV2
  {
      public TeamIconV2(StyleNodeMeta Node, ContainerStyleV2 Container, ImageStyleV2 Icon)
      {
          this.Node = Node;
          this.Container = Container;
          this.Icon = Icon;
      }
      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; }
      public ContainerStyleV2 Container { get; set; }
      public ImageStyleV2 Icon { get; set; }
  }

  /// <summary>
  /// Holds two styles of the same IndicatorV2 type, one for the active state and one for the
  /// inactive state; the two are configured independently.
  /// </summary>
  public class BooleanIndicatorV2
  {
      public BooleanIndicatorV2(StyleNodeMeta Node, ContainerStyleV2 Container, IndicatorV2 ActiveIndicator, IndicatorV2 InactiveIndicator)
      {
          this.Node = Node;
          this.Container = Container;
          this.ActiveIndicator = ActiveIndicator;
          this.InactiveIndicator = InactiveIndicator;
      }
      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; }
      public ContainerStyleV2 Container { get; set; }
      public IndicatorV2 ActiveIndicator { get; set; }
      public IndicatorV2 InactiveIndicator { get; set ; }
  }

  /// <summary>
  /// Leaf node with only metadata and a container style, with no text or image child of its own.
  /// </summary>
  public class IndicatorV2
  {
      public IndicatorV2(StyleNodeMeta Node, ContainerStyleV2 Container)
      {
          this.Node = Node;
          this.Container = Container;
      }

      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; }
      public ContainerStyleV2 Container { get; set; }

  }

  /// <summary>
  /// Three independent text styles for the team's name, its info line and its season scores, all
  /// inside one container.
  /// </summary>
  public class TeamInfosV2
  {
      public TeamInfosV2(StyleNodeMeta Node, ContainerStyleV2 Container, TextStyleV2 TeamName, TextStyleV2 TeamInfo, TextStyleV2 SeasonScores)
      {
          this.Node = Node;
          this.Container = Container;
          this.TeamName = TeamName;
          this.TeamInfo = TeamInfo;
          this.SeasonScores = SeasonScores;
      }
      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; }
      public ContainerStyleV2 Container { get; set; }
      public TextStyleV2 TeamName { get; set; }
      public TextStyleV2 TeamInfo { get; set; }
      public TextStyleV2 SeasonScores { get; set; }
  }

  /// <summary>
  /// Each part of the timer (icon, texts, bar) is a separate child, so each can be styled on its
  /// own.
  /// </summary>
  public class ObjectiveTimerV2
  {
      public ObjectiveTimerV2(StyleNodeMeta Node, ContainerStyleV2 Container, ImageStyleV2 Icon, TextContainerV2 TextContainer, TimerBarV2 TimerBar)
      {
          this.Node = Node;
          this.Container = Container;
          this.Icon = Icon;
          this.TextContainer = TextContainer;
          this.TimerBar = TimerBar;
      }
      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; }
      public ContainerStyleV2 Container { get; set; }
      public ImageStyleV2 Icon { get; set; }
      public TextContainerV2 TextContainer { get; set; }
      public TimerBarV2 TimerBar { get; set; }
  }

  public class TextContainerV2
  {
      /// <summary>
      /// TimerText and GoldText share the same container and are styled separately.
      /// </summary>
      public TextContainerV2(StyleNodeMeta Node, ContainerStyleV2 Container, TextStyleV2 TimerText, TextStyleV2 GoldText)
      {
          this.Node = Node;
          this.Container = Container;
          this.TimerText = TimerText;
          this.GoldText = GoldText;
      }
      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; }
      public ContainerStyleV2 Container { get; set; }
      public TextStyleV2 TimerText { get; set; }
      public TextStyleV2 GoldText { get; set; }
  }

  /// <summary>
  /// Two-level bar: the outer container styles the bar's frame and RemainingTimeV2 styles the inner
  /// part, which is also container-only.
  /// </summary>
  public class TimerBarV2
  {
      public TimerBarV2(StyleNodeMeta Node, ContainerStyleV2 Container, RemainingTimeV2 RemainingTime)
      {
          this.Node = Node;
          this.Container = Container;
          this.RemainingTime = RemainingTime;
      }
      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; }
      public ContainerStyleV2 Container { get; set; }
      public RemainingTimeV2 RemainingTime { get; set; }
  }

  public class RemainingTimeV2
  {
      public RemainingTimeV2(StyleNodeMeta Node, ContainerStyleV2 Container)
      {
          this.Node = Node;
          this.Container = Container;
      }
      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; }
      public ContainerStyleV2 Container { get; set; }
  }

  /// <summary>
  /// Tower uses a text-with-icon style, while Gold is a composite GoldV2 node, so the gold figure's
  /// style is reached as TeamScore.Gold.Gold.
  /// </summary>
  public class TeamScoreV2
  {
      public TeamScoreV2(StyleNodeMeta Node, ContainerStyleV2 Container, TextWidthIconStyleV2 Tower, GoldV2 Gold, TextStyleV2 Kills)
      {
          this.Node = Node;
          this.Container = Container;
          this.Tower = Tower;
          this.Gold = Gold;
          this.Kills = Kills;
      }
      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; }
      public ContainerStyleV2 Container { get; set; }
      public TextWidthIconStyleV2 Tower { get; set; }
      public GoldV2 Gold { get; set; }
      public TextStyleV2 Kills { get; set; }
  }

  public class GoldV2
  {
      /// <summary>
      /// Pairs the gold text-with-icon style with a separate GoldAdvantageV2 node, so the advantage
      /// text has its own container.
      /// </summary>
      public GoldV2(StyleNodeMeta Node, ContainerStyleV2 Container, TextWidthIconStyleV2 Gold, GoldAdvantageV2 GoldAdvantage)
      {
          this.Node = Node;
          this.Container = Container;
          this.Gold = Gold;
          this.GoldAdvantage = GoldAdvantage;
      }
      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; }
      public ContainerStyleV2 Container { get; set; }
      public TextWidthIconStyleV2 Gold { get; set; }
      public GoldAdvantageV2 GoldAdvantage { get; set; }
  }

  public class GoldAdvantageV2
  {
      public GoldAdvantageV2(StyleNodeMeta Node, ContainerStyleV2 Container, TextStyleV2 Text)
      {
          this.Node = Node;
          this.Container = Container;
          this.Text = Text;
      }
      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; }
      public ContainerStyleV2 Container { get; set; }
      public TextStyleV2 Text { get; set; }
  }

  public class TournamentIconV2
  {
      public TournamentIconV2(StyleNodeMeta Node, ContainerStyleV2 Container, ImageStyleV2 Icon)
      {
          this.Node = Node;
          this.Container = Container;
          this.Icon = Icon;
      }
      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; }
      public ContainerStyleV2 Container { get; set; }
      public ImageStyleV2 Icon { get; set; }
  }

  /// <summary>
  /// Root of the bottom bar. Like TopContentV2, its Node is fixed by an initializer to
  /// "bottomContent"; unlike it, this class also carries an optional custom CSS string.
  /// </summary>
  public class BottomContentV2
  {
      public BottomContentV2(ContainerStyleV2 Container, ObjectiveListV2 LeftTeam, GameTimerV2 GameTimer, ObjectiveListV2 RightTeam, string? customCSS = null)
      {
          this.Container = Container;
          this.LeftTeam = LeftTeam;
          this.GameTimer = GameTimer;
          this.RightTeam = RightTeam;
          // The lowercase parameter name differs from the property name, so no `this.` qualifier
          // is needed here; when the argument is omitted the property stays null.
          CustomCSS = customCSS;
      }
      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; } = new("bottomContent", "Bottom Content", "container");
      public ContainerStyleV2 Container { get; set; }
      public ObjectiveListV2 LeftTeam { get; set; }
      public GameTimerV2 GameTimer { get; set; }
      public ObjectiveListV2 RightTeam { get; set; }
      public string? CustomCSS { get; set; }
  }

  /// <summary>
  /// One instance per side of the bottom bar. All dragon icons share a single ImageStyleV2, while
  /// grubs and plates each get an icon style paired with a text style.
  /// </summary>
  public class ObjectiveListV2
  {
      public ObjectiveListV2(StyleNodeMeta Node, ContainerStyleV2 Container, ImageStyleV2 GrubIcon, TextStyleV2 GrubText, ImageStyleV2 PlateIcon, TextStyleV2 PlateText, ImageStyleV2 DragonIcons)
      {
          this.Node = Node;
          this.Container = Container;
          this.GrubIcon = GrubIcon;
          this.GrubText = GrubText;
          this.PlateIcon = PlateIcon;
          this.PlateText = PlateText;
          this.DragonIcons = DragonIcons;
      }
      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; }
      public ContainerStyleV2 Container { get; set; }
      public ImageStyleV2 GrubIcon { get; set; }
      public TextStyleV2 GrubText { get; set; }
      public ImageStyleV2 PlateIcon { get; set; }
      public TextStyleV2 PlateText { get; set; }
      public ImageStyleV2 DragonIcons { get; set; }
  }

  public class GameTimerV2
  {
      public GameTimerV2(StyleNodeMeta Node, ContainerStyleV2 Container, TextStyleV2 Text)
      {
          this.Node = Node;
          this.Container = Container;
          this.Text = Text;
      }
      [JsonPropertyName("_node")]
      public StyleNodeMeta Node { get; set; }
      public ContainerStyleV2 Container { get; set; }
                        public TextStyleV2 Text { get; set; }
  }

  /// <summary>
  /// Registers the class as a style variant with the output directory "ingame", the identifier
  /// "GoldEfficiency" and the category "Damage"; the declared config file version "1.0" matches the
  /// FileVersion default below.
  /// </summary>
  [StyleVariant(OutDir = "ingame", TypeIdentifier = "GoldEfficiency", Category = "Damage")]
  [ConfigFileVersion("1.0")]
  public class GoldEfficiencyStyle : IStyleVariant
  {
      public GlobalPosition Position { get; set; }
      public LayoutStyle Layout { get; set; }
      public ColorStyle Background { get; set; }
      public BorderStyle Border { get; set; }
      public GoldEfficiencyHeaderStyle Header { get; set; }
      public GoldEfficiencyPlayerRowStyle PlayerRow { get; set; }
      public ChampionIconStyle ChampionIcon { get; set; }
      public GoldEfficiencyHeatStyle Heat { get; set; }
      /// <summary>
      /// New instances start at 1.0, the same value declared in ConfigFileVersion.
      /// </summary>
      public Version FileVersion { get; set; } = new(1, 0);

      /// <summary>
      /// Fills every property, so a default-constructed style has no null sections. Header,
      /// PlayerRow and Heat take their defaults from their own parameterless constructors.
      /// </summary>
      public GoldEfficiencyStyle()
      {
          Position = new(ContentAlign.Left, "0px", "0px");
          // The nested border is built with the same width, style and color values as Border two
          // lines below; changing one does not change the other.
          Layout = new("0px", "0px", new("1px", "solid", "rgba(255,255,255,0.15)"), "252px", "770px");
          Background = new("rgba(8,8,12,1)");
          Border = new("1px", "solid", "rgba(255,255,255,0.15)");
          Header = new();
          PlayerRow = new();
          // Both size values are "36px", matching the player row's MinHeight default.
          ChampionIcon = new("0px", "0px", new("0px", "none", "#000", "50%"), "36px", "36px");
          Heat = new();
      }

      /// <summary>
      /// The body is empty, so for any previous version, including null, the loaded property values
      /// are kept exactly as read.
      /// </summary>
      public void UpdateFileVersion(Version? previous)
      {
      }
  }

  /// <summary>
  /// TitleContent and SubtitleContent hold the literal header strings, kept separate from the
  /// TextStyle values that format them.
  /// </summary>
  public class GoldEfficiencyHeaderStyle
  {
      public ColorStyle Background { get; set; }
      public TextStyle TitleText { get; set; }
      public TextStyle SubtitleText { get; set; }
      public string Height { get; set; }
      public string TitleContent { get; set; }
      public string SubtitleContent { get; set; }

      public GoldEfficiencyHeaderStyle()
      {
          Background = new("rgba(255,255,255,0.04)");
          TitleText = new("Arial", "900", "13px", "center", "#ffffff");
          SubtitleText = new("Arial", "600", "11px", "center", "rgba(255,255,255,0.65)");
          // A CSS length string, like the other sizes in this file, rather than a number.
          Height = "38px";
          TitleContent = "Gold Efficiency";
          SubtitleContent = "Damage Dealt / Gold Spent";
      }
  }

  /// <summary>
  /// DamageLabel and GoldLabel are the literal label strings "DMG" and "G"; each of the four
  /// TextStyle defaults sets its own alignment and color.
  /// </summary>
  public class GoldEfficiencyPlayerRowStyle
  {
      public TextStyle DamageText { get; set; }
      public TextStyle GoldText { get; set; }
      public TextStyle InfoText { get; set; }
      public TextStyle ScoreText { get; set; }
      /// <summary>
      /// Width of the accent strip, given as a CSS length string.
      /// </summary>
      public string AccentStripWidth { get; set; }
      public string MinHeight { get; set; }
      public string DamageLabel { get; set; }
      public string GoldLabel { get; set; }

      public GoldEfficiencyPlayerRowStyle()
      {
          DamageText = new("Arial", "700", "13px", "left", "#ffffff");
          GoldText = new("Arial", "600", "11px", "left", "#fbbf24");
          InfoText = new("Arial", "500", "10px", "left", "rgba(255,255,255,0.55)");
          ScoreText = new("Arial", "900", "22px", "right", "#ffffff");
          AccentStripWidth = "4px";
          MinHeight = "36px";
          DamageLabel = "DMG";
          GoldLabel = "G";
      }
  }

  /// <summary>
  /// Three CSS color strings and two numeric breakpoints. The breakpoints are plain doubles without
  /// units, unlike the sizes elsewhere in this file.
  /// </summary>
  public class GoldEfficiencyHeatStyle
  {
      public string LowColor { get; set; }
      public string MidColor { get; set; }
      public string HighColor { get; set; }
      public double LowBreak { get; set; }
      public double HighBreak { get; set; }

      public GoldEfficiencyHeatStyle()
      {
          LowColor = "rgb(220, 38, 38)";
          MidColor = "rgb(234, 179, 8)";
          HighColor = "rgb(34, 197, 94)";
          // The defaults keep LowBreak (1.0) below HighBreak (3.0), giving three ranges that line
          // up with the low, mid and high colors.
          LowBreak = 1.0;
          HighBreak = 3.0;
      }
  }
