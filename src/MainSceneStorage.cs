/*
 * Serves sprites and a text color assigned in the inspector to static callers, through the single
 * instance stored in Awake. Every static accessor goes through that instance, so none of them can
 * be used before Awake has run. Most lookups turn a 1-based game ID into a 0-based array index,
 * while others use the raw value or a bool. League icons also carry per-window rects, which are
 * applied to the target image's RectTransform.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class MainSceneStorage : MonoBehaviour
{
    [SerializeField] Sprite[] lanfFlags;
    [SerializeField] Sprite[] items;
    [SerializeField] Sprite[] availButtons;
    [SerializeField] LeagueIco[] leaguesIco;
    [SerializeField] Sprite[] statsIco;
    [SerializeField] Sprite[] placeIco;
    [SerializeField] Sprite[] slotBG;

    [SerializeField] Color textBlueColor;
    public static Color TextBlueColor { get { return THIS.textBlueColor; } }

    public static Sprite GetButtonColor(int colorID)
    {
        return THIS.availButtons[colorID];
    }

    /// <summary>
    /// Null until Awake runs, so calling any static getter before then throws
    /// NullReferenceException.
    /// </summary>
    static MainSceneStorage THIS;
    void Awake()
    {
        THIS = this;
    }

    public static Sprite GetFlag(Languages lang)
    {
        // The enum value minus one is the index, so the enum member with value 1 maps to the first
        // flag.
        return THIS.lanfFlags[(int)lang - 1];
    }

    public static Sprite GetItemIco(int itemID)
    {
        return THIS.items[itemID - 1];
    }

    [SerializeField] Sprite[] spriteNamesBG;

    public static Sprite GetCityBGSprite(bool isActive)
    {
        return THIS.spriteNamesBG[isActive ? 1 : 0];
    }

    [SerializeField] Sprite[] leaguePlaceBorder;

    public static Sprite GetLeaguePlaceBorder(int place)
    {
        // Places 1–4 map to indexes 0–3, and any place above 4 reuses index 3, so place 7 gets
        // index 3.
        return THIS.leaguePlaceBorder[place > 4 ? 3 : place - 1];
    }

    public static void SetPlaceIco(Image image, int place)
    {
        // A place beyond the icon count hides the image by clearing the sprite and making the
        // color transparent. With 3 icons, place 4 is hidden.
        bool outOFStack = place > THIS.placeIco.Length;
        image.sprite = outOFStack ? null : THIS.placeIco[place - 1];
        image.color = outOFStack ? Color.clear : Color.white;
    }

    public static Sprite GetSlotBG(int slotType)
    {
        return THIS.slotBG[slotType];
    }

    /// <summary>
    /// Class ID 0 gives empty text. Any other ID is localized under N_UnitClass plus the ID, so 2
    /// looks up N_UnitClass2.
    /// </summary>
    public static void SetUnitClassName(int classID, TextMeshProUGUI unitClass, bool withColor = false)
    {
        unitClass.text = classID == 0 ? string.Empty :  LocalizationController.Instance.GetText("N_UnitClass" + classID, null);
    }

    public static string UnitSkillLabel(int unitID, bool isName, bool isUlt, float skillVal)
    {
        // Localizes keys such as N_Skill_Hero_3 or D_Ult_Hero_3; any <x> in the localized text
        // becomes the value as a percent.
        return LocalizationController.Instance.GetText(MutableString.Start.Add(isName ? "N" : "D").Add(isUlt ? "_Ult" : "_Skill").Add("_Hero_").Add(unitID).ToString()).
            Replace("<x>", TextController.ToPercents(skillVal));
    }

    public static void SetLeagueIco(int division, Image image, WindowNames window)
    {
        // The division is first mapped to a 1-based league ID, which is then shifted to a 0-based
        // index into leaguesIco.
        int leagueID = LeagueController.DivisionToLeague(division) - 1;
        image.sprite = THIS.leaguesIco[leagueID].ico;
        image.GetComponent<RectTransform>().SetRect(THIS.leaguesIco[leagueID].GetOffset(window));
    }

    public static Sprite GetStatIco(int statID)
    {
        return THIS.statsIco[statID - 1];
    }

    [System.Serializable]
    struct LeagueIco
    {
        public Sprite ico;
        [SerializeField] LeagueIcoOffset[] offsets;

        /// <summary>
        /// Scans for the first offset registered for the window; a window with no entry gets a Rect
        /// of all zeros.
        /// </summary>
        public Rect GetOffset(WindowNames window)
        {
            for (int i = 0; i < offsets.Length; i++)
                if (window == offsets[i].window)
                    return offsets[i].offset;

            return new Rect();
        }
    }

    [System.Serializable]
    struct LeagueIcoOffset
    {
        public Rect offset;
        public WindowNames window;
    }
}
