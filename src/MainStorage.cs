using UnityEngine;

/// <summary>
/// Hero assets for every scene: one HeroStorage per hero kind, found by the static unit id.
/// </summary>
public class MainStorage : MonoBehaviour
{
    public enum HeroIcoType
    {
        MINI,
        MINI_TALL,
        BATTLE,
        BATTLE_SMALL
    }

    public static MainStorage Instance;
    public static readonly Vector3 zero = Vector3.zero;

    /// <summary>
    /// Ordered by unit id: heroes[0] is unit 1.
    /// </summary>
    [SerializeField] private HeroStorage[] heroes;

    private void Awake()
    {
        Instance = this;
    }

    public HeroStorage GetHeroStorageByID(int unitID)
    {
        return heroes[unitID - 1];
    }
}
