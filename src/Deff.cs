/*
 * Defensive stats of a unit. ApplyArmor treats Armor or MagicArmor as the fraction of damage
 * removed, so 100 physical damage with Armor 0.25 leaves 75.
 */
using UnityEngine;

[System.Serializable]
public class Deff
{
    public float Health;
    public float HealthPrecent;

    public float Armor;
    public float MagicArmor;

    public float DamageBlock;
    public float DamageBlockPrecent;

    public float DodgeChance;
    public float CounterAttackChance;

    public float ApplyArmor(HeroAI.HeroDamageType damageType, float dmg, HitBuff buff)
    {      
        return dmg - dmg*(damageType == HeroAI.HeroDamageType.Physical ? Armor : MagicArmor);
    }
}
