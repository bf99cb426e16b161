/*
 * Card for one building slot, keyed by its serialized ID. It shows a built or buy state and a
 * localized name, and sends a build request using the player's own id for the city.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CityBuilding : MonoBehaviour
{
    [SerializeField] private int ID;
    [SerializeField] private TextMeshProUGUI buildName;
    [SerializeField] private TextMeshProUGUI amountGetCount;
    [SerializeField] private TextMeshProUGUI amountCostCount;
    [SerializeField] private GameObject buildedObject;
    [SerializeField] private GameObject buyObject;
    [SerializeField] private Image BG;

    private bool isCanBuild;
    private StaticClasses.City curCity;

    public void UpdateCard(StaticClasses.City city, bool isCanBeBuild)
    {
        curCity = city;
        isCanBuild = isCanBeBuild;
        CapturedCityWindow.GetBG(true);

        bool isBuilded = city.buildingsIDs.Contains(ID);

        buildedObject.SetActive(isBuilded);
        // Buying is offered only when the building is not built and the city still has room.
        buyObject.SetActive(!isBuilded && isCanBeBuild);
        BG.sprite = CapturedCityWindow.GetBG(isBuilded);

        // Localization key is "Building" plus the ID, such as "Building3".
        buildName.text = LocalizationController.Instance.GetText("Building" + ID);
    }

    public void BuildPressed()
    {
        if (isCanBuild)
        {
            // The static city id is turned into the player's city id before it is sent.
            ServerController.Instance.Get.BuildInCity(PlayerData.Instance.citiesData.GetUserCityID(curCity.id), ID);
        }
    }
}
