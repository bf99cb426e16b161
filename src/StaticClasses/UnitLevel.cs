/*
 * Unit level row: gold cost plus arrays of stat bonuses and skill numbers.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct UnitLevel
    {
        public int id;
        public int condition_gold;
        public Bonus[] bonus;
        public Skills[] skills;
    }
}
