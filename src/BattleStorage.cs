/*
 * Scene singleton holding battle prefabs. GetLevelPrefab indexes LevelPrefabs directly, so LevelID
 * is a zero-based position in that list.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleStorage : MonoBehaviour
{
    public static BattleStorage Instance;

    [SerializeField]
    private List<GameObject> LevelPrefabs;
    public List<GameObject> skillAttackSkeletonPrefabs;
    public List<GameObject> ultimateAttackSkeletonPrefabs;

    void Awake()
    {
        Instance = this;
    }

    public GameObject GetLevelPrefab(int LevelID)
    {
        return LevelPrefabs[LevelID];
    }
}
