/*
 * The friend list popup, opened to send energy to friends or to ask them for some. It names the
 * action and how many friends the player has (it lists no one, so a preselection has nothing to
 * mark); its button closes it.
 */
using UnityEngine;
using I2.Loc;

public class FriendListContent : PopupContent
{
    public enum ActionType
    {
        SendEnergy,
        RequestEnergy
    }

    [Header("Linked Objects")]
    public TMPro.TextMeshPro descLabel;
    public StandardButton actionButton;

    private ActionType _actionType;
    private string refererInfo;

    public ActionType actionType { get { return _actionType; } }

    public void Init(ActionType actionType, string[] selectedFacebookIds, string refererInfo)
    {
        _actionType = actionType;
        this.refererInfo = refererInfo;

        var profiles = SocialManager.Instance.friendProfiles;
        var friendCount = profiles != null ? profiles.Count : 0;

        popup.SetTitleText(LocalizationManager.GetTermTranslation(actionType == ActionType.SendEnergy ? "FRIENDS/SEND_ENERGY" : "FRIENDS/REQUEST_ENERGY"));
        descLabel.text = string.Format(LocalizationManager.GetTermTranslation("FRIENDS/X_FRIENDS"), friendCount);
        actionButton.text = LocalizationManager.GetTermTranslation("BUTTON/OK");

        LogEvent("Open");
    }

    void On_ButtonUp(Button button)
    {
        LogEvent("Close");
        popup.Close();
    }

    void LogEvent(string eventName)
    {
        AnalyticsManager.LogEvent("UI:FriendList:" + _actionType + ":" + eventName + ":" + refererInfo);
    }
}
