/*
 * Knight builds three hits at init: a plain one, a strong one with life steal, and an ultimate one
 * scaled by a multiplier. Each attack stores a target and moves RunTransform onto that target's
 * position. The sorting methods then lift groups of splitParts above the current target and later
 * return them to the hero's own order.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Knight : HeroAI
{
    [Header("Knight")]
    public Transform RunTransform;

    public override void InitUnit(Unit unitModel)
    {
        HeroHits = new List<Hit>
        {
            new Hit()
        };
        // base.InitUnit runs with one hit already in the list, so the two hits added below land at
        // indexes 1 and 2.
        base.InitUnit(unitModel);

        HeroHits.Add(
            new Hit
            {
                Damage = unitData.Damage,
                LifeSteal = StrongAttackData.Damage
            }
        );
        // UltimateAttackData.Damage works as a multiplier here: unit damage 20 and a value of 3
        // give a 60-damage hit.
        HeroHits.Add(new Hit() { Damage = unitData.Damage*UltimateAttackData.Damage});
    }

    public override void Attack(HeroAI target)
    {
        base.Attack(target);
        RunTransform.position = target.transform.position;
    }
    public override void StrongAttack()
    {
        base.StrongAttack();
        inAction = true;

        animator.Play("Attack_2");
        // The target is chosen after Play but in the same call, so the run position below uses the
        // new target.
        CurrentTarget = BattleController.Instance.GetRandomTarget(TeamID);
        RunTransform.position = CurrentTarget.transform.position;
    }

    public override void UltimateAttack()
    {
        base.UltimateAttack();
        inAction = true;
        animator.Play("Attack_3");
        CurrentTarget = BattleController.Instance.GetRandomTarget(TeamID);
        RunTransform.position = CurrentTarget.transform.position;
    }

    public void SetAxesSorting()
    {
        // Axe parts 0 to 5 go ten above the target, e.g. target order 40 gives 50, so they draw
        // over it; CurrentTarget must be set and splitParts must hold these indexes.
        int order = CurrentTarget.sortingOrder + 10;
        splitParts[0].sortingOrder = order;
        splitParts[1].sortingOrder = order;
        splitParts[2].sortingOrder = order;
        splitParts[3].sortingOrder = order;
        splitParts[4].sortingOrder = order;
        splitParts[5].sortingOrder = order;
    }
    public void ResetAxesSorting()
    {
        int order = sortingOrder;
        splitParts[0].sortingOrder = order;
        splitParts[1].sortingOrder = order;
        splitParts[2].sortingOrder = order;
        splitParts[3].sortingOrder = order;
        splitParts[4].sortingOrder = order;
        splitParts[5].sortingOrder = order;
    }
    public void SetBeamSorting()
    {
        // A fixed order of 2000, not one relative to the target.
        splitParts[6].sortingOrder = 2000;
    }
    public void SetBodySorting()
    {
        int order = CurrentTarget.sortingOrder + 10;
        splitParts[7].sortingOrder = order;
        splitParts[8].sortingOrder = order;
    }
    public void ResetBodySorting()
    {
        int order = sortingOrder;
        splitParts[7].sortingOrder = order;
        splitParts[8].sortingOrder = order;
    }
}
