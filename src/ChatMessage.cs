/*
 * Chat row that shows one of two layouts, chosen by whether the sender's id equals the player's
 * ID.
 */
using ServerResponces;
using UnityEngine;

public class ChatMessage : MonoBehaviour
{
    [SerializeField]
    private ChatMessageData myMessage;
    [SerializeField]
    private ChatMessageData otherMessage;

    public void SetMessage(ServerResponces.ChatMessage chatMessage)
    {
        bool isMyMessage = chatMessage.user_model.id == PlayerData.Instance.ID;

        myMessage.gameObject.SetActiveSafe(isMyMessage);
        otherMessage.gameObject.SetActiveSafe(!isMyMessage);

        // Both layouts receive the data, the hidden one included.
        myMessage.SetData(chatMessage);
        otherMessage.SetData(chatMessage);
    }
}
