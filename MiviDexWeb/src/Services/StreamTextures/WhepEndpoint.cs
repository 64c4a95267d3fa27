using MiviDex.Common;
using MiviDex.Rpc.Contracts;
using Farsight;
using FlatSharp;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Routing;
using System.IO.Pipelines;
using System.Threading.Channels;
using System.Collections.Concurrent;

namespace MiviDex.Web.Services.StreamTextures;

/// <summary>
/// Parsed WHEP endpoint with the join token. `Uri` is the absolute URL the browser
/// should POST its SDP offer to; `BearerToken` must accompany the request as
/// `Authorization: Bearer &lt;token&gt;`.
/// </summary>
internal sealed record WhepEndpoint(Uri Uri, string BearerToken);
