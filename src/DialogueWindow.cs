/*
 * Shows a titled message with OK and Cancel buttons, and keeps the two callbacks that the button
 * handlers later run.
 */
using System;
using TMPro;
using UnityEngine;

public class DialogueWindow : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI windowTitle;
    [SerializeField]
    private TextMeshProUGUI messageLabel;
    [SerializeField]
    private GameObject[] buttons;

    private Action OnOKCB;
    private Action OnCancelCB;

    public void ShowMessage(string title, string message, Action OnOK, Action OnCancel) {
        gameObject.SetActive(true);
        messageLabel.text = message;
        windowTitle.text = title;
        OnOKCB = OnOK;
        OnCancelCB = OnCancel;
        // Slot 0 is OK and slot 1 is Cancel, and a null callback hides its button. Neither handler
        // closes the window, so the callback has to.
        buttons[0].SetActive(OnOK != null);
        buttons[1].SetActive(OnCancel != null);
    }

    public void CloseMessage() {
        gameObject.SetActive(false);
    }

    public void OnOK() {
        OnOKCB();
    }

    public void OnCancel() {
        OnCancelCB();
    }
}
