/*
 * Holds one pending strong or ultimate attack for a hero. SetAttack ignores new requests while one
 * is pending, and ApplyAttack fires the attack and clears it.
 */
using UnityEngine;

public class SpecialAttack 
{
    bool isUltimate;
    HeroAI hero;

    /// <summary>
    /// Тут мы просто в переменные записываем абилку и героя, который ее использует.
    /// </summary>
    public void SetAttack(HeroAI hero, bool isUltimate)
    {
        if (IsHaveAttack)
            return;
        this.isUltimate = isUltimate;
        this.hero = hero;
    }

    public void ClearAttack()
    {
        hero = null;
    }

    public bool IsHaveAttack
    {
        // Reading this clears a dead hero, so that hero's attack is dropped and a new one can be
        // set.
        get 
        {
            if (hero != null)
            {
                if (hero.isDead)
                    ClearAttack();
            }
            return hero != null;
        }
    }

    public void ApplyAttack()
    {
        // Call only after IsHaveAttack returns true, because hero is null once cleared.
        if (isUltimate)
            hero.UltimateAttack();
        else
            hero.StrongAttack();
        ClearAttack();
    }

}
