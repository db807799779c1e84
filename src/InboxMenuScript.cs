using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The inbox menu: an item for each message of the inbox, newest first, rebuilt whenever the inbox
/// changes.
/// </summary>
public class InboxMenuScript : MenuScript
{
    public RectTransform Content;

    List<InboxMessageItem> _items = new List<InboxMessageItem>();

    void OnEnable()
    {
        InboxManager.Instance.OnInboxUpdated += Refresh;
        Refresh(null);
    }

    void OnDisable()
    {
        InboxManager.Instance.OnInboxUpdated -= Refresh;
    }

    void Refresh(object sender)
    {
        foreach (InboxMessageItem item in _items)
            PoolManager.Instance.Release(item.gameObject);
        _items.Clear();
        foreach (MessageModel message in InboxManager.Instance.GetInbox())
        {
            InboxMessageItem item = InboxMessageItem.Instantiate(message, this);
            item.transform.SetParent(Content, false);
            _items.Add(item);
        }
    }

    /// <summary>
    /// Removes the message from the inbox; the refresh that follows releases its item.
    /// </summary>
    public void DeleteMessage(MessageModel msg, InboxMessageItem item)
    {
        InboxManager.Instance.DeleteMessage(msg);
    }
}
