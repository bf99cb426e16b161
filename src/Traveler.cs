/*
 * Traveler's strong attack picks a random hero from its team list and hits it while ignoring
 * defence. NewTarget rerolls the target, FinalMove places the hero beside it, Effect shows the
 * background and camera animation, and BackToPos tweens the hero home. KeepPosition is cleared
 * while the hero moves and set again only when the return tween completes. Traveler does not
 * override InitUnit, so HeroHits must already hold at least four entries.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Traveler : HeroAI
{
    [Header("Traveler")]
    public GameObject UltimateBackground;
    public GameObject UltimateSlashes;

	public override void StrongAttack()
    {         
        base.StrongAttack();
        HeroHits[1].Damage = StrongAttackData.Damage*unitData.Damage;
        HeroHits[1].IgnoreDef = true;
        inAction = true;
        List<HeroAI> heroes = BattleController.Instance.GetTeam(TeamID, true).teamHeroes;

        // With an empty list, inAction stays true but no animation plays and no target is set.
        if (heroes.Count > 0)
        {
            CurrentTarget = heroes[Random.Range(0, heroes.Count)];
            animator.Play("Attack_2");
            Distance = Mathf.Abs(CurrentTarget.transform.position.x - transform.position.x) - DistanceOffset;

            List<HeroAI> ignoreList = new List<HeroAI>(2)
            {
                this,
                CurrentTarget
            };
        }
    }

    public override void UltimateAttack()
    {
        base.UltimateAttack();

        float finisherDamage = UltimateAttackData.Damage;
        HeroHits[2].Damage = unitData.Damage/2f;
        // Clamped to 1..100: unit damage 30 gives 6, 3 gives 1, and 1000 gives 100.
        HeroHits[3].Damage = Mathf.Clamp(unitData.Damage / 5f, 1f, 100f);

        animator.Play("Attack_3");

        CurrentTarget = BattleController.Instance.GetClosestHero(TeamID);
        Distance = Mathf.Abs(CurrentTarget.transform.localPosition.x - transform.localPosition.x) - DistanceOffset;
        inAction = true;
        KeepPosition = false;
    }

    public void NewTarget()
    {
        KeepPosition = false;
        List<HeroAI> heroes = BattleController.Instance.GetTeam(TeamID, true).teamHeroes;

        if (heroes.Count > 0)
        {
            HeroAI temp = heroes[Random.Range(0, heroes.Count)];
            // Rerolls until the ID differs, so consecutive picks land on different heroes; with
            // one hero the same target is kept.
            if (CurrentTarget != null && temp.ID == CurrentTarget.ID && heroes.Count > 1)
            {
                while(temp.ID == CurrentTarget.ID)
                {
                    temp = heroes[Random.Range(0, heroes.Count)];
                }
            }
                
            CurrentTarget = temp;
            SetSorting();
        }
    }

    public void FinalMove()
    {
        Vector3 pos = transform.localPosition;
        inAction = true;
        float offsetY = 1.1f;

        int xsign = TeamID == 1 ? 1 : -1;
        pos.x = 2f * xsign;
        pos.y = offsetY;
        Vector3 realPos = BattleController.Instance.GetOffsetedStagePos(pos);
        Vector3 curTargetPos = CurrentTarget.transform.localPosition;
        // The hero stands DistanceOffset short of the target: team 1 ends to its left, other teams
        // to its right. With a non-negative offset, Distance below comes out as 0.
        curTargetPos.x -= xsign * DistanceOffset;
        transform.localPosition = curTargetPos;
        Distance = Mathf.Abs(CurrentTarget.transform.localPosition.x - transform.localPosition.x) - DistanceOffset;

        Invoke("AlotOfSleshes", 1.5f);
        Invoke("DisableAlotOfSleshes", 5f);
        // Runs on BattleRendering's instance, so stopping this hero's coroutines does not end it.
        BattleRendering.Instance.StartCoroutine(BattleRendering.Instance.ChangeGlobalShaderValue("_GlobalLightIntensity", 1f, 2f, 1f));
    }

    void AlotOfSleshes()
    {
    }
    void DisableAlotOfSleshes()
    {
    }
    public void Effect()
    {
        // Moves the hero mesh to the FX sorting layer, then crossfades the camera animator over
        // 0.25 s.
        thisMesh.sortingLayerName = "FX";
        UltimateBackground.SetActive(true);
        BattleCamera.Instance.animator.CrossFade("TravelerUltimate", 0.25f);
    }
    public void Pause()
    {
        
    }
    public void BackToPos(float Duration)
    {
        KeepPosition = false;
        transform.localPositionTo(Duration, InitPos, false)
            .setOnCompleteHandler(x =>
            {
                // Snaps exactly to InitPos when the tween completes, then resets Distance and
                // restores KeepPosition.
                transform.localPosition = InitPos;               
                Distance = 0;
                KeepPosition = true;
            }
            );
    }
}
