using MiviDex.Common.Config;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;
using MiviDex.Web.Services;
using MiviDex.Web.Services.HostedData;
using Farsight;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Web implementation of <see cref="IHostedWorkspaceRpc"/>. It backs the
/// settings workspace panel: listing, creating, deleting, activating and
/// deactivating hosted workspaces, the capture match picker, and the
/// import / export of workspace data.
///
/// Offline / not-signed-in / not-entitled are returned as error values,
/// never thrown.
/// </summary>
public sealed class HostedWorkspaceRpcImpl : IHostedWorkspaceRpc
{
    private readonly HostedWorkspaceClient client;

    private readonly HostedCaptureCoordinator coordinator;

    private readonly ILogger<HostedWorkspaceRpcImpl> logger;
    // Optional: the import / export / folder-picker seams. When missing, the
    // Import/Export handlers return an "unavailable" result rather than
    // reach for a null.
    private readonly HostedWorkspaceImporter importer;
    private readonly HostedWorkspaceExporter exporter;
    private readonly IFolderPickerService folderPicker;

    // The hosted-mode projection, for match lists and the focused match's
    // name. Optional: when null, the name resolves empty.
    private readonly HostedWorkspaceMirror mirror;

    // Hosted mode config, for the pending-import marker read by the import
    // gate and the status' resume flag. Optional.
    private readonly HostedModeConfig modeConfig;

    public HostedWorkspaceRpcImpl(
    HostedWorkspaceClient client,
    HostedCaptureCoordinator coordinator,
    ILogger<HostedWorkspaceRpcImpl> logger,
    HostedWorkspaceImporter? importer = null,
    HostedWorkspaceExporter? exporter = null,
    IFolderPickerService? folderPicker = null,
    HostedWorkspaceMirror? mirror = null,
    HostedModeConfig? modeConfig = null)
  {
        this.client = client;
    this.coordinator = coordinator;
    this.logger = logger;
    this.importer = importer;
    this.exporter = exporter;
    this.folderPicker = folderPicker;
    this.mirror = mirror;
    this.modeConfig = modeConfig;
  }

    /// <summary>
    /// List the caller's workspaces. Requires a connected + authenticated
    /// hosted client; on failure an error value is returned. IsFocused
    /// marks the workspace matching the active hosted workspace.
    /// </summary>
  public async Task<HostedWorkspaceListResultDto> ListHostedWorkspaces()
  {
        if (!this.client.IsConnected)
    {
      // The offline result still carries the active workspace id so the panel can keep marking it
      // while disconnected.
      return new() { Error = "offline", FocusedWorkspaceId = this.client.ActiveWorkspaceId ?? "" };
    }

    if (!this.client.IsAuthenticated)
    {
      var ok = await this.client.AuthenticateAsync(CancellationToken.None).ConfigureAwait(false);
      if (!ok) return new() { Error = "not_signed_in" };
    }

    var identity = this.client.Identity;
    // A null identity passes this check, so entitlement is refused only when the identity is known
    // and lacks the feature.
    if (identity != null && !identity.HasHostedDataFeature)
    {
      return new() { Entitled = false, Error = "not_entitled" };
    }

    try
    {
      var list = await this.client.ListWorkspacesAsync(CancellationToken.None).ConfigureAwait(false);
      var focused = this.client.ActiveWorkspaceId ?? "";
      var result = new HostedWorkspaceListResultDto
      {
        Available = true,
        Entitled = true,
        FocusedWorkspaceId = focused,
        Workspaces = new List<HostedWorkspaceSummaryDto>(list.Workspaces.Select(w => new HostedWorkspaceSummaryDto
        {
          WorkspaceId = w.WorkspaceId,
          Name = w.Name,
          Slug = w.Slug,
          Role = w.Role,
          IsFocused = w.WorkspaceId == focused,
        })),
      };
      return result;
    }
    catch (RpcException ex) when (ex.Code == 401 || ex.Code == 403)
    {
      return new() { Error = "not_entitled" };
    }
    catch (Exception ex)
    {
      this.logger.LogWarning(ex, "[HostedWorkspaceRpc] List failed");
      return new() { Error = "error" };
    }
  }

    /// <summary>GetHostedWorkspaceStatus — the full panel status read.</summary>
  public Task<HostedWorkspaceStatusDto> GetHostedWorkspaceStatus() => this.BuildStatusAsync("");

    /// <summary>
    /// Switch to a workspace. Returns the resulting status; on success
    /// HostedModeActive is true.
    /// </summary>
    public async Task<HostedWorkspaceStatusDto> ActivateHostedWorkspace(string workspaceId)
    {
        if (string.IsNullOrWhiteSpace(workspaceId))
    {
      return await this.BuildStatusAsync("invalid_workspace").ConfigureAwait(false);
    }

    if (!this.client.IsConnected)
    {
        return await this.BuildStatusAsync("offline").ConfigureAwait(false);
    }

    try
    {
      // A false return from the client is reported as activate_failed, while an exception is
      // reported as error; both still return a full status.
      var ok = await this.client.ActivateWorkspaceAsync(workspaceId, CancellationToken.None).ConfigureAwait(false);
      return await this.BuildStatusAsync(ok ? "" : "activate_failed").ConfigureAwait(false);
    }
    catch (Exception ex)
    {
      this.logger.LogWarning(ex, "[HostedWorkspaceRpc] Activate {WorkspaceId} failed", workspaceId);
      return await this.BuildStatusAsync("error").ConfigureAwait(false);
    }
  }

    /// <summary>
    /// Drop to local mode. A failed deactivation is logged; the resulting
    /// status is returned either way.
    /// </summary>
  public async Task<HostedWorkspaceStatusDto> DeactivateHostedWorkspace()
  {
    try
    {
      await this.client.DeactivateWorkspaceAsync().ConfigureAwait(false);
    }
    catch (Exception ex)
    {
      this.logger.LogWarning(ex, "[HostedWorkspaceRpc] Deactivate failed");
    }
    // Status is rebuilt even after a failed deactivation, so the panel shows whatever mode the
    // client actually ended in.
    return await this.BuildStatusAsync("").ConfigureAwait(false);
  }

    /// <summary>
    /// The matches of the focused hosted workspace, for the capture
    /// controls' match picker. Reads the hosted-mode projection and probes
    /// the capture lease of each unfinished match. Unavailable when not in
    /// hosted mode or without a projection.
    /// </summary>
    public async Task<HostedWorkspaceMatchListDto> ListHostedWorkspaceMatches()
    {
    // Without an active workspace or a projection there is nothing to list, so no lease probe is
    // made.
    if (this.client.ActiveWorkspaceId == null || this.mirror == null)
    {
      return new() { Available = false };
    }

    var focused = this.coordinator.FocusedMatchId;
    var matches = this.mirror.GetMatches();
    var active = new List<uint>();
    // Only unfinished matches are probed; completed ones get default flags, so CapturedElsewhere
    // is false and the holder is empty for them.
    active.AddRange(matches.Where(m => !m.Completed).Select(m => m.MatchId));
    var probed = await this.coordinator.ProbeMatchCaptureAsync(active).ConfigureAwait(false);

    var dto = new HostedWorkspaceMatchListDto
    {
            Available = true,
    FocusedMatchId = focused ?? 0,
    };
    dto.Matches = new List<HostedWorkspaceMatchDto>(matches.Select(m =>
        {
          // A match missing from the probe result leaves flag at its default, which reads as not
          // captured elsewhere.
          probed.TryGetValue(m.MatchId, out var flag);
          return new HostedWorkspaceMatchDto
          {
            MatchId = m.MatchId,
            Name = m.Name,
            Completed = m.Completed,
            IsFocused = focused == m.MatchId,
            CapturedElsewhere = flag.CapturedElsewhere,
            CaptureHolderUserId = flag.HolderUserId ?? "",
          };
        }));
    return dto;
  }

    /// <summary>
    /// Set the hosted capture-target match through the capture coordinator.
    /// <c>0</c> (or less) clears the target. Returns the resulting status.
    /// </summary>
    public async Task<HostedWorkspaceStatusDto> SetHostedFocusedMatch(long matchId)
    {
    try
    {
      // Values above uint.MaxValue are cast unchecked and wrap around; only values of 0 or less
      // clear the target.
      await this.coordinator.SetFocusedMatchAsync(matchId > 0 ? (uint)matchId : null).ConfigureAwait(false);
    }
    catch (Exception ex)
    {
      this.logger.LogWarning(ex, "[HostedWorkspaceRpc] Set focused match {MatchId} failed", matchId);
      return await this.BuildStatusAsync("error").ConfigureAwait(false);
    }
    return await this.BuildStatusAsync("").ConfigureAwait(false);
  }

    /// <summary>
    /// The "Capture anyway" choice: confirms capture through the capture
    /// coordinator, then returns the resulting status.
    /// </summary>
    public async Task<HostedWorkspaceStatusDto> ConfirmHostedCaptureAnyway()
    {
        try
        {
            await this.coordinator.ConfirmCaptureAnywayAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            this.logger.LogWarning(ex, "[HostedWorkspaceRpc] Confirm capture anyway failed");
        }
        // A failed confirmation is logged but still reported with an empty error; the capture
        // fields of the returned status show the outcome.
        return await this.BuildStatusAsync("").ConfigureAwait(false);
  }

    /// <summary>
    /// Create a hosted workspace. Requires a connected + authenticated
    /// hosted client. The reply carries the new workspace's id and name; the
    /// frontend can then call <see cref="ActivateHostedWorkspace"/> with that
    /// id. The workspace list is refreshed after the create.
    /// </summary>
    public async Task<HostedWorkspaceCreateResultDto> CreateHostedWorkspace(string name)
    {
        // The name is trimmed before the check, so a name of only spaces is rejected as
        // invalid_name and the server receives the trimmed form.
        var trimmed = name?.Trim() ?? "";
        if (trimmed.Length == 0)
        {
                return new() { Error = "invalid_name" };
        }
        if (!this.client.IsConnected)
    {
        return new() { Error = "offline" };
    }
    if (!this.client.IsAuthenticated)
    {
      var ok = await this.client.AuthenticateAsync(CancellationToken.None).ConfigureAwait(false);
      if (!ok) return new() { Error = "not_signed_in" };
    }
    var identity = this.client.Identity;
    if (identity != null && !identity.HasHostedDataFeature)
    {
        return new() { Error = "not_entitled" };
    }

    try
    {
      var ws = await this.client.CreateWorkspaceAsync(trimmed, CancellationToken.None).ConfigureAwait(false);
      try
      {
          // The list refresh updates the client's cached workspaces so later status reads can
          // resolve the new workspace's name.
          await this.client.ListWorkspacesAsync(CancellationToken.None).ConfigureAwait(false);
      }
      catch (Exception ex)
      {
          // A failed refresh does not undo the create; log at debug and keep the success.
          this.logger.LogDebug(ex, "[HostedWorkspaceRpc] Post-create list refresh failed");
      }
      return new() { Success = true, WorkspaceId = ws.WorkspaceId, Name = ws.Name };
    }
    catch (RpcException ex) when (ex.Code == 401 || ex.Code == 403)
    {
        return new() { Error = "not_entitled" };
    }
    catch (Exception ex)
    {
      this.logger.LogWarning(ex, "[HostedWorkspaceRpc] Create '{Name}' failed", trimmed);
      return new() { Error = "error" };
    }
  }

    /// <summary>
    /// Delete a hosted workspace.
    ///
    /// Steps after the server confirms the delete:
    /// - if the deleted workspace is the active one, deactivate it;
    /// - clear a pending-import marker that names the deleted workspace;
    /// - refresh the workspace list.
    /// Errors:
    /// - `offline`: not connected;
    /// - `not_signed_in` / `not_entitled`: auth/entitlement gate;
    /// - `not_owner`: the server answered 401;
    /// - `not_found`: empty id or the server answered 404;
    /// - `error`: anything else.
    /// </summary>
    public async Task<HostedWorkspaceDeleteResultDto> DeleteHostedWorkspace(string workspaceId)
    {
        // A null, empty or whitespace id is reported as not_found, the same error as a server 404,
        // without contacting the server.
        var ws = workspaceId?.Trim() ?? "";
        if (ws.Length == 0)
        {
            return new() { Error = "not_found" };
        }
        if (!this.client.IsConnected)
        {
            return new() { Error = "offline", WorkspaceId = ws };
        }
        if (!this.client.IsAuthenticated)
    {
      var ok = await this.client.AuthenticateAsync(CancellationToken.None).ConfigureAwait(false);
      if (!ok)
      {
          return new() { Error = "not_signed_in", WorkspaceId = ws };
      }
    }

    var identity = this.client.Identity;
    if (identity != null && !identity.HasHostedDataFeature)
    {
            return new() { Error = "not_entitled", WorkspaceId = ws };
    }

    // (1) Delete on the server.
    try
    {
            await this.client.DeleteWorkspaceAsync(ws, CancellationToken.None).ConfigureAwait(false);
    }
        catch (RpcException ex) when (ex.Code == 401)
        {
            return new() { Error = "not_owner", WorkspaceId = ws };
        }
        catch (RpcException ex) when (ex.Code == 404)
        {
            return new() { Error = "not_found", WorkspaceId = ws };
        }
        catch (Exception ex)
        {
            this.logger.LogWarning(ex, "[HostedWorkspaceRpc] Delete {WorkspaceId} failed", ws);
            return new() { Error = "error", WorkspaceId = ws };
        }

    // (2) Local cleanup: if the deleted workspace was the active one, drop
    // to local mode.
    if (string.Equals(this.client.ActiveWorkspaceId, ws, StringComparison.Ordinal))
    {
      try
      {
          await this.client.DeactivateWorkspaceAsync().ConfigureAwait(false);
      }
      catch (Exception ex)
      {
          this.logger.LogWarning(ex, "[HostedWorkspaceRpc] Deactivate after delete of {WorkspaceId} failed", ws);
      }
    }

    // (3) A pending-import marker naming the deleted workspace would
    // otherwise stay behind; clear it.
    var marker = this.modeConfig?.PendingImport;
    if (marker != null && marker.WorkspaceId == ws)
    {
      try
      {
          // modeConfig is non-null here because marker came from it.
          this.modeConfig!.ClearPendingImport();
      }
      catch (Exception ex)
      {
          this.logger.LogDebug(ex, "[HostedWorkspaceRpc] Failed to clear pending-import marker for deleted {WorkspaceId}", ws);
      }
    }

    // (4) Refresh the workspace list so it stops showing the deleted
    // workspace.
    try
    {
      await this.client.ListWorkspacesAsync(CancellationToken.None).ConfigureAwait(false);
    }
    catch (Exception ex)
    {
        this.logger.LogDebug(ex, "[HostedWorkspaceRpc] Post-delete list refresh failed");
    }

    return new() { Success = true, WorkspaceId = ws };
    }

    /// <summary>
    /// Import a workspace backup (<c>.lbdb</c>) chosen with the OS file
    /// picker INTO the active hosted workspace.
    ///
    /// Results:
    /// - success -> imported entity count and warnings;
    /// - "not_focused" -> no hosted workspace active;
    /// - "offline" -> not connected or not signed in;
    /// - "unavailable" -> no importer/picker wired;
    /// - "cancelled" -> the user closed the picker;
    /// - "workspace_not_empty" / "import_file_changed" -> refused by
    ///   <see cref="EvaluateImportGate"/> because the projection already has rows;
    /// - "error" -> the import failed.
    /// </summary>
    public async Task<HostedImportExportResultDto> ImportLocalDatabaseToHosted()
  {
        var ws = this.client.ActiveWorkspaceId;
        if (ws == null) return new() { Error = "not_focused" };
        // Unlike the list and create paths, the import and export paths do not try to
        // authenticate; being signed out is reported as offline.
        if (!this.client.IsConnected || !this.client.IsAuthenticated)
        {
            return new() { Error = "offline" };
        }

        if (this.importer == null || this.folderPicker == null)
        {
            return new() { Error = "unavailable" };
        }

    // An empty or null path from the picker is treated as the user cancelling.
    var path = await this.folderPicker.PickFileAsync(
          "Import workspace backup",
          "Workspace backup (*.lbdb)|*.lbdb|All files (*.*)|*.*").ConfigureAwait(false);
    if (string.IsNullOrEmpty(path))
    {
      return new() { Error = "cancelled" };
    }

    // The import replaces the projection. A non-empty projection is only
    // admitted when the pending-import marker names this workspace and the
    // picked archive's run id matches the marker's (a resumed import).
    var modelsConfig = this.modeConfig;
    // Without a mirror the gate is skipped entirely and the import runs as though the projection
    // were empty.
    if (this.mirror != null && !this.mirror.IsProjectionEmpty)
    {
        // The run id is computed from the picked file together with the workspace id, so the same
        // file gives a different run id for a different workspace.
        var pickedRunId = await HostedWorkspaceImporter.ComputeRunIdAsync(path, ws, CancellationToken.None).ConfigureAwait(false);
        var gateError = EvaluateImportGate(projectionEmpty: false, marker: modelsConfig?.PendingImport, workspaceId: ws, pickedRunId: pickedRunId);
        if (gateError != null)
        {
                return new() { Error = gateError, Path = path };
        }
    }

    try
    {
      var result = await this.importer.ImportAsync(
          path, ws, HostedImportMode.CreateNew, CancellationToken.None).ConfigureAwait(false);

      return new()
      {
        Success = true,
        Path = path,
        Entities = result.Teams + result.Members + result.Seasons + result.Matches + result.Games,
        Warnings = result.Warnings,
      };
    }
    catch (Exception ex)
    {
      this.logger.LogWarning(ex, "[HostedWorkspaceRpc] Import from {Path} failed", path);
      return new() { Error = "error", Path = path };
    }
  }

    /// <summary>
    /// Import the live local database INTO the active hosted workspace.
    /// Unlike <see cref="ImportLocalDatabaseToHosted"/> there is no picker:
    /// the local database is packed into a temporary archive, imported, and
    /// the archive is deleted afterwards.
    ///
    /// Guards mirror the archive sibling: not_focused (no hosted workspace
    /// active), offline (not connected or not signed in), unavailable (no
    /// importer), and the <see cref="EvaluateImportGate"/> refusals when the
    /// projection already holds rows. Success carries the imported entity
    /// count; "error" covers a pack or import failure.
    /// </summary>
    public async Task<HostedImportExportResultDto> ImportCurrentLocalDatabaseToHosted()
  {
        var ws = this.client.ActiveWorkspaceId;
        if (ws == null) return new() { Error = "not_focused" };
        if (!this.client.IsConnected || !this.client.IsAuthenticated)
        {
            return new() { Error = "offline" };
        }

        if (this.importer == null)
        {
            return new() { Error = "unavailable" };
        }

        string? tempArchive = null;
        try
        {
            // The temporary archive is packed before the gate check because the run id is derived
            // from the archive; a refused import still reaches the finally block and deletes it.
            tempArchive = await this.importer.PackCurrentLocalDatabaseAsync(CancellationToken.None).ConfigureAwait(false);

            // Projection guard, same as the archive path.
            if (this.mirror != null && !this.mirror.IsProjectionEmpty)
            {
                var pickedRunId = await HostedWorkspaceImporter.ComputeRunIdAsync(tempArchive, ws, CancellationToken.None).ConfigureAwait(false);
                var gateError = EvaluateImportGate(projectionEmpty: false, marker: this.modeConfig?.PendingImport, workspaceId: ws, pickedRunId: pickedRunId);
                if (gateError != null)
                {
                        // The local-database path reports "local-database" as its Path, since
                        // there is no user-picked file to show.
                        return new() { Error = gateError, Path = "local-database" };
                }
            }

            var result = await this.importer.ImportAsync(
                tempArchive, ws, HostedImportMode.CreateNew, CancellationToken.None).ConfigureAwait(false);

            return new()
            {
                Success = true,
                Path = "local-database",
                Entities = result.Teams + result.Members + result.Seasons + result.Matches + result.Games,
                Warnings = result.Warnings,
            };
        }
        catch (Exception ex)
        {
            this.logger.LogWarning(ex, "[HostedWorkspaceRpc] Import from the local database failed");
            return new() { Error = "error", Path = "local-database" };
        }
        finally
        {
            // tempArchive stays null when packing throws, so there is nothing to delete; a failed
            // delete is only logged so it cannot replace the import result.
            if (tempArchive != null)
            {
                try
                {
                    if (File.Exists(tempArchive)) File.Delete(tempArchive);
                }
                catch (Exception ex)
                {
                    this.logger.LogDebug(ex, "[HostedWorkspaceRpc] Failed to delete temp local-db archive {Path}", tempArchive);
                }
            }
        }
  }

    /// <summary>
    /// Export the active hosted workspace to a <c>.lbdb</c> archive in a
    /// user-chosen folder. The folder is picked first; the file name is
    /// derived from the workspace name. On cancellation nothing is written
    /// and "cancelled" is returned; errors are returned as values
    /// (not_focused / offline / unavailable / error), never thrown.
    /// </summary>
    public async Task<HostedImportExportResultDto> ExportHostedWorkspaceToLocal()
  {
        var ws = this.client.ActiveWorkspaceId;
        if (ws == null) return new() { Error = "not_focused" };
        if (!this.client.IsConnected || !this.client.IsAuthenticated)
        {
            return new() { Error = "offline" };
        }

        if (this.exporter == null || this.folderPicker == null)
        {
            return new() { Error = "unavailable" };
        }

    // Folder picker first: an empty result means the user cancelled, so
    // return before anything is written.
    var folder = await this.folderPicker.PickFolderAsync().ConfigureAwait(false);
    // The folder is picked before the workspace name is resolved, so cancelling writes nothing and
    // makes no further client calls.
    if (string.IsNullOrEmpty(folder))
    {
        return new() { Error = "cancelled" };
    }

    try
    {
      // File name from the workspace name, written into the chosen folder.
      var wsName = this.client.GetCachedWorkspace(ws)?.Name ?? "workspace";
      var dest = Path.Combine(folder, SanitizeFileName(wsName) + ".lbdb");

      await this.exporter.ExportAsync(ws, dest, CancellationToken.None).ConfigureAwait(false);
      return new() { Success = true, Path = dest };
    }
    catch (Exception ex)
    {
      this.logger.LogWarning(ex, "[HostedWorkspaceRpc] Export of {Workspace} failed", ws);
      return new() { Error = "error" };
    }
  }

    /// <summary>
    /// The import resumption / replace gate.
    ///
    /// Rules:
    /// - projection empty -> null (allowed).
    /// - no marker, or the marker names another workspace -> "workspace_not_empty".
    /// - marker names this workspace but the run id differs -> "import_file_changed".
    /// - marker names this workspace and the run id matches -> null (resume).
    /// </summary>
    public static string? EvaluateImportGate(bool projectionEmpty, MiviDex.Common.Config.HostedPendingImport? marker, string workspaceId, string pickedRunId)
  {
        // An empty projection is always admitted, whatever the marker says; the callers only reach
        // this method when the projection is non-empty, so they pass false.
        if (projectionEmpty) return null;
        var markerMatches = marker != null
            && marker.WorkspaceId == workspaceId;
        if (!markerMatches)
        {
            return "workspace_not_empty";
        }
        // marker is known non-null here because markerMatches required it. The run id comparison
        // is ordinal and case-sensitive.
        if (marker!.ImportRunId != pickedRunId)
        {
            return "import_file_changed";
        }
        return null; // resume
  }

  // Strip characters not allowed in file names from a workspace name to form
  // the default .lbdb file name. Falls back to "workspace" when nothing
  // usable remains.
  private static string SanitizeFileName(string name)
  {
    var invalid = Path.GetInvalidFileNameChars();
    // Only characters the platform rejects are removed and the ends trimmed, e.g. "Team: A/B"
    // becomes "Team AB" on Windows; a name made only of such characters falls back to "workspace".
    var cleaned = new string(name.Where(c => !invalid.Contains(c)).ToArray()).Trim();
    return string.IsNullOrEmpty(cleaned) ? "workspace" : cleaned;
  }

    // Assemble the full panel status.
    private async Task<HostedWorkspaceStatusDto> BuildStatusAsync(string error)
  {
        var identity = this.client.Identity;
        var activeId = this.client.ActiveWorkspaceId;
        var pendingReactivation = this.client.PendingReactivationWorkspaceId;
        // An active workspace wins over one waiting to be reactivated, so the panel can still name
        // the workspace while a reconnect is pending; with neither, the id is empty and no name
        // lookup happens.
        var focusedId = activeId ?? pendingReactivation ?? "";
        var hostedActive = activeId != null;
        var serverUnreachable = this.client.ConnectionState == BroadcastConnectionState.Unreachable;
        var dto = new HostedWorkspaceStatusDto
        {
            HostedModeActive = hostedActive,
            Connected = this.client.IsConnected,
            Authenticated = this.client.IsAuthenticated,
            Entitled = identity?.HasHostedDataFeature ?? false,
            UserId = identity?.UserId ?? "",
            FocusedWorkspaceId = focusedId,
            Reconnecting = !hostedActive && focusedId.Length > 0 && !serverUnreachable,
            ServerUnreachable = serverUnreachable,
            ServerError = serverUnreachable ? this.client.ConnectionError : "",
            Error = error,
        };

        if (focusedId.Length > 0)
        {
            var ws = this.client.GetCachedWorkspace(focusedId);
            // The cache refresh is tried only when connected and authenticated, so a status read
            // while offline never waits on a network call and leaves the name empty.
            if (ws == null && this.client.IsConnected && this.client.IsAuthenticated)
            {
                // Cache may be stale; one refresh.
                try
                {
                    await this.client.ListWorkspacesAsync(CancellationToken.None).ConfigureAwait(false);
                    ws = this.client.GetCachedWorkspace(focusedId);
                }
                catch (Exception ex)
                {
                    this.logger.LogDebug(ex, "[HostedWorkspaceRpc] Status name resolve failed");
                }
            }
            if (ws != null)
            {
                dto.FocusedWorkspaceName = ws.Name;
                dto.FocusedWorkspaceRole = ws.Role;
                // Role comparison ignores case, so "Viewer" and "viewer" both make the workspace
                // read-only.
                dto.ReadOnly = string.Equals(ws.Role, "viewer", StringComparison.OrdinalIgnoreCase);
            }
        }

        // Capture, match and projection fields stay at their defaults unless a workspace is
        // active; a pending reactivation alone leaves them unset.
        if (hostedActive)
        {
            var capture = await this.coordinator.GetCaptureStatusAsync().ConfigureAwait(false);
            dto.CaptureActiveSomewhere = capture.ActiveSomewhere;
            dto.ThisMachineHoldsCapture = capture.ThisMachineHolds;
            dto.CaptureHolderUserId = capture.HolderUserId;
            // ExpiresAtTicks is read as UTC .NET ticks; 0 means no lease and is passed through as
            // 0 rather than converted, which would give a large negative Unix time.
            dto.CaptureLeaseExpiresUnix = capture.ExpiresAtTicks == 0
              ? 0
              : new DateTimeOffset(capture.ExpiresAtTicks, TimeSpan.Zero).ToUnixTimeSeconds();

            // The capture-target match and its name when resolvable.
            var focusedMatch = this.coordinator.FocusedMatchId;
            dto.FocusedMatchId = focusedMatch ?? 0;
            dto.FocusedMatchName = focusedMatch.HasValue ? this.mirror?.GetMatchName(focusedMatch.Value) ?? "" : "";
            dto.CaptureHold = this.coordinator.CaptureHold;

            dto.WorkspaceEmpty = this.mirror?.IsProjectionEmpty ?? false;

            // Resume capability: the pending-import marker names the active
            // workspace.
            var marker = this.modeConfig?.PendingImport;
            // ImportResumable uses the same workspace test as EvaluateImportGate, so the panel
            // offers resume exactly when a re-import of the matching file would pass the gate.
            dto.ImportResumable = marker != null
                && marker.WorkspaceId == activeId;
        }
        return dto;
    }
}
