using System.Collections.Generic;

/// <summary>
/// Active buffs of one battle unit.
/// </summary>
public class BuffArray
{
    private readonly List<Buff> buffs = new List<Buff>();

    public void AddBuff(Buff buff) { buffs.Add(buff); }

    /// <summary>
    /// Ticks every buff once and drops the used ones.
    /// </summary>
    public void UpdateArray() { buffs.RemoveAll(b => b.IsUsed()); }

    /// <summary>
    /// All active buffs combined.
    /// </summary>
    public HitBuff GetCurUnitBuff()
    {
        var hitBuff = new HitBuff();
        for (int i = 0; i < buffs.Count; i++)
            hitBuff.AddBuff(buffs[i].Amount, buffs[i].BuffType);
        return hitBuff;
    }
}
