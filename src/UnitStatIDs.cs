/// <summary>
/// Identifiers for base attributes, armor, HP and chance-based unit stats; values follow
/// declaration order, from STRENGTH at 0 to EVADE_CHANCE at 20.
/// </summary>
public enum UnitStatIDs
{
    STRENGTH,
    AGIL,
    INT,
    HP,
    ARMOR_PHIS_BASE,
    ARMOR_MAG_BASE,
    HP_PERCENTS,
    HP_FIXED,
    ARMOR_BONUS_PHIS,
    ARMOR_BONUS_MAG,
    CRIT_DMG_AMOUT_PERCENT,
    CRIT_CHANSE,
    VAMPIRIC,
    DMG_BLOCK_FIXED,
    DMG_BLOCK_PERCENTS,
    DAMAGE_BONUS_PERCENTS,
    BASH_CHANCE,
    SILENCE_CHANCE,
    COUNTER_ATTACK_CHANCE,
    DOUBLE_HIT_CHANCE,
    EVADE_CHANCE
}          
