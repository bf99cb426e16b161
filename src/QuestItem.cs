/*
 * Card for one quest group, whose group number is its sibling index plus one. UpdateQuestGroup
 * decides whether the player has the group, styles the card, reports an empty group to the
 * QuestController and loads a quest through GetNextQuest. Swipes fade the card and switch quests.
 * Expanding resizes the card with its animation and enables swiping only when mult is 1.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Group of quests that may (or may not) sequenly change
public class QuestItem : MonoBehaviour, ISwipeActionListener {
    [System.Serializable]
    public struct QuestInfo {
        public TextMeshProUGUI questName;
        public TextMeshProUGUI questDescr;
        public Text rewardGold;
        public Text rewardCrystals;
        public Text reputationBonus;
        public Text questPoints;
    }

    [System.Serializable]
    public struct QGInfo {
        public TextMeshProUGUI qgName;
        public Text availableQuestsCount;
        public Text reputationQG;
    }

    [SerializeField]
    private QuestInfo questInfo;
    [SerializeField]
    private QGInfo qgInfo;
    [SerializeField]
    private Image questBG;
    [SerializeField]
    private CanvasGroup canvGroup;
    [SerializeField]
    private QuestController qc;
    [SerializeField]
    private GameObject activeElem;

    private Animator anim;
    private SwipeController swipeController;

    private bool isActive; // is quest available for user
    private int QuestGroupIndex {
        get {
            // The first child is group 1, the second is group 2, and so on.
            return transform.GetSiblingIndex() + 1;
        }
    }
    private QuestData.QuestGroups userQG;
    private ServerResponces.UserQuest curQuest;

    private void Awake() {
        anim = GetComponent<Animator>();
        // The swipe detector lives on the first child and stays off until the card is expanded.
        swipeController = transform.GetChild(0).GetComponent<SwipeController>();
        swipeController.SetListener(this);
        swipeController.StartListen = false;
    }

    /// <summary>
    /// Checks if user has appropriate user quest group
    /// </summary>
    /// <param name="qgID">static quest group id</param>
    public void UpdateQuestGroup(int qgID) {
        isActive = PlayerData.Instance.questInfo.IsQuestGroupExists(qgID);
        UpdateCardState();
        if(isActive) {
            userQG = PlayerData.Instance.questInfo.GetQuestGroup(qgID);
            // An empty group is reported with the zero-based sibling index, so group 3 passes 2.
            if(PlayerData.Instance.questInfo.ExistQuestsInGroup(QuestGroupIndex) == 0) {
                qc.QuestGroupDone(QuestGroupIndex - 1);
            }
        }
        UpdateQuestStart();
    }

    private void UpdateQuestStart() {
        if(isActive) {
            ChangeQuest(true);
            UpdateQuestInfo();
        }
        UpdateQuestGroupInfo();
    }

    private void UpdateQuestGroupInfo() {
        qgInfo.availableQuestsCount.text = PlayerData.Instance.questInfo.ExistQuestsInGroup(QuestGroupIndex).ToString();
        // Without a user group the reputation shows 0, for example "0 / 50" when that group's
        // reputation_max is 50.
        int userReputation = userQG == null ? 0 : userQG.reputation;
        qgInfo.reputationQG.text = userReputation + " / " + StaticData.Instance.Get.questGroups[QuestGroupIndex].reputation_max;
        qgInfo.qgName.text = LocalizationController.Instance.GetText("QuestGroup" + QuestGroupIndex + ".Name");
    }

    private void UpdateCardState() {
        // Sprite 0 is the active look and sprite 1 the inactive one.
        questBG.sprite = qc.qustSprites[isActive ? 0 : 1];
        activeElem.SetActive(isActive);
    }

    private void UpdateQuestInfo() {
        // When no quest is selected, the labels keep their previous text.
        if(curQuest == null)
            return;
        StaticClasses.Quest targetQuest = userQG.StaticQG.GetQuestByID(curQuest.quest_id);
        questInfo.questName.text = LocalizationController.Instance.GetText("Quest" + curQuest.quest_id + ".Name");
        questInfo.questDescr.text = LocalizationController.Instance.GetText("Quest" + curQuest.quest_id + ".Description");
        questInfo.rewardGold.text = curQuest.reward_gold.ToString();
        questInfo.rewardCrystals.text = curQuest.reward_gems.ToString();
        questInfo.reputationBonus.text = targetQuest.reputation_bonus.ToString();
        questInfo.questPoints.text = targetQuest.condition_quest_points.ToString();
    }

    public void ChangeQuest(bool isNext) {
        curQuest = userQG.GetNextQuest(isNext);
        UpdateQuestInfo();
    }

    public void StartQuest() {
        ServerController.Instance.Get.StartQuest(curQuest.id);
    }

    public void ExpandQuest() {
        // Inactive or empty groups never expand, and the controller gets the zero-based sibling
        // index.
        if(!isActive || PlayerData.Instance.questInfo.ExistQuestsInGroup(QuestGroupIndex) == 0)
            return;
        qc.StartExpand(transform.GetSiblingIndex());
    }

    public IEnumerator Expanding(float target, float mult) {
        RectTransform r = GetComponent<RectTransform>();
        anim.SetFloat("Speed", mult);
        // mult −1 plays the clip backward from its end (normalized time 1) to collapse, and 1
        // plays it forward from 0.
        anim.Play("QuestExpand", -1, (mult == -1 ? 1 : 0));
        while(r.sizeDelta.y != target) {
            // Height moves 700 units per second, so going from 200 to 480 takes 0.4 s. MoveTowards
            // lands exactly on target, which lets the loop end.
            r.sizeDelta = new Vector2(r.sizeDelta.x, Mathf.MoveTowards(r.sizeDelta.y, target , 700 * Time.deltaTime));
            yield return null;
        }
        // Swiping is allowed only after a forward expand.
        swipeController.StartListen = mult == 1;
    }

    public void SwipeLeft() {
        AnimChange(true);
    }

    public void SwipeRight() {
        AnimChange(false);
    }

    private void AnimChange(bool isNext) {
        Sequence s = DOTween.Sequence();
        // The card fades out over 0.3 s, swaps the quest while invisible, then fades back in over
        // 0.3 s.
        s.Append(DOTween.To(() => canvGroup.alpha, x => canvGroup.alpha = x, 0f, .3f)
            .OnComplete(() => ChangeQuest(isNext)));
        s.Append(DOTween.To(() => canvGroup.alpha, x => canvGroup.alpha = x, 1f, .3f));
    }
}
