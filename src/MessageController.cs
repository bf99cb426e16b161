/*
 * Scene-wide access point for popups. Awake publishes the instance, and the methods pass dialogue
 * and long-press hint requests to the two windows set in the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class MessageController : MonoBehaviour {
    public enum WindowCornerAlign {
        TOP_LEFT, TOP_RIGHT, BOT_LEFT, BOT_RIGHT
    }

    public static MessageController Instance;

    /// <summary>
    /// Seconds a pointer must stay down before LongPressTrigger shows its hint.
    /// </summary>
    public static readonly float longPressSeconds = .7f;

    [SerializeField]
    private DialogueWindow dialogueWindow;
    [SerializeField]
    private LongPressHint longPressHint;

    private void Awake() {
        Instance = this;
    }

    public void ShowDialogueSimple(string message) {
    }

    /// <summary>
    /// Leaving OnCancel null hides the dialogue's Cancel button.
    /// </summary>
    public void ShowDialogue(string title, string message, Action OnOK, Action OnCancel = null) {
        dialogueWindow.ShowMessage(title, message, OnOK, OnCancel);
    }

    public void ShowLongPressHint(string message, RectTransform elem,
        WindowCornerAlign elemCorner, WindowCornerAlign windowCorner) {
        longPressHint.ShowMessage(message, elem, elemCorner, windowCorner);
    }

    public void CloseLongPressHint() {
        longPressHint.CloseMessage();
    }

    public void CloseDialogues() {
        dialogueWindow.CloseMessage();
    }
}
