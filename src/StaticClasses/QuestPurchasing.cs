/*
 * Gem price tied to a number of purchases.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct QuestPurchasing
    {
        public int id;
        public int purchases_amount;
        public int gems;
    }
}
