/*
 * Paladin's strong attack heals a chosen hero by a share of that hero's reference health. Its
 * plain and ultimate attacks place SpikeTarget 2.5 units above the target and raise two spear
 * parts over it for a timed window.
 */
using System.Collections.Generic;
using UnityEngine;

public class Paladin : HeroAI
{
    [Header("Paladin")]
    public Transform SpikeTarget;

    public override void InitUnit(Unit unitModel)
    {
        HeroHits = new List<Hit>
        {
            new Hit()
        };
        base.InitUnit(unitModel);

        HeroHits.Add(
            new Hit
            {
                Heal = StrongAttackData.Damage,
                isDamageBaseHeal = false
            }
        );

        HeroHits.Add(new Hit() { Damage = unitData.Damage*UltimateAttackData.Damage});
    }

    public override void StrongAttack()
    {
        base.StrongAttack();

        // Flips the team number: 1 becomes 2, and any other value becomes 1.
        int team = TeamID == 1 ? 2 : 1;
        CurrentTarget = BattleController.Instance.GetHealTarget(ID, team, true);

        // Heal is recomputed on each cast from the target's RefHealth, e.g. 500 × 0.2 = 100, and
        // replaces the value set at init; the target must not be null.
        HeroHits[1].Heal = CurrentTarget.RefHealth * StrongAttackData.Damage;

        inAction = true;
        animator.Play("Attack_2");
    }
    void SetSpearSorting()
    {
        int order = CurrentTarget.sortingOrder + 10;
        splitParts[1].sortingOrder = order;
        splitParts[2].sortingOrder = order;
    }
    void ResetSpearSorting()
    {
        int order = sortingOrder;
        splitParts[1].sortingOrder = order;
        splitParts[2].sortingOrder = order;
    }
    public override void UltimateAttack()
    {
        base.UltimateAttack();

        inAction = true;
        animator.Play("Attack_3");
        CurrentTarget = BattleController.Instance.GetRandomTarget(TeamID);
        SpikeTarget.transform.position = CurrentTarget.transform.position + Vector3.up * 2.5f;
        // Both methods are invoked by name. The spear parts go above the target after 1.5 s and
        // back to the hero's order at 3 s, and SetSpearSorting reads CurrentTarget at the moment
        // it fires.
        Invoke("SetSpearSorting", 1.5f);
        Invoke("ResetSpearSorting", 3f);
    }
    public override void Attack(HeroAI target)
    {
        base.Attack(target);
        SpikeTarget.transform.position = CurrentTarget.transform.position + Vector3.up * 2.5f;
        Invoke("SetSpearSorting", 1.5f);
        Invoke("ResetSpearSorting", 3f);
    }
}
