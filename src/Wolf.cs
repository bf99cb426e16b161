/*
 * Wolf switches between an invisible, half-transparent look and full visibility. For each attack
 * it places RunTarget and SliceTarget relative to the target or the stage root. DoArealWaveDamage
 * applies a hit from HeroHits in full to the current target and at half to every other hero in the
 * team list. While isInvisible is set, both Update and RendererUpdates keep the first split part's
 * color at half alpha.
 */
using System.Collections.Generic;
using UnityEngine;

public class Wolf : HeroAI
{
    [Header("Wolf")]
    public Transform RunTarget;
    public Transform SliceTarget;
    public float SlideDistance;
    public Color AlphaZeroColor;
    public Color InvisibleColor;
	public override void InitUnit(Unit unitModel)
    {
        HeroHits = new List<Hit> { new Hit() };
        base.InitUnit(unitModel);
        
        HeroHits.Add(
            new Hit { Damage = unitData.Damage, LifeSteal = StrongAttackData.Damage,hitTarget = Hit.HitTarget.Single}     
            );

        HeroHits.Add(
          new Hit { Damage = unitData.Damage * UltimateAttackData.Damage, hitTarget = Hit.HitTarget.Areal }
          );
    }
    void Update()
    {
        if (isInvisible)
        {
            // The color is rewritten every frame, so any other color change is overwritten while
            // the hero is invisible.
            BattleRendering.SetMaterialColor(splitParts[0].mesh.material, "_Color", new Color(1f, 1f, 1f, 0.5f));
        }
    }

    public override void Attack(HeroAI target)
    {
        base.Attack(target);
        int sign = TeamID == 1 ? -1 : 1;
        // Subtracting left means adding right: team 1 (sign -1) puts RunTarget 4 units left of the
        // target, and other teams put it 4 units right.
        RunTarget.position = CurrentTarget.transform.position - Vector3.left * 4 * sign;
    }

    public override void StrongAttack()
    {
        base.StrongAttack();
        SetTopSorting();
        // Visibility is restored before the attack starts, so Update stops forcing half alpha.
        BecomeVisible();
        inAction = true;

        animator.Play("Attack_2");
        CurrentTarget = BattleController.Instance.GetRandomTarget(TeamID);

        Vector3 targetPos = (CurrentTarget.transform.position - transform.position).magnitude < 2f ? Vector3.zero : CurrentTarget.transform.position + Vector3.left * SlideDistance * invSign;
        RunTarget.transform.position = CurrentTarget.transform.position - Vector3.left * 4 * invSign;
    }

    public void DoArealWaveDamage(float hitID)
    {
        Debug.Log(hitID);
        // The index arrives as a float and is truncated, e.g. 2.0 selects the ultimate hit at
        // index 2.
        Hit hit = HeroHits[(int)hitID];

        List<HeroAI> teamList = BattleController.Instance.GetTeam(TeamID, true).teamHeroes;
        // The other targets take half of a copy; the main target keeps the full hit.
        Hit arealHit = hit.Copy();
        // Example: 60 damage on the main target and 30 on each other hero.
        arealHit.Damage /= 2;

        if (CurrentTarget != null)
        {
            CurrentTarget.ProcessHit(this, hit, DamageType, false);
        }

        foreach (var h in teamList)
        {
            if (h != null)
            {
                // With no current target every hero of the team takes the halved hit.
                if (h != CurrentTarget)
                {
                    h.ProcessHit(this, arealHit, DamageType, false);
                }
            }
        }
    }

    public override void UltimateAttack()
    {
        base.UltimateAttack();
        BecomeVisible();
        SetTopSorting();
        inAction = true;
        animator.Play("Attack_3");
        Debug.Log(UltimateAttackData);
        int TeamCount = BattleController.Instance.GetTeam(TeamID, true).Count;
        CurrentTarget = BattleController.Instance.GetRandomTarget(TeamID);
        Vector3 targetPos = (CurrentTarget.transform.position - transform.position).magnitude < 2f ? Vector3.zero : CurrentTarget.transform.position + Vector3.left * SlideDistance * invSign;
        Vector3 root = LevelInfo.Instance.GetStageRootPos(BattleController.Instance.CurrentStage - 1);

        // Both points are 11 units from the stage root on the Sign side; SliceTarget is 3 units
        // higher.
        RunTarget.position = root + Vector3.right * 11 * Sign;
        SliceTarget.position = root + Vector3.right * 11 * Sign + Vector3.up*3;
    }
    public void SetAlphaZero()
    {
    }
    public void SetInvisible()
    {
        isInvisible = true;
        BattleRendering.SetMaterialColor(splitParts[0].mesh.material, "_Color", new Color(1f, 1f, 1f, 0.5f));
    }
    public void BecomeVisible()
    {
        if (isInvisible)
        {
            BattleRendering.ChangeMaterialProperty(splitParts[0].mesh.material, "_Color", Color.white, GoEaseType.SineInOut, 1f);
            // The flag is cleared right after the 1 s fade starts, so Update and RendererUpdates
            // stop overwriting the fading color.
            isInvisible = false;
        }
    }

    public override void RendererUpdates()
    {
        base.RendererUpdates();
        if (isInvisible)
        {
            BattleRendering.SetMaterialColor(splitParts[0].mesh.material, "_Color", new Color(1f,1f,1f,0.5f));
        }
    }
}
