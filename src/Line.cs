using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Defines a team line.
/// </summary>
[System.Serializable]
public class Line
{
    /// <summary>
    /// Heroes list.
    /// </summary>
    private List<HeroAI> Heroes = new List<HeroAI>();

    /// <summary>
    /// Adds hero to the list.
    /// </summary>
    /// <param name="hero">Target hero.</param>
    public void AddHero(HeroAI hero)
    {
        Heroes.Add(hero);
    }
    /// <summary>
    /// Removes hero from the list.
    /// </summary>
    /// <param name="hero">Target hero.</param>
    public void RemoveHero(HeroAI hero)
    {
        Debug.Log("Removing hero from the line");
        // Removes only the first occurrence; an absent hero is ignored.
        Heroes.Remove(hero);
    }
    /// <summary>
    /// Gets random hero from the list.
    /// </summary>
    public HeroAI GetRandomHero()
    {
        if (Heroes.Count > 0)
        {
            // Random.Range with ints excludes the maximum, so the result is always a valid index.
            return Heroes[Random.Range(0, Heroes.Count)];
        }
        else
        {
            return null;
        }
    }

    public HeroAI GetRandomReadyHero()
    {
        List<HeroAI> tempHeroes = new List<HeroAI>();

        for (int i = 0; i < Heroes.Count; i++)
        {
            // Invisible heroes cannot be picked, even when they are ready.
            if (Heroes[i].isReady && !Heroes[i].isInvisible)
            {
                tempHeroes.Add(Heroes[i]);
            }
        }

        if(tempHeroes.Count > 0)
        {
            return tempHeroes[Random.Range(0, tempHeroes.Count)];
        }
        else
        {
            return null;
        }
    }
    public HeroAI GetHeroByVertical(int VerticalNumber)
    {
        for (int i = 0; i < Heroes.Count; i++)
        {
            if (Heroes[i].LineIndex == VerticalNumber)
            {
                return Heroes[i];
            }
        }
        // Returns null if no hero occupies that vertical.
        return null;
    }
    /// <summary>
    /// Gets first hero in the line.
    /// </summary>
    public HeroAI GetClosestHero()
    {
        if (Heroes.Count > 0)
        {
            // "Closest" relies on insertion order, so the first hero added counts as the closest.
            return Heroes[0];
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Gets heroes list.
    /// </summary>
    /// <returns></returns>
    public List<HeroAI> GetHeroesInTheLine()
    {
        // Returns the live list, so changing it changes the line.
        return Heroes;
    }
    /// <summary>
    /// Checks if the line contains at least one ready hero.
    /// </summary>
    public bool DoesLineHaveReadyHeroes()
    {
        for (int i = 0; i < Heroes.Count; i++)
        {
            if (Heroes[i].isReady && !Heroes[i].isInvisible) return true;
        }
        return false;
    }
    public bool DoesLineHaveHeroes()
    {
        return Heroes.Count > 0;
    }

    public HeroAI GetClosestHeroIter()
    {
        for (int i = 0; i < Heroes.Count; i++)
        {
            if(Heroes[i] != null)
            {
                return Heroes[i];
            }
        }

        return null;
    }

    public List<int> GetFreeSpots()
    {
        List<int> freeSpots = new List<int>();

        // The line has three vertical slots, numbered 0 to 2.
        for (int line = 0; line < 3; line++)
        {
            bool isFree = false;
            for (int i = 0; i < Heroes.Count; i++)
            {
                if(line == Heroes[i].LineIndex)
                {
                    // isFree actually means occupied here, and only slots with no hero are added.
                    isFree = true;
                }
            }

            if(!isFree)
            {
                freeSpots.Add(line);
            }
        }

        for (int i = 0; i < freeSpots.Count; i++)
        {
            Debug.Log("Free spot: " + freeSpots[i] + " , at line: " + i);
        }

        return freeSpots;
    }
}
