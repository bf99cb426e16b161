using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle HUD counter of a team's units on the field, in reserve and dead.
/// </summary>
public class RaidInfoPanel : MonoBehaviour
{
    [SerializeField] private Text onField;
    [SerializeField] private Text inHold;
    [SerializeField] private Text dead;

    public void SetData(int onField, int inHold)
    {
        this.onField.text = onField.ToString();
        this.inHold.text = inHold.ToString();
    }

    public void SetData(int onField, int inHold, int dead)
    {
        SetData(onField, inHold);
        this.dead.text = dead.ToString();
    }
}
