/// <summary>
/// Battle mode for the battle HUD; PvE shows the unit counter panel.
/// </summary>
public enum BattleMatchType
{
    PvE,
    PvP
}
