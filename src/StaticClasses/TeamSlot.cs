/*
 * Team slot index with its level and gold conditions.
 */
namespace StaticClasses
{
    [System.Serializable]
    public struct TeamSlot
    {
        public int id;
        public int slot_index;
        public int condition_level;
        public int condition_gold;
    }
}
