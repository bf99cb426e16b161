/*
 * Bonus to one stat for a unit class.
 */
namespace StaticClasses
{
    [System.Serializable]
    public struct Bonus
    {
        public int id;
        public int unit_class_id;
        public int stat_id;
        public float stat_bonus;
    }
}
