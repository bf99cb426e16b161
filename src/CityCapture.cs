/*
 * Handles a selected city ID. If the player owns the city, it hands off to the captured-city
 * window; otherwise it fills in the capture cost, the rewards and the gold profit. StartCapture
 * then sends the capture request for the last uncaptured city shown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CityCapture : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI cityName;
    [SerializeField] private TextMeshProUGUI desc;
    [SerializeField] private Text attackPrice;
    [SerializeField] private Text rewardGold;
    [SerializeField] private Text rewardCrystals;
    [SerializeField] private Text rewardExp;
    [SerializeField] private Text profitGold;
    [SerializeField] private Button captureButton;
    [SerializeField] private CapturedCityWindow capturedCity;

    /// <summary>
    /// Set only in the uncaptured branch, so it keeps the last uncaptured city even after a
    /// captured one is opened.
    /// </summary>
    private int ID;
    private StaticClasses.City curCity;

    private void OnDisable()
    {
        CamCapture.Deact();
    }

    public void UpdateWindow(int ID)
    {
        curCity = StaticData.Instance.Get.GetCity(ID);

        if (PlayerData.Instance.citiesData.IsCapturedCity(ID))
        {
            capturedCity.OpenCaptured(curCity);
        }
        else
        {
            this.ID = ID;

            // Capture is allowed only once the city named by condition_city_id is captured.
            captureButton.interactable = PlayerData.Instance.citiesData.IsCapturedCity(curCity.condition_city_id);
            cityName.text = LocalizationController.Instance.GetText(curCity.name);
            desc.text = LocalizationController.Instance.GetText(curCity.description);

            attackPrice.text = curCity.occupation_condition_gold.ToString();
            rewardGold.text = curCity.occupation_gold_reward.ToString();
            rewardCrystals.text = curCity.occupation_gems_reward.ToString();
            rewardExp.text = curCity.occupation_exp_reward.ToString();
            profitGold.text = curCity.tax_gold.ToString();
        }
    }

    public void StartCapture()
    {
        ServerController.Instance.Get.StartCityCapture(ID, 35);
    }

    public static Singleton<CityCapture> Instance = new Singleton<CityCapture>();
}
