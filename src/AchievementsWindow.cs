using UnityEngine;

public class AchievementsWindow : MonoBehaviour    //Класс игрового окна ачивки
{
    [SerializeField] private Transform cardContainer; //Контейнер для карточек
    [SerializeField] private GameObject cardPrefab; //Префаб карточки
    public Sprite[] cardsBGSprites; //Спрайты карточек
    public Color[] nameColor; //Цвета заголовков
    private AutoPool<AchievCard> achievCards; //Переиспользуемый список карточек




    private void Awake()
    {
        // The callback fills cards in achievData order, index i to card i, for every achievement
        // in the player data.
        achievCards = new AutoPool<AchievCard>(() =>            //При создании пула добавляем зависимости от родительского  окна наследникам карточек 
        {
            for (int i = 0; i < PlayerData.Instance.achievData.Count; i++)
                achievCards[i].SetCard(PlayerData.Instance.achievData.GetAchievment(i));
        }
           , cardPrefab, cardContainer, 20);
        // Every pooled card needs this back-reference before SetCard, which reads its background
        // sprites.
        for (int i = 0; i < achievCards.Length; i++)
            achievCards[i].achievWindow = this;

        // Refreshes the window whenever quest data is parsed, including after a reward claim.
        DataParser.OnQuestsUpdate += UpdateWindow;
    }

    private void OnDestroy()
    {
        DataParser.OnQuestsUpdate -= UpdateWindow;
    }

    private void OnEnable()     //Обновление пула карточек
    {
        UpdateWindow();
    }

    private void UpdateWindow()
    {
        achievCards.UpdatePool(true);
    }

   
}
