/*
 * Shows a language-change notice chosen by the target language: enum value 1 picks the first text
 * and 2 picks the second.
 */
using TMPro;
using UnityEngine;

public class LangChanger : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI chagLang;

    string[] changinLang = new string[] { "Меняем язык", "Changing language" };

    public void StartChangeLang(Languages langTarget) {
        chagLang.text = changinLang[(int)langTarget - 1];
    }
}
