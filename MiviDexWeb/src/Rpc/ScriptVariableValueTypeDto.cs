/*
 * Lists the value kinds a script variable can hold, with explicit numbers so reordering members
 * keeps each one's value.
 */
namespace MiviDex.Web.Rpc;

public enum ScriptVariableValueTypeDto
{
    None    = 0,
    Bool    = 1,
    Int     = 2,
    UInt    = 3,
    Number  = 4,
    String  = 5,
    Vec3    = 6,
    Color   = 7,
    Array   = 8,
}
