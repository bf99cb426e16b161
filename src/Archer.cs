/*
 * Archer specialises HeroAI by pointing the ArrowTarget transform at whatever its shots should
 * land on: the attacked hero, a randomly drawn target, or a team's centre. InitUnit scales the
 * strong and ultimate hit damage by the unit's Damage. Each attack override runs the base call
 * first, then plays its animation and sets inAction.
 */
using UnityEngine;
using DG.Tweening;
using Extensions;

public class Archer : HeroAI
{
    [Header("Archer")]
    public Transform ArrowTarget;
    public Transform MoveTarget;

    public override void InitUnit(Unit unitModel)
    {
        base.InitUnit(unitModel);

        // Hit slots 1 and 2 take the strong and ultimate damage. For example, a data Damage of 1.5
        // with unit Damage 40 gives 60.
        HeroHits[1].Damage = StrongAttackData.Damage * unitModel.Damage;
        HeroHits[2].Damage = UltimateAttackData.Damage * unitModel.Damage;
        HeroHits[2].hitTarget = Hit.HitTarget.Areal;
    }

    public override void Attack(HeroAI target)
    {
        base.Attack(target);

        ArrowTarget.position = target.transform.position;
    }

    public override void StrongAttack()
    {
        base.StrongAttack();

        animator.Play("Attack_2");
        if (onStrongAttack != null)
        {
            audioSource.PlayOneShot(onStrongAttack, audioSource.volume);
        }
        inAction = true;

        int enemyTeamId = TeamID == 1 ? 2 : 1;
        CurrentTarget = BattleController.Instance.GetRandomTarget(TeamID);
        ArrowTarget.position = CurrentTarget.transform.position;
    }

    public override void UltimateAttack()
    {
        base.UltimateAttack();

        animator.Play("Attack_3");
        // NewTarget must run first, because the Distance below is measured from the CurrentTarget
        // it sets.
        NewTarget();

        MoveTarget.transform.position = LevelInfo.Instance.GetStageRootPos(BattleController.Instance.CurrentStage - 1);

        Distance = Mathf.Abs(CurrentTarget.transform.localPosition.x - transform.localPosition.x) - DistanceOffset;
        inAction = true;
    }

    public void NewTarget()
    {
        CurrentTarget = BattleController.Instance.GetRandomTarget(TeamID);
        ArrowTarget.position = CurrentTarget.transform.position;
    }

    public void AllAsTarget()
    {
        ArrowTarget.position = LevelInfo.Instance.GetTeamCenter(Sign, BattleController.Instance.CurrentStage - 1);
    }
}
