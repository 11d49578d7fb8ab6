/*
 * The social inbox popup: one MessagesContentItem (from itemPrefab) per message of the player, in
 * a scroller, listed from the top of its mask down. Accepting a message hands it to whoever
 * processes messages through GSEventManager.FinishProcessingMessage; a changed item status is announced with
 * GSEventManager.MessageStatusUpdated, so unread counts elsewhere follow.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessagesContent : PopupContent
{
    [Header("Linked Objects")]
    public Scroller scroller;
    public TMPro.TextMeshPro emptyLabel;

    [Header("Prefabs")]
    public GameObject itemPrefab;

    private List<MessagesContentItem> items = new List<MessagesContentItem>();

    public override void OnWillEnterScreen()
    {
        base.OnWillEnterScreen();

        foreach (var item in items)
        {
            Destroy(item.gameObject);
        }
        items.Clear();

        foreach (var message in SocialManager.Instance.messages)
        {
            var item = Instantiate(itemPrefab).GetComponent<MessagesContentItem>();
            item.transform.SetParent(scroller.transform, false);
            item.Init(message, this, scroller);
            item.position = new Vector3(0f, (scroller.maskSize.y - item.size.y) * 0.5f - items.Count * item.size.y, 0f);
            items.Add(item);
        }

        emptyLabel.gameObject.SetActive(items.Count == 0);
        emptyLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("MESSAGES/NO_MESSAGES");
    }

    public void OnMessageStatusChanged(ISMessages.Message message)
    {
        GSEventManager.MessageStatusUpdated();
    }

    public void OnMessageAccepted(ISMessages.Message message)
    {
        GSEventManager.FinishProcessingMessage(message);
    }
}
