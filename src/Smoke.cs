/*
 * Smoke's attacks drive helper transforms: a skull, a stretched projectile aimed at the target,
 * and a jump point at the team center. The skull's x copies SkullFollower every frame in MoveBone,
 * while its y is moved by BattleController coroutines. SetSkullFlyLength, HeadReturn and NewTarget
 * start or stop that tracking. Targets are re-picked at random in several methods, so
 * CurrentTarget can change during one attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Smoke : HeroAI
{ 
    [Header("Smoke")]
    public Transform JumpTarget;
    public Transform ClothAttackTarget;
    public Transform ProjectileOverrider;
    public Transform SkullFollower;
    public Transform Skull;
    public Transform SkullTarget;
    public Transform HeroRoot;
    public Transform Siluets;
    public Transform CharacterFollower;
    public float SkullFlyLength;
	public override void InitUnit(Unit unitModel)
    {
        HeroHits = new List<Hit> { new Hit() };
        base.InitUnit(unitModel);

        // This uses unitModel, not unitData; e.g. damage 40 and a value of 2 give 40 × 2 / 4 = 20.
        HeroHits.Add(
           new Hit { Damage = unitModel.Damage * StrongAttackData.Damage/4f }  
           );

        HeroHits.Add(
            new Hit { Damage = unitModel.Damage * UltimateAttackData.Damage,hitTarget = Hit.HitTarget.Areal}
            );      
    }
    public void SetOnHitFX()
    {
    }
	public override void Attack(HeroAI target)
    {
        base.Attack(target);
        ClothAttackTarget.position = CurrentTarget.transform.position;
    }

    public override void StrongAttack()
    {
        base.StrongAttack();
        // Ten units from the level root toward Sign, the same distance LevelInfo uses for a team
        // center.
        SkullTarget.position =LevelInfo.Instance.Root.transform.position + Vector3.right * 10 * Sign;
        inAction = true;

        List<HeroAI> intecept = BattleController.Instance.GetTeam(TeamID, true).teamHeroes;
        // inAction is already true, so with an empty team list the animation and sound are skipped
        // but the hero still counts as acting.
        if (intecept.Count > 0) {
            animator.Play("Attack_2");
            if (onStrongAttack != null) {
                audioSource.PlayOneShot(onStrongAttack, audioSource.volume);
            }
        }
    }
    public void SetSkullFlyLength(float Length)
    {
        CurrentTarget = BattleController.Instance.GetRandomTarget(TeamID);
        Debug.Log("SetSkullFlyLength");
        SkullFlyLength = Length;
        // MoveBone runs on this component, while MoveTransformY runs on BattleController, so
        // StopAllCoroutines here ends only MoveBone.
        StartCoroutine(MoveBone(Skull));
        BattleController.Instance.StartCoroutine(BattleController.Instance.MoveTransformY(this, Skull, CurrentTarget.transform.position.y, 1f));

    }

    IEnumerator MoveBone(Transform bone)
    {
        while (Application.isEditor)
        {
            yield return new WaitForEndOfFrame();
            Debug.Log("Working");
            
            Vector3 pos = SkullFollower.transform.position;

            Vector3 targetPos = new Vector3(100 , 0, 0);

            float InitDistance = 18.5f;
            float DistToTarget = targetPos.x - transform.position.x;

            // multiply cancels out. realDist × multiply is the follower's offset from the hero, so
            // the bone's x ends equal to SkullFollower's x while y and z keep what other code set.
            // Example: with hero x 0 and follower x 10, multiply ≈ 5.41 and realDist ≈ 1.85, and
            // the bone is put back at x 10.
            float multiply = DistToTarget / InitDistance;
            float realDist = (SkullFollower.transform.position.x - transform.position.x) / multiply;

            Debug.Log("realDistance: " + realDist);
            Debug.Log("scaledDistance: " + realDist*multiply);
            Vector3 tempPos = bone.transform.position;
            tempPos.x = realDist * multiply + transform.position.x;
           
            bone.transform.position = tempPos;
            
        }
       
    }
    public void MoveHeroTowardsCenter(float Duration)
    {
        Debug.Log("Moving heroROOT towards center: " + Duration);
        BattleController.Instance.StartCoroutine( BattleController.Instance.MoveTransformY(this,HeroRoot, 0f, Duration));
        Invoke("SetMidSorting", 0.3f);
    }
    public void NewTarget()
    {
        // Stops the skull x-tracking running on this component before snapping the skull onto the
        // new target.
        StopAllCoroutines();
        HeroAI target = BattleController.Instance.GetRandomTarget(TeamID);
        CurrentTarget = target;
        Skull.position = target.transform.position;
    }
    public void HeadReturn()
    {
        StartCoroutine(MoveBone(Skull));
        // Restarts the x-tracking and lifts the skull to 2 units above the hero over 0.3 s.
        BattleController.Instance.StartCoroutine( BattleController.Instance.MoveTransformY(this,Skull, transform.position.y + 2, 0.3f));
    }

    public void InitializeLinearProjectile()
    {
        Debug.Log("InitializeLinearProjectile");
        Vector3 VectorToTarget = CurrentTarget.Pivot.position - Pivot.position;
        VectorToTarget = VectorToTarget.normalized;

        float Distance =  Vector3.Distance(CurrentTarget.transform.position, Pivot.position);
        // The angle measured from up has 20 degrees added and takes the side of the target, so the
        // projectile turns clockwise toward a target on the right and counter-clockwise to the left.
        ProjectileOverrider.rotation = Quaternion.Euler(new Vector3(0, 0, (Vector2.Angle(Vector2.up, VectorToTarget)+20) * -Mathf.Sign(VectorToTarget.x)));
        Vector3 scale = Vector3.one;
        // Stretches along y by distance / 12: a target 24 units away gives a y scale of 2, while x
        // and z stay 1.
        scale.y = Distance / 12f;
        ProjectileOverrider.localScale = scale;
    }
  
    public override void UltimateAttack()
    {
        base.UltimateAttack();
        // Stages are indexed by CurrentStage - 1, so CurrentStage must be at least 1; the point
        // lies 10 units from the stage root on the Sign side.
        JumpTarget.position = LevelInfo.Instance.GetTeamCenter(Sign,BattleController.Instance.CurrentStage - 1);
        Vector3 pos = LevelInfo.Instance.Root.transform.position;
        pos.x = transform.position.x;

        animator.Play("Attack_3");

        CurrentTarget = BattleController.Instance.GetClosestHero(TeamID);
        // The local horizontal gap minus DistanceOffset, e.g. 8 - 1.5 = 6.5.
        Distance = Mathf.Abs(CurrentTarget.transform.localPosition.x - transform.localPosition.x) - DistanceOffset;
        inAction = true;
    }
    IEnumerator OverrideSiluets()
    {
        while (Application.isEditor)
        {
            yield return new WaitForEndOfFrame();
            // Pins Siluets to the level root every frame until the coroutine is stopped.
            Siluets.transform.position = LevelInfo.Instance.Root.position;
        }
       
    }
    void NewRandomTarget()
    {
        Debug.Log("New target");
        CurrentTarget = BattleController.Instance.GetRandomTarget(TeamID);
    }
}
