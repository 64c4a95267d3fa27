/*
 * Wraps the rest of the pipeline so that exceptions caused by a client abort are logged at debug
 * level and swallowed. Any other unhandled exception is logged as an error and, when still
 * possible, answered with a generic 500 JSON body. UseTierContext adds it, and it sees only what
 * middleware registered after it throws.
 */
using System.Net.Sockets;

namespace MiviDex.Web.Middleware;

public class TierContextMiddleware
{
    private readonly RequestDelegate _next;
    private readonly ILogger<TierContextMiddleware> _logger;

    public TierContextMiddleware(RequestDelegate next, ILogger<TierContextMiddleware> logger)
    {
        _next = next;
        _logger = logger;
    }

    public async Task InvokeAsync(HttpContext context)
    {
        try
        {
            await _next(context);
        }
        catch (ObjectDisposedException ex) when (IsAbortedConnection(context, ex))
        {
            _logger.LogDebug(ex, "Request {Method} {Path} was aborted by the client.", context.Request.Method, context.Request.Path);
        }
        catch (OperationCanceledException ex) when (context.RequestAborted.IsCancellationRequested)
        {
            // This catch applies only when the request's own token has fired; a cancellation from
            // any other source falls through to the generic handler and yields a 500.
            _logger.LogDebug(ex, "Request {Method} {Path} was cancelled.", context.Request.Method, context.Request.Path);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unhandled exception for {Method} {Path}", context.Request.Method, context.Request.Path);

            // Once headers are sent the status can no longer change, and an aborted client cannot
            // receive a body, so the failure is only logged.
            if (!CanWriteFailureResponse(context))
            {
                return;
            }

            context.Response.StatusCode = StatusCodes.Status500InternalServerError;
            context.Response.ContentType = "application/json";
            // detail is always null, so exception text never reaches the client.
            await context.Response.WriteAsJsonAsync(new
            {
                error = "Internal server error",
                message = "An unexpected error occurred.",
                detail = (string?)null
            });
        }
    }

    private static bool CanWriteFailureResponse(HttpContext context)
        => !context.Response.HasStarted && !context.RequestAborted.IsCancellationRequested;

    /// <summary>
    /// A disposed object counts as an abort when the request token has fired or when the disposed
    /// object reports itself as a network stream.
    /// </summary>
    private static bool IsAbortedConnection(HttpContext context, ObjectDisposedException ex)
        => context.RequestAborted.IsCancellationRequested
           || string.Equals(ex.ObjectName, "System.Net.Sockets.NetworkStream", StringComparison.Ordinal);
}

public static class TierContextMiddlewareExtensions
{
    public static IApplicationBuilder UseTierContext(this IApplicationBuilder builder)
    {
        return builder.UseMiddleware<TierContextMiddleware>();
    }
}
