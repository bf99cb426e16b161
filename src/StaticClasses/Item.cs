/*
 * Item definition with one ItemStat record and an array of ItemReceipt entries.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct Item
    {
        public int id;
        public string name;
        public string description;
        public int level;
        public ItemStat stats;
        public ItemReceipt[] receipt;
    }
}
