// Stand-in for the maker's Farsight.Auth library (not served by any registry): the plan tiers, in
// the order of the plan ids the gateway sends (0 Free ... 3 Enterprise).
namespace Farsight.Auth;

public enum Tier
{
    Free,
    Basic,
    Pro,
    Enterprise,
}
