/*
 * The Facebook connect popup, opened where a Facebook sign-in is needed (the source names the
 * place). Its FacebookButton signs in, and signs out once signed in; the description names the
 * signed-in player. After a sign-in from here the connect reward is offered while uncollected.
 */
using I2.Loc;
using UnityEngine;

public class FacebookConnectContent : PopupContent
{
    [Header("Linked Objects")]
    public TMPro.TextMeshPro descLabel;
    public FacebookButton facebookButton;

    private string source;

    public void Init(string source)
    {
        this.source = source;
        popup.SetTitleText(LocalizationManager.GetTermTranslation("FACEBOOK/CONNECT_TITLE"));
        UpdateStatus();
    }

    void UpdateStatus()
    {
        var profile = SocialManager.Instance.playerProfile;
        if (GSManager.Instance.IsFacebookLoggedIn())
        {
            facebookButton.SetAsDisconnectButton();
            descLabel.text = string.Format(LocalizationManager.GetTermTranslation("FACEBOOK/CONNECTED_AS_X"), profile != null ? profile.name : "");
        }
        else
        {
            facebookButton.SetAsConnectButton();
            descLabel.text = LocalizationManager.GetTermTranslation("FACEBOOK/CONNECT_DESC");
        }
    }

    void On_ButtonUp(Button button)
    {
        SignInOrOut(facebookButton, source);
    }

    // The button's action, also for the settings popup's button: it signs in, or signs out once signed in.
    public static void SignInOrOut(FacebookButton button, string source)
    {
        if (button.isConnectButton == true)
            GSManager.Instance.FacebookLogin(signedIn => OfferConnectReward(signedIn, source));
        else
            GSManager.Instance.FacebookLogout();
    }

    // After a sign-in, the connect reward while it is uncollected.
    static void OfferConnectReward(bool signedIn, string source)
    {
        var rewardKey = RewardManager.facebookConnectRewardsKey;
        if (signedIn && !DataManager.Instance.rewardManager.IsRewardCollected(rewardKey))
            PopupManager.CreateLevelRewardPopup(DataManager.Instance.GetReward(rewardKey), source).Show();
    }

    void OnFacebookAuthChange(bool status)
    {
        UpdateStatus();
    }

    void OnEnable()
    {
        GSEventManager.OnFacebookAuthChange += OnFacebookAuthChange;
        GSEventManager.OnBasicFBInfoUpdated += OnBasicFBInfoUpdated;
    }

    void OnDisable()
    {
        GSEventManager.OnFacebookAuthChange -= OnFacebookAuthChange;
        GSEventManager.OnBasicFBInfoUpdated -= OnBasicFBInfoUpdated;
    }

    void OnBasicFBInfoUpdated(SocialManager.BasicFBData data)
    {
        UpdateStatus();
    }
}
