/*
 * Manages the hero cards at the bottom of the battle screen. CreateCard instantiates a card into
 * the hero's team container and keys it by hero ID, and later calls find the card by that ID to
 * animate turns, refresh stats or remove it. Team 1 maps to myTeam and every other team ID maps to
 * enemyTeam. Only the player's cards switch between regular and ultimate mode, based on team focus
 * compared with BattleController's target.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[Serializable]
public class TeamCardData
{
    public Transform teamCardContainer;
    public GameObject cardPrefab;
    /// <summary>
    /// Keyed by hero ID. Add throws on a duplicate ID, and RemoveHero and NewTurn throw on an
    /// unknown ID, while UpdateCardUI skips it.
    /// </summary>
    public Dictionary<int, HeroCard> teamCards = new Dictionary<int, HeroCard>();

    public void RemoveHero(int heroID)
    {
        teamCards[heroID].RemoveSelf();
        teamCards.Remove(heroID);
    }

    public HeroCard NewTurn(int heroID)
    {
        teamCards[heroID].NewTurnAnim();
        return teamCards[heroID];
    }

    public void UpdateCardsMode(PanelMode mode)
    {
        foreach (var card in teamCards)
        {
            if (mode == PanelMode.Regular)
                card.Value.ToBasicMode();
            else
                card.Value.ToUltimateMode();
        }
    }

    public void UpdateCardUI(int heroID)
    {
        if (teamCards.ContainsKey(heroID))
            teamCards[heroID].UpdateUI();
    }
}

public class UnitPanel : MonoBehaviour
{
    public static UnitPanel Instance;
    public TeamCardData myTeam;
    public TeamCardData enemyTeam;

    public PanelMode CurrentPanelMode;

    HeroCard ActiveCard;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Создаем префаб иконки героя на панели снизу
    /// </summary>
    public void CreateCard(HeroAI hero)
    {
        TeamCardData team = GetTeam(hero.TeamID);

        GameObject go = Instantiate(team.cardPrefab, team.teamCardContainer);
        HeroCard card = go.GetComponent<HeroCard>();

        card.Initialize(hero);
        team.teamCards.Add(hero.ID, card);
    }

    public void RemoveCard(HeroAI hero)
    {
        GetTeam(hero.TeamID).RemoveHero(hero.ID);
    }

    public void NewTurn(HeroAI hero)
    {
        // The previous card's turn animation is reset first, so only one card shows the current
        // turn.
        if(ActiveCard != null)
            ActiveCard.ResetTurnAnim();
        ActiveCard = GetTeam(hero.TeamID).NewTurn(hero.ID);
    }

    public void UpdateCardStat(HeroAI hero)
    {
        GetTeam(hero.TeamID).UpdateCardUI(hero.ID);
    }

    public void Ultimate()
    {
        // Ignored while an attack highlight is on. With enough focus a press enters ultimate mode;
        // a second press, or a press without enough focus, returns to regular mode.
        if(!BattleController.Instance.AttackHighlight)
        {
            if (BattleController.Instance.myTeamData.TeamFocus >= BattleController.Instance.TargetFocus && CurrentPanelMode != PanelMode.Ultimate)
                SwitchCardsMode(PanelMode.Ultimate);
            else
                SwitchCardsMode(PanelMode.Regular);
        }
    }

    public void UltimateCasted()
    {
        /// Сбросить фокус
        BattleController.Instance.myTeamData.TeamFocus = 0;
        BattleController.Instance.UpdateFocusBar();

        SwitchCardsMode(PanelMode.Regular);
    }

    public void SwitchCardsMode(PanelMode mode)
    {
        CurrentPanelMode = mode;
        myTeam.UpdateCardsMode(mode);
    }

    TeamCardData GetTeam(int teamID)
    {
        // Any team ID other than 1 is treated as the enemy.
        return teamID == 1 ? myTeam : enemyTeam;
    }
}
