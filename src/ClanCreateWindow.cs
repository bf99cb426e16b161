/*
 * Serves as both the create form for a new clan and the edit form for the player's own clan. Each
 * enable picks the mode by whether the clan controller holds a user clan, loads the stored values
 * when editing, swaps the action button and redraws the labels. The join-type and glory steppers
 * change only local state and then redraw. The flag picker pushes its choice in through
 * UpdateFlagData, and CreateClan sends every field together with the edit flag in a single server
 * call.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ClanCreateWindow : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI jointTypeLabel;
    [SerializeField]
    private TextMeshProUGUI curMinGlory;
    [SerializeField]
    private TMP_InputField clanNameInput;
    [SerializeField]
    private TMP_InputField clanDescrInput;

    [SerializeField]
    private TextMeshProUGUI createPrice;

    [SerializeField]
    private Button actionButton;

    [SerializeField]
    private GameObject[] buttons;

    private int minUserGlory;
    private int clanCreatePrice;

    private JoinType curJoinType = JoinType.OPEN;

    /// <summary>
    /// -1 marks "no flag chosen yet", so a flag picked while the window was closed survives
    /// reopening; a flag from the create form is dropped when the window turns to editing.
    /// </summary>
    private int curClanIco = -1;
    private int curClanFlagColor = -1;

    private bool isEdit;

    private void Awake()
    {
        // The price is read once when the object wakes and is only shown on screen; it is not
        // passed to the server call.
        clanCreatePrice = (int)StaticData.Instance.Get.GetConst("CLAN_CREATE_GOLD_PRICE");
        createPrice.text = clanCreatePrice.ToString();
    }

    private void OnEnable()
    {
        // The previous mode is kept so that only a change from create to edit clears the icon,
        // letting InitEdit load the clan's stored emblem and color.
        bool wasEdit = isEdit;
        isEdit = ClanController.Instance.Get.userClan != null;
        if (isEdit && !wasEdit)
            curClanIco = -1;
        if (isEdit)
            InitEdit();
        else if (curClanIco == -1)
            curClanIco = curClanFlagColor = 0;
        InitButtonInfo();
        UpdateWindow();
    }

    private void InitEdit()
    {
        clanNameInput.text = ClanController.Instance.Get.userClan.clanName;
        clanDescrInput.text = ClanController.Instance.Get.userClan.desc;
        curJoinType = ClanController.Instance.Get.userClan.joinType;
        minUserGlory = ClanController.Instance.Get.userClan.limitInfo.minGloryLimit;

        // A flag picked during an earlier edit session is kept; the clan's saved emblem and color
        // are loaded only when no flag is chosen.
        if (curClanIco == -1) {
            curClanIco = ClanController.Instance.Get.userClan.emblemID;
            curClanFlagColor = ClanController.Instance.Get.userClan.colorID;
        }
            
    }

    private void InitButtonInfo()
    {
        // buttons[0] shows in create mode and buttons[1] in edit mode, so the array needs at least
        // two entries.
        buttons[0].SetActiveSafe(!isEdit);
        buttons[1].SetActiveSafe(isEdit);
    }

    private void UpdateWindow()
    {
        jointTypeLabel.text = LocalizationController.Instance.GetText(LocalizationController.GetJoinTypeLabel(curJoinType));
        // The color list is indexed by the join type's integer value, so it needs an entry for
        // every value the stepper can reach.
        jointTypeLabel.color = ClanController.Instance.Get.joinTypeColors[(int)curJoinType];

        curMinGlory.text = minUserGlory.ToString();
    }

    public void ChangeJoinType(bool isNextType)
    {
        // Stepping wraps at the ends: moving forward past CLOSE gives OPEN, and moving back past
        // OPEN gives CLOSE.
        var nextType = (int)curJoinType + (isNextType ? 1 : -1);
        if (nextType > (int)JoinType.CLOSE)
            nextType = (int)JoinType.OPEN;
        else if (nextType < (int)JoinType.OPEN)
            nextType = (int)JoinType.CLOSE;
        curJoinType = (JoinType)nextType;

        UpdateWindow();
    }

    public void ChangeGlory(bool isAdd)
    {
        // The value is clamped at zero with no upper bound, so stepping down from 0 gives -1,
        // which is reset to 0.
        minUserGlory += isAdd ? 1 : -1;
        if (minUserGlory < 0)
            minUserGlory = 0;

        UpdateWindow();
    }

    public void UpdateFlagData(int color, int ico)
    {
        curClanFlagColor = color;
        curClanIco = ico;
    }

    public void CreateClan()
    {
        // The edit flag goes to the same server call, so one request serves both creating and
        // editing.
        if(IsValideInput())
            ServerController.Instance.Get.ClanManage(clanNameInput.text, clanDescrInput.text, (int)curJoinType, minUserGlory, curClanFlagColor, curClanIco, isEdit);
    }

    private bool IsValideInput()
    {
        // Text made only of spaces counts as empty here, so a name like "   " is rejected.
        if (string.IsNullOrEmpty(clanNameInput.text.Trim()))
            return false;

        if (string.IsNullOrEmpty(clanDescrInput.text.Trim()))
            return false;

        return true;
    }

    private void Update()
    {
        // The check runs every frame and only tests for an empty string, so text made only of
        // spaces still enables the button; IsValideInput then blocks the request on press.
        actionButton.interactable = clanNameInput.text != string.Empty && clanDescrInput.text != string.Empty;
    }
}
