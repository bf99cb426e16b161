/*
 * Describes one battle: its type, the enemy user for PVP fights, and, for city fights, the
 * defending NPCs spread over stages. InitCityDef is the only place stageData is created, so it
 * must run before GetEnemyUnit is asked for a non-PVP battle. CitiesData maps the static IDs of
 * captured cities to the user's own city IDs.
 */
using System.Collections.Generic;
using UnityEngine;


public class BattleData
{
    private        BattleStageData stageData;
    public BattleType BattleType { get; set; }
    public OtherUser  EnemyUser  { get; set; }
    
    public  List<Unit>      deffenseUnits = new List<Unit>();

    /// <summary>
    /// Maps the battle type to a numeric ID, and several types share a value. QUEST and
    /// CITY_CAPTURE give 2, RAID_CLAN gives 0, and RAID_PERSONAL, RUSH, LEAGUE and CLAN_WAR give 1.
    /// Any other type gives -1.
    /// </summary>
    public int BattleTypeID
    {
        get
        {
            switch (BattleType)
            {
                case BattleType.CITY_CAPTURE:
                case BattleType.QUEST:
                    return 2;
                case BattleType.RAID_PERSONAL:
                    return 1;
                case BattleType.RAID_CLAN:
                    return 0;
                case BattleType.RUSH:
                case BattleType.LEAGUE:
                case BattleType.CLAN_WAR:
                    return 1;
                default: return -1;
            }
        }
    }

    /// <summary>
    /// Only QUEST and CITY_CAPTURE count as non-PVP; every other type, unlisted ones included,
    /// counts as PVP.
    /// </summary>
    public bool IsPVP { get { return BattleType != BattleType.QUEST && BattleType != BattleType.CITY_CAPTURE; } }

    public void InitCityDef(int cityID)
    {
        List<Unit> cit = StaticData.Instance.Get.GetCityNpc(cityID);
        List<Unit> heavy = new List<Unit>();
        List<Unit> protect = new List<Unit>();
        
        stageData = new BattleStageData();
        
        for (int i = 0; i < cit.Count; i++)
        {
            if(cit[i].IsHeavy) heavy.Add(cit[i]);
            else protect.Add(cit[i]);
        }

        // Heavy units are placed first, starting at step 2. After each placement the step
        // AddToStage returned is decremented before the next unit.
        int hCount = 0;
        int lastStep = 2;
        while (hCount < heavy.Count)
        {
            lastStep = stageData.AddToStage(heavy[hCount], lastStep);
            hCount++;
            lastStep--;
        }

        int pCount = 0;
        // Protective units start again from step 2, whatever step the heavy units ended on.
        lastStep = 2;
        while (pCount < protect.Count)
        {
            lastStep = stageData.AddToStage(protect[pCount], lastStep);
            pCount++;
            lastStep--;
        }
    }

    public List<Unit> GetEnemyUnit(int stage)
    {
        // For PVP the stage argument is ignored, and the enemy's units come back in a new list, so
        // adding to or removing from it leaves EnemyUser.units unchanged.
        return !IsPVP ? stageData[stage] : new List<Unit>(EnemyUser.units);
    }
}

public class CitiesData
{
    private Dictionary<int, int> userCities = new Dictionary<int, int>();
    //key - статичный id города
    //value - id города пользователя
    public Dictionary<int, int> UserCities { get { return userCities; } }
    
    public void           AddCityID(int ID, int userCityID) { userCities.AddSafe(ID, userCityID); }
    public bool           IsCapturedCity(int ID)          { return userCities.ContainsKey(ID); }
    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for a city that isn't captured, so check
    /// IsCapturedCity first.
    /// </summary>
    public int            GetUserCityID(int ID)           { return userCities[ID]; }
    public int            GetStaticCityID(int userCityID) { return userCities.KeyByValue(userCityID); }
    public int            UserCityCount                   { get { return userCities.Count; } }
}
