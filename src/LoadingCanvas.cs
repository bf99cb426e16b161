/*
 * Loading overlay: StartLoad shows a random hero picture and the canvas, LoadProgress drives the
 * bar and the percent label, and StopLoad hides it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingCanvas : MonoBehaviour {

    public float LoadProgress {
        set {
            // Progress is a 0–1 fraction, so 0.456 becomes 45.6 on the bar and the label shows
            // 45%.
            loadBar.value = value * 100;
            percents.text = string.Format("{0}%", (int)loadBar.value);
        }
    }

    [SerializeField]
    private Slider loadBar;
    [SerializeField]
    private TextMeshProUGUI percents;
    [SerializeField]
    private UnityEngine.UI.Image unit;

    public void StartLoad() {
        // The integer overload excludes the max, so IDs run from 1 to 9.
        int id = Random.Range(1, 10);
        MainStorage.Instance.GetHeroStorageByID(id).SetBigIcoWithAlign(unit, WindowNames.HERO_PROFILE);
        gameObject.SetActive(true);
    }

    public void StopLoad() {
        gameObject.SetActive(false);
    }
}
