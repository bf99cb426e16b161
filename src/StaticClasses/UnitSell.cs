/*
 * Buy and sell bonuses for units, kept in three tables: one keyed by rareness value, one by a
 * from/to range of summed stats, and one by level. UnitSell holds all three. Every row carries
 * separate bonus_buy and bonus_sell amounts.
 */
using System;
namespace StaticClasses
{
    [Serializable]
    public struct UnitSell
    {
        public UnitSellRareness[] rareness_bonus;
        public UnitSellStat[] stat_bonus;
        public UnitSellLevel[] level_bonus;
    }

    [Serializable]
    public struct UnitSellLevel
    {
        public int id;
        public int level;
        public int bonus_buy;
        public int bonus_sell;
    }

    [Serializable]
    public struct UnitSellRareness
    {
        public int id;
        public int rareness_value;
        public int bonus_buy;
        public int bonus_sell;
    }

    [Serializable]
    public struct UnitSellStat
    {
        public int id;
        public int stat_summ_from;
        public int stat_summ_to;
        public int bonus_buy;
        public int bonus_sell;
    }
}
