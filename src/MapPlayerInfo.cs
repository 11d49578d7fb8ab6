/*
 * Drives the map's player panel: avatar picture, star total and a badge counting messages not yet
 * processed. While enabled it listens to GSEventManager message and Facebook events, and it
 * recounts the badge on each message event and on enable. Init must run to set the menu and the
 * first avatar; presses on the avatar are passed to that menu.
 */
using GameSparks.Api.Messages;
using UnityEngine;

public class MapPlayerInfo : MonoBehaviour
{
    [Header("Linked Objects")]
    public PlayerAvatar playerAvatar;
    public NumberBadge playerBadge;
    public Button avatarButton;
    public Transform starContainer;
    public TMPro.TextMeshPro starLabel;

    /// <summary>
    /// Starts at -1 so the first SetCurrentStarCount, even with 0, updates the label.
    /// </summary>
    private int starCount = -1;
    private MapMenu mapMenu;
    private string facebookId;

    private Vector3 oStarContainerPos;

    private void Awake()
    {
        // The original position is kept so each shift is measured from it rather than piling up.
        oStarContainerPos = starContainer.transform.localPosition;
        playerBadge.SetColors(Color.red, Color.white);
        SetMessageCount(0);
    }

    public void Init(MapMenu aMapMenu)
    {
        mapMenu = aMapMenu;

        var myData = DataManager.Instance.userData;

        // Set player picture.
        SetPlayerAvatar(myData.facebookId);
    }

    public void SetCurrentStarCount(int count)
    {
        if (count == starCount) return;

        starCount = count;
        starLabel.text = starCount.ToString();

        var textWidth = Ixtefen.Utils.GetTextWidth(starLabel, true);
        // Text wider than 0.15 pushes the container right by the excess: a width of 0.25 moves it
        // 0.1 from its original x; narrower text leaves the position as it is.
        if (textWidth > 0.15f)
        {
            starContainer.transform.localPosition = new Vector3(oStarContainerPos.x + textWidth - 0.15f, oStarContainerPos.y, oStarContainerPos.z);
        }
    }

    public void UpdateBadge()
    {
        int msgCount = 0;
        var socialManager = SocialManager.Instance;
        foreach (var msg in socialManager.messages)
        {
            // A message counts only while its processing has neither started nor completed.
            if (!msg.messageStartedProcessing && !msg.messageCompletedProcessing)
            {
                msgCount++;
            }
        }
        SetMessageCount(msgCount);
    }

    private void SetMessageCount(int count)
    {
        if (count > 0)
        {
            playerBadge.gameObject.SetActive(true);
            playerBadge.number = count;
        }
        else
        {
            playerBadge.gameObject.SetActive(false);
        }
    }

    #region PROFILE PICTURE

    private void OnMessagesUpdated()
    {
        UpdateBadge();
    }

    private void OnMessageStatusUpdated()
    {
        UpdateBadge();
    }

    private void SetPlayerAvatar(string id)
    {
        // An id equal to the stored one returns early; since facebookId starts null, a first null
        // id also leaves the avatar untouched.
        if (facebookId == id) return;
        facebookId = id;

        if (!string.IsNullOrEmpty(id))
        {
            playerAvatar.Init(id, 113, 113);
        }
        else
        {
            playerAvatar.Clear();
        }
    }

    private void OnFacebookStatusChange(bool status)
    {
        // Login state is read from GSManager, not from the argument; on logout the current avatar
        // stays.
        if (GSManager.Instance.IsFacebookLoggedIn())
        {
            string id = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
            SetPlayerAvatar(id);
        }
    }

    #endregion

    public void SetButtonActive(bool active)
    {
        avatarButton.isActive = active;
    }

    private void OnAvatarButtonUp(Button button)
    {
        // mapMenu is null until Init, so presses before then are ignored.
        if (mapMenu != null)
        {
            mapMenu.OnPlayerInfoButtonUp();
        }
    }


    private void OnEnable()
    {
        SubscribeEvents();
        UpdateBadge();
    }

    private void OnDisable()
    {
        UnsubscribeEvents();
    }

    private void OnDestroy()
    {
        // Removing handlers that are not subscribed does nothing, so unsubscribing again after
        // OnDisable has no effect.
        UnsubscribeEvents();
    }

    private void SubscribeEvents()
    {
        GSEventManager.OnMessagesUpdated += OnMessagesUpdated;
        GSEventManager.OnMessageStatusUpdated += OnMessageStatusUpdated;
        GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
    }

    private void UnsubscribeEvents()
    {
        GSEventManager.OnMessagesUpdated -= OnMessagesUpdated;
        GSEventManager.OnMessageStatusUpdated -= OnMessageStatusUpdated;
        GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
    }
}
