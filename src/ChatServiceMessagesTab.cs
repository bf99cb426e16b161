/*
 * Merges invites and requests from two separate server calls into one list sorted by time, shown
 * through pooled cards with a counter. On enable, both halves are reset and requested, and a
 * coroutine waits for both before it builds the list. Later updates rebuild at once unless the
 * server marks that the other half is still pending. The pool callback fills the cards from
 * serviceMessages, so the list must be rebuilt before UpdatePool is called.
 */
using ServerResponces;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ChatServiceMessagesTab : MonoBehaviour
{
    [SerializeField] private GameObject prefab;
    [SerializeField] private Transform container;
    [SerializeField] private TextMeshProUGUI messagesAmount;
    [SerializeField] private GameObject messagesAmountGO;

    private ChatServiceMessageData invites = new ChatServiceMessageData();
    private ChatServiceMessageData requests = new ChatServiceMessageData();
    private AutoPool<ChatMessageServiceCard> pool;
    private List<ChatServiceMessage> serviceMessages = new List<ChatServiceMessage>();

    /// <summary>
    /// Holds one half of the messages and a flag that it arrived since the last reset. The messages
    /// may be null even when the flag is set.
    /// </summary>
    public class ChatServiceMessageData
    {
        private ChatServiceMessage[] messages;
        private bool isUpdated;

        public bool IsUpdated { get => isUpdated; }
        public ChatServiceMessage[] Messages { get => messages; }

        public void Update(ChatServiceMessage[] messages)
        {
            this.messages = messages;
            isUpdated = true;
        }

        public void ResetData()
        {
            messages = null;
            isUpdated = false;
        }
    }

    private void Awake()
    {
        ServerController.OnServiceMessageUpdate += UpdateServiceMessages;
        // Pool callback: card i gets message i of the current merged list.
        pool = new AutoPool<ChatMessageServiceCard>(() =>
        {
            for (int i = 0; i < serviceMessages.Count; i++)
            {
                pool[i].UpdateCard(serviceMessages[i]);
            }
        }, prefab, container);
    }

    private void OnDestroy()
    {
        ServerController.OnServiceMessageUpdate -= UpdateServiceMessages;
    }

    private void OnEnable()
    {
        StartCoroutine(StartUpdateWindow());
    }

    private void UpdateServiceMessages(ChatServiceMessage[] messages, bool isInvite, bool isWaitForOther)
    {
        (isInvite ? invites : requests).Update(messages);

        if (!isWaitForOther)
        {
            UpdateMessagesList();
        }
    }

    private IEnumerator StartUpdateWindow()
    {
        invites.ResetData();
        requests.ResetData();

        ServerController.Instance.Get.GetChatServiceMessages(true);
        ServerController.Instance.Get.GetChatServiceMessages(false);

        // The loop ends once both halves have arrived.
        while(!invites.IsUpdated || !requests.IsUpdated)
        {
            yield return null;
        }

        UpdateMessagesList();
    }

    private void UpdateMessagesList()
    {
        // A fresh list each time, so there are no leftovers from a previous build.
        serviceMessages = new List<ChatServiceMessage>();

        if(invites.Messages != null)
        {
            serviceMessages.AddRange(invites.Messages);
        }

        if (requests.Messages != null)
        {
            serviceMessages.AddRange(requests.Messages);
        }

        // Ascending by timestamp, so the oldest message comes first.
        serviceMessages.Sort((x, y) =>
        {
            return x.timestamp.CompareTo(y.timestamp);
        });

        UpdateMessagesCounter();
        pool.UpdatePool(serviceMessages.Count, true);
    }

    private void UpdateMessagesCounter()
    {
        // The counter badge is hidden when there are no messages.
        messagesAmountGO.SetActiveSafe(serviceMessages.Count != 0);
        messagesAmount.text = serviceMessages.Count.ToString();
    }
}
