using System.Globalization;
using MiviDex.Common;
using MiviDex.Common.Style.Set;
using MiviDex.Web.ModelBinders;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Routing;

namespace MiviDex.Tests.Pregame;

/// <summary>
/// The phase and lane route values as Startup's model binders read them: friendly names, enum
/// names and numbers bind; anything else is refused with a model error.
/// </summary>
public class ModelBinderTests
{
    /// <summary>
    /// Builds a binding context that reads the route value "value" with the invariant culture, as
    /// path binding would.
    /// </summary>
    private static async Task<ModelBindingContext> BindAsync<T>(IModelBinder binder, string value)
    {
        var metadata = new EmptyModelMetadataProvider().GetMetadataForType(typeof(T));
        var actionContext = new ActionContext(new DefaultHttpContext(), new RouteData(), new Microsoft.AspNetCore.Mvc.Abstractions.ActionDescriptor());
        var values = new RouteValueDictionary { ["value"] = value };
        var context = DefaultModelBindingContext.CreateBindingContext(
            actionContext,
            new RouteValueProvider(BindingSource.Path, values, CultureInfo.InvariantCulture),
            metadata,
            new BindingInfo(),
            "value");
        await binder.BindModelAsync(context);
        return context;
    }

    [Theory]
    [InlineData("pregame", SetPhaseType.PreGame)]
    [InlineData("PostGame", SetPhaseType.PostGame)]
    [InlineData("1", SetPhaseType.InGame)]
    public async Task PhaseBinds(string value, SetPhaseType expected)
    {
        var context = await BindAsync<SetPhaseType>(new SetPhaseTypeModelBinder(), value);

        Assert.True(context.Result.IsModelSet);
        Assert.Equal(expected, context.Result.Model);
    }

    [Theory]
    [InlineData("ADC", Lane.Adc)]
    [InlineData("4", Lane.Support)]
    public async Task LaneBinds(string value, Lane expected)
    {
        var context = await BindAsync<Lane>(new LaneModelBinder(), value);

        Assert.True(context.Result.IsModelSet);
        Assert.Equal(expected, context.Result.Model);
    }

    [Theory]
    [InlineData("phase", "lobby")]
    [InlineData("phase", "3")]
    [InlineData("lane", "bottom")]
    [InlineData("lane", "5")]
    public async Task InvalidValueIsRefused(string kind, string value)
    {
        var context = kind == "phase"
            ? await BindAsync<SetPhaseType>(new SetPhaseTypeModelBinder(), value)
            : await BindAsync<Lane>(new LaneModelBinder(), value);

        Assert.False(context.Result.IsModelSet);
        // A refusal leaves the model unset and adds exactly one model error.
        Assert.Equal(1, context.ModelState.ErrorCount);
    }
}
