using UnityEngine;

/// <summary>
/// Rush state: the offer of the last opponent found (rating for 0 to 3 stars, gold to grab) and
/// the player's rush fights.
/// </summary>
public class RushController : MonoBehaviour
{
    /// <summary>
    /// One rush fight seen from the player's side, with the other player and their team.
    /// </summary>
    public struct RushFight
    {
        public int id;
        public RushState state;
        public int gold;
        public int timestamp;
        public ServerResponces.UserData user;
        public ServerResponces.RushUserUnit[] units;
    }

    public static RushController Instance;

    public int[] rushReputation = new int[4];
    public int rushGoldMax;
    public RushFight[] rushList;

    private void Awake()
    {
        Instance = this;
    }
}
