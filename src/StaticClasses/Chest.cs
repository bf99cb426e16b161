/*
 * Chest definition with its gem, gold and magic dust conditions and its array of ChestDrop ranges.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct Chest
    {
        public int id;
        public string name;
        public string description;
        public int condition_gems;
        public int condition_gold;
        public int condition_magic_dust;
        public ChestDrop[] drop;
    }
}
