/*
 * Window header that shows gold and crystals and lays out a trail of window titles. The amounts
 * refresh on enable and on every user model update. OpenWindow builds the trail and records the
 * last previous window for the back button and the Escape key. With no previous window, Escape
 * closes the current window instead.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WindowTop : MonoBehaviour
{
    [SerializeField]
    private Text goldAmount;
    [SerializeField]
    private Text crystalsAmount;
    [SerializeField]
    private TextMeshProUGUI[] nameStages;
    [SerializeField]
    private GameObject backButton;
    private WindowNames prewWindow;
    private bool isBackActive;

    private void Awake()
    {
        // Subscribing in Awake and unsubscribing in OnDestroy keeps updates arriving even while
        // the header is hidden.
        DataParser.OnUserModelUpdated += UpdateData;
    }

    private void OnDestroy()
    {
        DataParser.OnUserModelUpdated -= UpdateData;
    }

    void OnEnable()
    {
        UpdateData();
    }

    private void UpdateData()
    {
        goldAmount.text = PlayerData.Instance.gold.ToString();

        crystalsAmount.text = PlayerData.Instance.crystals.ToString();
    }

    public void OpenWindow(GameWindow activeWindow)
    {
        gameObject.SetActive(true);
        WindowNames[] prewWindows = activeWindow.PrewWindows;
        int prewWindowsLength = prewWindows != null ? prewWindows.Length : 0;
        // Every stage is reset first: indices below the previous-window count get blue localized
        // titles and the rest are hidden. For example, two previous windows fill stages 0 and 1.
        for(int i = 0; i < nameStages.Length; i++)
        {
            bool isActive = i < prewWindowsLength;
            SetNameStage(i, isActive, isActive ? "L_" + prewWindows[i].ToString() : string.Empty, MainSceneStorage.TextBlueColor);
        }
        // The current title goes in the slot right after the previous ones, in white; with two
        // previous windows that is stage 2.
        SetNameStage(prewWindowsLength, true, "L_" + activeWindow.CurWindowName.ToString(), Color.white);
        isBackActive = prewWindowsLength > 0;
        backButton.SetActiveSafe(isBackActive);
        if (isBackActive) {
            // The last trail entry is the window that Back returns to.
            prewWindow = prewWindows[prewWindows.Length - 1];
        }
    }

    private void SetNameStage(int index, bool isActive, string label, Color color)
    {
        nameStages[index].gameObject.SetActive(isActive);
        nameStages[index].text = LocalizationController.Instance.GetText(label);
        nameStages[index].color = color;
    }

    public void Back()
    {
        UIController.Instance.Get.ActiveWindow(prewWindow);
    }

	public void CloseWindow()
	{
		gameObject.SetActive(false);
	}

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isBackActive)
            {
                Back();
            }
            else
            {
                UIController.Instance.Get.CloseWindow();
            }
        }
    }
}
