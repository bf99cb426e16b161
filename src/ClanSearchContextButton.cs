/*
 * An option button in the join-type dropdown; its label is localized once from a serialized key,
 * and its sprite marks whether it is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ClanSearchContextButton : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;
    [SerializeField]
    private string label;

    [SerializeField]
    private Sprite[] sprites;

    private Image curImage;

    private void Awake()
    {
        text.text = LocalizationController.Instance.GetText(label);
    }

    public void UpdateButton(bool isChoosen)
    {
        // The Image is looked up on the first call and cached afterwards.
        if (!curImage)
            curImage = GetComponent<Image>();
        // sprites[0] marks the selected option and sprites[1] the others.
        curImage.sprite = sprites[isChoosen ? 0 : 1];
    }
}
