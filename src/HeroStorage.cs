using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Assets of one hero kind: battle prefab, skill skeletons, icons and colour.
/// </summary>
[Serializable]
public class HeroStorage
{
    [Serializable]
    public struct BigIcoOffset
    {
        public WindowNames window;
        public Rect offset;
    }

    public GameObject GamePrefab;
    public GameObject skillAttackSkeletonPrefabs;
    public GameObject ultAttackSkeletonPrefabs;
    public GameObject ScreenUltimateFX;
    public Color heroColor;
    /// <summary>
    /// Indexed by MainStorage.HeroIcoType.
    /// </summary>
    public Sprite[] icons;
    /// <summary>
    /// Skill, ultimate, battle skill, battle ultimate.
    /// </summary>
    public Sprite[] skillIcons;
    public Sprite bigIco;
    public BigIcoOffset[] bigIcoOffsets;

    public Sprite GetIco(MainStorage.HeroIcoType type) { return icons[(int)type]; }

    public Sprite GetSkillIco(bool isBattle, bool isUlt = false) { return skillIcons[(isBattle ? 2 : 0) + (isUlt ? 1 : 0)]; }

    /// <summary>
    /// Shows the big picture, placed by the window's offset when it has one.
    /// </summary>
    public void SetBigIcoWithAlign(Image image, WindowNames window)
    {
        image.sprite = bigIco;
        for (int i = 0; i < bigIcoOffsets.Length; i++)
            if (bigIcoOffsets[i].window == window)
                image.rectTransform.SetRect(bigIcoOffsets[i].offset);
    }
}
