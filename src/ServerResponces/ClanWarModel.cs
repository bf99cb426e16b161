using System;

namespace ServerResponces
{
    /// <summary>
    /// The running clan war: phase 1 searching, 2 fighting; timestamp ends the current phase.
    /// </summary>
    [Serializable]
    public class ClanWarModel
    {
        public int phase;
        public int timestamp;
        public int clan_1_id;
        public int clan_1_score;
        public int clan_2_score;
    }
}
