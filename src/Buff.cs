/*
 * HitBuff sums armor and damage modifiers for a hit, while Buff carries one modifier for a fixed
 * number of uses.
 */
using UnityEngine;

public class HitBuff
{
    public float plusDamage = 0f;
    public float plusArmor = 0f;
    public float minusArmor = 0f;

    public bool stun = false;
    public bool silence = false;

    public void AddBuff(float amount, StatType stat)
    {
        // Other StatType values are ignored, and the stun and silence flags are not touched here.
        switch (stat)
        {
            case StatType.PlusArmor:
                plusArmor += amount;
                break;
            case StatType.MinusArmor:
                minusArmor += amount;
                break;
            case StatType.PlusDMG:
                plusDamage += amount;
                break;
        }
    }
}

public class Buff
{
    public float Amount { get; private set; }
    public StatType BuffType { get; private set; }
    private int count;

    public Buff(int count, float amount, StatType buffType)
    {
        // The extra 1 means IsUsed returns true on call count+1. For example, Buff(2, …) answers
        // false, false, then true.
        this.count = count + 1;
        this.Amount = amount;
        this.BuffType = buffType;
    }

    public bool IsUsed()
    {
        count--;   
       

        return count == 0;
    }
}
