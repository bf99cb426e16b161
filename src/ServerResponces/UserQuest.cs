using System;

namespace ServerResponces
{
    /// <summary>
    /// A user's quest: id names this record, quest_id the static quest.
    /// </summary>
    [Serializable]
    public class UserQuest
    {
        public int id;
        public int quest_id;
        public int reward_gold;
        public int reward_gems;
    }
}
