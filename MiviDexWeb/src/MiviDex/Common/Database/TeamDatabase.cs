using MiviDex.Common.Config;
using MiviDex.Common.Database.Model.Member;
using MiviDex.Common.Database.Model.Team;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace MiviDex.Common.Database;

/// <summary>
/// Teams, their members, their per-season scores and their icons. A removed team is only marked
/// deleted: it leaves the team lists but stays readable for the matches and games that name it.
/// </summary>
public class TeamDatabase
{
    private readonly DatabaseController _db;
    private readonly ILogger<TeamDatabase> _logger;
    private readonly IHostedManualGateway? _hosted;
    // Members added since their team was last updated: the caller may still change them (a PATCH
    // sets a new member's icon after adding it), and the team's next update writes them too.
    private readonly Dictionary<uint, TeamMember> _addedMembers = new();
    // Members removed from a hosted workspace; a team update that still lists them skips them.
    private readonly HashSet<uint> _removedHostedMembers = new();

    public TeamDatabase(DatabaseController db, ILogger<TeamDatabase> logger, IHostedManualGateway? hosted = null)
    {
        _db = db;
        _logger = logger;
        _hosted = hosted;
    }

    /// <summary>
    /// While a hosted workspace is focused, writes go to it (and come back through its cache)
    /// instead of the local database.
    /// </summary>
    private bool IsHosted => _hosted?.IsHostedManualWriteActive == true;

    public event EventHandler<TeamWithMembers>? TeamAdded;
    public event EventHandler<TeamWithMembers>? TeamUpdated;
    public event EventHandler<TeamWithMembers>? TeamDeleted;

    /// <summary>Folder of the team icons: one sub-folder a team, served under cache/teams.</summary>
    public static string TeamAssetsPath => Path.Combine(ConfigUtils.HostedDataPath, "teams");

    public Task<bool> HasTeam() => _db.RunAsync(db => db.Teams.AnyAsync(t => !t.IsDeleted));

    public Task<List<TeamWithMembers>> GetAllTeamsAsync() =>
        _db.RunAsync(db => LoadTeamsAsync(db, db.Teams.Where(t => !t.IsDeleted)));

    public async Task<List<TeamData>> GetActiveTeamsAsync() =>
        (await _db.RunAsync(db => db.Teams.AsNoTracking().Where(t => !t.IsDeleted && t.IsActive).OrderBy(t => t.TeamId).ToListAsync()))
        .ToList();

    public Task<TeamWithMembers?> GetTeamAsync(uint teamId) =>
        _db.RunAsync(async db => (await LoadTeamsAsync(db, db.Teams.Where(t => t.TeamId == teamId && !t.IsDeleted))).FirstOrDefault());

    /// <summary>
    /// The teams of the running game in side order (side 1 first); empty when no game runs.
    /// </summary>
    public Task<List<TeamWithMembers>> GetCurrentlyPlayingTeamsAsync() => _db.RunAsync(async db =>
    {
        var gameId = await db.Games.Where(g => g.IsActive).OrderBy(g => g.GameId).Select(g => (uint?)g.GameId).FirstOrDefaultAsync();
        if (gameId == null)
            return new List<TeamWithMembers>();
        return (await GameDatabase.LoadGameAsync(db, gameId.Value))!.Teams;
    });

    /// <summary>
    /// Loads teams with their members, in id order, as copies: changing one changes nothing until
    /// it is handed to UpdateTeamAsync.
    /// </summary>
    internal static async Task<List<TeamWithMembers>> LoadTeamsAsync(MainDbContext db, IQueryable<TeamData> teams)
    {
        var rows = await teams.AsNoTracking().OrderBy(t => t.TeamId).ToListAsync().ConfigureAwait(false);
        var ids = rows.Select(t => t.TeamId).ToList();
        var members = (await db.TeamMembers.AsNoTracking().Where(m => ids.Contains(m.TeamId)).OrderBy(m => m.MemberId).ToListAsync().ConfigureAwait(false))
            .ToLookup(m => m.TeamId);
        return rows.Select(t => TeamWithMembers.From(t, members[t.TeamId])).ToList();
    }

    public async Task<uint> AddTeamAsync(TeamWithMembers team)
    {
        if (IsHosted)
        {
            team.TeamId = await _hosted!.RouteCreateTeamAsync(team);
            foreach (var member in team.Members)
            {
                member.TeamId = team.TeamId;
                member.MemberId = await _hosted.RouteCreateMemberAsync(member);
            }
            return team.TeamId;
        }
        await _db.RunAsync(async db =>
        {
            var row = new TeamData();
            row.CopyTeamFrom(team);
            db.Teams.Add(row);
            await db.SaveChangesAsync().ConfigureAwait(false);
            team.TeamId = row.TeamId;
            foreach (var member in team.Members)
            {
                var memberRow = new TeamMember { TeamId = row.TeamId };
                memberRow.CopyFrom(member);
                if (memberRow.PUUID == Guid.Empty)
                    memberRow.PUUID = Guid.NewGuid();
                db.TeamMembers.Add(memberRow);
                await db.SaveChangesAsync().ConfigureAwait(false);
                member.MemberId = memberRow.MemberId;
                member.TeamId = row.TeamId;
                member.PUUID = memberRow.PUUID;
            }
        });
        _logger.LogInformation("Added team {TeamId} ({Name})", team.TeamId, team.Name);
        TeamAdded?.Invoke(this, team);
        return team.TeamId;
    }

    /// <summary>
    /// Writes the team's fields and those of its listed members that still exist, and of the
    /// members added to it since its last update. Members are added and removed with
    /// AddTeamMemberAsync and RemoveTeamMemberAsync.
    /// </summary>
    public async Task<bool> UpdateTeamAsync(TeamWithMembers team)
    {
        if (IsHosted)
        {
            await _hosted!.RouteUpdateTeamAsync(team);
            foreach (var member in team.Members)
            {
                lock (_removedHostedMembers)
                {
                    if (_removedHostedMembers.Contains(member.MemberId))
                        continue;
                }
                await _hosted.RouteUpdateMemberAsync(member);
            }
            return true;
        }
        var found = await _db.RunAsync(async db =>
        {
            var row = await db.Teams.FindAsync(team.TeamId).ConfigureAwait(false);
            if (row == null)
                return false;
            row.CopyTeamFrom(team);
            List<TeamMember> added;
            lock (_addedMembers)
            {
                added = _addedMembers.Values.Where(m => m.TeamId == team.TeamId).ToList();
                foreach (var member in added)
                    _addedMembers.Remove(member.MemberId);
            }
            foreach (var member in added.Concat(team.Members))
            {
                var memberRow = await db.TeamMembers.FindAsync(member.MemberId).ConfigureAwait(false);
                if (memberRow == null || memberRow.TeamId != team.TeamId)
                    continue;
                memberRow.CopyFrom(member);
            }
            await db.SaveChangesAsync().ConfigureAwait(false);
            return true;
        });
        if (found)
            TeamUpdated?.Invoke(this, team);
        return found;
    }

    /// <summary>
    /// Adds the member (to member.TeamId) and sets its new MemberId. The team's next
    /// UpdateTeamAsync also writes the changes made to this member after adding it.
    /// </summary>
    public async Task AddTeamMemberAsync(TeamMember member)
    {
        if (IsHosted)
        {
            member.MemberId = await _hosted!.RouteCreateMemberAsync(member);
            return;
        }
        await _db.RunAsync(async db =>
        {
            if (member.PUUID == Guid.Empty)
                member.PUUID = Guid.NewGuid();
            db.TeamMembers.Add(member);
            await db.SaveChangesAsync().ConfigureAwait(false);
        });
        lock (_addedMembers)
            _addedMembers[member.MemberId] = member;
    }

    public async Task<bool> RemoveTeamMemberAsync(uint memberId)
    {
        if (IsHosted)
        {
            await _hosted!.RouteDeleteMemberAsync(memberId);
            lock (_removedHostedMembers)
                _removedHostedMembers.Add(memberId);
            return true;
        }
        return await _db.RunAsync(async db =>
        {
            var row = await db.TeamMembers.FindAsync(memberId).ConfigureAwait(false);
            if (row == null)
                return false;
            db.TeamMembers.Remove(row);
            await db.SaveChangesAsync().ConfigureAwait(false);
            return true;
        });
    }

    /// <summary>
    /// Marks the team deleted and inactive; false when there is no such team.
    /// </summary>
    public async Task<bool> RemoveTeamAsync(uint teamId)
    {
        if (IsHosted)
        {
            await _hosted!.RouteDeleteTeamAsync(teamId);
            return true;
        }
        var removed = await _db.RunAsync(async db =>
        {
            var row = await db.Teams.FindAsync(teamId).ConfigureAwait(false);
            if (row == null || row.IsDeleted)
                return null;
            row.IsDeleted = true;
            row.IsActive = false;
            await db.SaveChangesAsync().ConfigureAwait(false);
            return (await LoadTeamsAsync(db, db.Teams.Where(t => t.TeamId == teamId))).First();
        });
        if (removed == null)
            return false;
        TeamDeleted?.Invoke(this, removed);
        return true;
    }

    public Task<List<TeamSummaryData>> GetTeamSummariesAsync(bool includeInactive, uint? seasonId, bool onlyInSeason) => _db.RunAsync(async db =>
    {
        var teams = await db.Teams.AsNoTracking().Where(t => !t.IsDeleted && (includeInactive || t.IsActive)).OrderBy(t => t.TeamId).ToListAsync();
        var memberCounts = await db.TeamMembers.GroupBy(m => m.TeamId).Select(g => new { g.Key, Count = g.Count() }).ToDictionaryAsync(g => g.Key, g => g.Count);
        var inSeason = new HashSet<uint>();
        var scores = new Dictionary<uint, TeamScore>();
        if (seasonId != null)
        {
            inSeason = (await db.TeamsInSeasons.Where(t => t.SeasonId == seasonId).Select(t => t.TeamId).ToListAsync()).ToHashSet();
            scores = await db.TeamSeasonScores.Where(s => s.SeasonId == seasonId)
                .ToDictionaryAsync(s => s.TeamId, s => new TeamScore { Wins = s.Wins, Losses = s.Losses });
        }
        return teams
            .Where(t => seasonId == null || !onlyInSeason || inSeason.Contains(t.TeamId))
            .Select(t => new TeamSummaryData
            {
                TeamId = t.TeamId,
                Name = t.Name,
                Tag = t.Tag,
                IconUri = t.IconUri,
                IsActive = t.IsActive,
                PrimaryColor = t.PrimaryColor,
                MemberCount = memberCounts.GetValueOrDefault(t.TeamId),
                InSeason = inSeason.Contains(t.TeamId),
                Score = scores.GetValueOrDefault(t.TeamId),
            })
            .ToList();
    });

    public Task<TeamUsage> GetTeamUsageAsync(uint teamId) => _db.RunAsync(async db => new TeamUsage
    {
        TeamId = teamId,
        SeasonCount = await db.TeamsInSeasons.CountAsync(t => t.TeamId == teamId),
        MatchCount = await db.TeamsInMatches.CountAsync(t => t.TeamId == teamId),
        GameCount = await db.TeamsInGames.CountAsync(t => t.TeamId == teamId),
    });

    /// <summary>
    /// Sets (or replaces) the team's stored score in the season.
    /// </summary>
    public async Task UpdateTeamSeasonScore(uint seasonId, uint teamId, TeamScore score)
    {
        if (IsHosted)
        {
            await _hosted!.RouteSetTeamSeasonScoreAsync(seasonId, teamId, score.Wins, score.Losses);
            return;
        }
        await _db.RunAsync(async db =>
        {
            var row = await db.TeamSeasonScores.FindAsync(seasonId, teamId).ConfigureAwait(false);
            if (row == null)
            {
                row = new TeamSeasonScore { SeasonId = seasonId, TeamId = teamId };
                db.TeamSeasonScores.Add(row);
            }
            row.Wins = score.Wins;
            row.Losses = score.Losses;
            await db.SaveChangesAsync().ConfigureAwait(false);
        });
    }

    /// <summary>Stored scores of the team, by season id.</summary>
    public Task<Dictionary<uint, TeamScore>> GetTeamSeasonScoresAsync(uint teamId) => _db.RunAsync(db =>
        db.TeamSeasonScores.AsNoTracking().Where(s => s.TeamId == teamId)
            .ToDictionaryAsync(s => s.SeasonId, s => new TeamScore { Wins = s.Wins, Losses = s.Losses }));

    /// <summary>The team's stored score in the season; 0-0 when none is stored.</summary>
    public Task<TeamScore> GetTeamSeasonScore(uint teamId, uint seasonId) => _db.RunAsync(async db =>
    {
        var row = await db.TeamSeasonScores.AsNoTracking().FirstOrDefaultAsync(s => s.TeamId == teamId && s.SeasonId == seasonId);
        return new TeamScore { Wins = row?.Wins ?? 0, Losses = row?.Losses ?? 0 };
    });

    /// <summary>
    /// Stores a data-URI image ("data:image/png;base64,...", also as a JSON string) as the
    /// team's icon and gives its served path (cache/teams/&lt;id&gt;/icon.&lt;ext&gt;); null when
    /// the data is no readable image.
    /// </summary>
    public static Task<string?> SaveTeamIcon(uint teamId, string data) => SaveIconAsync(teamId, "icon", data);

    /// <summary>As SaveTeamIcon, for a player, filed as player_&lt;puuid&gt; in the team's folder.</summary>
    public static Task<string?> SavePlayerIcon(uint teamId, Guid puuid, string data) => SaveIconAsync(teamId, $"player_{puuid}", data);

    private static async Task<string?> SaveIconAsync(uint teamId, string baseName, string data)
    {
        var text = data.Trim().Trim('"');
        var comma = text.IndexOf(',');
        if (!text.StartsWith("data:image/", StringComparison.OrdinalIgnoreCase) || comma < 0)
            return null;
        var header = text[..comma];
        if (!header.EndsWith(";base64", StringComparison.OrdinalIgnoreCase))
            return null;
        var extension = header["data:image/".Length..^";base64".Length].ToLowerInvariant() switch
        {
            "jpeg" => "jpg",
            "svg+xml" => "svg",
            var other => other,
        };
        if (extension.Length == 0 || extension.Any(c => !char.IsLetterOrDigit(c)))
            return null;
        byte[] bytes;
        try
        {
            bytes = Convert.FromBase64String(text[(comma + 1)..]);
        }
        catch (FormatException)
        {
            return null;
        }
        var folder = Path.Combine(TeamAssetsPath, teamId.ToString());
        Directory.CreateDirectory(folder);
        foreach (var old in Directory.GetFiles(folder, baseName + ".*"))
            File.Delete(old);
        var fileName = $"{baseName}.{extension}";
        await File.WriteAllBytesAsync(Path.Combine(folder, fileName), bytes).ConfigureAwait(false);
        return $"{ConfigUtils.RelativeHostedData}/teams/{teamId}/{fileName}";
    }
}
