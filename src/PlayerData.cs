/*
 * Central player model: it extends User with one container per game area, all created in the
 * constructor and reached through the static Instance. SetUserData copies the server's user fields
 * onto this object. CacheResources snapshots gold, crystals, level, rush rating, glory and item
 * count. GetResDifference then reports each of these as the change since that snapshot.
 */
using ServerRequests;
using StaticClasses;
using UnityEngine;

public class PlayerData : User
{
    public              static int curStoryLine = 1;
    public static       PlayerData Instance;
    public              QuestData questInfo;
    public              AchievData achievData;
    public              CitiesData citiesData;
    public              RaidData   raidData;
    public              TaxData    taxData;
    public              RushData   rushData;
    public              ScienceData scienceData;
    public              ItemsData  itemsData;
    public              OtherUser  otherUser;
    public              UserUnitsData unitsData;
    public              TutorialData tutorialData;
    public              int        currentlySiegedCity;
    public              int        currentQuest;
    public              int currentIsland;
    
    /// <summary>
    /// Used both for the cached snapshot and for the differences computed from it.
    /// </summary>
    public struct ResAmount
    {
        public int gold;
        public int crystals;
        public int greenCrystals;
        public int level;
        public int rushRating;
        public int glory;
        public int itemsCount;
    }

    private ResAmount cachedResAmount;

    public              PlayerData()
    {
        questInfo       = new QuestData();
        achievData      = new AchievData();
        citiesData      = new CitiesData();
        taxData         = new TaxData();
        raidData        = new RaidData();
        rushData        = new RushData();
        otherUser       = new OtherUser();
        scienceData     = new ScienceData();
        itemsData       = new ItemsData();
        unitsData       = new UserUnitsData();
        tutorialData    = new TutorialData();
        cachedResAmount = new ResAmount();
    }

    /// <summary>
    /// Copies only the listed fields; any other User members keep their current values.
    /// </summary>
    public void SetUserData(User data) 
    {
        ID                  = data.ID;
        gold                = data.gold;
        crystals            = data.crystals;
        level               = data.level;
        questPoints         = data.questPoints;
        name                = data.name;
        glory               = data.glory;
        power               = data.power;
        leagueDivision      = data.leagueDivision;
        exp                 = data.exp;
        clanID              = data.clanID;
        clanName            = data.clanName;
    }

    /// <summary>
    /// Call this before GetResDifference. Until it runs, the cache holds zeros and each difference
    /// equals the current total.
    /// </summary>
    public void CacheResources()
    {
        cachedResAmount.gold        = gold;
        cachedResAmount.crystals    = crystals;
        cachedResAmount.level       = level;
        cachedResAmount.rushRating  = rushData.attackerRating;
        cachedResAmount.glory       = glory;
        cachedResAmount.itemsCount  = itemsData.Count;
    }

    /// <summary>
    /// Each field is current minus cached. For example, 500 gold now after caching 350 gives 150,
    /// and spending gives a negative value.
    /// </summary>
    public ResAmount GetResDifference()
    {
        return new ResAmount() 
        {
            gold = gold -  cachedResAmount.gold,
            crystals = crystals - cachedResAmount.crystals,
            level = level - cachedResAmount.level,
            rushRating = rushData.attackerRating - cachedResAmount.rushRating,
            glory = glory - cachedResAmount.glory,
            itemsCount = itemsData.Count - cachedResAmount.itemsCount,
        };
    }
}

/// <summary>
/// Another player's profile, units and clan; BattleData takes its units as the PVP enemy.
/// </summary>
public class OtherUser
{
    public User userData;
    public Unit[] units;
    public Clan clanData;
}
