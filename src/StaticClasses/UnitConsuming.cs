/*
 * Consumption rule for one unit rareness. The unit's level and primary stat must lie within the
 * commented bounds, and bonus_koeff is the coefficient the rule carries.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct UnitConsuming
    {
        public int id;
        public int unit_rareness_id;
        public int unit_level_min;        //min unit level to be consumed
        public int unit_level_max;        //max unit level to be consumed
        public int primary_stat_min;      //min primary unit stat to be consumed
        public int primary_stat_max;      //max primary unit stat to be consumed
        public float bonus_koeff;
    }
}
