using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Member;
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

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // The *With* views derive from the row types but are never stored.
        modelBuilder.Ignore<TeamWithMembers>();
        modelBuilder.Ignore<MatchWithGamesAndTeams>();
        modelBuilder.Ignore<GameWithTeams>();

        modelBuilder.Entity<TeamData>().ToTable("Teams");
        modelBuilder.Entity<TeamMember>().ToTable("TeamMembers").HasIndex(m => m.TeamId);
        modelBuilder.Entity<SeasonData>().ToTable("Seasons");
        modelBuilder.Entity<TeamInSeason>().ToTable("TeamsInSeasons").HasKey(t => new { t.SeasonId, t.TeamId });
        modelBuilder.Entity<TeamSeasonScore>().ToTable("TeamSeasonScores").HasKey(s => new { s.SeasonId, s.TeamId });
        modelBuilder.Entity<MatchData>().ToTable("Matches").HasIndex(m => m.SeasonId);
        modelBuilder.Entity<TeamInMatch>().ToTable("TeamsInMatches").HasKey(t => new { t.MatchId, t.TeamId });
        modelBuilder.Entity<GameData>().ToTable("Games").HasIndex(g => g.MatchId);
        modelBuilder.Entity<TeamInGame>().ToTable("TeamsInGames").HasKey(t => new { t.GameId, t.TeamId });

        modelBuilder.Entity<TeamData>().Property(t => t.TeamId).ValueGeneratedOnAdd();
        modelBuilder.Entity<TeamMember>().Property(t => t.MemberId).ValueGeneratedOnAdd();
        modelBuilder.Entity<SeasonData>().Property(t => t.SeasonId).ValueGeneratedOnAdd();
        modelBuilder.Entity<MatchData>().Property(t => t.MatchId).ValueGeneratedOnAdd();
        modelBuilder.Entity<GameData>().Property(t => t.GameId).ValueGeneratedOnAdd();
    }
}
