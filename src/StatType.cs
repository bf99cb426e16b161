/// <summary>
/// Kinds of combat stat effects, from Crit and damage to Lifesteal.
/// </summary>
public enum StatType {
    Crit,
    PhysicalDamge,
    MagicDamage,
    Healing,
    Stun,
    Silence,
    Burn,
    Dodge,
    PlusArmor,
    MinusArmor,
    PlusDMG,
    Lifesteal
}
