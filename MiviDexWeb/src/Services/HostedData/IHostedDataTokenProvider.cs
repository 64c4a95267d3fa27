/*
 * Contract for getting a token asynchronously, with optional cancellation, and for invalidating
 * it.
 */
namespace MiviDex.Web.Services.HostedData;

public interface IHostedDataTokenProvider
{
    Task<string> GetTokenAsync(CancellationToken ct = default);
    void Invalidate();
}
