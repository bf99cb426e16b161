/*
 * Drop tables: an ItemDrop holds a chance and a list of ItemDropInfo rows. Each row bounds user
 * level and item id with from/to pairs and carries its own chance and item level.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct ItemDrop
    {
        public int id;
        public string name;
        public string description;
        public int chance;
        public ItemDropInfo[] items;
    }

    [Serializable]
    public struct ItemDropInfo
    {
        public int id;
        public int drop_type_id;
        public int user_level_from;
        public int user_level_to;
        public int item_id_from;
        public int item_id_to;
        public int chance;
        public int item_level;
    }
}
