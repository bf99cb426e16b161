using System;

namespace ServerResponces
{
    /// <summary>
    /// A zone held by the user's clan and its daily income.
    /// </summary>
    [Serializable]
    public struct ClanWarZone
    {
        public int income_gold;
        public int income_gems;
    }
}
