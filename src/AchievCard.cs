using UnityEngine;
using UnityEngine.UI;
using TMPro;
using StaticClasses;

public class AchievCard : MonoBehaviour    //Класс отдельной карточки в меню ачивок
{
    [SerializeField] private Image cardBG;  //Фон карточки
    [SerializeField] private GameObject cardReward; // Кнопка на получение ачивки
    [SerializeField] private TextMeshProUGUI progressAmount;    //Прогресс открытия ачивок
    [SerializeField] private TextMeshProUGUI coinReward;    // Монеты 
    [SerializeField] private TextMeshProUGUI gemReward; //Жемчуг
    [SerializeField] private TextMeshProUGUI achievName;                //Name
    [SerializeField] private TextMeshProUGUI achievDescr;               //Descr
    public AchievementsWindow achievWindow;   //Родительское окно ачивок
    private AchievData.Achievment curAchievment;                //Текущая ачивка

    public void SetCard(AchievData.Achievment achievment)   //При активации карточки обновляем последнюю поступившую ачивку
    {
        curAchievment = achievment;
       // The achievement record only carries a balance ID, so target, type and rewards come from
       // the static balance table.
       Task balanceAchiev = StaticData.Instance.Get.GetAchievment(achievment.balanceID);

        SetCardState(balanceAchiev);
        SetSardInfo(balanceAchiev);
    }

    void SetCardState(Task balanceAchiev)   //Меняем спрайте карточки и свойства активности кнопки
    {
        // Open once progress reaches the target, also when it has gone past it.
        bool openedAchiev = ((balanceAchiev.condition_param - curAchievment.progress 
            <= 0));             

        // Sprite index 0 is the open card and 1 the locked one, so cardsBGSprites needs at least
        // two entries.
        cardBG.sprite = achievWindow.cardsBGSprites[openedAchiev ? 0 : 1];
        cardReward.SetActive(openedAchiev);
    }

    void SetSardInfo(Task balanceAchiev)
    {
        // Localization key is "Tasks" plus the task type id; the description key adds ".des".
        achievName.text = LocalizationController.Instance.GetText(MutableString.Start
            .Add("Tasks")
            .Add(balanceAchiev.task_type_id.ToString()).ToString(), null);

        string tempDescr = MutableString.Start.Add("Tasks")
            .Add(balanceAchiev.task_type_id.ToString()).Add(".des").ToString();
        tempDescr = LocalizationController.Instance.GetText(tempDescr, null);
        // The 'x' in the localized description is replaced by the target value, e.g. "Win x
        // battles" with target 5.
        achievDescr.text = TextController.ReplaceWith('x', tempDescr, balanceAchiev.condition_param.ToString());

        // Shows progress over target, e.g. "3 / 5".
        progressAmount.text = MutableString.Start.Add(curAchievment.progress).Add(" / ").Add(balanceAchiev.condition_param).ToString();
        coinReward.text = balanceAchiev.reward_gold.ToString();
        gemReward.text = balanceAchiev.reward_gems.ToString();
    }

   /// <summary>
   /// Sends the claim to the server by user task ID; the card is refreshed only when quest data
   /// comes back and the window updates.
   /// </summary>
   public void ClaimReward()
    {
        ServerController.Instance.Get.CollectAchievReward(curAchievment.userTaskID);
    }
}
