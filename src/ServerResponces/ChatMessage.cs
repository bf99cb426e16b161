using System;

namespace ServerResponces
{
    /// <summary>
    /// One chat line with its sender and the sender's clan (clan id 0 = none).
    /// </summary>
    [Serializable]
    public struct ChatMessage
    {
        public string message;
        public int timestamp;
        public UserData user_model;
        public ClanModel clan_model;
    }
}
