using System;
using StaticClasses;

/// <summary>
/// A hero: the player's, an opponent's, a hire candidate or a city NPC. Stats are derived from
/// static data: a stat is the unit's base value plus every bonus for it in the static level rows up
/// to its level, in its class and, for the player's own units, in the items it wears. Bonus stat
/// ids are UnitStatIDs + 1.
/// </summary>
public class Unit : IComparable<Unit>
{
    private const int HEAVY_GROUP = 1;

    public int ID;
    public int unitID;
    public int heroClass;
    public int level;
    public bool inTeam;
    public int position_x;
    public int position_y;
    public int userOvnerID;
    /// <summary>
    /// Base strength, agility and intelligence, in UnitStatIDs order.
    /// </summary>
    public float[] baseStats = new float[3];

    /// <summary>
    /// Army grid slot 0..8 from the 1-based position (3 * x - y), -1 when not placed.
    /// </summary>
    public int armyPos { get { return position_x > 0 && position_y > 0 ? 3 * position_x - position_y : -1; } }

    private StaticUnit Static { get { return StaticData.Instance.Get.GetUnit(unitID); } }

    public int Strengts { get { return (int)GetStat(UnitStatIDs.STRENGTH); } }
    public int Agility { get { return (int)GetStat(UnitStatIDs.AGIL); } }
    public int Intelligence { get { return (int)GetStat(UnitStatIDs.INT); } }

    public int HP { get { return (int)((GetStat(UnitStatIDs.HP) + GetStat(UnitStatIDs.HP_FIXED)) * (1f + GetStat(UnitStatIDs.HP_PERCENTS))); } }

    /// <summary>
    /// The primary stat, raised by the damage bonus fraction.
    /// </summary>
    public float Damage { get { return GetStat(Static.primary_stat_id - 1) * (1f + GetStat(UnitStatIDs.DAMAGE_BONUS_PERCENTS)); } }

    public bool IsHeavy { get { return Static.group_id == HEAVY_GROUP; } }

    public string UnitName { get { return LocalizationController.Instance.GetText(Static.name); } }
    public string UnitGroupName { get { return LocalizationController.Instance.GetText("N_UnitGroup" + Static.group_id); } }

    /// <summary>
    /// Intelligence heroes deal magic damage, the others physical (HeroAI.HeroDamageType numbers).
    /// </summary>
    public string UnitDMGTypeName
    {
        get { return LocalizationController.Instance.GetText("N_DmgType" + (int)(Static.primary_stat_id - 1 == (int)UnitStatIDs.INT ? HeroAI.HeroDamageType.Magical : HeroAI.HeroDamageType.Physical)); }
    }

    public Skills UnitSkill { get { return StaticData.Instance.Get.GetUnitSkill(unitID); } }

    public float GetStat(UnitStatIDs stat) { return GetStat((int)stat); }

    public float GetStat(int statIndex)
    {
        StaticUnit unit = Static;
        int statID = statIndex + 1;
        float value = statIndex < baseStats.Length ? baseStats[statIndex] : 0f;
        for (int i = 0; i <= level && i < unit.level.Length; i++)
            value += SumBonus(unit.level[i].bonus, statID);
        UnitClass unitClass = unit.GetClass(heroClass);
        if (unitClass != null)
            value += SumBonus(unitClass.bonus, statID);
        var items = userOvnerID == PlayerData.Instance.ID ? PlayerData.Instance.itemsData.GetUnitItems(ID) : null;
        if (items != null)
            for (int i = 0; i < items.Count; i++)
                if (items[i].itemStatID == statID)
                    value += items[i].itemStatVal;
        return value;
    }

    public int GetArmorValue(bool isPhysical)
    {
        return (int)(isPhysical
            ? GetStat(UnitStatIDs.ARMOR_PHIS_BASE) + GetStat(UnitStatIDs.ARMOR_BONUS_PHIS)
            : GetStat(UnitStatIDs.ARMOR_MAG_BASE) + GetStat(UnitStatIDs.ARMOR_BONUS_MAG));
    }

    /// <summary>
    /// Sets the base stats: the static primary stat gets primaryStat, the secondary one
    /// secondaryStat and the third otherStat; a negative value means none.
    /// </summary>
    public void InitBaseStat(int primaryStat, float secondaryStat, float otherStat)
    {
        StaticUnit unit = Static;
        for (int i = 0; i < baseStats.Length; i++)
            baseStats[i] = Math.Max(0f, i == unit.primary_stat_id - 1 ? primaryStat : i == unit.secondary_stat_id - 1 ? secondaryStat : otherStat);
    }

    /// <summary>
    /// Team members first, then higher level, then server id.
    /// </summary>
    public int CompareTo(Unit other)
    {
        if (other == null) return 1;
        if (inTeam != other.inTeam) return inTeam ? -1 : 1;
        if (level != other.level) return other.level.CompareTo(level);
        return ID.CompareTo(other.ID);
    }

    private static float SumBonus(Bonus[] bonus, int statID)
    {
        float sum = 0f;
        for (int i = 0; i < bonus.Length; i++)
            if (bonus[i].stat_id == statID)
                sum += bonus[i].stat_bonus;
        return sum;
    }
}
