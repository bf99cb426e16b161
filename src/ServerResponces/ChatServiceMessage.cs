using System;

namespace ServerResponces
{
    /// <summary>
    /// A clan invite to the user or a join request to the user's clan, with the sending user.
    /// </summary>
    [Serializable]
    public struct ChatServiceMessage
    {
        public int id;
        public string message;
        public int timestamp;
        public UserData user_model;
        public int clan_id;

        /// <summary>
        /// A request is addressed to the user's own clan; an invite comes from another clan.
        /// </summary>
        public bool IsInvite { get { return clan_id != PlayerData.Instance.clanID; } }
    }
}
