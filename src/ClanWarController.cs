/*
 * A singleton that holds the player's clan war state: the current war, the enemy clan, the fights
 * and the zones. Its static helpers read through the singleton, so the UI can ask whether a war
 * exists, its phase and phase label, and the total income from all zones.
 */
using UnityEngine;

public class ClanWarController : MonoBehaviour {

    public ServerResponces.ClanWarModel UserClanWar { get; set; }
    public Clan EnemyClan { get; set; }
    public ServerResponces.ClanWarFight[] ClanWarFights { get; set; }
    /// <summary>
    /// A null fights array counts as zero, while ZonesCount reads the zones array without such a
    /// check.
    /// </summary>
    public static int ClanWarFightsCount { get { return Instance.Get.ClanWarFights == null ? 0 : Instance.Get.ClanWarFights.Length; } }
    private ServerResponces.ClanWarZone[] clanWarZones;
    /// <summary>
    /// Zones can only be set from outside; reads go through ZonesCount and GetTotaIncome.
    /// </summary>
    public ServerResponces.ClanWarZone[] ClanWarZones { set { clanWarZones = value; } }
    public static int ZonesCount { get { return Instance.Get.clanWarZones.Length; } }

    #region Static
    public static Singleton<ClanWarController> Instance = new Singleton<ClanWarController>();

    public static bool IsHaveClanWar {  get { return Instance.Get.UserClanWar != null; } }
    /// <summary>
    /// The phase is 0 when there is no war.
    /// </summary>
    public static int Phase { get { return IsHaveClanWar ? Instance.Get.UserClanWar.phase : 0; } }

    public static void GetTotaIncome(out int incomeGold, out int incomeCrystals)
    {
        incomeGold = 0;
        incomeCrystals = 0;

        var zones = Instance.Get.clanWarZones;
        // Sums over all zones; for example, zones giving 100 and 50 gold total 150.
        for (int i = 0; i < zones.Length; i++)
        {
            incomeGold += zones[i].income_gold;
            incomeCrystals += zones[i].income_gems;
        }
    }

    public static string GetCurPhaseLabel()
    {
        switch (Phase)
        {
            case 1: return "L_SearchOpponents";
            case 2: return "L_ClanWarForRegion";
            // Any phase other than 1 or 2 gives an empty key.
            default: return string.Empty;
        }
    }
    #endregion
}
