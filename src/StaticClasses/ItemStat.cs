/*
 * One stat value for an item, keyed by item_id and item_stat_id.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct ItemStat
    {
        public int id;
        public int item_id;
        public int item_stat_id;
        public float value;
    }
}
