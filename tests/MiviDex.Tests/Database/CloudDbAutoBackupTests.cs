using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using Amazon.Runtime;
using Farsight.Auth;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Auth.Services;
using MiviDex.Common.Database;
using MiviDex.Web.Api.Dto;
using MiviDex.Web.Config;
using MiviDex.Web.Services;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Tests.Database;

/// <summary>
/// The cloud database backup against a cloud answered in memory: no request leaves the process.
/// </summary>
public sealed class CloudDbAutoBackupTests : IDisposable
{
    /// <summary>
    /// Every request the cloud receives, in order, with its body read out.
    /// </summary>
    private readonly List<(HttpMethod Method, string Path, byte[] Body)> _requests = [];
    private readonly DatabaseController _database = new(NullLogger<DatabaseController>.Instance);
    private readonly CloudDbConfig _config = new();
    private readonly Licence _licence = new();
    private readonly CloudDbAutoBackupService _service;

    public CloudDbAutoBackupTests()
    {
        // Every HttpClient the sync service creates goes through the in-memory Cloud handler.
        var sync = new DbCloudSyncService(new Factory(new Cloud(_requests)), new BasicAWSCredentials("id", "secret"),
            new SignedIn(), NullLogger<DbCloudSyncService>.Instance);
        _service = new CloudDbAutoBackupService(sync, _database, _config, _licence, NullLogger<CloudDbAutoBackupService>.Instance);
    }

    [Fact]
    public async Task Manual_backup_uploads_the_database_archive_and_records_it()
    {
        // The backup waits until the tables exist.
        await _database.CreateTableTask!;

        var result = await _service.BackupNowAsync("Before finals", force: true, CancellationToken.None);

        Assert.True(result.Success, result.ErrorMessage);
        // Upload asks for a slot, the archive is PUT to the returned URL, and the returned id is
        // confirmed.
        Assert.Equal(["POST /db-sync/upload", "PUT /s3/db-1", "POST /db-sync/confirm/db-1"],
            _requests.Select(r => $"{r.Method} {r.Path}"));
        // The PUT body, request index 1, is a zip archive holding db.sqlite.
        using var archive = new ZipArchive(new MemoryStream(_requests[1].Body));
        Assert.NotNull(archive.GetEntry("db.sqlite"));
        Assert.NotNull(_service.LastBackupAt);
        Assert.False(_service.HasLocalChanges);
        Assert.False(_service.IsBackingUp);
    }

    /// <summary>
    /// Each case switches off exactly one of the two conditions.
    /// </summary>
    [Theory]
    [InlineData(false, true)]  // AutoBackup off
    [InlineData(true, false)]  // licence without CloudDatabase
    public async Task Automatic_backup_contacts_nothing_unless_switched_on_and_licensed(bool autoBackup, bool licensed)
    {
        await _database.CreateTableTask!;
        _config.AutoBackup = autoBackup;
        _licence.CloudDatabase = licensed;

        // Without force, the checks happen before any request, so the request list stays empty.
        var result = await _service.BackupNowAsync(null, force: false, CancellationToken.None);

        Assert.False(result.Success);
        Assert.False(_service.NeedsShutdownFlush);
        Assert.Empty(_requests);
    }

    public void Dispose() => _database.Dispose();

    private sealed class Cloud(List<(HttpMethod, string, byte[])> requests) : HttpMessageHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The body is read here because the content cannot be read after the request is gone.
            // A request with no content records an empty body.
            var body = request.Content == null ? [] : await request.Content.ReadAsByteArrayAsync(cancellationToken);
            requests.Add((request.Method, request.RequestUri!.AbsolutePath, body));
            // Only the upload answer carries JSON: the id and the URL the archive goes to.
            if (request.RequestUri.AbsolutePath.EndsWith("/upload"))
                return new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = JsonContent.Create(new { id = "db-1", uploadUrl = "https://sync-api.example/s3/db-1" })
                };
            return new HttpResponseMessage(HttpStatusCode.OK);
        }
    }

    private sealed class Factory(HttpMessageHandler handler) : IHttpClientFactory
    {
        /// <summary>
        /// disposeHandler is false, so disposing one client leaves the shared handler working for
        /// the next.
        /// </summary>
        public HttpClient CreateClient(string name) => new(handler, disposeHandler: false);
    }

    private sealed class Licence : IFeatureProvider
    {
        public bool CloudDatabase { get; set; } = true;

        public FeatureSet GetCurrentFeatures() => new(CloudDatabase ? [Feature.CloudDatabase] : []);

        public bool HasFeature(Feature feature) => feature == Feature.CloudDatabase && CloudDatabase;
    }

    private sealed class SignedIn : ICredentialsValidationService
    {
        public Task<bool> ValidateAndRefreshAsync(CancellationToken cancellationToken = default) => Task.FromResult(true);

        public void Invalidate()
        {
        }
    }
}
