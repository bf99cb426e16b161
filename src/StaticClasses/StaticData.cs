/*
 * Loads game balance data from either a bundled ScriptableObject or a downloaded JSON text kept in
 * persistent storage, choosing by version number. It then fills lookup dictionaries and answers
 * typed queries. GetStaticVersion has to run before StartParseStatic, because it keeps or clears
 * the cached text that decides which source is parsed. SaveStaticText stores a newer download and
 * records its version for the next comparison. StartParseStatic drops the ScriptableObject
 * reference, fills the dictionaries and raises OnStaticParsed; most getters afterwards read
 * staticParsed directly, turning 1-based IDs into array indexes. The StaticClasses namespace holds
 * the serializable shapes that JsonUtility fills by field name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using StaticClasses;




public class StaticData : MonoBehaviour {

	/// <summary>
	/// Raised at the end of StartParseStatic, after every parse step has finished.
	/// </summary>
	public static Action OnStaticParsed;

	public static Singleton<StaticData> Instance = new Singleton<StaticData> ();
	// static file object    
	public StaticObject staticFile;
	const string STATIC_FILE_NAME = "static";
	// taxes
	public List<Tax> taxes;

	/// <summary>
	/// The parsed data that every getter reads; it is null until StartParseStatic runs, so getters
	/// called earlier throw.
	/// </summary>
	Data staticParsed;
	Data data;

	#region root fields
	public Dictionary<int, StaticUnit> unitsData = new Dictionary<int, StaticUnit> ();
	public Dictionary<int, UnitStat> unitStatsInfo = new Dictionary<int, UnitStat> ();
	public Dictionary<int, UnitTrainig> unitsTrainingData = new Dictionary<int, UnitTrainig> ();
	public Dictionary<int, TrainingGroup> unitsTrainingGroups = new Dictionary<int, TrainingGroup>();
	public Dictionary<int, QuestGroup> questGroups = new Dictionary<int, QuestGroup> ();
	public Dictionary<int, Quest> staticQuests = new Dictionary<int, Quest> ();
	public Dictionary<int, League> leagues = new Dictionary<int, League> ();
	public Dictionary<int, Raid> raids = new Dictionary<int, Raid> ();
	Dictionary<int, Island> islands = new Dictionary<int, Island>();
	Dictionary<int, City> cities = new Dictionary<int, City>();
	List<ScienceUpgrade> commonScienceUpgrades = new List<ScienceUpgrade>();
	public Dictionary<int, ScienceUnit> unitScience = new Dictionary<int, ScienceUnit> ();
	#endregion

	public int StaticVersion
	{
		get
		{
			// -1 means not yet read. Caching the bundled version keeps it available after
			// StartParseStatic sets staticFile to null, provided it was read before that.
			if(staticVersion == -1)
			{
				staticVersion = staticFile.data.static_version;
			}
			return staticVersion;
		}
	}


	int staticVersion = -1;

	string PathToStatic
	{
		get
		{
			return Application.persistentDataPath + "/static.json";
		}
	}

	string staticDataText = string.Empty;
	/// <summary>
	/// The downloaded file wins only when the version stored in PlayerPrefs is strictly greater
	/// than the bundled one. For example, local 12 against bundled 10 keeps the text and returns
	/// "12"; local 10 against bundled 10 deletes the file and returns "10". Int32.Parse throws if
	/// the stored version text is not numeric.
	/// </summary>
	public string GetStaticVersion()
	{
        LogController.Log("Static version find.", LogController.LogType.Warning);
		bool isLocalStatic = File.Exists(PathToStatic);
		// The file is read only while nothing is cached, so later calls reuse the text already
		// loaded.
		if(isLocalStatic && string.IsNullOrEmpty(staticDataText))
			staticDataText = File.ReadAllText (PathToStatic);
		
		// Without a file the local version counts as 0, so the bundled data is chosen unless its
		// version is negative.
		string localStaticVersion = isLocalStatic ? PlayerPrefsController.StaticDataVersion :  "0";
		string inbuildVersion = StaticVersion +string.Empty;

		string usingVersion;

		if(Int32.Parse( localStaticVersion) > StaticVersion)
		{
			usingVersion = localStaticVersion;
            LogController.Log("Used Server Static", LogController.LogType.Warning);
        }
		else
		{
			usingVersion = inbuildVersion;
			if(isLocalStatic)
			{
				// An empty text makes StartParseStatic fall back to the bundled data, and deleting
				// the file stops an outdated download from being used again.
				staticDataText = string.Empty;
				File.Delete(PathToStatic);
			}
            LogController.Log("Used Local Static", LogController.LogType.Warning);
        }
            LogController.Log("Static version is - ." + usingVersion, LogController.LogType.Warning);
        return usingVersion;
	}



	/// <summary>
	/// Writes the JSON to disk, caches it for StartParseStatic, and records its version so the next
	/// GetStaticVersion compares against it.
	/// </summary>
	public void SaveStaticText(string staticText)
	{
		File.WriteAllText (PathToStatic, staticText);
		staticDataText = staticText;
		PlayerPrefsController.StaticDataVersion = ParseVersion(staticDataText);
	}

	/// <summary>
	/// Reads the version from the first 25 characters only: the value must be enclosed in double
	/// quotes after the first colon, e.g. {"static_version":"7", gives "7". Text shorter than 25
	/// characters makes Substring throw.
	/// </summary>
	private string ParseVersion(string staticText)
	{
		string versionText = staticText.Substring(0, 25); // max for : "static_version": 000x  25 chars

		int indexColonPos = versionText.IndexOf(':'); //  find for :


		// IndexOf gives the position of the opening quote, and +1 moves to the first character of
		// the number.
		int startVersionNum = versionText.IndexOf('"', indexColonPos + 1) + 1; // find '"'

		int endVersionNum = versionText.IndexOf('"', startVersionNum);// find second '"'

		int count = endVersionNum - startVersionNum;

		return versionText.Substring(startVersionNum, count);// number of version
	}


    /// <summary>
    /// Uses the bundled data when no downloaded text is cached; otherwise it deserializes that text
    /// with JsonUtility. The parse steps then build each lookup dictionary from the chosen data.
    /// </summary>
    public void StartParseStatic() {
		ServerController.Instance.Get.loadController.SetLoadingStep(2);
            staticParsed = staticDataText == string.Empty ? staticFile.data : JsonUtility.FromJson<Data>(staticDataText);
		// From here on staticFile is null; only staticParsed and the dictionaries remain as
		// sources.
		this.staticFile = null;

		PareseQuestGroups (staticParsed.quest_groups);
		ParseUnitStatsInfo (staticParsed.units_stats);
		ParseUnits(staticParsed.units);
		ParseUnitsTraining (staticParsed.units_training);
		ParseIslands (staticParsed.islands);
		ParseLeagues (staticParsed.leagues);
		ParseRaids (staticParsed.raids);
		ParseScienceUnit (staticParsed.science_unit);
		ParseScienceUpgrade (staticParsed.science);


		OnStaticParsed.InvokeSafe();
    }


	#region parse root parts(units, units stats, levels and etc)
	/// <summary>
	/// team_slots starts at slot 2: slot 2 is element 0 and slot 3 is element 1, which is why the
	/// total count adds 2.
	/// </summary>
	public TeamSlot GetSlotInfo(int slotIndex)
	{
		return staticParsed.team_slots[slotIndex - 2];
	}

	public int GetaTotalSlotsCount()
	{
		return staticParsed.team_slots.Length + 2;
	}

	public StaticUnit GetUnit(int ID)
	{
		return unitsData[ID];
	}

	/// <summary>
	/// Treats the entries as sorted by user_level and returns entry k when the player's level lies
	/// in [level of k, level of k+1). With levels 1, 5, 10 and a player at 7, entry 5 is used. A
	/// level below the first entry or at or above the last one returns 0.
	/// </summary>
	public int FindQuestPointsLimit()
	{

		int quest_points_limitID = 0;
		for(int i = 1;  i < staticParsed.quest_points_limit.Length;i++)
		{
			int level = PlayerData.Instance.level;
			if(level >= staticParsed.quest_points_limit[quest_points_limitID].user_level && level < staticParsed.quest_points_limit[i].user_level)
			{
				return staticParsed.quest_points_limit[quest_points_limitID].quest_points_limit;
			}
			quest_points_limitID++;
		}
		return 0;
	}

	/// <summary>
	/// Keyed by unit ID; Dictionary.Add throws on a duplicate ID.
	/// </summary>
	void ParseUnits(StaticUnit[] u)
	{
		unitsData.Clear ();
		for (int i = 0; i < u.Length; i++) {
			unitsData.Add (u[i].id,u[i]);
		}
	}

	public void ParseUnitStatsInfo(UnitStat[] stats)
	{
		unitStatsInfo.Clear();
		for(int i = 0; i < stats.Length; i++)
		{
			unitStatsInfo.Add(stats[i].id, stats[i]);
		}
	}

	/// <summary>
	/// Groups training records by intensity ID. Each intensity that has at least one bonus creates
	/// its group the first time it is seen, with the name and science condition taken from that
	/// first record, and then the whole record is appended. A record with several such intensities
	/// therefore ends up in several groups.
	/// </summary>
	void ParseUnitsTraining(UnitTrainig[] u)
	{
		unitsTrainingData.Clear ();
		for (int i = 0; i < u.Length; i++) {
			UnitTrainig single = u[i];

			for (int j = 0; j < single.intensity.Length; j++) {

				if(single.intensity[j].bonus.Length>0)
				{
					int ID = single.intensity[j].id;
					string name = single.intensity[j].name;
					if(!unitsTrainingGroups.ContainsKey(ID))
					{
						TrainingGroup tg = new TrainingGroup ();
						tg.ID = ID;
						tg.Name = name;
						tg.science_condition_id = single.condition_science_branch_upgrade_id;
						unitsTrainingGroups.Add(ID, tg);
					}
					unitsTrainingGroups [ID].unitTrainings.Add (single);
				}
			}

		}
	}

	/// <summary>
	/// Collects at most two class IDs whose unlock level equals the given level and reports whether
	/// curClass is among them. A level that unlocks no class returns false, and an unknown unitType
	/// throws KeyNotFoundException.
	/// </summary>
	public bool CheckClassUpdated(int level, int curClass, int unitType)
	{
		List<int> classesIDs = new List<int>();

		StaticUnit unit = unitsData[unitType];

		for(int i = 0; i < unit.unit_class.Length; i++)
		{
			if(level == unit.unit_class[i].condition_unit_level)
			{
				classesIDs.Add(unit.unit_class[i].id);
				if(classesIDs.Count == 2)
				{
					break;
				}
			}
		}
		return classesIDs.Contains(curClass);
	}

	/// <summary>
	/// Returns null when none of the unit's classes has this ID.
	/// </summary>
	public UnitClass GetClass(int unitType,int ID)
	{
		UnitClass curClass = null;

		StaticUnit unit = unitsData[unitType];

		for(int i = 0; i < unit.unit_class.Length; i++)
		{
			if(unit.unit_class[i].id == ID)
			{
				curClass = unit.unit_class[i];
				break;
			}
		}
		return curClass;
	}

	/// <summary>
	/// Reads level index 0 and skill index 0, so a unit without levels or skills throws.
	/// </summary>
	public Skills GetUnitSkill(int unitID)
	{
		return unitsData [unitID].GetLevel(0).skills[0];
	}
	#endregion
	#region parse content part(quests,islands,cities)

	/// <summary>
	/// Clears both maps first. Each group then gets a questsIDs list parallel to its quests array,
	/// which GetQuestByID uses to turn an ID into a position. Because QuestGroup is a struct, the
	/// list is set on the array element before the copy is stored.
	/// </summary>
	public void PareseQuestGroups(QuestGroup[] qg)
	{
		questGroups.Clear();
		staticQuests.Clear();
		for(int i = 0; i < qg.Length; i++)
		{
			qg[i].questsIDs = new List<int>(ParseQuests(qg[i].quests));
			questGroups.Add(qg[i].id, qg[i]);
		}
	}

	/// <summary>
	/// Every quest is also registered globally, so the same quest ID appearing twice, even in
	/// different groups, makes Add throw.
	/// </summary>
	int[] ParseQuests(Quest[] q)
	{
		int[] questsIDs = new int[q.Length];
		for(int i = 0; i < questsIDs.Length; i++)
		{
			questsIDs[i] = q[i].id;
			staticQuests.Add(q[i].id, q[i]);
		}
		return  questsIDs;
	}

	/// <summary>
	/// The cities of every island go into one shared map keyed by city ID.
	/// </summary>
	public void ParseIslands(Island[] islands)
	{
		cities.Clear();
		this.islands.Clear();
		for(int i = 0; i < islands.Length; i++)
		{
			this.islands.Add(islands[i].id, islands[i]);
			ParseCities(islands[i].city);
		}
	}


	public void ParseCities(City[] cities)
	{
		for(int i = 0; i < cities.Length; i++)
		{
			this.cities.AddSafe(cities[i].id, cities[i]);
		}
	}

	public City GetCity(int id)
	{
		return cities.GetSafe(id);
	}

	public void SetCityBuilding(int cityID, int buildingID)
	{
		GetCity(cityID).buildingsIDs.AddSafe(buildingID);
	}


	/// <summary>
	/// Looks in the parsed island array, indexed by the player's 1-based currentIsland. Each NPC
	/// entry is expanded count times, and each unit gets the entry's array index as its ID: npc[0]
	/// with count 3 and npc[1] with count 2 give IDs 0, 0, 0, 1, 1. Returns null when the city is
	/// not on that island.
	/// </summary>
	public List<Unit> GetCityNpc(int cityID)
	{
		Island curIsland = staticParsed.islands[PlayerData.Instance.currentIsland - 1];
		List<Unit> us = null;
		City city = null;

		for(int i = 0; i < curIsland.city.Length; i++)
		{
			if(curIsland.city[i].id == cityID)
			{
				city = curIsland.city[i];
				break;
			}
		}

		if (city!=null )
		{
			us = new List<Unit>();
			for(int j = 0; j < city.npc.Length;j++)
			{
				CityNPC singleCityNPC = city.npc[j];

				for(int n = 0; n < singleCityNPC.count;n++)
				{
					us.Add(new Unit{ ID = j, heroClass = singleCityNPC.unit_class_id, unitID = singleCityNPC.unit_id});
					us[us.Count-1].InitBaseStat(singleCityNPC.primary_stat, -1f ,-1f);
				}

			}
		}

		return us;
	}

	#endregion
	#region parse leagues

	public void ParseLeagues(League[] l)
	{
		leagues.Clear();
		for(int i = 0; i < l.Length; i++)
		{
			leagues.Add(l[i].id, l[i]);
		}
	}
	#endregion

	#region analitics
	public Task GetAchievment(int ID)
	{
		return staticParsed.tasks [ID - 1];
	}
	#endregion
	#region get logic from static
	public ClanLevel GetClanLevelInfo(int level)
	{
		return staticParsed.clan_level [level - 1];
	}

	/// <summary>
	/// A linear search by name; an unknown key throws ArgumentException instead of returning a
	/// default.
	/// </summary>
	public float GetConst(string key)
	{
		for(int i = 0; i < staticParsed.constants.Length; i++)
		{
			if(staticParsed.constants[i].name == key)
			{
				return staticParsed.constants[i].value;
			}
		}
		throw new ArgumentException("Constant does not find in balance");
	}

	public ExpLevel GetUserLevelInfo(int level)
	{
		return staticParsed.exp_level [level - 1];
	}

	/// <summary>
	/// Indexes the array directly with the 0-based divisionID, unlike the leagues dictionary, which
	/// is keyed by id.
	/// </summary>
	public League GetLeague(int divisionID)
	{
		return staticParsed.leagues [divisionID];
	}

	public Building GetBuilding(int ID)
	{
		return staticParsed.buildings [ID - 1];
	}

	public float GetTaxKoeff(int hoursLeft)
	{
		return GetTaxInfo (FindCurTaxPeriodIndex(hoursLeft)).koeff;
	}

	/// <summary>
	/// Zero hours is counted as 1 before matching. Returns the first period whose inclusive
	/// [hour_from, hour_to] contains the hours; hours outside every period fall to the last one.
	/// With periods 1–6 and 7–24, 0 gives index 0 and 30 gives index 1.
	/// </summary>
	public int FindCurTaxPeriodIndex(int hoursLeft)
	{
		if(hoursLeft == 0)
		{
			hoursLeft = 1;
		}
		for(int i = 0; i < staticParsed.tax.Length;i++)
		{
			if(hoursLeft >= staticParsed.tax[i].hour_from && hoursLeft <= staticParsed.tax[i].hour_to)
			{
				return i;	
			}
		}
		return staticParsed.tax.Length - 1;
	}

	public Tax GetTaxInfo(int periodIndex)
	{
		return staticParsed.tax[periodIndex];
	}

	public void ParseRaids(Raid[] raidsToParse)
	{
		raids.Clear();
		foreach(Raid raid in raidsToParse)
		{
			raids.Add(raid.id, raid);
		}
	}

	/// <summary>
	/// Returns the first raid in dictionary enumeration order whose difficulty matches and whose
	/// inclusive level range contains the player's level, or null if none does.
	/// </summary>
	public Raid GetRaidByLvl(int difficulty)
	{
		foreach(KeyValuePair<int, Raid> r in raids)
		{
			if(r.Value.CheckUserRaid(difficulty))
			{
				return r.Value;
			}
		}
		return null;
	}

	public Rush GetRush(int playerLevel)
	{
		return staticParsed.rush[playerLevel - 1];
	}
	#endregion

	#region train

	public TrainingGroup GetTrainingGroup(int ID)
	{
		return unitsTrainingGroups[ID];
	}

	/// <summary>
	/// Built by ParseUnitsTraining; GetUnitTraining takes a position in the list, not a unit or
	/// training ID.
	/// </summary>
	public class TrainingGroup
	{
		public int ID;
		public int science_condition_id;
		public string Name;

		public List<UnitTrainig> unitTrainings = new List<UnitTrainig>();

		public UnitTrainig GetUnitTraining(int ID)
		{
			return unitTrainings [ID];
		}
	}


	#endregion
	#region parse and get science logic

	/// <summary>
	/// Unlike the other parse steps this one does not clear unitScience first, and Add throws on an
	/// ID already present.
	/// </summary>
	public void ParseScienceUnit(ScienceUnit[] root)
	{
		for(int i = 0; i < root.Length; i++)
		{
			ScienceUnit unit = root[i];
			unitScience.Add(unit.id,unit);
		}
	}

	/// <summary>
	/// Flattens the upgrades of all science branches into one list in branch order, so
	/// GetScienceUpgrade uses id − 1 as a position across every branch.
	/// </summary>
	void ParseScienceUpgrade(Science[] science)
	{
		commonScienceUpgrades.Clear();
		for(int i = 0; i < science.Length; i++)
		{
			for(int j = 0; j < science[i].upgrade.Length; j++)
			{
				commonScienceUpgrades.AddSafe(science[i].upgrade[j]);
			}
		}
	}

	public ScienceUnitUpgrade[] GetScienceUnitBranch(int branchID)
	{
		return staticParsed.science_unit [branchID - 1].upgrade;
	}

	public ScienceUpgrade GetScienceUpgrade(int id)
	{
		return commonScienceUpgrades[id - 1];
	}

	public ScienceSkill GetScienceSkill(int branchID)
	{
		return staticParsed.science_skill [branchID];
	}


	public Science GetScienceGeneral(int branchID)
	{
		return staticParsed.science [branchID];
	}

	public ScienceUnit GetScienceUnit(int branchID)
	{
		return staticParsed.science_unit [branchID];
	}

	/// <summary>
	/// Counts 30 upgrades per unit branch: skill IDs 1–30 belong to branch 0 and 31–60 to branch 1.
	/// For example, skillID 45 gives branch 44 / 30 = 1 and upgrade 44 − 30 = 14.
	/// </summary>
	public ScienceUnitUpgrade GetScienceUnitSkill(int skillID)
	{	
		int branchID = (skillID - 1) / 30;


		return staticParsed.science_unit [branchID].upgrade [skillID - 1 - branchID * 30];
	}
	#endregion
	#region  Items

	public Item GetItem(int itemID)
	{
		return staticParsed.items[itemID - 1];
	}

	public Stat GetItemStatInfo(int statID)
	{
		return staticParsed.item_stats[statID - 1];
	}

	public Item[] GetAllItems() {
		return staticParsed.items;
	}
	/// <summary>
	/// Expects items grouped by level. It collects the first consecutive run of the requested level
	/// and stops at the first different level after it; a level with no items gives an empty list.
	/// </summary>
	public List<Item> GetItemsLevel(int level)
	{
		List<Item> items = new List<Item>();

		bool catch_level = false;
		for(int i = 0; i < staticParsed.items.Length; i++)
		{
			if(staticParsed.items[i].level == level)
			{
				items.Add(staticParsed.items[i]);
				catch_level = true;
			}
			else if(catch_level == true)
				break;
		}
		return items;
	}
	#endregion

	#region  ClanWar

	public ClanWarZoneBonus GetClanWarZoneBonus(int regionID, int level)
	{
		// regionID is 1-based; an id past the last zone returns null.
		return regionID <= staticParsed.clan_war_zone.Length ? staticParsed.clan_war_zone[regionID - 1].bonus[level - 1] : null;
	}

	#endregion

	/// <summary>
	/// Treats entries as ascending armor thresholds and returns the percent of the band [from of i,
	/// from of i+1). With thresholds 0, 100, 200, armor 150 gives entry 1. Armor at or past the
	/// last threshold, or below the first one, gets the last entry's percent.
	/// </summary>
	public float GetArmorPercent(int armor)
	{
		for(int i = 0; i < staticParsed.units_armor.Length - 1; i++)
		{
			if(armor >= staticParsed.units_armor[i].armor_from && armor < staticParsed.units_armor[i + 1].armor_from)
			{
				return staticParsed.units_armor[i].damage_block_percent;
			}
		}
		return staticParsed.units_armor[staticParsed.units_armor.Length - 1].damage_block_percent;
	}

	#region Story
	public StoryLine GetStory(int storyID)
	{
		return staticParsed.storyline[storyID - 1];
	}

	/// <summary>
	/// Searches the results of every storyline for the ID and returns the storyline it opens, or -1
	/// when no result matches.
	/// </summary>
	public int GetStoryLineByResID(int resultID)
	{
		for(int i = 0; i < staticParsed.storyline.Length; i++)
		{
			for(int j = 0; j < staticParsed.storyline[i].results.Length; j++)
			{
				if(resultID == staticParsed.storyline[i].results[j].id)
				{
					return staticParsed.storyline[i].results[j].opening_storyline_id;
				}
			}
		}
		return -1;
	}
	#endregion
}

/// <summary>
/// Asset holding the bundled Data, which is parsed when no newer downloaded text is cached.
/// </summary>
public class StaticObject : ScriptableObject {

    public Data data;



}



namespace StaticClasses
{
    #region data
    /// <summary>
    /// JsonUtility fills fields by name, so these names must match the keys of the JSON text.
    /// </summary>
    [Serializable]
    public class Data
    {
        public int static_version;
        public QuestPurchasing[] quest_points_purchasing;
        public Rush[] rush;
        public Tax[] tax;
        public Item[] items;
        public Stat[] item_stats;
        public ClanWarZone[] clan_war_zone;
        public Building[] buildings;
        public TeamSlot[] team_slots;
        public Inapps[] inapps;
        public Constants[] constants;
        public ClanLevel[] clan_level;
        public ClanCountries[] clan_countries;
        public ExpLevel[] exp_level;
        public League[] leagues;
        public QuestGroup[] quest_groups;
        public QuestPointLimit[] quest_points_limit;
        public Science[] science;
        public ScienceSkill[] science_skill;
        public ScienceUnit[] science_unit;
        public UnitGenerationDonate[] unit_generation_donate;
        public UnitGenerationSearch[] unit_generation_search;
        public Island[] islands;
        public StaticUnit[] units;
        public UnitStat[] units_stats;
        public UnitTrainig[] units_training;
        public UnitSell unit_sell;
        public Events[] events;
        public Task[] tasks;
        public Stock[] stock;
        public Raid[] raids;
        public UnitArmor[] units_armor;
        public StoryLine[] storyline;
    }
    #endregion
    #region islands cities
    [Serializable]
    public class Island
    {
        public int id;
        public string name;
        public City[] city;
    }
    [Serializable]
    public class City
    {
        public int id;
        public string name;
        public string description;
        public int tax_gold;
        public int tax_gems;
        public int occupation_condition_gold;
        public int occupation_exp_reward;
        public int occupation_gold_reward;
        public int occupation_gems_reward;
        public int condition_city_id;
        public int type;
        public List<int> buildingsIDs = new List<int>();
        public CityNPC[] npc;

        /// <summary>
        /// Type 3 or below gives 1, types 4–5 give 2, and anything above 5 gives 3.
        /// </summary>
        public int BuildingsCountLimit
        {
            get
            {
                return type <= 3 ? 1 : type > 3 && type <= 5 ? 2 : 3;
            }
        }

        public bool IsCapital
        {
            get
            {
                return type == 5;
            }
        }
    }
    [Serializable]
    public class CityNPC
    {
        public int id;
        public int unit_id;
        public int unit_class_id;
        public int count;
        public int primary_stat;
    }
    #endregion
    #region  quests

    [Serializable]
    public struct QuestGroup
    {
        public int id;
        public int condition_quest_group_id;
        public string name;
        public string description;
        public int reputation_max;
        public int gen_quests_min;
        public int gen_quests_max;
        public Quest[] quests;
        public List<int> questsIDs;

        /// <summary>
        /// questsIDs stays null until PareseQuestGroups fills it, so calling this earlier throws.
        /// </summary>
        public bool HaveQuestID(int questID)
        {
            return this.questsIDs.Contains(questID);
        }

        /// <summary>
        /// An unknown ID makes IndexOf return -1, and the array access then throws.
        /// </summary>
        public Quest GetQuestByID(int questID)
        {
            return quests[questsIDs.IndexOf(questID)];
        }
    }
    #endregion
    #region  Units

    [Serializable]
    public class StaticUnit
    {
        public int id;
        public string name;
        public int primary_stat_id;
        public int secondary_stat_id;
        public int group_id;
        public UnitClass[] unit_class;
        public UnitLevel[] level;
        public UnitRareness[] rareness;

        public UnitLevel GetLevel(int Level)
        {
            return level[Level];
        }

        /// <summary>
        /// Returns classes as a pair: the first class whose unlock level matches and the entry
        /// right after it. No match gives null, and a match on the last entry makes i + 1 fall out
        /// of range.
        /// </summary>
        public UnitClass[] CurUnitClasses(int unitLevel)
        {
            for (int i = 0; i < unit_class.Length; i++)
            {
                if (unitLevel == unit_class[i].condition_unit_level)
                {
                    return new[] { unit_class[i], unit_class[i + 1] };
                }
            }
            return null;
        }


        /// <summary>
        /// Class IDs run across all units, with unit_class.Length classes per unit, so local index
        /// = classID − 1 − (id − 1) × length. For unit 3 with 2 classes, classID 6 gives 6 − 1 − 4
        /// = 1. Class 0 means no class.
        /// </summary>
        public UnitClass GetClass(int classID)
        {
            return classID == 0 ? null : unit_class[classID - 1 - (id - 1) * unit_class.Length];
        }
    }


    [Serializable]
    public class UnitClass
    {
        public int id;
        public int condition_unit_level;
        public int condition_gems;
        public Bonus[] bonus;
    }
    #endregion
    #region Leagues



    [Serializable]
    public struct League
    {
        public int id;
        public string name;
        public string description;
        public int max_rating;
        public int min_rating;
        public int tourn_fight_lose_gold;
        public int tourn_fight_win_gold;
        public int tourn_win_1_gems;
        public int tourn_win_1_gold;
        public int tourn_win_2_gems;
        public int tourn_win_2_gold;
        public int tourn_win_3_gems;
        public int tourn_win_3_gold;
        public int tourn_win_other_gems;
        public int tourn_win_other_gold;

        /// <summary>
        /// Places 1–3 have their own rewards; any other place, 0 included, gets the "other" values.
        /// </summary>
        public int GetTournamentGems(int place)
        {
            switch (place)
            {
                case 1: return tourn_win_1_gems;
                case 2: return tourn_win_2_gems;
                case 3: return tourn_win_3_gems;
                default: return tourn_win_other_gems;
            }
        }

        public int GetTournamentGold(int place)
        {
            switch (place)
            {
                case 1: return tourn_win_1_gold;
                case 2: return tourn_win_2_gold;
                case 3: return tourn_win_3_gold;
                default: return tourn_win_other_gold;
            }
        }
    }
    #endregion
    #region raid
    [Serializable]
    public class Raid
    {
        public int id;
        public int user_level_from;
        public int user_level_to;
        public int difficulty;

        public RaidPersonal[] personal_reward;
        public RaidClan[] clan_reward;

        /// <summary>
        /// The player-level range is inclusive at both ends.
        /// </summary>
        public bool CheckUserRaid(int difficulty)
        {
            return (this.difficulty == difficulty) && (PlayerData.Instance.level >= user_level_from) && (PlayerData.Instance.level <= user_level_to);
        }
    }
    #endregion
    #region  rush
    [Serializable]
    public class Rush
    {
        public int id;
        public int user_level;
        public int condition_gold_search;
        public int condition_gold_change;
        public int condition_time_search;
        public float reward_gold_limit_percent;
        public int reward_gold_limit_absolute;
        public int reward_min_from;
        public int reward_min_to;
        public int max_opponent_level;
    }
    #endregion
    #region entities
    [Serializable]
    public class ClanWarZone
    {
        public int id;
        public string name;
        public string description;
        public bool is_default;
        public ClanWarZoneBonus[] bonus;
    }

    [Serializable]
    public class ClanWarZoneBonus
    {
        public int id;
        public int clan_war_zone_id;
        public int clan_level_id;
        public int gold_min;
        public int gold_max;
        public int gems_min;
        public int gems_max;
    }
    #endregion
    #region clan
    [Serializable]
    public struct ClanLevel
    {
        public int id;
        public int exp_limit;
        public int members_count;
        public int coleader_count;
        public int reward_training_points;
        public int reward_quest_points_limit;
        public float reward_income_bonus_leader;
        public float reward_income_bonus_coleader;
        public float reward_income_bonus_member;

        /// <summary>
        /// ADMIN gets the leader bonus, and any role other than COLEADER or ADMIN gets the member
        /// bonus.
        /// </summary>
        public float GetLeaderBonus(int role)
        {
            switch ((ClanRole)role)
            {
                case ClanRole.COLEADER: {
                        return reward_income_bonus_coleader;
                    }
                case ClanRole.ADMIN: {
                        return reward_income_bonus_leader;
                    }
                default: {
                        return reward_income_bonus_member;
                    }
            }
        }
    }
    #endregion
    #region  Units
    /// <summary>
    /// GetArmorPercent reads these entries as ascending thresholds.
    /// </summary>
    [Serializable]
    public class UnitArmor
    {
        public int armor_from;
        public float damage_block_percent;
    }
    #endregion
}
