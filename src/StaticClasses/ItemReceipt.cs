/*
 * Ties an item_id to three condition item ids.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct ItemReceipt
    {
        public int id;
        public int item_id;
        public int condition_1_item_id;
        public int condition_2_item_id;
        public int condition_3_item_id;
    }
}
