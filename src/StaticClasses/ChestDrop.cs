/*
 * One chest drop range, linked by item_chest_id. Each from/to pair bounds item ids, counts and
 * user levels, and every dropped item gets the fixed item_level.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct ChestDrop
    {
        public int id;
        public int item_chest_id;
        public int item_id_from;
        public int item_id_to;
        public int item_count_from;
        public int item_count_to;
        public int user_level_from;
        public int user_level_to;
        public int item_level;
    }
}
