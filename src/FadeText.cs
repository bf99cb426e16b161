/*
 * Fades a UI Text out at FadeSpeed alpha per second after OnEnable restores full opacity. With
 * FadeSpeed 2 it becomes invisible in half a second.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeText : MonoBehaviour
{
    private Text thisText;
    public float FadeSpeed;

    void OnEnable()
    {
        if (thisText == null)
        {
            thisText = GetComponent<Text>();
        }

        Color prevCol = thisText.color;
        prevCol.a = 1f;
        thisText.color = prevCol;
    }

    public void Update()
    {
        Color col = thisText.color;
        col.a -= Time.deltaTime * FadeSpeed;
        thisText.color = col;
    }
}
