/*
 * Drives the loading screen. UpdateStaticFile and UpdateLocalizationFile each download a file
 * through ServerLoader, using the shared slider as the progress bar, and their callbacks save the
 * text and then call Connect on the server controller. LoadMainScene loads scene 1 additively,
 * makes it active and unloads the loading scene. Each step sets a label from loadingStep, and a
 * coroutine redraws that label with a cycling dot animation.
 */
using System.Collections;

using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingController : MonoBehaviour {
    private const string STATIC_PATH = "/bin/static.json";
    private const string LOCALIZATION_PATH = "/bin/locale/<x>.json";

    private string[] loadingStep = new string[] { "Load game data", "Loading language", "Reading data", 
        "Loading user data", "Level loading"
    };
    private string curLoadingStep = string.Empty;
    private Coroutine dotAnim;
    [SerializeField]
    private Slider fill;
    [SerializeField]
    private TextMeshProUGUI loadingStepText;
    [SerializeField]
    private TextMeshProUGUI loadPercents;

    public void UpdateStaticFile() {
        // The timestamp query makes each request URL different, for example server +
        // /bin/static.json?<timestamp>.
        string url = MutableString.Start.Add(ServerController.Instance.Get.CurServer).Add(STATIC_PATH).Add("?").Add(TimeController.Timestamp).ToString();
        SetLoadingStep(0);
        ServerLoader.instance.StartLoadFile(UpdateStaticCB, url, fill);
    }

    public void UpdateLocalizationFile() {
        SetLoadingStep(1);
        ServerLoader.instance.StartLoadFile(UpdateLocalizationCB, LocalizationController.LocalizationServerPath, fill);
    }


    private void UpdateStaticCB(string staticDataText) {
        StaticData.Instance.Get.SaveStaticText(staticDataText);
        ServerController.Instance.Get.Connect();
    }
    private void UpdateLocalizationCB(string localization) {
        LocalizationController.Instance.SaveLocalizationFile(localization);
        ServerController.Instance.Get.Connect();
    }

    /// <summary>
    /// step indexes loadingStep from 0 to 4. The previous dot coroutine is stopped first, so only
    /// one coroutine rewrites the label.
    /// </summary>
    public void SetLoadingStep(int step) {
        curLoadingStep = loadingStep[step];
        if(dotAnim != null)
            StopCoroutine(dotAnim);
        dotAnim = StartCoroutine(TextDotAnim());
    }

    public void LoadMainScene() {
        SetLoadingStep(4);
        StartCoroutine(ToMainScene());
    }

    public void OnSliderChange(float val) {
        loadPercents.text = (int)fill.value + "%";
    }

    private IEnumerator ToMainScene() {
        // Additive mode keeps this scene alive while scene 1 loads. The loading scene is unloaded
        // by name only after the main scene is made active.
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);

        while (!asyncLoad.isDone) {
            fill.value = asyncLoad.progress * 100;
            yield return null;
        }

        Scene gameScene = SceneManager.GetSceneByName("main");
        SceneManager.SetActiveScene(gameScene);
        SceneManager.UnloadSceneAsync("LoadingScene");
    }

    private IEnumerator TextDotAnim() {
        int dotCount = 0;
        while (true) {
            MutableString ms = MutableString.Start;
            for (int i = 0; i < dotCount; i++) {
                ms.Add(".");
            }
            string dotTemp = ms.ToString();
            // Dots go on both sides, so with dotCount 2 the label reads ..Reading data.. and the
            // count cycles 0, 1, 2, 3, 0 every half second.
            loadingStepText.text = ms.Add(curLoadingStep).Add(dotTemp).ToString();
            yield return new WaitForSeconds(.5f);
            dotCount = dotCount == 3 ? 0 : dotCount + 1;
        }
    }
}
