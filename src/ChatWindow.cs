/*
 * Chat screen. On enable it hides the menu and the service panel, starts the caret blink and asks
 * for global chat. DataParser.OnChatUpdate delivers messages with their chat type; they are sorted
 * newest first and stored, the tabs are updated, and the pool callback fills the rows. The static
 * OnShowContextMenu passes a card tap on to contextMenu. Sending uses curChatType, the type of the
 * most recent update.
 */
using ServerResponces;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChatWindow : MonoBehaviour
{
    private ServerResponces.ChatMessage[] curMessages;
    [SerializeField] private GameObject mainMessagesPanel;
    [SerializeField] private GameObject serviceMessagesPanel;
    [SerializeField] private ChatMessage[] messages;
    [SerializeField] private GameObject[] tabs;
    [SerializeField] private Sprite[] tabClanBGs;
    [SerializeField] private TMP_InputField messageInput;
    [SerializeField] private ChatContextMenu contextMenu;

    [Header("Caret")]
    [SerializeField] private TextMeshProUGUI caret;
    [SerializeField] private float blinkRate;

    private ChatType curChatType;

    /// <summary>
    /// Static so that message cards can reach the window without a reference. It is subscribed in
    /// Awake and removed in OnDestroy.
    /// </summary>
    public static Action<RectTransform, ServerResponces.ChatMessage> OnShowContextMenu;

    private AutoPool<ChatMessage> messagesPool;
    private Coroutine blinkCoroutine;

    private void Awake()
    {
        DataParser.OnChatUpdate += UpdateWindow;
        messageInput.onSubmit.AddListener(SendMessageServer);


        // Pool callback: when there are no messages it deactivates every row; otherwise row i gets
        // message i.
        messagesPool = new AutoPool<ChatMessage>(() =>
        {
            if (curMessages == null)
            {
                messagesPool.DeactiveAll();
                return;
            }
            for (int i = 0; i < curMessages.Length; i++)
            {
                messagesPool[i].SetMessage(curMessages[i]);
            }
        }, ref messages);

        OnShowContextMenu += ShowContextMenu;
    }

    private void OnEnable()
    {
        contextMenu.Hide();
        serviceMessagesPanel.SetActiveSafe(false);

        blinkCoroutine = StartCoroutine(BlinkCaret());

        ServerController.Instance.Get.GetChatMessages(ChatType.GLOBAL);
    }

    private void OnDisable()
    {
        if (blinkCoroutine != null)
        {
            StopCoroutine(blinkCoroutine);
            blinkCoroutine = null;
        }
    }

    private void OnDestroy()
    {
        DataParser.OnChatUpdate -= UpdateWindow;
        OnShowContextMenu -= ShowContextMenu;
    }

    private void UpdateWindow(ServerResponces.ChatMessage[] messages, ChatType chat)
    {
        if (messages != null)
        {
            // The negated compare sorts newest first, in place, so timestamps 5, 9, 7 become 9, 7,
            // 5.
            Array.Sort(messages, (a, b) =>
            {
                return -a.timestamp.CompareTo(b.timestamp);
            });
        }

        curMessages = messages;
        curChatType = chat;

        UpdateTabs();

        messagesPool.UpdatePool(true);
    }

    private void UpdateTabs()
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            // The tab whose index equals the current chat type is hidden and the others are shown,
            // so tab order must match the enum order.
            tabs[i].SetActiveSafe(i != (int)curChatType);
        }

        bool clanExist = ClanController.Instance.Get.userClan != null;
        // The third tab is clickable only when the player has a clan. Its sprite uses index 1 with
        // a clan and 0 without.
        tabs[2].GetComponent<Button>().enabled = clanExist;
        tabs[2].GetComponent<Image>().sprite = tabClanBGs[clanExist ? 1 : 0];
    }

    public void ShowServiceMessages()
    {
        SetPanelsState(true);
    }

    public void ChangeTab(int tabID)
    {
        SetPanelsState(false);
        // tabID is cast straight to ChatType, so button ids must match the enum values.
        ServerController.Instance.Get.GetChatMessages((ChatType)tabID);
    }

    private void SetPanelsState(bool isService)
    {
        serviceMessagesPanel.SetActiveSafe(isService);
        mainMessagesPanel.SetActiveSafe(!isService);
    }

    public void SendMessageServer(string message)
    {
        // Cancelled or empty input clears the field instead of sending.
        if (messageInput.wasCanceled || string.IsNullOrEmpty(message))
        {
            Deselect(string.Empty);
            return;
        }

        ServerController.Instance.Get.SendChatMessages(message, curChatType);
    }

    public void Deselect(string s)
    {
        messageInput.text = string.Empty;
    }

    /// <summary>
    /// Switches the caret between "I" and empty every blinkRate seconds, until OnDisable stops it.
    /// </summary>
    private IEnumerator BlinkCaret()
    {
        float curTime = 0;
        while (true)
        {
            curTime += Time.deltaTime;
            if (curTime >= blinkRate)
            {
                curTime = 0;
                caret.text = (caret.text == string.Empty) ? "I" : string.Empty;
            }
            yield return null;
        }
    }

    private void ShowContextMenu(RectTransform target, ServerResponces.ChatMessage message)
    {
        contextMenu.ShowContextMenu(target, message);
    }

    public void Scrolling(Vector2 vector)
    {
        // Scrolling with a positive y hides the menu.
        if(vector.y > 0)
        {
            contextMenu.Hide();
        }
    }
}
