/*
 * Shows a captured city's building progress and its tax info in two panels that the player can
 * switch between. OpenCaptured stores the city and the player's tax data, which UpdateWindow and
 * UpdateTaxPanel both read, so it must run before either of them; server events for building and
 * tax collection then refresh those views. UpdateTaxTimer works out the time left until the upper
 * hour bound of the current tax period, and Update counts that down once per second while
 * isTimerStart is set. ChangeCity walks the city IDs with wrap-around to the next captured city. A
 * static singleton serves the background sprites that the building cards use.
 */
using StaticClasses;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CapturedCityWindow : MonoBehaviour
{
    [SerializeField] private Image fill;
    [SerializeField] private TextMeshProUGUI buildingCount;
    [SerializeField] private CityBuilding[] buildings;
    [SerializeField] private TextMeshProUGUI cityName;
    [SerializeField] private GameObject buildingsPannel;

    [Header("Taxes Info")]
    [SerializeField] private GameObject taxesPannel;
    [SerializeField] private TextMeshProUGUI curTaxCount;
    [SerializeField] private TextMeshProUGUI curTaxPerHour;
    [SerializeField] private TextMeshProUGUI curTaxTimer;
    [SerializeField] private Image taxFill;
    [SerializeField] private Button collectButton;
    [SerializeField] private TextMeshProUGUI taxMinusAmount;
    [SerializeField] private GameObject nextMinusTimer;
    [SerializeField] private GameObject maxMinus;

    private StaticClasses.City curCity;
    private TaxData userTaxData;
    /// <summary>
    /// Gates the countdown in Update. It is cleared on disable and set by OpenPanel, and
    /// UpdateTaxTimer then sets it again from the tax period.
    /// </summary>
    private bool isTimerStart;
    private System.TimeSpan timeToNextKoeff;
    /// <summary>
    /// Collects frame time. UpdateTaxTimer starts it at 1, so the first tick happens on the next
    /// frame.
    /// </summary>
    private float timeDelta;
    /// <summary>
    /// Length of the current tax period in hours, used as the denominator of the timer fill.
    /// </summary>
    private float hoursUpper;

    [Header("Static data")]
    [SerializeField] private Sprite buildedBG;
    [SerializeField] private Sprite buildBG;

    private void Awake()
    {
        ServerController.OnCityBuilded += UpdateWindow;
        ServerController.OnTaxCollected += UpdateTaxPanel;
    }

    private void OnDestroy()
    {
        ServerController.OnCityBuilded -= UpdateWindow;
        ServerController.OnTaxCollected -= UpdateTaxPanel;
    }

    private void OnDisable()
    {
        isTimerStart = false;
    }

    public void OpenCaptured(StaticClasses.City city)
    {
        userTaxData = PlayerData.Instance.taxData;
        curCity = city;

        // Opens on the buildings panel, but the tax texts are filled at once as well.
        OpenPanel(false);
        UpdateTaxPanel(false);

        UIController.Instance.Get.ActiveWindow(WindowNames.CAPTURED_CITY);
        UpdateWindow();
    }

    public void OpenPanel(bool isTaxesPanel)
    {
        buildingsPannel.SetActive(!isTaxesPanel);
        taxesPannel.SetActive(isTaxesPanel);
        isTimerStart = isTaxesPanel;

        if(isTaxesPanel)
        {
            UpdateTaxPanel(true);
        }
    }

    public void Collect()
    {
        ServerController.Instance.Get.CollectTaxes();
    }

    private void UpdateWindow()
    {
        int buildingsTotalCount = curCity.BuildingsCountLimit;
        int builtCount = curCity.buildingsIDs.Count;

        // With 2 of 5 buildings built, the fill is 0.4 and the counter reads "2/5".
        fill.fillAmount = (float)builtCount / buildingsTotalCount;
        buildingCount.text = MutableString.Start.Add(builtCount).Add("/").Add(buildingsTotalCount).ToString();

        cityName.text = LocalizationController.Instance.GetText(curCity.name);

        // Build buttons are offered only while the count is below the city's limit.
        bool isCanBeBuild = buildingsTotalCount - builtCount > 0;
        for (int i = 0; i < buildings.Length; i++)
        {
            buildings[i].UpdateCard(curCity, isCanBeBuild);
        }
    }

    private void UpdateTaxPanel(bool isTimerUpdate)
    {
        // Collecting is possible only when GetTotalHours(true) is above zero.
        collectButton.interactable = userTaxData.GetTotalHours(true) > 0;
        curTaxCount.text = userTaxData.GetTotalHours(true).ToString();
        curTaxPerHour.text = MutableString.Start.Add("+").Add(userTaxData.GetTaxPerHour(false).ToString()).ToString();

        // Shows the drop in per-hour tax as GetTaxPerHour(false) minus GetTaxPerHour(true). For
        // example, 10 minus 8 is shown as "-2".
        int nextMinus = userTaxData.GetTaxPerHour(false) - userTaxData.GetTaxPerHour(true);
        taxMinusAmount.text = MutableString.Start.Add("-").Add(nextMinus.ToString()).ToString();

        UpdateTaxTimer();
    }

    private void UpdateTaxTimer()
    {
        // Finds the tax period that matches TotalHoursLeft, then measures the elapsed tax time
        // against that period's hour_to.
        int index = StaticData.Instance.Get.FindCurTaxPeriodIndex(userTaxData.TotalHoursLeft);
        Tax tax = StaticData.Instance.Get.GetTaxInfo(index);
        System.TimeSpan ts = TimeController.GetTimeSpan(userTaxData.TaxTimeLeftMS);

        hoursUpper = tax.hour_to - tax.hour_from;
        // If hour_to is 6 and the elapsed time is 4h30m, 1h30m remain. A negative result means the
        // last period is reached, so the max indicator shows and the timer stops.
        timeToNextKoeff = new System.TimeSpan(tax.hour_to, 0, 0).Subtract(ts);
        bool isTimerFinal = timeToNextKoeff.TotalHours < 0;

        nextMinusTimer.SetActive(!isTimerFinal);
        maxMinus.SetActive(isTimerFinal);

        isTimerStart = !isTimerFinal;
        timeDelta = 1f;
    }

    private void Update()
    {
        if (isTimerStart)
        {
            // Ticks once per whole second of accumulated time. Subtracting 1 keeps the leftover
            // fraction, so ticks don't drift with frame length.
            if (timeDelta >= 1)
            {
                timeToNextKoeff = timeToNextKoeff.Subtract(TimeController.OneSecond);
                curTaxTimer.text = TimeController.TSToString(timeToNextKoeff, TimeController.TimeFormat.HOURS);
                // For a 3-hour period with 1.5 hours left, the fill is (3 - 1.5) / 3 = 0.5.
                taxFill.fillAmount = (hoursUpper - (float)timeToNextKoeff.TotalHours) / hoursUpper;
                timeDelta -= 1;
            }
            timeDelta += Time.deltaTime;
        }
    }

    public void ChangeCity(bool isForward)
    {
        int firstCityID = MapData.Instance.Get.FirstCityID;
        int lastCityID = MapData.Instance.Get.LastCityID;
        int dir = isForward ? 1 : -1;

        // The search stops when it arrives back at the current city, so if no other city is
        // captured, nothing new opens.
        int newID = NextIteration(curCity.id, dir, firstCityID, lastCityID);

        while(newID != curCity.id)
        {
            if(PlayerData.Instance.citiesData.IsCapturedCity(newID))
            {
                OpenCaptured(StaticData.Instance.Get.GetCity(newID));
                break;
            }

            newID = NextIteration(newID, dir, firstCityID, lastCityID);
        }

    }

    /// <summary>
    /// Steps one ID and wraps at the ends. With a range of 1 to 10, stepping past 10 gives 1, and
    /// stepping below 1 gives 10.
    /// </summary>
    private int NextIteration(int curIndex, int dir, int startIndex, int endIndex)
    {
        curIndex += dir;
        if (curIndex > endIndex)
        {
            curIndex = startIndex;
        }
        else if (curIndex < startIndex)
        {
            curIndex = endIndex;
        }
        return curIndex;
    }

    public static Sprite GetBG(bool isBuilded)
    {
        // Static so that the building cards can fetch sprites without holding a reference to this
        // window.
        return isBuilded ? Instance.Get.buildedBG : Instance.Get.buildBG;
    }

    static Singleton<CapturedCityWindow> Instance = new Singleton<CapturedCityWindow>();
}
