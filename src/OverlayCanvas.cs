/*
 * Published as THIS in Awake. ChangingLang shows the language-change panel with its target text,
 * or hides the panel and ignores target when isStart is false.
 */
using UnityEngine;

public class OverlayCanvas : MonoBehaviour {
    public static OverlayCanvas THIS;
    [SerializeField]
    private LangChanger langChanger;

    private void Awake() {
        THIS = this;
    }

    public void ChangingLang(bool isStart, Languages target = Languages.EN) {
        langChanger.gameObject.SetActive(isStart);
        if(isStart)
            langChanger.StartChangeLang(target);
    }
}
