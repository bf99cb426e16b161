/*
 * Fills one chat message layout with the sender's name, the text with emoji replaced, the time and
 * the clan flag. It keeps the message so that a tap can raise ChatWindow's context menu event.
 */
using ServerResponces;
using TMPro;
using UnityEngine;

public class ChatMessageData : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI time;
    [SerializeField] private TextMeshProUGUI userName;
    [SerializeField] private TextMeshProUGUI message;

    [SerializeField] private FlagItem flag;
    private ServerResponces.ChatMessage chatMessage;

    public void SetData(ServerResponces.ChatMessage chatMessage)
    {
        this.chatMessage = chatMessage;

        userName.text = chatMessage.user_model.name;
        message.text = TextController.ReplaceEmoji(chatMessage.message);
        // Shown as 24-hour clock time, such as 14:05:09.
        time.text = TimeController.TimestampDT(chatMessage.timestamp).ToString("HH:mm:ss");
        flag.SetFlagData(chatMessage.clan_model);
    }

    public void PressOnCard()
    {
        // Passes this card's RectTransform so the menu can be placed next to it.
        ChatWindow.OnShowContextMenu.Invoke(transform as RectTransform, chatMessage);
    }
}
