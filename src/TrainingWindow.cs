/*
 * Fills the training window for curHero each time it is enabled. Every static training group
 * becomes a tab, and the first group opens at once. SelectTraining shows the gold, gems and points
 * costs and then reveals the train button. Train sends the ids of the hero, the training and the
 * group. curGroup and curTraining hold the choice between these calls, and ResetActiveElement
 * clears the choice and hides the button.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Training of curHero: tabs for the training groups (one per intensity), the trainings of the
/// chosen group, the costs of the chosen training and the button that sends it.
/// </summary>
public class TrainingWindow : MonoBehaviour
{
    public static TrainingWindow Instance;
    /// <summary>
    /// This must be set before the window is enabled, because OnEnable reads it at once.
    /// </summary>
    public Unit curHero;

    [SerializeField] private TextMeshProUGUI heroName;
    [SerializeField] private TextMeshProUGUI[] groupNames;
    [SerializeField] private TextMeshProUGUI[] trainingNames;
    [SerializeField] private TextMeshProUGUI gold;
    [SerializeField] private TextMeshProUGUI gems;
    [SerializeField] private TextMeshProUGUI points;
    [SerializeField] private GameObject trainButton;

    private List<StaticData.TrainingGroup> groups = new List<StaticData.TrainingGroup>();
    private StaticData.TrainingGroup curGroup;
    /// <summary>
    /// A value of -1 means no training is chosen, and the train button stays hidden while it holds.
    /// </summary>
    private int curTraining = -1;

    private void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        heroName.text = curHero.UnitName;
        groups.Clear();
        // Tab i maps to groups[i], in the order in which the keys are enumerated.
        foreach (int id in StaticData.Instance.Get.unitsTrainingGroups.Keys)
            groups.Add(StaticData.Instance.Get.GetTrainingGroup(id));
        for (int i = 0; i < groupNames.Length; i++)
        {
            groupNames[i].gameObject.SetActive(i < groups.Count);
            if (i < groups.Count)
                groupNames[i].text = LocalizationController.Instance.GetText(groups[i].Name);
        }
        // This assumes at least one group exists, because groups[0] is read.
        SelectGroup(0);
    }

    public void SelectGroup(int index)
    {
        curGroup = groups[index];
        for (int i = 0; i < trainingNames.Length; i++)
        {
            bool isShown = i < curGroup.unitTrainings.Count;
            trainingNames[i].gameObject.SetActive(isShown);
            if (isShown)
                trainingNames[i].text = LocalizationController.Instance.GetText(curGroup.GetUnitTraining(i).name);
        }
        // Changing the group clears the choice, since curTraining indexes only the trainings of
        // curGroup.
        ResetActiveElement();
    }

    public void SelectTraining(int index)
    {
        curTraining = index;
        var training = curGroup.GetUnitTraining(index);
        gold.text = training.condition_training_gold.ToString();
        gems.text = training.condition_training_gems.ToString();
        points.text = training.condition_training_points.ToString();
        trainButton.SetActive(true);
    }

    public void Train()
    {
        // This needs a chosen training, and the button that calls it is shown only after
        // SelectTraining.
        ServerController.Instance.Get.TrainingUp(curHero.ID, curGroup.GetUnitTraining(curTraining).id, curGroup.ID);
    }

    /// <summary>
    /// Drops the chosen training, e.g. after the server confirmed it.
    /// </summary>
    public void ResetActiveElement()
    {
        curTraining = -1;
        gold.text = gems.text = points.text = string.Empty;
        trainButton.SetActive(false);
    }
}
