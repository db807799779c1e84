using UnityEngine.UI;

/// <summary>
/// The friends menu: the friends' nicknames, then the players invited who have not answered yet.
/// </summary>
public class FriendMenuScript : MenuScript
{
    public Text FriendList;
    public Text PendingList;

    void OnEnable()
    {
        RefreshFriendList(null);
    }

    public void RefreshFriendList(object sender)
    {
        FriendList.text = string.Join("\n", FriendManager.Instance.Friends.ConvertAll(a => a.nickname));
        PendingList.text = string.Join("\n", FriendManager.Instance.PendingInvites.ConvertAll(a => a.nickname));
    }
}
