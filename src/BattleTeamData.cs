/*
 * Keeps one team's battle state: its living heroes, three lines, placement grid, pooled HP and
 * focus, and a turn list used to pick who acts next. Heroes join through AddHero. KillHero takes a
 * hero out of the turn list, the roster, its line and the grid.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using Extensions;


[System.Serializable]
public class BattleTeamData
{
    public List<HeroAI> teamHeroes = new List<HeroAI>();
    public List<KeyValuePair<int, HeroAI>> teamDeadHeroes = new List<KeyValuePair<int, HeroAI>>();
    public BattleController.TeamCounter teamCounter;

    private Line[] teamLine = new Line[3] { new Line(),new Line(),new Line()};
    public Dictionary<int, GameObject> gravestones = new Dictionary<int, GameObject>();
    public BattleGrid heroesGrid;
    private List<HeroAI> heroesTurnList = new List<HeroAI>();

    public float TeamHP { get; set; }
    public float TeamFocus { get; set; }

    public Line[] TeamLine
    {
        get { return teamLine; }
    }

    public int Count
    {
        get { return teamHeroes.Count; }
    }

    public BattleController.BattleDataInfo battleData;

    public HeroAI InstantHeroTurn { private get; set; }

    public void AddHero(HeroAI hero)
    {
        TeamHP += hero.Health;
        teamHeroes.Add(hero);
    }

    public void SortHeroes()
    {
        teamHeroes.Sort((x, y) => x.LineIndex.CompareTo(y.LineIndex));
    }

    public void KillHero(HeroAI hero)
    {
        heroesTurnList.Remove(hero);
        teamHeroes.Remove(hero);
        // LineID is 1-based, and the hero's ID doubles as its grid pivot when its cells are freed.
        // TeamHP is not lowered here.
        TeamLine[hero.LineID - 1].RemoveHero(hero);
        heroesGrid.UpdateGridState(true, hero.ID, hero.WidthX, hero.WidthY);
    }

    public void UpdateTurnList()
    {
        // The list is refilled only once it is empty, so each hero in the roster at refill time is
        // drawn at most once per round.
        if (heroesTurnList.Count > 0)
        {
            return;
        }

        for (int i = 0; i < teamHeroes.Count; i++)
        {
            heroesTurnList.Add(teamHeroes[i]);
        }
    }

    public HeroAI GetRandomHero()
    {
        // A set InstantHeroTurn is returned once and then cleared. It is not removed from the turn
        // list, so that hero can still be drawn again in the same round.
        if (InstantHeroTurn != null)
        {
            var newHero = InstantHeroTurn;
            InstantHeroTurn = null;
            return newHero;
        }

        if (heroesTurnList.Count == 0)
        {
            return null;
        }

        HeroAI newVictim = heroesTurnList[UnityEngine.Random.Range(0, heroesTurnList.Count)];
        heroesTurnList.Remove(newVictim);
        return newVictim;
    }

    public void AddFocus(int amount)
    {
        TeamFocus += amount;
        if (TeamFocus > BattleController.Instance.TargetFocus)
        {
            TeamFocus = BattleController.Instance.TargetFocus;
        }
    }
}
