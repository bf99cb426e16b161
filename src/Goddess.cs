/*
 * Drives a healing hero whose strong attack and ultimate set up heals and whose Revive brings back
 * a random dead teammate. InitUnit appends a damage-based areal heal and a flat heal to HeroHits;
 * Revive respawns the hero in its old slot and fades then destroys its gravestone; the sorting
 * methods raise or restore three renderer parts.
 */
using System.Collections.Generic;
using UnityEngine;

public class Goddess : HeroAI
{
    [Header("Goddess")]
    public Transform AttackTarget;
    public GameObject OnReviveFX;

    public override void InitUnit(Unit unitModel)
    {
        HeroHits = new List<Hit>
        {
            new Hit()
        };
        base.InitUnit(unitModel);
        // The strong heal scales with the unit's damage; the ultimate heal is
        // UltimateAttackData.Damage as a flat value.
        HeroHits.Add(new Hit
        {
            Heal = unitModel.Damage * StrongAttackData.Damage,
            hitTarget = Hit.HitTarget.Areal,
            isDamageBaseHeal = true
        });

        HeroHits.Add(new Hit
        {
            Heal = UltimateAttackData.Damage,
            isDamageBaseHeal = false
        });
    }


    public override void Attack(HeroAI target)
    {
        base.Attack(target);
        AttackTarget.position = target.transform.position + Vector3.up * 3;
    }

    #region strong attack

    public override void StrongAttack()
    {
        base.StrongAttack();

        inAction = true;
        animator.Play("Attack_2");

        if (onStrongAttack != null)
        {
            audioSource.PlayOneShot(onStrongAttack);
        }

        // Passes the other team's ID to GetRandomTarget, where Dwarf and Cowboy pass their own
        // TeamID.
        int newTeamID = TeamID == 1 ? 2 : 1;

        CurrentTarget = BattleController.Instance.GetRandomTarget(newTeamID);
    }
    #endregion

    #region ulti

    public override void UltimateAttack()
    {
        base.UltimateAttack();

        inAction = true;
        animator.Play("Attack_3");
        int newTeamID = TeamID == 1 ? 2 : 1;

        CurrentTarget = null;
    }

    #endregion

    public void Revive()
    {
        var team = BattleController.Instance.GetTeam(TeamID, false);

        List<KeyValuePair<int, HeroAI>> deadheroes = team.teamDeadHeroes;
        // With no dead heroes Revive does nothing.
        if (deadheroes.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, deadheroes.Count);

            var hero = deadheroes[index];
            // The entry's key respawns the hero in the same slot and later finds its gravestone.
            var revived = BattleController.Instance.SpawnHero(
                hero.Value.unitData,
                TeamID,
                hero.Key,
                MainStorage.Instance.GetHeroStorageByID(hero.Value.HeroID).GamePrefab,
                false,
                BattleController.Instance.CurrentStage - 1);
            // With UltimateAttackData.Damage 0.5 and RefHealth 200 the hero returns with 100
            // health.
            revived.Health = revived.RefHealth * UltimateAttackData.Damage;
            UnitPanel.Instance.UpdateCardStat(revived);
            deadheroes.Remove(hero);
            CurrentTarget = revived;

            var gravestones = team.gravestones;
            var gravestone = gravestones[hero.Key];
            gravestones.Remove(hero.Key);

            // The fade takes 1.5 and the destroy waits 2, so the fade can finish first.
            BattleRendering.ChangeMaterialProperty(gravestone.GetComponent<MeshRenderer>().material, "_Color", new Color(1, 1, 1, 0), GoEaseType.SineInOut, 1.5f);

            revived.GlowEffect(Color.white, 1.5f);
            CurrentTarget = revived;
            BattleController.Instance.DestroyWithDelay(gravestone, 2);
        }
    }

    public void SetAttackSorting()
    {
        // Needs CurrentTarget set and at least five splitParts; parts 0, 1 and 4 draw ten orders
        // above the target.
        int order = CurrentTarget.sortingOrder + 10;
        splitParts[0].sortingOrder = order;
        splitParts[1].sortingOrder = order;
        splitParts[4].sortingOrder = order;
    }

    public void ResetAttackSorting()
    {
        int order = sortingOrder;
        splitParts[0].sortingOrder = order;
        splitParts[1].sortingOrder = order;
        splitParts[4].sortingOrder = order;
    }
}
