using System.Text.Json;
using System.Text.Json.Nodes;
using MiviDex.Common;
using MiviDex.Common.SimpleUdp;
using MiviDex.Common.Telemetry;
using MiviDex.GameLib.Overlay;
using MiviDex.Rpc.Contracts;
using MiviDex.Web.Services.Service;
using Farsight;
using FlatSharp;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using GameInterop.Structures;

namespace MiviDex.Web.Services.OverlayHealth;
