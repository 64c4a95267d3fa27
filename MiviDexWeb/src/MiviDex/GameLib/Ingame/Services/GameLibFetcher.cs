using Amazon.S3;
using Amazon.S3.Model;
using MiviDex.Common.Auth.Services;
using Microsoft.Extensions.Logging;

namespace MiviDex.GameLib.Ingame.Services;

/// <summary>
/// Reads game-library files from the bucket it is given, with the AWS credentials of the signed-in
/// session; the session is refreshed first when a validation service is there.
/// </summary>
public sealed class GameLibFetcher : IGameLibFetcher
{
    private readonly ILogger<GameLibFetcher> _logger;
    private readonly IAmazonS3 _s3;
    private readonly ICredentialsValidationService? _credentialsValidation;
    private readonly string _bucketName;

    public GameLibFetcher(ILogger<GameLibFetcher> logger, IAmazonS3 s3, ICredentialsValidationService? credentialsValidation, string bucketName)
    {
        _logger = logger;
        _s3 = s3;
        _credentialsValidation = credentialsValidation;
        _bucketName = bucketName;
    }

    public async Task<bool> FetchAsync(string key, string destinationPath, CancellationToken cancellationToken = default)
    {
        // With a validation service, a session that cannot be validated or refreshed ends the
        // fetch before S3 is called. With no service, the request goes out without that check.
        if (_credentialsValidation != null && !await _credentialsValidation.ValidateAndRefreshAsync(cancellationToken))
        {
            _logger.LogWarning("Cannot fetch game library file {Key}: no valid session", key);
            return false;
        }

        try
        {
            // The object is requested before any directory or file is made, so a missing key or
            // denied access leaves nothing on disk. Only S3 errors become false; IO errors and
            // cancellation reach the caller.
            using var response = await _s3.GetObjectAsync(new GetObjectRequest { BucketName = _bucketName, Key = key }, cancellationToken);
            // GetFullPath gives a bare file name a parent directory; without it GetDirectoryName
            // returns an empty string, which CreateDirectory rejects.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destinationPath))!);
            await using var file = File.Create(destinationPath);
            await response.ResponseStream.CopyToAsync(file, cancellationToken);
            return true;
        }
        catch (AmazonS3Exception ex)
        {
            _logger.LogWarning(ex, "Failed to fetch game library file {Key} from {Bucket}", key, _bucketName);
            return false;
        }
    }
}
