/*
 * Base for buttons whose state and size follow their text. SetActive swaps the background sprite
 * and stores the flag, and FitBGForText stretches the background to fit the label.
 */
using TMPro;
using UnityEngine;


public abstract class CapitalButtonStateBase : MonoBehaviour
{
    [SerializeField]
    protected TextMeshPro label;
    [SerializeField]
    protected SpriteRenderer bgImage;
    [SerializeField]
    private float offset;

    public bool IsActive { get; set; }

    public void SetActive(bool isActive)
    {
        bgImage.sprite = MainSceneStorage.GetCityBGSprite(isActive);
        IsActive = isActive;
    }
    protected void FitBGForText()
    {
        float lableWidth = label.GetPreferredValues(0, label.rectTransform.sizeDelta.y).x + offset;
        // The padded label width is divided by 0.3, so a label of 60 units gives a background
        // width of 200.
        bgImage.size = new Vector2(lableWidth / 0.3f, bgImage.size.y);
    }
}
