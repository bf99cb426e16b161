using System.Collections.Generic;

/// <summary>
/// Units per wave for three waves, at most six units in a wave.
/// </summary>
public class BattleStageData
{
    private const int MAX_UNITS_IN_WAVE = 6;
    private const int WAVES_COUNT = 3;
    private List<Unit>[] stagesUnit = new List<Unit>[WAVES_COUNT];

    public BattleStageData()
    {
        stagesUnit[0] = new List<Unit>();
        stagesUnit[1] = new List<Unit>();
        stagesUnit[2] = new List<Unit>();
    }

    public List<Unit> this[int index]
    {
        get { return stagesUnit[index]; }
    }
    /// <summary>
    /// Places the unit in curWave or the nearest earlier wave that has room and no unit with the
    /// same unitID. A negative curWave wraps to wave 2. tried counts the waves already passed; when
    /// no wave fits, the unit is left out and curWave is returned.
    /// </summary>
    public int AddToStage(Unit unit, int curWave, int tried = 0)
    {
        if (curWave < 0)
        {
            curWave = 2;
        }

        if (tried == WAVES_COUNT)
        {
            return curWave;
        }

        if (stagesUnit[curWave].Count == MAX_UNITS_IN_WAVE || IsInWave(unit, curWave))
        {
            curWave--;
            return AddToStage(unit, curWave, tried + 1);
        }

        stagesUnit[curWave].Add(unit);
        return curWave;
    }

    private bool IsInWave(Unit targetUnit, int wave)
    {
        for (int i = 0; i < stagesUnit[wave].Count; i++)
        {
            if (stagesUnit[wave][i].unitID == targetUnit.unitID)
            {
                return true;
            }
        }

        return false;
    }
}
