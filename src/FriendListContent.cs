/*
 * The friend list popup, opened to send energy to friends, to ask them for some or to invite
 * them. It lists the player's friends in a scroller, each selected at first (or as the
 * preselection says); tapping a friend selects or deselects them. Its button sends the action's
 * message to the selected friends through the server and closes the list.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class FriendListContent : PopupContent
{
    public enum ActionType
    {
        SendEnergy,
        RequestEnergy,
        Invite
    }

    /// <summary>
    /// These two arrays are indexed by (int)ActionType, so their order must match the enum's: send,
    /// request, invite.
    /// </summary>
    static readonly string[] titleTerms = { "FRIENDS/SEND_ENERGY", "FRIENDS/REQUEST_ENERGY", "FRIENDS/INVITE_TITLE" };
    static readonly string[] messageTypes = { ISMessages.MessageType.LifeSent.ToString(), ISMessages.MessageType.LifeRequest.ToString(), "Invite" };

    [Header("Linked Objects")]
    public TMPro.TextMeshPro descLabel;
    public StandardButton actionButton;
    public Scroller scroller;

    [Header("Prefabs")]
    public GameObject itemPrefab;

    private ActionType _actionType;
    private string refererInfo;
    /// <summary>
    /// Each friend's check mark is keyed by Facebook id. On_ButtonUp reads this map both to toggle
    /// a tap and to collect the selection. If two friends share an id, only the last row's mark is
    /// kept here.
    /// </summary>
    private readonly Dictionary<string, GameObject> checkMarks = new Dictionary<string, GameObject>();

    public ActionType actionType { get { return _actionType; } }

    /// <summary>
    /// A null selectedFacebookIds selects every friend; otherwise only the listed ids start
    /// checked.
    /// </summary>
    public void Init(ActionType actionType, string[] selectedFacebookIds, string refererInfo)
    {
        _actionType = actionType;
        this.refererInfo = refererInfo;

        var profiles = SocialManager.Instance.friendProfiles;

        popup.SetTitleText(LocalizationManager.GetTermTranslation(titleTerms[(int)actionType]));
        descLabel.text = string.Format(LocalizationManager.GetTermTranslation("FRIENDS/X_FRIENDS"), profiles.Count);
        actionButton.text = LocalizationManager.GetTermTranslation("BUTTON/OK");

        for (int i = 0; i < profiles.Count; i++)
        {
            var item = Instantiate(itemPrefab).GetComponent<FriendListItem>();
            item.transform.SetParent(scroller.transform, false);
            item.Init(scroller);
            // Rows stack downward from the top of the mask. For a mask 4 high and rows 0.7 high,
            // row 0 sits at (4 − 0.7) / 2 = 1.65, row 1 at 0.95, and so on.
            item.position = new Vector3(0f, (scroller.maskSize.y - item.size.y) * 0.5f - i * item.size.y, 0f);
            var button = item.button;
            button.name = profiles[i].name;
            button.text = profiles[i].name;
            // The button carries the friend's Facebook id, which is how a tap finds that row's
            // check mark in checkMarks.
            button.buttonName = profiles[i].facebookId;
            button.receiverGameObject = gameObject;
            checkMarks[profiles[i].facebookId] = item.transform.Find("Check").gameObject;
            checkMarks[profiles[i].facebookId].SetActive(selectedFacebookIds == null || System.Array.IndexOf(selectedFacebookIds, profiles[i].facebookId) >= 0);
        }

        LogEvent("Open");
    }

    void On_ButtonUp(Button button)
    {
        // Any button other than the action button is a friend row: its check mark flips and
        // nothing is sent.
        if (button != actionButton)
        {
            var check = checkMarks[button.buttonName];
            check.SetActive(!check.activeSelf);
            return;
        }

        var selected = new List<string>();
        foreach (var pair in checkMarks)
        {
            if (pair.Value.activeSelf)
                selected.Add(pair.Key);
        }
        // With nothing checked no message goes out, but the list still logs and closes.
        if (selected.Count > 0)
            GSManager.Instance.SendFriendMessage(messageTypes[(int)_actionType], selected, null);

        LogEvent("Close");
        popup.Close();
    }

    void LogEvent(string eventName)
    {
        // The event name joins the action, the step ("Open" or "Close") and the caller's referer
        // info, e.g. "UI:FriendList:Invite:Open:" followed by that info.
        AnalyticsManager.LogEvent("UI:FriendList:" + _actionType + ":" + eventName + ":" + refererInfo);
    }
}
