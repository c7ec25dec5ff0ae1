/*
 * Short aliases for the three GroupId values, usable as constants.
 */
namespace phys
{
    public static class GID
    {
        public const GroupId basic = GroupId.basic;
        public const GroupId entity = GroupId.entity;
        public const GroupId effect = GroupId.effect;
    }
}
