/*
 * Popup for one stat shown as text or as an icon. Awake picks the text or the icon from isText and
 * passes it to the Animator. SetValue fills the <Value> placeholder, and OnAnimEnd fires the end
 * callbacks once and destroys the popup.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatStyle
{
    public Color TextColor;
    public Color TextSize;
}

public class StatInfoText : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI Text;
    [SerializeField]
    private GameObject icoGO;
    [SerializeField]
    private bool isText;

    public event Action onAnimEnd;

    private void Awake()
    {
        GetComponent<Animator>().SetBool("isText", isText);
        Text.gameObject.SetActive(isText);
        icoGO.SetActive(!isText);
    }

    public void SetValue(string value)
    {
        string s = Text.text;
        // Works only once per label, because the placeholder is gone after the first replace.
        s = s.Replace("<Value>", value);
        Text.text = s;
    }

    public void InitializeStyle(StatType type)
    {
        switch(type)
        {

            case StatType.PhysicalDamge:
                Text.color = Color.red;
                break;
            case StatType.Crit:
                Text.color = Color.red;
                break;
            default:
                break;
        }
    }

    public void OnAnimEnd()
    {
        onAnimEnd.InvokeSafe();
        // Cleared before Destroy so that the callbacks cannot fire a second time.
        onAnimEnd = null;
        Destroy(this.gameObject);
    }
}
