/*
 * Names the physics groups basic, entity and effect, numbered 0, 1 and 2.
 */
namespace phys
{
    public enum GroupId : uint
    {
        basic,
        entity,
        effect,
    }
}
