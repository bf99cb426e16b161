/*
 * Rareness tier: gem cost, numeric rareness value, level limit and stat bonuses.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct UnitRareness
    {
        public int id;
        public string name;
        public int condition_gems;
        public int rareness_value;
        public int level_limit;
        public Bonus[] bonus;
    }
}
