using System;

namespace ServerResponces
{
    /// <summary>
    /// One clan war fight; is_win is 1 when the attacker won.
    /// </summary>
    [Serializable]
    public struct ClanWarFight
    {
        public int attacker_user_id;
        public int defender_user_id;
        public int is_win;
    }
}
