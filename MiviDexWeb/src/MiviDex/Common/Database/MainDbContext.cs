using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Member;
using MiviDex.Common.Database.Model.PostGame;
using MiviDex.Common.Database.Model.Season;
using MiviDex.Common.Database.Model.Team;
using Microsoft.EntityFrameworkCore;

namespace MiviDex.Common.Database;

/// <summary>
/// The local broadcast database (teams, members, seasons, matches and games) over one SQLite file.
/// Each table is named after its set; link tables are keyed by the pair they link.
/// </summary>
public class MainDbContext : DbContext
{
    public MainDbContext(DbContextOptions<MainDbContext> options) : base(options)
    {
    }

    public DbSet<TeamData> Teams => Set<TeamData>();
    public DbSet<TeamMember> TeamMembers => Set<TeamMember>();
    public DbSet<SeasonData> Seasons => Set<SeasonData>();
    public DbSet<TeamInSeason> TeamsInSeasons => Set<TeamInSeason>();
    public DbSet<TeamSeasonScore> TeamSeasonScores => Set<TeamSeasonScore>();
    public DbSet<MatchData> Matches => Set<MatchData>();
    public DbSet<TeamInMatch> TeamsInMatches => Set<TeamInMatch>();
    public DbSet<GameData> Games => Set<GameData>();
    public DbSet<TeamInGame> TeamsInGames => Set<TeamInGame>();
    public DbSet<PostGamePlayerInfo> PostGamePlayerInfos => Set<PostGamePlayerInfo>();
    public DbSet<PostGameTeamInfo> PostGameTeamInfos => Set<PostGameTeamInfo>();
    public DbSet<PlayerDeath> PlayerDeaths => Set<PlayerDeath>();
    public DbSet<PickInGame> PicksInGames => Set<PickInGame>();
    public DbSet<PreGameEvent> PreGameEvents => Set<PreGameEvent>();
    public DbSet<ChampionAvailabilityWindow> ChampionAvailabilityWindows => Set<ChampionAvailabilityWindow>();
    public DbSet<ChampionPatchLedgerEntry> ChampionPatchLedger => Set<ChampionPatchLedgerEntry>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // The *With* views derive from the row types but are never stored.
        modelBuilder.Ignore<TeamWithMembers>();
        modelBuilder.Ignore<MatchWithGamesAndTeams>();
        modelBuilder.Ignore<GameWithTeams>();

        // Table names are set explicitly, so renaming a DbSet property does not rename its table.
        modelBuilder.Entity<TeamData>().ToTable("Teams");
        // Child tables index the parent id they are filtered by.
        modelBuilder.Entity<TeamMember>().ToTable("TeamMembers").HasIndex(m => m.TeamId);
        modelBuilder.Entity<SeasonData>().ToTable("Seasons");
        // Link tables are keyed by the linked pair, so each pair is stored once and saving a
        // duplicate pair fails.
        modelBuilder.Entity<TeamInSeason>().ToTable("TeamsInSeasons").HasKey(t => new { t.SeasonId, t.TeamId });
        modelBuilder.Entity<TeamSeasonScore>().ToTable("TeamSeasonScores").HasKey(s => new { s.SeasonId, s.TeamId });
        modelBuilder.Entity<MatchData>().ToTable("Matches").HasIndex(m => m.SeasonId);
        modelBuilder.Entity<TeamInMatch>().ToTable("TeamsInMatches").HasKey(t => new { t.MatchId, t.TeamId });
        modelBuilder.Entity<GameData>().ToTable("Games").HasIndex(g => g.MatchId);
        modelBuilder.Entity<TeamInGame>().ToTable("TeamsInGames").HasKey(t => new { t.GameId, t.TeamId });
        // Post-game rows are read per game and record type, hence the combined index.
        modelBuilder.Entity<PostGamePlayerInfo>().ToTable("PostGamePlayerInfos").HasIndex(p => new { p.GameId, p.DataType });
        modelBuilder.Entity<PostGameTeamInfo>().ToTable("PostGameTeamInfos").HasIndex(p => new { p.GameId, p.DataType });
        modelBuilder.Entity<PlayerDeath>().ToTable("PlayerDeaths").HasIndex(p => p.GameId);
        modelBuilder.Entity<PickInGame>().ToTable("PicksInGames").HasIndex(p => p.GameId);
        modelBuilder.Entity<PreGameEvent>().ToTable("PreGameEvents").HasIndex(p => p.GameId);
        modelBuilder.Entity<ChampionAvailabilityWindow>().ToTable("ChampionAvailabilityWindows").HasIndex(w => new { w.SeasonId, w.ChampionId });
        modelBuilder.Entity<ChampionPatchLedgerEntry>().ToTable("ChampionPatchLedger");

        // These ids are assigned by the database on insert; callers read them back after
        // SaveChanges.
        modelBuilder.Entity<TeamData>().Property(t => t.TeamId).ValueGeneratedOnAdd();
        modelBuilder.Entity<TeamMember>().Property(t => t.MemberId).ValueGeneratedOnAdd();
        modelBuilder.Entity<SeasonData>().Property(t => t.SeasonId).ValueGeneratedOnAdd();
        modelBuilder.Entity<MatchData>().Property(t => t.MatchId).ValueGeneratedOnAdd();
        modelBuilder.Entity<GameData>().Property(t => t.GameId).ValueGeneratedOnAdd();
    }
}
