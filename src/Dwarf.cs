/*
 * Drives a hero whose attacks place two helper transforms, JumpTransform and MaceTransform,
 * relative to a chosen target as the matching animation starts. InitUnit builds the hit list read
 * by DoArealWaveDamage, which applies the hit at the given index fully to CurrentTarget and at
 * half strength to the rest of the team returned by GetTeam.
 */
using System.Collections.Generic;
using UnityEngine;


public class Dwarf : HeroAI
{
    [Header("Dwarf")]
    public Transform MaceTransform;
    public Transform JumpTransform;
    public float SlideDistance;


    public override void InitUnit(Unit unitModel)
    {
        // The list is rebuilt with one default Hit before base.InitUnit runs; the strong and
        // ultimate hits are appended after it.
        HeroHits = new List<Hit>
        {
            new Hit()
        };
        base.InitUnit(unitModel);

        HeroHits.Add(new Hit
        {
            Damage = unitData.Damage * StrongAttackData.Damage
        });
        // The ultimate hit is a third of the scaled damage and is marked areal.
        HeroHits.Add(new Hit
        {
            Damage = unitData.Damage * UltimateAttackData.Damage / 3,
            hitTarget = Hit.HitTarget.Areal
        });
    }

    #region attack

    public override void Attack(HeroAI target)
    {
        base.Attack(target);
        var sign = TeamID == 1 ? -1 : 1;
        // Vector3.left is (-1,0,0), so this lands 5 units from the target along x: at target.x - 5
        // for team 1 and target.x + 5 otherwise.
        JumpTransform.transform.position = CurrentTarget.transform.position - Vector3.left * 5 * sign;
    }



    #endregion

    #region strong attack

    public override void StrongAttack()
    {
        base.StrongAttack();

        SetTopSorting();

        inAction = true;
        animator.Play("Attack_2");

        if (onStrongAttack != null)
        {
            audioSource.PlayOneShot(onStrongAttack);
        }

        CurrentTarget = BattleController.Instance.GetRandomTarget(TeamID);

        MaceTransform.position = CurrentTarget.transform.position + Vector3.up * 3;

        var jumpPos = CurrentTarget.transform.position - transform.position;
        // Within 2 units the offset itself, with x zeroed, becomes the jump position; otherwise
        // the jump lands at target.x + 10 * invSign, keeping the target's y and z.
        if (jumpPos.magnitude < 2)
        {
            jumpPos.x = 0;
        }
        else
        {
            jumpPos = CurrentTarget.transform.position - Vector3.left * 10 * invSign;
        }

        JumpTransform.transform.position = jumpPos;
    }


    #endregion

    #region ulti

    public void DoArealWaveDamage(float hitID)
    {
        Debug.Log(hitID);
        // hitID arrives as a float and is truncated to an index into HeroHits.
        var hit = HeroHits[(int)hitID];
        var enemyTeam = BattleController.Instance.GetTeam(TeamID, true);
        List<HeroAI> targets = enemyTeam.teamHeroes;
        // The other targets take half of a copy; the main target keeps the full hit.
        Hit arealHit = hit.Copy();
        // Halving a copy leaves the stored hit untouched: a 30-damage hit gives 30 to
        // CurrentTarget and 15 to each other hero.
        arealHit.Damage = arealHit.Damage / 2;
        if (CurrentTarget != null)
        {
            CurrentTarget.ProcessHit(this, hit, DamageType);
        }
        foreach (var target in targets)
        {
            // With no current target every hero of the team takes the halved hit.
            if (target != null && target != CurrentTarget)
            {
                target.ProcessHit(this, arealHit, DamageType);
            }
        }
    }


    public override void UltimateAttack()
    {
        base.UltimateAttack();

        SetTopSorting();
        
        inAction = true;
        animator.Play("Attack_3");
        CurrentTarget = BattleController.Instance.GetRandomTarget(TeamID);
        JumpTransform.transform.position = LevelInfo.Instance.GetStageRootPos(BattleController.Instance.CurrentStage - 1);
        // The mace is raised 3 units and placed at target.x + 21 * invSign.
        MaceTransform.position = CurrentTarget.transform.position - Vector3.left * 21 * invSign + Vector3.up * 3;
    }

    #endregion
}
