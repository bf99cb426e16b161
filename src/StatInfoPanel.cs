/*
 * Spawns floating combat numbers and icons. ShowStat moves the panel above the hit and starts a
 * coroutine that creates one popup per effect in the hit, with short waits between them.
 * CreateStat picks a prefab from StatStyles by StatType value, places it under LevelInfo's root
 * and fills in its text. HitStat records which effects one hit produced.
 */
using System.Collections;
using UnityEngine;

public class StatInfoPanel : MonoBehaviour
{
    public static StatInfoPanel Instance;
    /// <summary>
    /// Indexed by the StatType value, so the array order must match the enum.
    /// </summary>
    public GameObject[] StatStyles;


    void Awake()
    {
        Instance = this;
    }

    public void ShowStat(Vector3 pos, HitStat hit, HeroAI.HeroDamageType damageType, float DisplayHeight = 4)
    {
        Vector3 p = pos;
        p.y += DisplayHeight;
        transform.localPosition = p;
        // The coroutine gets the unraised pos and adds its own default height of 4.
        StartCoroutine(StatAnimRoutine(pos, hit, damageType));
    }

    public IEnumerator StatAnimRoutine(Vector3 InitPos, HitStat hit, HeroAI.HeroDamageType damageType, float DisplayHeight = 4)
    {
        Vector3 pos = InitPos;
        pos.y += DisplayHeight;
        // Effects appear in a fixed order: crit, damage, heal, stun, silence, damage bonus, plus
        // armor, minus armor. A shown crit delays the next effect by 0.4 s and any other shown
        // effect by 0.35 s, so a crit with 50 damage shows the damage 0.4 s after the crit.
        if(hit.isCrit)
        {
            CreateStat(StatType.Crit, 0, pos);
            yield return new WaitForSeconds(0.4f);
        }
        if (hit.damage > 0)
        {
            // The cast truncates, so 12.9 damage shows as 12, and 0.5 damage passes the check but
            // shows as 0.
            CreateStat((damageType == HeroAI.HeroDamageType.Physical) ? StatType.PhysicalDamge : StatType.MagicDamage, (int)hit.damage, pos);
            yield return new WaitForSeconds(0.35f);
        }
        if (hit.heal > 0)
        {
            CreateStat(StatType.Healing, (int)hit.heal, pos);
            yield return new WaitForSeconds(0.35f);
        }
        if(hit.isStun)
        {
            CreateStat(StatType.Stun, 0, pos);
            yield return new WaitForSeconds(0.35f);
        }
        if(hit.isSilence)
        {
            CreateStat(StatType.Silence, 0, pos);
            yield return new WaitForSeconds(0.35f);
        }
        if(hit.isDmgBonus)
        {
            CreateStat(StatType.PlusDMG, 0, pos);
            yield return new WaitForSeconds(0.35f);
        }
        if(hit.isPlusArmor)
        {
            CreateStat(StatType.PlusArmor, 0, pos);
            yield return new WaitForSeconds(0.35f);
        }
        if(hit.isMinusArmor)
        {
            CreateStat(StatType.MinusArmor, 0, pos);
            yield return new WaitForSeconds(0.35f);
        }
    }

    public void DPRStat(Vector3 pos, float damage, float DisplayHeight = 4)
    {
        // pos is a copy, so the caller's vector is unchanged. Burn damage shows at once, without
        // the coroutine.
        pos.y += DisplayHeight;
        CreateStat(StatType.Burn, (int)damage, pos);
    }

    public void CreateStat(StatType type, int value, Vector3 pos, System.Action onEffectEnd = null)
    {
        GameObject go = StatStyles[(int)type];
        go = Instantiate(go, LevelInfo.Instance.Root);
        go.transform.localPosition = pos;
        // Flag stats pass 0, which SetValue still writes into the template.
        string s = string.Empty + value;

        StatInfoText inf = go.GetComponent<StatInfoText>();
        inf.SetValue(s);
        // The callback runs when the popup's OnAnimEnd is called; a null callback adds nothing.
        inf.onAnimEnd += onEffectEnd;
    }

    public class HitStat
    {
        public bool isStun;
        public bool isSilence;
        public bool isCrit;
        public bool isDmgBonus;
        public bool isMinusArmor;
        public bool isPlusArmor;
        public float heal;
        public float damage;

        public void SetStatByType(StatType statType)
        {
            // Sets the flag for the given type and clears the other four. Crit, heal and damage
            // keep their values.
            isStun = statType == StatType.Stun;
            isSilence = statType == StatType.Silence;
            isDmgBonus = statType == StatType.PlusDMG;
            isMinusArmor = statType == StatType.MinusArmor;
            isPlusArmor = statType == StatType.PlusArmor;
        }
    }
}
