namespace ServerRequests
{
    /// <summary>
    /// The player's registered raids (the static raid entry of each); null when there is none,
    /// and cleared once the raid is finished. The members are those of the last raid list.
    /// </summary>
    public class RaidData
    {
        public StaticClasses.Raid personalRaid;
        public StaticClasses.Raid clanRaid;
        public ServerResponces.RaidMember[] personalMembers;
        public ServerResponces.RaidMember[] clanMembers;
    }
}
