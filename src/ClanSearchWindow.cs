/*
 * The clan search screen. Filter fields and a join-type dropdown build a query that SendClanSearch
 * sends to the server; results come back through ServerController.OnClansFounded and are read from
 * ClanController.clansSearch into pooled cards. A card press raises the static OnSearchCardPress,
 * which this window routes to its context popup. Each enable resets filters and join type to their
 * defaults and redraws with the results the controller already holds.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class ClanSearchWindow : MonoBehaviour
{
    [SerializeField]
    private GameObject contextBlock;
    [SerializeField]
    private Transform container;
    [SerializeField]
    private GameObject cardPrefab;

    [SerializeField]
    private GameObject[] clanProfileButtons;
    [SerializeField]
    private ClanSearchCardContext contextMenu;

    #region Join Type
    [Header("Join Type")]
    [SerializeField]
    private TextMeshProUGUI typeLabel;
    [SerializeField]
    private GameObject joinTypeContext;
    [SerializeField]
    private ClanSearchContextButton[] joinTypeButtons;
    private JoinType curJoin;
    #endregion

    #region Filters
    [Header("Filters")]
    [SerializeField]
    private InputDataReader filters;
    [Serializable]
    class InputDataReader
    {
        [SerializeField]
        private TMP_InputField levelMin;
        [SerializeField]
        private TMP_InputField levelMax;
        [SerializeField]
        private TMP_InputField gloryMin;
        [SerializeField]
        private TMP_InputField gloryMax;
        [SerializeField]
        private TMP_InputField membersMin;
        [SerializeField]
        private TMP_InputField membersMax;
        [SerializeField]
        private TMP_InputField minGlory;

        private int[] filters;
        /// <summary>
        /// The order is levelMin, levelMax, gloryMin, gloryMax, membersMin, membersMax, minGlory,
        /// and the same indexes are used for parsing and sending.
        /// </summary>
        private static readonly int[] defaults = new int[7] { 0, 10, 0, 100, 0, 10, 0};

        public void InitData()
        {
            // The array is cloned so that writes to filters never change the shared defaults that
            // Parse falls back on.
            filters = (int[])defaults.Clone();

            levelMin.text = filters[0].ToString();
            levelMax.text = filters[1].ToString();
            gloryMin.text = filters[2].ToString();
            gloryMax.text = filters[3].ToString();
            membersMin.text = filters[4].ToString();
            membersMax.text = filters[5].ToString();
            minGlory.text = filters[6].ToString();
        }

        /// <summary>
        /// An empty or non-numeric field gives its default; the same array is reused and returned.
        /// </summary>
        public int[] ConvertFields()
        {
            filters[0] = Parse(levelMin, 0);
            filters[1] = Parse(levelMax, 1);
            filters[2] = Parse(gloryMin, 2);
            filters[3] = Parse(gloryMax, 3);
            filters[4] = Parse(membersMin, 4);
            filters[5] = Parse(membersMax, 5);
            filters[6] = Parse(minGlory, 6);

            return filters;
        }

        private int Parse(TMP_InputField field, int index)
        {
            int value;
            // For example, "abc" in gloryMax gives 100, while "-5" parses and is kept as -5; there
            // is no range check and no check that min is at most max.
            return int.TryParse(field.text, out value) ? value : defaults[index];
        }

    }
    #endregion

    private Pool<ClanSearchCard> clansPool;
    private ClanController clanController;
    /// <summary>
    /// The event is static so cards can raise it without a reference to the window; the window
    /// subscribes in Awake and unsubscribes in OnDestroy.
    /// </summary>
    public static Action<RectTransform, bool, Clan> OnSearchCardPress;

    private void Awake()
    {
        clanController = ClanController.Instance.Get;
        clansPool = new Pool<ClanSearchCard>(cardPrefab, container, 20);
        // Exactly 20 cards are created and given the back-reference.
        for (int i = 0; i < 20; i++)
            clansPool[i].clanSearch = this;
        clansPool.DeactiveAll();

        ServerController.OnClansFounded += UpdateWindow;
        OnSearchCardPress += ActiveCardContext;
    }

    private void OnDestroy()
    {
        ServerController.OnClansFounded -= UpdateWindow;
        OnSearchCardPress -= ActiveCardContext;
    }

    private void OnEnable()
    {
        SetDefault();
        UpdateWindow();
    }

    private void UpdateWindow()
    {
        // clanProfileButtons[0] shows when the player has a clan, and clanProfileButtons[1] when
        // they do not.
        clanProfileButtons[0].SetActive(ClanController.IsUserHaveClan);
        clanProfileButtons[1].SetActive(!ClanController.IsUserHaveClan);

        typeLabel.text = LocalizationController.Instance.GetText(LocalizationController.GetJoinTypeLabel(curJoin));

        // A null result array counts as zero clans.
        var clansCount = clanController.clansSearch == null ? 0 : clanController.clansSearch.Length;
        for (int i = 0; i < clansCount; i++)
            clansPool[i].UpdateCard(clanController.clansSearch[i], i + 1);

        clansPool.DeactNonActive();
    }

    private void SetDefault()
    {
        // Because this runs on every enable, filter values typed before the window closed are lost
        // on reopening.
        curJoin = JoinType.ALL;
        filters.InitData();
    }

    public void UpdateJoinType(int type)
    {
        curJoin = (JoinType)type;
        // Picking a type closes the dropdown before the redraw.
        ChangeJoinTypeContext(false);
        UpdateWindow();
    }

    public void ChangeJoinTypeContext(bool isActive)
    {
        if (isActive)
        {
            // A button is marked selected when its array index equals the join type's integer
            // value, so the array order must follow the enum values.
            var cur = (int)curJoin;
            for (int i = 0; i < joinTypeButtons.Length; i++)
                joinTypeButtons[i].UpdateButton(i == cur);
        }
        contextBlock.SetActive(isActive);
        joinTypeContext.SetActive(isActive);
    }

    public void SendClanSearch()
    {
        var filterValuse = filters.ConvertFields();
        // The first argument is always an empty string and the last is always 1; the seven filters
        // are sent in the order of the defaults array.
        ServerController.Instance.Get.ClanSearch(string.Empty, filterValuse[0], filterValuse[1], filterValuse[2], filterValuse[3], filterValuse[4], filterValuse[5], filterValuse[6], (int)curJoin, 1);
    }

    private void ActiveCardContext(RectTransform targer, bool isJoinActive, Clan clan)
    {
        contextMenu.SetPos(targer, isJoinActive, clan);
    }

}
