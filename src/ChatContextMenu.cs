/*
 * Popup menu for a chat message. ShowContextMenu stores the message, places the menu to the right
 * of the card by a third of the card's width and sets which buttons show. The handlers then act on
 * that stored message.
 */
using ServerResponces;
using UnityEngine;

public class ChatContextMenu : MonoBehaviour
{
    [SerializeField] private RectTransform curRectTransform;
    [SerializeField] private GameObject[] buttons;
    private ServerResponces.ChatMessage chatMessage;

    public void ShowContextMenu(RectTransform chatCard, ServerResponces.ChatMessage chatMessage)
    {
        this.chatMessage = chatMessage;

        gameObject.SetActiveSafe(true);
        curRectTransform.position = new Vector2(chatCard.position.x + chatCard.rect.width / 3, chatCard.position.y);

        SetButtonsActive();
    }

    private void SetButtonsActive()
    {
        // Button 0 always shows. Buttons 1 and 3 need the sender to have a non-zero clan id, and
        // button 2 needs the player to have a clan, so the array needs at least four entries.
        buttons[0].SetActiveSafe(true);
        buttons[1].SetActiveSafe(chatMessage.clan_model.id != 0);
        buttons[2].SetActiveSafe(ClanController.Instance.Get.userClan != null);
        buttons[3].SetActiveSafe(chatMessage.clan_model.id != 0);
    }

    public void Hide()
    {
        gameObject.SetActiveSafe(false);
    }

    public void OpenUserProfile()
    {
        UIController.Instance.Get.OpenProfile(chatMessage.user_model.id);
    }

    public void OpenClan()
    {
        UIController.Instance.Get.OpenClanProfile(chatMessage.clan_model.id);
    }

    public void SendInviteRequest(bool isInvite)
    {
        // An invite sends the sender's user id; a request sends the sender's clan id.
        ServerController.Instance.Get.SendInviteRequest(isInvite ? chatMessage.user_model.id : chatMessage.clan_model.id, isInvite);
        Hide();
    }
}
