using UnityEngine;

/// <summary>
/// The quest window: one QuestItem card per quest group (group id = sibling index + 1); at most one
/// card is expanded.
/// </summary>
public class QuestController : MonoBehaviour
{
    public Sprite[] qustSprites;
    [SerializeField] private QuestItem[] questItems;
    [SerializeField] private float collapsedHeight;
    [SerializeField] private float expandedHeight;

    private int expanded = -1;

    private void Awake()
    {
        ServerController.OnQuestUpdate += UpdateQuests;
    }

    private void OnDestroy()
    {
        ServerController.OnQuestUpdate -= UpdateQuests;
    }

    /// <summary>
    /// Asks the server for fresh quests; the cards fill when OnQuestUpdate fires.
    /// </summary>
    private void OnEnable()
    {
        ServerController.Instance.Get.UpdateQuests();
    }

    private void UpdateQuests()
    {
        for (int i = 0; i < questItems.Length; i++)
            questItems[i].UpdateQuestGroup(i + 1);
    }

    /// <summary>
    /// A group without quests left cannot stay expanded.
    /// </summary>
    public void QuestGroupDone(int index)
    {
        if (expanded == index)
            StartExpand(index);
    }

    /// <summary>
    /// Collapses the expanded card; expands the given one unless it was that card.
    /// </summary>
    public void StartExpand(int siblingIndex)
    {
        int last = expanded;
        if (last >= 0)
            StartCoroutine(questItems[last].Expanding(collapsedHeight, -1));
        expanded = last == siblingIndex ? -1 : siblingIndex;
        if (expanded >= 0)
            StartCoroutine(questItems[expanded].Expanding(expandedHeight, 1));
    }
}
