/*
 * Clan reward row for a raid: HP package, item level and an item count held as a float.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct RaidClan
    {
        public int id;
        public int raid_id;
        public int reward_hp_package;
        public int item_level;
        public float item_count;
    }
}
