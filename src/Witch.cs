/*
 * Witch heals and clones heroes. Plain attacks move HammerTarget next to the target and raise
 * effect parts above it. Strong and ultimate attacks pick a target using the flipped team number
 * and put those parts below the hero. Clone starts CloneRoute, which spawns a copy of the target's
 * unit, gives it a share of health and slides it from the original to its slot. EnteringIdle,
 * called by IdleStateCondition when the animator enters idle, puts the effect parts back to the
 * hero's order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Witch : HeroAI
{
    [Header("Witch")]
    public Transform HammerTarget;
    [SerializeField] float spawnSpeed;

	public override void InitUnit(Unit unitModel)
    {
        HeroHits = new List<Hit> { new Hit() };
        base.InitUnit(unitModel);

        // Both heals take the raw Data values with isDamageBaseHeal false and sit at indexes 1 and
        // 2, after the base hit.
        HeroHits.Add(
           new Hit {
               Heal = StrongAttackData.Damage,
               isDamageBaseHeal = false
           }
           );

        HeroHits.Add(
            new Hit
            {
                Heal = UltimateAttackData.Damage,
                isDamageBaseHeal = false
            }
            );   
    }
	public override void Attack(HeroAI target)
    {
        base.Attack(target);
       

        // Two units left of the target when Sign is 1, and right when Sign is -1.
        HammerTarget.position = CurrentTarget.transform.position + Vector3.left * 2 * Sign;

        // The loop starts at 1, so splitParts[0] keeps its order; the other parts sit 5 above the
        // target.
        for (int i = 1; i < splitParts.Count; i++)
        {
            splitParts[i].sortingOrder = CurrentTarget.sortingOrder + 5;
        }
    }

    public override void StrongAttack()
    {
        base.StrongAttack();
        int team = TeamID == 1 ? 2 : 1;
        CurrentTarget = BattleController.Instance.GetRandomTarget(team, this, true);
        animator.Play("Attack_2");
        if (onStrongAttack != null) {
            audioSource.PlayOneShot(onStrongAttack, audioSource.volume);
        }

        inAction = true;

        // Effect parts go 10 below the hero's own order, so they draw behind it.
        for (int i = 1; i < splitParts.Count; i++)
        {
            splitParts[i].sortingOrder = sortingOrder - 10;
        }
    }

    public override void UltimateAttack()
    {
        base.UltimateAttack();

        animator.Play("Attack_3");
        if (onUltimateAttack != null) {
            audioSource.PlayOneShot(onUltimateAttack, audioSource.volume);
        }
        inAction = true;


        int team = TeamID == 1 ? 2 : 1;
        // Picks again until the target is not heavy. When every ally is heavy there is no target,
        // and Clone does nothing.
        bool anyLight = BattleController.Instance.GetTeam(TeamID, false).teamHeroes.Exists(h => !h.unitData.IsHeavy);
        do
        {
            CurrentTarget = anyLight ? BattleController.Instance.GetRandomTarget(team, this, true) : null;
        }
        while (CurrentTarget != null && CurrentTarget.unitData.IsHeavy);

        for (int i = 1; i < splitParts.Count; i++)
        {
            splitParts[i].sortingOrder = sortingOrder - 10;
        }
    }

    public void ChooseRandomTargetForClonning()
    {
        List<HeroAI> heroesList = BattleController.Instance.GetTeam(TeamID, false).teamHeroes;

        for (int i = 0; i < heroesList.Count; i++)
        {
            if(heroesList[i].GetInstanceID() != GetInstanceID())
            {

            }
        }
    }
    public void Clone()
    {

        // Cloning needs a target and an empty 1 by 1 cell in the team grid; otherwise nothing
        // spawns.
        if (CurrentTarget != null)
        {
            Vector2[] directions = BattleController.EightDirectional;
            if (!BattleController.Instance.GetTeam(TeamID, false).heroesGrid.HasEmpty(1, 1))
                return;
            StartCoroutine(CloneRoute());
        }
    }

    IEnumerator CloneRoute()
    {
        Debug.Log(BattleController.Instance.CurrentStage);
        HeroAI clonedHero = BattleController.Instance.SpawnHeroAtRandomPos(CurrentTarget.unitData,
            TeamID, MainStorage.Instance.GetHeroStorageByID(CurrentTarget.unitData.unitID).GamePrefab,
            false, BattleController.Instance.CurrentStage-1, true);

        // Health is a share of the reference health, e.g. 400 × 0.5 = 200, and the card is
        // refreshed to show it.
        clonedHero.Health = clonedHero.RefHealth * UltimateAttackData.Damage;
        UnitPanel.Instance.UpdateCardStat(clonedHero);

        Vector3 originPos = CurrentTarget.transform.localPosition;
        Vector3 targetPos = clonedHero.transform.localPosition;

        clonedHero.inAction = false;
        // The clone starts on top of the original and moves to its spawn slot, so it looks like it
        // splits off.
        clonedHero.transform.localPosition = originPos;

        BattleRendering.Instance.GlowEffect(CurrentTarget, Color.white, 1f);
        yield return new WaitForSeconds(0.1f);
        BattleRendering.Instance.GlowEffect(clonedHero, Color.white, 1f);

        // MoveTowards never overshoots and returns the target exactly, so the loop ends; the speed
        // is spawnSpeed units per second.
        while (clonedHero.transform.localPosition != targetPos)
        {
            clonedHero.transform.localPosition = Vector3.MoveTowards(clonedHero.transform.localPosition,
                targetPos, Time.deltaTime * spawnSpeed);
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Called through IdleStateCondition when the idle state is entered, which clears any sorting
    /// left over from an attack.
    /// </summary>
    public override void EnteringIdle(bool isAnimEnd = true)
    {
        base.EnteringIdle(isAnimEnd);
        ResetBuffFxSorting();
        ResetCloneFxSorting();
    }

    /// <summary>
    /// The same loop as SetCloneFxSorting: parts 1 onward go 10 below the current target, so
    /// CurrentTarget must be set.
    /// </summary>
    void SetBuffFxSorting()
    {
        int order = CurrentTarget.sortingOrder - 10;
        for (int i = 1; i < splitParts.Count; i++)
        {
            splitParts[i].sortingOrder = order;
        }
    }
    void ResetBuffFxSorting()
    {
        int order = sortingOrder;
        for (int i = 1; i < splitParts.Count; i++)
        {
            splitParts[i].sortingOrder = order;
        }
    }
    void SetCloneFxSorting()
    {
        int order = CurrentTarget.sortingOrder - 10;
        for (int i = 1; i < splitParts.Count; i++)
        {
            splitParts[i].sortingOrder = order;
        }
    }
    void ResetCloneFxSorting()
    {
        int order = sortingOrder;
        for (int i = 1; i < splitParts.Count; i++)
        {
            splitParts[i].sortingOrder = order;
        }
    }
}
