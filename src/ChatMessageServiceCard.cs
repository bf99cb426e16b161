/*
 * Card for one clan invite or join request. UpdateCard chooses its texts by IsInvite, and the
 * buttons use the stored message to answer it or open a profile.
 */
using ServerResponces;
using TMPro;
using UnityEngine;

public class ChatMessageServiceCard : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI time;
    [SerializeField]
    private TextMeshProUGUI userName;
    [SerializeField]
    private TextMeshProUGUI messageDesc;
    [SerializeField]
    private TextMeshProUGUI buttonText;

    private ChatServiceMessage message;

    public void UpdateCard(ChatServiceMessage message)
    {
        this.message = message;

        string userPart = message.message;

        // For requests, the user's level and the localized level label are appended, giving
        // "message 12 label.".
        if (!message.IsInvite)
        {
            userPart = MutableString.Start.Add(userPart).Add(" ").Add(message.user_model.level).Add(" ")
                .Add(LocalizationController.Instance.GetText("Label_Lvl")).Add(".").ToString();
        }

        userName.text = userPart;
        time.text = TimeController.TimestampDT(message.timestamp).ToString("HH:mm:ss");
        buttonText.text = LocalizationController.Instance.GetText(message.IsInvite ? "L_ClanProfile" : "L_UserProfile");
        messageDesc.text = LocalizationController.Instance.GetText(message.IsInvite ? "D_Invite" : "D_Request");
    }

    /// <summary>
    /// The message id, the choice and the invite flag go to the server together, so the answer is
    /// tied to this card's message.
    /// </summary>
    public void UserChoice(bool isAccept)
    {
        ServerController.Instance.Get.ClanInviteRequestAnswer(message.id, isAccept, message.IsInvite);
    }

    public void OpenProfile()
    {
        // Invites open the clan profile by clan_id; requests open the sender's user profile.
        if (message.IsInvite)
        {
            UIController.Instance.Get.OpenClanProfile(message.clan_id);
        }
        else
        {
            UIController.Instance.Get.OpenProfile(message.user_model.id);
        }
    }

}
