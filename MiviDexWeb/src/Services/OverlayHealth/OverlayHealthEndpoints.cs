using System.Text.Json;
using System.Text.Json.Nodes;
using MiviDex.Common;
using MiviDex.Common.Telemetry;
using MiviDex.Rpc.Contracts;
using MiviDex.Web.Services;
using Farsight;
using FlatSharp;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;

namespace MiviDex.Web.Services.OverlayHealth;
