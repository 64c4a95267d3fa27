using System.Text.Json;
using System.Threading.Channels;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Tests.HostedData;

/// <summary>
/// The Broadcast Server's hosted data side as the desktop calls it: elevation, workspaces, their
/// snapshot and change stream, and team and member writes (each write bumps the workspace seq and
/// goes out on the change stream; a subscription from a seq first replays the changes after it).
/// An update names the revision it was made on and is refused as stale when the row moved on.
/// </summary>
public sealed class HostedWorkspaceServer : IWorkspaceRpc, IHostedDataRpc, IHostedTeamRpc, IHostedMemberRpc
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
    /// <summary>
    /// Guards the workspaces, subscribers and history, and the DropNextChange check in Commit.
    /// </summary>
    private readonly object _gate = new();
    private readonly Dictionary<string, (WorkspaceDto Info, HostedSnapshotDto Data)> _workspaces = new();
    private readonly List<(string WorkspaceId, Channel<HostedChangeDto> Channel)> _subscribers = new();
    private readonly List<HostedChangeDto> _history = new();
    /// <summary>
    /// The first id handed out is 101, above the seeded ids 7, 8 and 11. Interlocked because the
    /// create methods build the row before taking the lock.
    /// </summary>
    private long _nextId = 100;

    /// <summary>When set, the next write's change is lost on its way to the subscribers (it stays in the history).</summary>
    public bool DropNextChange { get; set; }

    public int SubscriberCount
    {
        get { lock (_gate) return _subscribers.Count; }
    }

    public HostedSnapshotDto AddWorkspace(string workspaceId, string name)
    {
        var data = new HostedSnapshotDto();
        lock (_gate) _workspaces[workspaceId] = (new WorkspaceDto { WorkspaceId = workspaceId, Name = name, Role = "owner" }, data);
        return data;
    }

    public HostedSnapshotDto Data(string workspaceId)
    {
        // An unknown workspace throws KeyNotFoundException here, unlike GetSnapshot, which answers
        // 404.
        lock (_gate) return _workspaces[workspaceId].Data;
    }

    /// <summary>
    /// Only "token-1" signs in, with an expiry an hour ahead; any other token is refused as
    /// unauthorized.
    /// </summary>
    public Task<WorkspaceAuthResultDto> Authenticate(string token) => Task.FromResult(token == "token-1"
        ? new WorkspaceAuthResultDto { Success = true, UserId = "user-1", HasHostedDataFeature = true, ExpiresAtUnix = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds() }
        : throw RpcException.Unauthorized("Unknown token"));

    public Task<WorkspaceListDto> List()
    {
        lock (_gate) return Task.FromResult(new WorkspaceListDto { Workspaces = _workspaces.Values.Select(w => w.Info).ToList() });
    }

    public Task<WorkspaceDto> Get(string workspaceId)
    {
        lock (_gate) return Task.FromResult(_workspaces[workspaceId].Info);
    }

    public Task<WorkspaceDto> CreateWorkspace(string name) => throw new NotSupportedException();

    public Task<WorkspaceDto> DeleteWorkspace(string workspaceId) => throw new NotSupportedException();

    public Task<HostedSnapshotDto> GetSnapshot(string workspaceId)
    {
        lock (_gate)
        {
            if (!_workspaces.TryGetValue(workspaceId, out var ws))
                throw new RpcException(404, "No such workspace");
            return Task.FromResult(ws.Data);
        }
    }

    public RpcSubscription<HostedChangeDto> SubscribeChanges(HostedSubscribeArgsDto args) =>
        RpcSubscription<HostedChangeDto>.Create(() => Stream(args.WorkspaceId, args.SinceSeq));

    private async IAsyncEnumerable<HostedChangeDto> Stream(string workspaceId, long sinceSeq,
        [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken ct = default)
    {
        // Unbounded, so TryWrite under the lock always succeeds and never waits.
        var entry = (workspaceId, Channel.CreateUnbounded<HostedChangeDto>());
        // Replay and registration happen under one lock. A concurrent Commit then either lands in
        // the history before the replay or is pushed after registration, never lost and never sent
        // twice.
        lock (_gate)
        {
            // Only changes after sinceSeq are replayed: from seq 5, the writes with seq 6 and 7
            // come back.
            foreach (var change in _history.Where(c => c.WorkspaceId == workspaceId && c.Seq > sinceSeq))
                entry.Item2.Writer.TryWrite(change);
            _subscribers.Add(entry);
        }
        try
        {
            await foreach (var change in entry.Item2.Reader.ReadAllAsync(ct))
                yield return change;
        }
        finally
        {
            // Runs when the reader stops or is cancelled, which is what brings SubscriberCount
            // back to 0.
            lock (_gate) _subscribers.Remove(entry);
        }
    }

    /// <summary>Stores a write and sends it on the workspace's change stream.</summary>
    private HostedMutationResultDto Commit<T>(string workspaceId, string entityType, long entityId, long revision, T payload, Action<HostedSnapshotDto> apply)
    {
        lock (_gate)
        {
            var data = _workspaces[workspaceId].Data;
            // The change is applied before the seq bump, so its Seq equals the new WorkspaceSeq: a
            // workspace seeded at 5 gets 6 on its first write.
            apply(data);
            data.WorkspaceSeq++;
            var change = new HostedChangeDto
            {
                WorkspaceId = workspaceId,
                Seq = data.WorkspaceSeq,
                EntityType = entityType,
                EntityId = entityId,
                Operation = "upsert",
                Revision = revision,
                ActorUserId = "user-1",
                PayloadJson = JsonSerializer.Serialize(payload, Json),
            };
            // The history keeps every change, even a dropped one, so a subscription from an
            // earlier seq still replays it.
            _history.Add(change);
            if (!DropNextChange)
            {
                foreach (var (_, channel) in _subscribers.Where(s => s.WorkspaceId == workspaceId))
                    channel.Writer.TryWrite(change);
            }
            // The flag is one-shot and cleared by every write, dropped or not.
            DropNextChange = false;
            return new HostedMutationResultDto { Success = true, WorkspaceSeq = data.WorkspaceSeq, EntityId = entityId, EntityRevision = revision };
        }
    }

    public Task<HostedTeamListDto> ListTeams(string workspaceId) => Task.FromResult(new HostedTeamListDto { Teams = Data(workspaceId).Teams });

    public Task<HostedMutationResultDto> CreateTeam(HostedTeamCommandDto command)
    {
        var team = new HostedTeamDto
        {
            WorkspaceId = command.WorkspaceId, TeamId = Interlocked.Increment(ref _nextId), Name = command.Name, Tag = command.Tag,
            Description = command.Description, IconAssetId = command.IconAssetId, IsActive = command.IsActive, Revision = 1,
        };
        return Task.FromResult(Commit(command.WorkspaceId, "team", team.TeamId, 1, team, d => d.Teams.Add(team)));
    }

    public Task<HostedMutationResultDto> UpdateTeam(HostedTeamCommandDto command)
    {
        // The revision check and the commit share one lock so no write can land between them. Data
        // and Commit lock again, which Monitor allows on the same thread.
        lock (_gate)
        {
            var teams = Data(command.WorkspaceId).Teams;
            var current = teams.FirstOrDefault(t => t.TeamId == command.TeamId);
            if (current is null)
                return Task.FromResult(new HostedMutationResultDto { ConflictCode = "entity_deleted" });
            // A negative ExpectedRevision skips the check. A stale answer carries the current
            // revision.
            if (command.ExpectedRevision >= 0 && command.ExpectedRevision != current.Revision)
                return Task.FromResult(new HostedMutationResultDto { ConflictCode = "stale_revision", EntityRevision = current.Revision });
            var team = new HostedTeamDto
            {
                WorkspaceId = command.WorkspaceId, TeamId = command.TeamId, Name = command.Name, Tag = command.Tag,
                Description = command.Description, IconAssetId = command.IconAssetId, IsActive = command.IsActive, Revision = current.Revision + 1,
            };
            // Replaces the row in place, so the list order stays the same.
            return Task.FromResult(Commit(command.WorkspaceId, "team", team.TeamId, team.Revision, team, d => d.Teams[d.Teams.IndexOf(current)] = team));
        }
    }

    public Task<HostedMutationResultDto> DeleteTeam(HostedTeamDeleteArgsDto command) => throw new NotSupportedException();

    public Task<HostedMemberListDto> ListMembers(string workspaceId) => Task.FromResult(new HostedMemberListDto { Members = Data(workspaceId).Members });

    public Task<HostedMutationResultDto> CreateMember(HostedMemberCommandDto command)
    {
        var member = new HostedMemberDto
        {
            WorkspaceId = command.WorkspaceId, MemberId = Interlocked.Increment(ref _nextId), TeamId = command.TeamId, Alias = command.Alias,
            Puuid = command.Puuid, IsActive = command.IsActive, Tag = command.Tag, Role = command.Role, Revision = 1,
        };
        return Task.FromResult(Commit(command.WorkspaceId, "member", member.MemberId, 1, member, d => d.Members.Add(member)));
    }

    public Task<HostedMutationResultDto> UpdateMember(HostedMemberCommandDto command)
    {
        lock (_gate)
        {
            var members = Data(command.WorkspaceId).Members;
            var current = members.FirstOrDefault(m => m.MemberId == command.MemberId);
            if (current is null)
                return Task.FromResult(new HostedMutationResultDto { ConflictCode = "entity_deleted" });
            // Same rule as for teams: a negative ExpectedRevision writes regardless of the current
            // revision.
            if (command.ExpectedRevision >= 0 && command.ExpectedRevision != current.Revision)
                return Task.FromResult(new HostedMutationResultDto { ConflictCode = "stale_revision", EntityRevision = current.Revision });
            var member = new HostedMemberDto
            {
                WorkspaceId = command.WorkspaceId, MemberId = command.MemberId, TeamId = command.TeamId, Alias = command.Alias,
                Puuid = command.Puuid, IsActive = command.IsActive, Tag = command.Tag, Role = command.Role, Revision = current.Revision + 1,
            };
            return Task.FromResult(Commit(command.WorkspaceId, "member", member.MemberId, member.Revision, member, d => d.Members[d.Members.IndexOf(current)] = member));
        }
    }

    public Task<HostedMutationResultDto> DeleteMember(HostedMemberDeleteArgsDto command) => throw new NotSupportedException();

    public Task<HostedReconcileResultDto> ReconcilePlayer(HostedReconcilePlayerDto command) => throw new NotSupportedException();

    public Task<HostedMutationResultDto> DedupeRoster(HostedDedupeRosterDto command) => throw new NotSupportedException();
}
