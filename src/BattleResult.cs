using System;

/// <summary>
/// Battle outcome carried from the battle scene back to the main scene.
/// </summary>
[Serializable]
public class BattleResult
{
    /// <summary>
    /// 1 = win, 0 = loss; sent as "is_win".
    /// </summary>
    public int result;
}
