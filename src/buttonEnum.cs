/*
 * Button that opens the window chosen in the inspector.
 */
using UnityEngine;

public class ButtonEnum : MonoBehaviour
{
    [SerializeField]
    private WindowNames curWindow;

    public void ButtonClick()
    {
        UIController.Instance.Get.ActiveWindow(curWindow);
    }
}
