using TMPro;
using UnityEngine;

/// <summary>
/// The storyline window: the player's current story step with its answers, and the text of the
/// chosen answer's result once the server has taken it.
/// </summary>
public class StoryLineController : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI description;
    [SerializeField] private TextMeshProUGUI[] answers;
    [SerializeField] private TextMeshProUGUI result;

    private StaticClasses.StoryLine story;
    private int chosen;

    /// <summary>
    /// A step id of 0 means the storyline is over, and the window closes as usual instead.
    /// </summary>
    public static void StartStoryline()
    {
        if (PlayerData.curStoryLine <= 0)
        {
            UIController.Instance.Get.CloseWindow();
            return;
        }
        UIController.Instance.Get.ActiveWindow(WindowNames.STORY_LYNE);
        FindObjectOfType<StoryLineController>().ShowStory(StaticData.Instance.Get.GetStory(PlayerData.curStoryLine));
    }

    private void Awake()
    {
        ServerController.OnStoryAnswerSended += ShowResult;
    }

    private void OnDestroy()
    {
        ServerController.OnStoryAnswerSended -= ShowResult;
    }

    private void ShowStory(StaticClasses.StoryLine story)
    {
        this.story = story;
        description.text = LocalizationController.Instance.GetText(story.description);
        result.text = string.Empty;
        for (int i = 0; i < answers.Length; i++)
        {
            answers[i].gameObject.SetActive(i < story.results.Length);
            if (i < story.results.Length)
                answers[i].text = LocalizationController.Instance.GetText(story.results[i].name);
        }
    }

    public void Answer(int index)
    {
        chosen = index;
        ServerController.Instance.Get.StoryLyneAnswer(story.results[index].id);
    }

    private void ShowResult()
    {
        result.text = LocalizationController.Instance.GetText(story.results[chosen].description);
        for (int i = 0; i < answers.Length; i++)
            answers[i].gameObject.SetActive(false);
    }
}
