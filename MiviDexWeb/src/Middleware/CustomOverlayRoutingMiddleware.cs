using System.Collections.Concurrent;
using System.Text;
using System.Text.RegularExpressions;
using MiviDex.Common.CustomOverlay;
using MiviDex.Web.Services;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Primitives;

namespace MiviDex.Web.Middleware;

public partial class CustomOverlayRoutingMiddleware
{
    private readonly CustomOverlayManager _overlayManager;
    private readonly CustomOverlayDevServerManager _devServerManager;
    private readonly ILogger<CustomOverlayRoutingMiddleware> _logger;

    // Static logger reference — provider/watcher callbacks run at app scope and cannot resolve
    // a scoped or typed ILogger parameter. Set once in StartWatching() and shared statically.
    private static ILogger s_staticLogger = Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;

    [LoggerMessage(Level = LogLevel.Trace, Message = "Overlay not found for slug '{Slug}', returning 404")]
    private static partial void LogOverlayNotFound(ILogger logger, string slug);

    [LoggerMessage(Level = LogLevel.Trace, Message = "Routing slug '{Slug}' → dev server proxy")]
    private static partial void LogRoutingToDev(ILogger logger, string slug);

    [LoggerMessage(Level = LogLevel.Trace, Message = "Routing slug '{Slug}' → static file server")]
    private static partial void LogRoutingToStatic(ILogger logger, string slug);

    [LoggerMessage(Level = LogLevel.Trace, Message = "Redirecting overlay '{Slug}' to dev server at {DevUrl}")]
    private static partial void LogRedirectingToDev(ILogger logger, string slug, string devUrl);

    [LoggerMessage(Level = LogLevel.Trace, Message = "Cache miss for '{File}' (overlay '{Slug}') — rewriting and caching")]
    private static partial void LogCacheMiss(ILogger logger, string file, string slug);

    [LoggerMessage(Level = LogLevel.Trace, Message = "Cache hit for '{File}' (overlay '{Slug}')")]
    private static partial void LogCacheHit(ILogger logger, string file, string slug);

    [LoggerMessage(Level = LogLevel.Trace, Message = "SPA fallback: '{RequestedFile}' not found in overlay '{Slug}', serving index.html")]
    private static partial void LogSpaFallback(ILogger logger, string requestedFile, string slug);

    [LoggerMessage(Level = LogLevel.Trace, Message = "Serving binary file '{File}' (overlay '{Slug}', content-type: {ContentType})")]
    private static partial void LogServingBinary(ILogger logger, string file, string slug, string contentType);

    [LoggerMessage(Level = LogLevel.Trace, Message = "Started file watcher for overlay '{Slug}' at '{Path}'")]
    private static partial void LogWatcherStarted(ILogger logger, string slug, string path);

    [LoggerMessage(Level = LogLevel.Trace, Message = "StartWatching complete — {Count} watcher(s) active")]
    private static partial void LogStartWatchingComplete(ILogger logger, int count);

    [LoggerMessage(Level = LogLevel.Trace, Message = "File change detected: '{FilePath}' — evicted {Count} cache entry(ies)")]
    private static partial void LogCacheEvicted(ILogger logger, string filePath, int count);

    // MIME type provider initialized once at startup
    private static readonly FileExtensionContentTypeProvider s_mimeProvider = new();

    // Rewritten file cache: key = "fullPath|basePath", value = rewritten bytes (UTF-8).
    // Eliminates repeated I/O + regex on every request. Evicted by file watchers.
    // Key = "fullPath|basePath", Value = rewritten UTF-8 bytes.
    private static readonly ConcurrentDictionary<string, byte[]> s_rewriteCache = new(StringComparer.Ordinal);

    // One FileSystemWatcher per unique source path; populated/evicted in StartWatching and the overlay-changed handler.
    private static readonly ConcurrentDictionary<string, FileSystemWatcher> s_watchers = new(StringComparer.OrdinalIgnoreCase);

    static CustomOverlayRoutingMiddleware()
    {
        CustomOverlayManager.CustomOverlayChanged += static (_, e) =>
        {
            var activePaths = e.Overlays
                .Where(o => o.Mode != CustomOverlayMode.Dev && Directory.Exists(o.SourcePath))
                .Select(o => Path.GetFullPath(o.SourcePath))
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            // Remove watchers and cache entries for paths no longer present
            foreach (var removedPath in s_watchers.Keys.Where(k => !activePaths.Contains(k)).ToList())
            {
                if (s_watchers.TryRemove(removedPath, out var w))
                {
                    w.EnableRaisingEvents = false;
                    w.Dispose();
                }
            }

            foreach (var watchedPath in activePaths.Where(p => !s_watchers.ContainsKey(p)))
                s_watchers.TryAdd(watchedPath, CreateWatcher(watchedPath));

            foreach (var stalePrefix in s_rewriteCache.Keys.Where(k => !activePaths.Any(p => k.StartsWith(p, StringComparison.OrdinalIgnoreCase))).ToList())
                s_rewriteCache.TryRemove(stalePrefix, out var _);
        };
    }

    private static FileSystemWatcher CreateWatcher(string sourcePath)
    {
        var watcher = new FileSystemWatcher(sourcePath)
        {
            IncludeSubdirectories = true,
            NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite,
            EnableRaisingEvents = true,
        };
        watcher.Changed += OnFileChanged;
        watcher.Created += OnFileChanged;
        watcher.Deleted += OnFileChanged;
        watcher.Renamed += OnFileRenamed;
        return watcher;
    }

    private static void OnFileChanged(object sender, FileSystemEventArgs e) => EvictCacheForFile(e.FullPath);
    private static void OnFileRenamed(object sender, RenamedEventArgs e)
    {
        EvictCacheForFile(e.OldFullPath);
        EvictCacheForFile(e.FullPath);
    }

    private static void EvictCacheForFile(string fullPath)
    {
        // Keys are "fullPath|basePath" — evict all entries for this file across all basePaths.
        var prefix = fullPath + "|";
        var evicted = 0;
        foreach (var key in s_rewriteCache.Keys.Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).ToList())
            if (s_rewriteCache.TryRemove(key, out _)) evicted++;
        if (evicted > 0)
            LogCacheEvicted(s_staticLogger, fullPath, evicted);
    }

    public CustomOverlayRoutingMiddleware(
        CustomOverlayManager overlayManager,
        CustomOverlayDevServerManager devServerManager,
        ILogger<CustomOverlayRoutingMiddleware> logger)
    {
        _overlayManager = overlayManager;
        _devServerManager = devServerManager;
        _logger = logger;
    }

    /// <summary>Creates file watchers for all static overlays. Called once at startup.</summary>
    public void StartWatching()
    {
        s_staticLogger = _logger; // Share logger with static callbacks running outside request scope
        var started = 0;
        foreach (var overlay in _overlayManager.GetAll()
            .Where(o => o.Mode != CustomOverlayMode.Dev && Directory.Exists(o.SourcePath)))
        {
            var sourcePath = Path.GetFullPath(overlay.SourcePath);
            if (s_watchers.TryAdd(sourcePath, CreateWatcher(sourcePath)))
            {
                started++;
                LogWatcherStarted(_logger, overlay.Slug, sourcePath);
            }
        }
        LogStartWatchingComplete(_logger, started);
    }

    public async Task InvokeAsync(HttpContext context, RequestDelegate next)
    {
        var path = context.Request.Path.Value.AsSpan();
        if (!path.StartsWith("/custom/".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            await next(context);
            return;
        }

        // Extract slug from path
        var afterPrefix = path["/custom/".Length..];
        var slashIndex = afterPrefix.IndexOf('/');
        var slug = (slashIndex < 0 ? afterPrefix : afterPrefix[..slashIndex]).ToString();

        if (slug.Length == 0)
        {
            await next(context);
            return;
        }

        var overlay = _overlayManager.GetBySlug(slug);
        if (overlay is null)
        {
            LogOverlayNotFound(_logger, slug);
            context.Response.StatusCode = 404;
            return;
        }

        if (overlay.Mode == CustomOverlayMode.Dev)
        {
            LogRoutingToDev(_logger, slug);
            await ProxyToDevServerAsync(context, overlay);
        }
        else
        {
            LogRoutingToStatic(_logger, slug);
            await ServeStaticFileAsync(context, overlay, path.ToString(), slug);
        }
    }

    private static async Task ServeStaticFileAsync(
        HttpContext context,
        CustomOverlay overlay,
        string requestPath,
        string slug)
    {
        if (!Directory.Exists(overlay.SourcePath))
        {
            context.Response.StatusCode = 503;
            await context.Response.WriteAsJsonAsync(new { error = "overlay-source-missing" });
            return;
        }

        // Strip /custom/{slug} prefix to get the overlay-relative path
        var overlayRelativePath = requestPath[("/custom/" + slug).Length..].TrimStart('/');

        // SPA fallback: directory path → index.html
        if (overlayRelativePath.Length == 0)
            overlayRelativePath = "index.html";

        var rootPath = Path.GetFullPath(overlay.SourcePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        var fullPath = Path.GetFullPath(Path.Combine(rootPath, overlayRelativePath.Replace('/', Path.DirectorySeparatorChar)));
        if (!fullPath.StartsWith(rootPath, StringComparison.Ordinal))
        {
            context.Response.StatusCode = 404;
            return;
        }

        // SPA fallback: file not found → try index.html
        var usedSpaFallback = false;
        if (!File.Exists(fullPath))
        {
            fullPath = Path.Combine(overlay.SourcePath, "index.html");
            usedSpaFallback = true;
        }

        if (!File.Exists(fullPath))
        {
            context.Response.StatusCode = 404;
            return;
        }

        // Set content-type
        if (!s_mimeProvider.TryGetContentType(fullPath, out var contentType))
            contentType = "application/octet-stream";

        context.Response.ContentType = contentType;

        var ext = Path.GetExtension(fullPath).ToLowerInvariant();
        var isText = ext is ".html" or ".js" or ".mjs" or ".cjs" or ".css";
        if (isText)
        {
            // Cache the rewritten bytes so we only do I/O + regex once per file per basePath.
            // Key includes basePath to handle potential future variations; value is the
            // final UTF-8-encoded bytes ready to write directly to the response body.
            var basePath = "/custom/" + slug;
            var cacheKey = $"{fullPath}|{basePath}";
            if (!s_rewriteCache.TryGetValue(cacheKey, out var rewritten))
            {
                LogCacheMiss(s_staticLogger, overlayRelativePath, slug);
                var text = await File.ReadAllTextAsync(fullPath, Encoding.UTF8);
                text = RewriteRootRelativePaths(text, basePath, ext);
                rewritten = Encoding.UTF8.GetBytes(text);
                s_rewriteCache.TryAdd(cacheKey, rewritten);
            }
            else
            {
                LogCacheHit(s_staticLogger, overlayRelativePath, slug);
            }

            if (usedSpaFallback)
                LogSpaFallback(s_staticLogger, overlayRelativePath, slug);

            context.Response.ContentLength = rewritten.Length;
            await context.Response.Body.WriteAsync(rewritten);
        }
        else
        {
            LogServingBinary(s_staticLogger, overlayRelativePath, slug, contentType);
            await context.Response.SendFileAsync(fullPath);
        }
    }

    private static string RewriteRootRelativePaths(string text, string basePath, string ext) => ext switch
    {
        ".html" => RewriteHtml(text, basePath),
        ".js" or ".mjs" or ".cjs" => RewriteJs(text, basePath),
        ".css" => RewriteCssUrls(text, basePath),
        _ => text,
    };

    // HTML: rewrite absolute src/href/action/data-src/content/poster/manifest attribute values,
    // rewrite url() references inside inline CSS <style> blocks, and inject console forwarding.
    private static string RewriteHtml(string text, string basePath)
    {
        text = HtmlAttributeRegex().Replace(
            text,
            "$1" + basePath + "/");
        text = RewriteCssUrls(text, basePath);
        text = CustomOverlayConsoleScript.InjectInto(text);
        return text;
    }

    // JS: two patterns — quoted asset-dir strings (broadest) and quoted static-file paths
    // with known static-file extensions (targeted), followed by the CSS url() rewrite.
    private static string RewriteJs(string text, string basePath)
    {
        text = AssetDirPrefixRegex().Replace(text, m => m.Groups[1].Value + basePath + m.Groups[2].Value);
        text = JsStaticFilePathRegex().Replace(text, m =>
        {
            var path = m.Groups[2].Value;
            // Don't rewrite already-rewritten /custom/ paths — that would double-prefix them.
            if (path.StartsWith("/custom/"))
                return m.Value;
            return m.Groups[1].Value + basePath + path;
        });
        text = RewriteCssUrls(text, basePath);
        return text;
    }

    private static string RewriteCssUrls(string text, string basePath) =>
        CssUrlRegex().Replace(
            text,
            "$1" + basePath + "/");

    // HTML attribute values starting with a root-relative path → prefix with basePath.
    [GeneratedRegex(@"((?:src|href|action|data-src|content|poster|manifest)="")(\/(?!\/))", RegexOptions.IgnoreCase)]
    private static partial Regex HtmlAttributeRegex();

    // CSS url() with a root-relative path → prefix with basePath. A path already under /custom/,
    // such as one the asset-dir rewrite above prefixed, is left as it is.
    [GeneratedRegex(@"(url\(['""]?)(?!//|/custom/)(/)", RegexOptions.IgnoreCase)]
    private static partial Regex CssUrlRegex();

    // JS asset directory references — broadest pattern: any quoted/backticked string starting with a known
    // asset directory name followed by a slash. Catches /assets/x.js, /_next/x.js, /static/y.css, etc.
    [GeneratedRegex(@"([""'`]|url\(['""]?)(/(assets|static|_next|_app|_nuxt|chunks|fonts|images|img|media|icons)/)", RegexOptions.IgnoreCase)]
    private static partial Regex AssetDirPrefixRegex();

    // Arbitrary static file paths in quoted strings — catches /public/favicon.svg and similar paths
    // that don't use asset-dir names. Restricted to known static-file extensions to avoid false positives.
    [GeneratedRegex(@"([""'`])(/[^\s""'`]*\.(?:js|mjs|cjs|css|png|jpg|jpeg|gif|svg|webp|avif|ico|woff|woff2|ttf|otf|eot|map|txt|xml)(?:[?#][^""'`]*)?)", RegexOptions.IgnoreCase)]
    private static partial Regex JsStaticFilePathRegex();

    private Task ProxyToDevServerAsync(HttpContext context, CustomOverlay overlay)
    {
        var devUrl = _devServerManager.GetDevServerUrl(overlay.Id);
        if (string.IsNullOrEmpty(devUrl))
        {
            context.Response.StatusCode = 503;
            return context.Response.WriteAsJsonAsync(new { error = "dev-server-not-running" });
        }

        // Redirect the request to the running dev server.
        LogRedirectingToDev(_logger, overlay.Slug, devUrl);
        context.Response.Redirect(devUrl.TrimEnd('/') + "/");
        return Task.CompletedTask;
    }
}
