using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Carries an entity id together with the list of components recorded
/// against it.
/// </summary>
public partial class EntityComponentsResultDto : IRpcSerializable<EntityComponentsResultDto>
{
    public uint EntityId { get; set; }
    /// <summary>
    /// Starts as an empty list, so an entity with no components yields an empty list, not null.
    /// </summary>
    public IList<ComponentDto> Components { get; set; } = new List<ComponentDto>();
}
