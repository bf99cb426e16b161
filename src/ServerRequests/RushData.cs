namespace ServerRequests
{
    /// <summary>
    /// The player's rush state.
    /// </summary>
    public class RushData
    {
        public int attackerRating;
    }
}
