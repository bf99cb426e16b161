/*
 * Timed shop offer: start time and length, price, and the gems, gold, tax and dust it grants. It
 * also gives a count of heroes with min and max primary and secondary stats, at one rareness and
 * level.
 */
using UnityEngine;
using System;

namespace StaticClasses
{
    [Serializable]
    public struct Stock
    {
        public int id;
        public string name;
        public int start_time;
        public int time_length;
        public int price;
        public int gems;
        public int gold;
        public int gold_tax_hour;
        public int magic_dust;
        public int hero_count;
        public int hero_primary_stat_min;
        public int hero_primary_stat_max;
        public int hero_secondary_stat_min;
        public int hero_secondary_stat_max;
        public int hero_unit_rareness_id;
        public int hero_level;
    }
}
