/*
 * Opens this building's window when it is clicked on the map. A CapitalButtonStateBase on the same
 * object can block the click, and nothing opens while UIController reports IsPressed.
 */
using UnityEngine;

public class CapitalBuilding : MonoBehaviour, IObjectClick
{
    public WindowNames targetWindow;

    public void Pressed()
    {
        CapitalButtonStateBase buttonState = GetComponent<CapitalButtonStateBase>();
        if (buttonState != null && !buttonState.IsActive)
            return;
        if (!UIController.Instance.Get.IsPressed())
        {
            // The tournament window opens through TournamentOpen instead of ActiveWindow.
            if (targetWindow == WindowNames.TOURNAMENT_ALL_LEAGUES)
            {
                UIController.Instance.Get.TournamentOpen();
                return;
            }
            UIController.Instance.Get.ActiveWindow(targetWindow);
        }
    }
}
