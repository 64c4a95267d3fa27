/*
 * Immutable record carrying one string, the pinned component, with value-based equality.
 */
namespace MiviDex.Web.Controllers.PostGame;

public record PinnedMockComponentResponse(
    string PinnedComponent
);
