/*
 * Drives a hero that fires a stretched linear projectile for its strong attack and a bullet-storm
 * object for its ultimate, on top of the shared HeroAI behaviour. InitUnit splits the strong and
 * ultimate damage across HeroHits entries 1 to 3, StrongAttack and UltimateAttack start the
 * matching animations, and the other methods aim the projectile, place the storm at a team centre
 * chosen by Sign, or change CurrentTarget.
 */
using System.Collections.Generic;
using UnityEngine;


public class Cowboy : HeroAI {

    [Header("Cowboy")]
    public Transform ProjectileOverrider;
    public GameObject UltimateBulletStorm;

    public void SetOnHitFX()
    {
    }

    public override void InitUnit(Unit unitModel)
    {
        base.InitUnit(unitModel);

        // Each hit carries a fraction of the scaled damage; with StrongAttackData.Damage 2 and
        // unitData.Damage 11, HeroHits[1] deals 2 * 11 / 11 = 2.
        HeroHits[1].Damage = StrongAttackData.Damage * unitData.Damage / 11f;
        HeroHits[2].Damage = UltimateAttackData.Damage * unitData.Damage / 7f;
        HeroHits[3].Damage = UltimateAttackData.Damage * unitData.Damage / 2f;
        HeroHits[3].hitTarget = Hit.HitTarget.Areal;
    }
    
    public override void StrongAttack()
    {
        base.StrongAttack();

        inAction = true;
        var targetTeam = BattleController.Instance.GetTeam(TeamID, true);
        List<HeroAI> targets = targetTeam.teamHeroes;

        animator.Play("Attack_2");
    }

    public void InitializeLinearProjectile() {

        Debug.Log("InitializeLinearProjectile");
        var toTarget = (CurrentTarget.Pivot.transform.position - Pivot.position);
        var direction = toTarget.normalized;

        float len = Vector3.Distance(CurrentTarget.transform.position, Pivot.position);

        // The shot is tilted 20 degrees past the direct angle to the target: clockwise for a target
        // to the right, counter-clockwise for one to the left.
        ProjectileOverrider.rotation = Quaternion.Euler(new Vector3(0, 0, (Vector2.Angle(Vector2.up, direction) + 20) * -Mathf.Sign(direction.x)));


        // Stretches the projectile along its local y to fit the distance: a target 24 units away
        // gives a y scale of 2, with x and z left at 1.
        var scale = Vector3.one;
        scale.y = len / 12f;
        ProjectileOverrider.localScale = scale;
    }

    #region ulti

    public override void UltimateAttack()
    {
        base.UltimateAttack();

        animator.Play("Attack_3");
        // select target
        CurrentTarget = BattleController.Instance.GetClosestHero(TeamID);
        // Distance is the horizontal local-space gap to the chosen hero minus DistanceOffset.
        Distance = Mathf.Abs(CurrentTarget.transform.localPosition.x - transform.localPosition.x) - DistanceOffset;
        inAction = true;
    }

    void BulletStorm()
    {
        UltimateBulletStorm.SetActive(true);
        UltimateBulletStorm.transform.localPosition = LevelInfo.Instance.GetTeamCenter(Sign, BattleController.Instance.CurrentStage - 1);
        // Team 1 keeps the storm unrotated; any other team turns it 180 degrees about y.
        float rot = TeamID == 1 ? 0 : 180;
        UltimateBulletStorm.transform.rotation = Quaternion.Euler(new Vector3(0, rot, 0));
    }

    void NewRandomTarget()
    {
        CurrentTarget = BattleController.Instance.GetRandomTarget(TeamID);
    }
    #endregion
}
