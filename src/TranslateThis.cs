/*
 * Keeps a text component localized: Start registers with LocalizationController and sets the
 * label, and each observer update sets it again after a new language is parsed.
 */
using TMPro;
using UnityEngine;

public class TranslateThis : MonoBehaviour, IObserver{

    [SerializeField]
    private string label;
    [SerializeField]
    private TextDecorator.TextMods[] modifications;

    private void Start() {
        LocalizationController.Instance.AddObserver(this);
        SetLabel();
    }

    private void SetLabel() {
        string str = LocalizationController.Instance.GetText(label, modifications);
        // UI text is tried first, then 3D text, and if neither is present an exception names the
        // object.
        TextMeshProUGUI uiText = (TextMeshProUGUI)GetComponent(typeof(TextMeshProUGUI));
        TextMeshPro tm = (TextMeshPro)GetComponent(typeof(TextMeshPro));
        if(uiText) uiText.text = str;
        else if(tm) tm.text = str;
        else throw new System.Exception("Cant find text for TranslateThis" + gameObject.name);
    }

    public void UpdateObserver() {
        SetLabel();
    }
}
