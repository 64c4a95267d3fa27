/*
 * Holds the style settings for one player's scoreboard entry as a record built from four parts:
 * the champion portrait area (creep score, respawn timer and champion image), the item slot, the
 * role quest frame and the kill/death/assist text. The static Default property gives a complete
 * starting configuration. Because System.Text.Json is imported and Default carries JsonIgnore, the
 * record is meant to be read and written as JSON, with only the four style parts serialized.
 */
using MiviDex.Common.Style;
using MiviDex.Common.Style.Shared;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes
{
    public record PlayerScoreboardSlot(ScoreboardChampionSlot ScoreboardChampionSlot, ItemSlot ItemSlot, RoleQuestSlot RoleQuest, PlayerKDA PlayerKDA)
    {
        /// <summary>
        /// Declaring RoleQuest by hand replaces the init-only property the positional record would
        /// otherwise create, so the role quest style can be swapped on an existing instance while
        /// the other three parts stay fixed after construction. It is still set from the
        /// constructor argument of the same name, so both construction and deconstruction behave as
        /// before.
        /// </summary>
        public RoleQuestSlot RoleQuest { get; set; } = RoleQuest;

        /// <summary>
        /// Each read builds a new instance, so changing RoleQuest on one returned default never
        /// affects another. The text styles use bold Arial ("700") for creep score, respawn timer
        /// and KDA, and regular Arial ("400") for the three item texts. The respawn timer is
        /// centred at 1.5rem in #d13837, the creep score is right-aligned at 1.3rem, and the role
        /// quest frame has a 2px #00A2E8 border filling 100% by 100%.
        /// </summary>
        [JsonIgnore]
        public static PlayerScoreboardSlot Default => new
        (
            new ScoreboardChampionSlot
            (
                new CreepScore(new TextStyle(
                    "Arial",
                    "700",
                    "1.3rem",
                    "right",
                    "#FFFFFF",
                    "#000000",
                    false,
                    TextOrientation.Default,
                    WritingMode.HORIZONTAL_TB
                )),
                new RespawnTimer(new TextStyle(
                    "Arial",
                    "700",
                    "1.5rem",
                    "center",
                    "#d13837",
                    "#000000",
                    false,
                    TextOrientation.Default,
                    WritingMode.HORIZONTAL_TB
                )),
                new ChampionImage(new LayoutStyle(
                    "0px",
                    "0px",
                    new BorderStyle("", "", "", ""),
                    "100%",
                    "auto",
                    "center"
                ),
                    "#FFFFFF"
                )
             ),
             new ItemSlot(
                "#000000",
                "#FFFFFF",
                new TextStyle(
                    "Arial",
                    "400",
                    "1.2em",
                    "center",
                    "#FFFFFF",
                    "#000000",
                    false,
                    TextOrientation.Default,
                    WritingMode.HORIZONTAL_TB
                ),
                new TextStyle(
                    "Arial",
                    "400",
                    "0.9rem",
                    "center",
                    "#FFFFFF",
                    "#000000",
                    false,
                    TextOrientation.Default,
                    WritingMode.HORIZONTAL_TB
                ),
                new TextStyle(
                    "Arial",
                    "400",
                    "0.75em",
                    "center",
                    "#FFFFFF",
                    "#000000",
                    false,
                    TextOrientation.Default,
                    WritingMode.HORIZONTAL_TB
                )
             ),
             new RoleQuestSlot(new LayoutStyle(
                "",
                "",
                new BorderStyle(
                    "2px",
                    "",
                    "#00A2E8",
                    ""
                ),
                "100%",
                "100%",
                ""
             )),
             new PlayerKDA(
                 new TextStyle(
                     "Arial",
                     "700",
                     "0.8rem",
                     "center",
                     "#FFFFFF",
                     "#000000",
                     false,
                     TextOrientation.Default,
                     WritingMode.HORIZONTAL_TB
                ),
                 new TextStyle(
                     "Arial",
                     "700",
                     "1.3rem",
                     "center",
                     "#FFFFFF",
                     "#000000",
                     false,
                     TextOrientation.Default,
                     WritingMode.HORIZONTAL_TB
                ),
                new TextStyle(
                    "Arial",
                    "700",
                    "1rem",
                    "center",
                    "#FFFFFF",
                    "#000000",
                    false,
                    TextOrientation.Default,
                    WritingMode.HORIZONTAL_TB
                )
             )
        );
    }
}
