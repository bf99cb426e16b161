/*
 * Holds the player's units and which of them are in the team. On each DataParser.OnUnitsUpdated,
 * UpdateInTeam sorts the units and records the list positions of those flagged inTeam.
 * GetUnitsInTeam reads units back through those positions, so they hold only until playerUnits
 * changes order or size. UpdateTeamStatus sets the inTeam flags from server IDs but leaves the
 * positions for the next UpdateInTeam.
 */
using System;
using System.Collections.Generic;
using System.Linq;


public class UserUnitsData
{
    public          List<Unit> playerUnits = new List<Unit>();
    public          int        playerSlotsCount;
    public          List<int>  unitsInTeamIDs;
    private         int        teamUnitsCount = -1;

    public UserUnitsData()
    {
        DataParser.OnUnitsUpdated += UpdateInTeam;
    }
    
    public int UnitsCount { get { return playerUnits.Count; } }

    /// <summary>
    /// Out-of-range positions give null instead of throwing.
    /// </summary>
    public Unit GetUnit(int pos) { return pos < 0 || pos >= playerUnits.Count ? null : playerUnits[pos]; }

    public void ResetUnits() { playerUnits = new List<Unit>(); }

    public void RemoveUnit(Unit unitToRemove)
    {
        playerUnits.Remove(unitToRemove);
    }

    public void SortUnits() { QuickSort.SortList(ref playerUnits, 0, playerUnits.Count - 1); }

    public int  UnitsInTeam  { get {return unitsInTeamIDs == null ? 0 : unitsInTeamIDs.Count; } }
    public bool IsArmyEmpty { get { return UnitsInTeam == 0; } }

    public void ChangeUnit(Unit unit)
    {
        for (int i = 0; i < playerUnits.Count; i++)
        {
            if (playerUnits[i].ID == unit.ID)
            {
                playerUnits[i] = unit;
                break;
            }
        }
    }
    
    /// <summary>
    /// Wraps at both ends: forward from the last unit gives the first, and back from the first
    /// gives the last.
    /// </summary>
    public Unit GetNextHero(Unit unit, bool isNext)
    {
        int curID = playerUnits.IndexOf(unit);
        if (isNext && curID == playerUnits.Count - 1) return playerUnits[0];
        if (!isNext && curID == 0) return playerUnits[playerUnits.Count-1];
        return playerUnits[curID + (isNext ? 1 : -1)];
    }

    public void UpdateInTeam()
    {
        SortUnits();
        // Positions are recorded after sorting, so they index the sorted list.
        unitsInTeamIDs = new List<int>();
        for (int i = 0; i < playerUnits.Count; i++)
        {
            if (playerUnits[i].inTeam)
            {
                unitsInTeamIDs.Add(i);
            }
        }
        LogController.Log(unitsInTeamIDs.Count, LogController.LogType.Info);
    }

    public void UpdateTeamStatus(List<int> teamIds)
    {
        for (int i = 0; i < playerUnits.Count; i++)
        {
            // Sets every unit's flag, clearing it for units whose ID is not in teamIds.
            playerUnits[i].inTeam = teamIds.Contains(playerUnits[i].ID);
        }
    }

    public Unit GetUnitByServerID(int serverID)
    {
        for (int i = 0; i < playerUnits.Count; i++)
        {
            if (playerUnits[i].ID == serverID)
            {
                return playerUnits[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Matches unitID, not the ID that GetUnitByServerID uses; the first match wins.
    /// </summary>
    public Unit GetUnitByUnitID(int unitID)
    {
        for (int i = 0; i < playerUnits.Count; i++)
        {
            if (playerUnits[i].unitID == unitID)
            {
                return playerUnits[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Requires UpdateInTeam to have run, since that is where unitsInTeamIDs is created.
    /// </summary>
    public List<Unit> GetUnitsInTeam()
    {
        List<Unit> units = new List<Unit>();
        for (int i = 0; i < unitsInTeamIDs.Count; i++)
        {
            units.Add(playerUnits[unitsInTeamIDs[i]]);
        }

        return units;
    }
}
