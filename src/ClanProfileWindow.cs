/*
 * Shows one clan's profile. OpenClan only asks the server for the members, and the window redraws
 * when OnClanProfileUpdate fires, reading the controller's currentClan. Member cards come from a
 * pool, and each card calls SetContextPos to open a context menu for that member, whose buttons
 * then route through ClanUserAction. The leave and edit buttons, and how many menu actions appear,
 * depend on whether the viewed clan is the player's own and on the player's clan role.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class ClanProfileWindow : MonoBehaviour
{
    [SerializeField]
    private GameObject userCardPrefab;
    [SerializeField]
    private RectTransform usersContainer;
    [SerializeField]
    private TextMeshProUGUI clanName;
    [SerializeField]
    private TextMeshProUGUI clanDescr;
    [SerializeField]
    private TextMeshProUGUI clanUsersCount;
    [SerializeField]
    private TextMeshProUGUI totalGlory;
    [SerializeField]
    private TextMeshProUGUI clanType;
    [SerializeField]
    private TextMeshProUGUI minGlory;

    [SerializeField]
    private ClanUserContextMenu contextMenu;

    [SerializeField]
    private GameObject clanLeaveButton;
    [SerializeField]
    private GameObject clanEditButton;

    private Pool<ClanUserCard> userCards;

    private ClanController clanController;

    [SerializeField]
    private FlagItem flag;

    private void Awake()
    {
        userCards = new Pool<ClanUserCard>(userCardPrefab, usersContainer, 10);

        // The handler is added in Awake and removed in OnDestroy, so it also fires while the
        // window is inactive.
        ServerController.OnClanProfileUpdate += UpdateWindow;
        clanController = ClanController.Instance.Get;
    }

    private void OnDestroy()
    {
		ServerController.OnClanProfileUpdate -= UpdateWindow;
    }

    private void OnDisable()
    {
        // Hiding the menu on disable keeps it from showing still open, over a stale member, when
        // the window is shown again.
        contextMenu.HideMenu();
    }

    public void OpenClan(int id)
    {
        ServerController.Instance.Get.GetClanMembers(id);
    }

    private void UpdateWindow()
    {
        var clan = ClanController.Instance.Get.currentClan;
        // The pool is sized before the loop so that every index up to MembresCount - 1 is valid
        // for userCards[i].
        userCards.CheckSize(clan.MembresCount);

        clanName.text = clan.clanName;
        clanDescr.text = clan.desc;
        // Gives text such as "7/20" for 7 members out of a limit of 20; the count comes from
        // MembresCount, not from limitInfo.membersCount as on the search card.
        clanUsersCount.text = MutableString.Start.Add(clan.MembresCount).Add("/").Add(clan.limitInfo.membersLimit).ToString();
        clanType.text = LocalizationController.Instance.GetText(LocalizationController.GetJoinTypeLabel(clan.joinType));
        clanType.color = ClanController.Instance.Get.joinTypeColors[(int)clan.joinType];
        minGlory.text = clan.limitInfo.minGloryLimit.ToString();
        totalGlory.text = clan.CalcTotalGlory().ToString();

        for (int i = 0; i < clan.MembresCount; i++)
            userCards[i].SetCard(clan.members[i]);

        userCards.DeactNonActive();

        SetClanAdmin();

        flag.SetFlagData(clan.colorID, clan.emblemID);
    }

    #region Context Menu
    public void SetContextPos(Transform userCardButton, User curUserButton)
    {
        contextMenu.ShowMenu(userCardButton, curUserButton, clanController);
    }

    public void HideMenu()
    {
        contextMenu.HideMenu();
    }

    public void LeaveClan()
    {
        // Leaving the clan is sent as a KICK action on the player's own clan member id.
        ServerController.Instance.Get.ActClanMember(PlayerData.Instance.clanMemberID, ClanMemberAction.KICK);
    }

    public void ClanUserAction(int action)
    {
        // A value of zero or more is cast to a member action for the context user; any negative
        // value opens that user's profile instead.
        if (action > -1)
            ServerController.Instance.Get.ActClanMember(contextMenu.contextUser.clanMemberID, (ClanMemberAction)action);
        else
            UIController.Instance.Get.OpenProfile(contextMenu.contextUser.ID);
    }
    #endregion

    private void SetClanAdmin()
    {
        bool isClanMemberActive = false;
        bool isClanEditActive = false;

        // Both buttons stay hidden unless the viewed clan is the player's own; only the HEAD role
        // also gets the edit button.
        if (clanController.userClan != null)
            if (clanController.currentClan.ID == clanController.userClan.ID)
            {
                isClanMemberActive = true;
                if (PlayerData.Instance.clanRole == PlayerData.ClanRolePower.HEAD)
                    isClanEditActive = true;
            }

        clanLeaveButton.SetActive(isClanMemberActive);
        clanEditButton.SetActive(isClanEditActive);
    }

    [System.Serializable]
    public class ClanUserContextMenu
    {
        [SerializeField]
        private RectTransform contextTransform;
        [SerializeField]
        private float[] heights;
        [SerializeField]
        private Button[] buttons;
        [SerializeField]
        private GameObject contextPanel;
        public User contextUser;

        public void ShowMenu(Transform userCardButton, User curUserButton, ClanController clanController)
        {
            contextTransform.gameObject.SetActive(true);
            contextPanel.SetActive(true);
            // The menu is moved to the world position of the pressed card button.
            contextTransform.position = userCardButton.position;
            contextUser = curUserButton;
            // contextUser must be set first, because the action count compares the player's role
            // against that user's role.
            SetContextAction(clanController);
        }

        public void HideMenu()
        {
            contextPanel.SetActive(false);
            contextTransform.gameObject.SetActive(false);
        }

        public void SetContextAction(ClanController clanController)
        {
            // One button is the default. Within the player's own clan, an OFFICER or higher ranked
            // above the target gets 3, and an ENHANCED_OFFICER or higher ranked above the target
            // gets 4. A member of equal or higher rank leaves the count at 1.
            var count = 1;
            if (clanController.userClan != null)
                if (clanController.currentClan.ID == clanController.userClan.ID)
                {
                    if (PlayerData.Instance.clanRole >= PlayerData.ClanRolePower.OFFICER && PlayerData.Instance.clanRole > contextUser.clanRole)
                        count = 3;
                    if (PlayerData.Instance.clanRole >= PlayerData.ClanRolePower.ENHANCED_OFFICER && PlayerData.Instance.clanRole > contextUser.clanRole)
                        count = 4;
                }

            SetButtonsCount(count);
        }

        private void SetButtonsCount(int count)
        {
            var button = contextTransform.GetChild(0).GetComponent<RectTransform>();
            // The first child is resized to heights[count - 1], so heights needs an entry for each
            // count from 1 up to 4.
            button.sizeDelta = new Vector2(button.sizeDelta.x, heights[count - 1]);

            // The first count buttons stay active and the rest are hidden.
            for (int i = 0; i < buttons.Length; i++)
                buttons[i].gameObject.SetActive(i < count);
        }
    }
}
