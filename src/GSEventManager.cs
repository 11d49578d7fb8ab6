/*
 * A static event hub. Code that sees a change in authentication, event asset URLs, leaderboards,
 * friends, screen lock, messages, session data or in-app purchases calls the matching static
 * method. That method forwards its arguments to the subscribers of the matching static event. Each
 * method checks for null first, so raising an event with no subscribers does nothing. The only
 * state is the static subscriber lists, which the whole program shares. Handlers that never
 * unsubscribe therefore stay referenced for the life of the application. Nothing here enforces any
 * order between events.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSparks;
using GameSparks.Api;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;



public class GSEventManager
{

    #region Auth Events

    /// <summary>
    /// This is the shared signature for the boolean auth, handshake and availability events. The
    /// status is passed through unchanged.
    /// </summary>
    public delegate void AuthEvent(bool status);
    public static event AuthEvent OnFacebookAuthChange;

    public static event AuthEvent OnGSAuthChange;

    public static event AuthEvent OnFacebookLoginPossibleChanged;

    public static event AuthEvent OnHandShakeCompleted;
    public static event AuthEvent OnGSAvailableChanged;

    public delegate void UserAuthEvent(string userID);

    /// <summary>
    /// Raised with the new GameSparks authentication status. The null check lets it be called
    /// safely before any handler subscribes.
    /// </summary>
    public static void GSAuthChange(bool status)
    {
        if (OnGSAuthChange != null)
        {
            OnGSAuthChange(status);
        }
    }


    public static void FacebookAuthChange(bool status)
    {
        if (OnFacebookAuthChange != null)
        {
            OnFacebookAuthChange(status);
        }
    }


    public static void FacebookLoginPossibleChanged(bool status)
    {
        if (OnFacebookLoginPossibleChanged != null)
        {
            OnFacebookLoginPossibleChanged(status);
        }
    }



    public static void HandShakeCompleted(bool status)
    {
        if (OnHandShakeCompleted != null)
        {
            OnHandShakeCompleted(status);
        }
    }


    public static void GSAvailableChanged(bool status)
    {
        if (OnGSAvailableChanged != null)
        {
            OnGSAvailableChanged(status);
        }
    }

    #endregion

    #region Event Registry Events

    /// <summary>
    /// The dictionary is passed by reference, so every handler receives the same instance and can
    /// see changes that other handlers make to it.
    /// </summary>
    public delegate void EventURLsLoadedDelegate(Dictionary<string, GSManager.GSAssetURL> specialEvents);
    public static event EventURLsLoadedDelegate OnEventURLsLoaded;
    public static event EventURLsLoadedDelegate OnEventURLsLoadFailed;

    public static void EventURLsLoaded(Dictionary<string, GSManager.GSAssetURL> specialEvents)
    {
        if (OnEventURLsLoaded != null)
        {
            OnEventURLsLoaded(specialEvents);
        }
    }


    /// <summary>
    /// The failure event uses the same dictionary type as the success event, so handlers read
    /// whatever entries the caller supplies.
    /// </summary>
    public static void EventURLsLoadFailed(Dictionary<string, GSManager.GSAssetURL> specialEvents)
    {
        if (OnEventURLsLoadFailed != null)
        {
            OnEventURLsLoadFailed(specialEvents);
        }
    }

    #endregion

    #region Leaderboard Events


    /// <summary>
    /// The key and levelNumber are forwarded as given, and nothing here validates them.
    /// </summary>
    public delegate void LeaderboardUpdatedDelegate(string key, int levelNumber);
    public static event LeaderboardUpdatedDelegate OnLeaderboardUpdated;
    public static event LeaderboardUpdatedDelegate OnLeaderboardUpdateFailed;


    public static void LeaderboardUpdated(string key, int levelNumber)
    {
        if (OnLeaderboardUpdated != null)
        {
            OnLeaderboardUpdated(key, levelNumber);
        }
    }

    public static void LeaderboardUpdateFailed(string key, int levelNumber)
    {
        if (OnLeaderboardUpdateFailed != null)
        {
            OnLeaderboardUpdateFailed(key, levelNumber);
        }
    }


    #endregion

    #region Friends List Events

    /// <summary>
    /// This delegate has no parameters, so handlers must fetch the updated friends list themselves.
    /// </summary>
    public delegate void FriendsListUpdatedDelegate();
    public static event FriendsListUpdatedDelegate OnFriendsListUpdated;

    public static void FriendsListUpdated()
    {
        if (OnFriendsListUpdated != null)
        {
            OnFriendsListUpdated();
        }
    }


    #endregion

    #region Screen Lock Events

    /// <summary>
    /// Lock and unlock are separate events. Nothing here pairs them or records whether the screen
    /// is currently locked.
    /// </summary>
    public delegate void ScreenLockEvent();
    public static event ScreenLockEvent OnScreenLock;
    public static event ScreenLockEvent OnScreenUnlock;

    public static void ScreenLock()
    {
        if (OnScreenLock != null)
        {
            OnScreenLock();
        }
    }

    public static void ScreenUnlock()
    {
        if (OnScreenUnlock != null)
        {
            OnScreenUnlock();
        }
    }

    #endregion

    #region Message Events

    /// <summary>
    /// Takes the single message whose processing has just finished.
    /// </summary>
    public delegate void MessageEvent(ISMessages.Message message);
    public static event MessageEvent OnFinishProcessingMessage;

    public delegate void MessagesUpdatedDelegate();
    public static event MessagesUpdatedDelegate OnMessagesUpdated;

    public delegate void MessageSendEvent();
    public static event MessageSendEvent OnMessageSendSuccess;
    public static event MessageSendEvent OnMessageSendFail;
    public static event MessageSendEvent OnMessageSendCancel;

    /// <summary>
    /// This reuses the parameterless MessagesUpdatedDelegate, so handlers are not told which
    /// message changed status.
    /// </summary>
    public static event MessagesUpdatedDelegate OnMessageStatusUpdated;
    /// <summary>
    /// The event is declared above its delegate type, which C# allows inside a class.
    /// </summary>
    public static event BasicFBInfoUpdatedDelegate OnBasicFBInfoUpdated;
    public delegate void BasicFBInfoUpdatedDelegate(SocialManager.BasicFBData basicFBData);

    public static void FinishProcessingMessage(ISMessages.Message message)
    {

        if (OnFinishProcessingMessage != null)
        {
            OnFinishProcessingMessage(message);
        }

    }

    public static void MessagesUpdated()
    {
        if (OnMessagesUpdated != null)
        {
            OnMessagesUpdated();
        }
    }

    public static void MessageSendSuccess()
    {
        if (OnMessageSendSuccess != null)
        {
            OnMessageSendSuccess();
        }
    }

    public static void MessageSendFail()
    {
        if (OnMessageSendFail != null)
        {
            OnMessageSendFail();
        }
    }

    public static void MessageSendCancel()
    {
        if (OnMessageSendCancel != null)
        {
            OnMessageSendCancel();
        }
    }

    public static void MessageStatusUpdated()
    {
        if (OnMessageStatusUpdated != null)
        {
            OnMessageStatusUpdated();
        }
    }


    public static void BasicFBInfoUpdated(SocialManager.BasicFBData basicFBData)
    {
        if (OnBasicFBInfoUpdated != null)
        {
            OnBasicFBInfoUpdated(basicFBData);
        }
    }

    #endregion



    /// <summary>
    /// The news, ads and store-badge events share one parameterless delegate, so each handler
    /// re-reads the session data it cares about.
    /// </summary>
    public delegate void SessionDataUpdatedDelegate();
    public static event SessionDataUpdatedDelegate OnNewsItemsChanged;
    public static event SessionDataUpdatedDelegate OnAdsChanged;
    public static event SessionDataUpdatedDelegate OnStoreBadgesChanged;

    public static void NewsItemsChanged()
    {
        if (OnNewsItemsChanged != null)
        {
            OnNewsItemsChanged();
        }
    }

    public static void AdsChanged()
    {
        if (OnAdsChanged != null)
        {
            OnAdsChanged();
        }
    }

    public static void StoreBadgesChanged()
    {
        if (OnStoreBadgesChanged != null)
        {
            OnStoreBadgesChanged();
        }
    }



    #region IAP Events

    /// <summary>
    /// The IAP raisers come before the events and delegates they use, which are declared at the end
    /// of this region. Declaration order does not matter to C#.
    /// </summary>
    public static void IAPReceiptReceived(DLPurchase purchase)
    {
        if (OnIAPReceiptReceived != null)
        {
            OnIAPReceiptReceived(purchase);
        }
    }

    /// <summary>
    /// The validation outcome events take the DLPurchase so that handlers know which purchase the
    /// result belongs to.
    /// </summary>
    public static void IAPValidationSuccess(DLPurchase purchase)
    {
        if (OnIAPValidationSuccess != null)
        {
            OnIAPValidationSuccess(purchase);
        }
    }

    public static void IAPValidationFail(DLPurchase purchase)
    {
        if (OnIAPValidationFail != null)
        {
            OnIAPValidationFail(purchase);
        }
    }

    /// <summary>
    /// The store lifecycle and restore raisers take no arguments, so handlers receive only the fact
    /// that the state changed.
    /// </summary>
    public static void IAPStoreReady()
    {
        if (OnStoreReady != null)
        {
            OnStoreReady();
        }
    }

    public static void IAPStoreInitFailed()
    {
        if (OnStoreInitFailed != null)
        {
            OnStoreInitFailed();
        }
    }


    public static void IAPRestoreFailed()
    {

        if (OnIAPRestoreFailed != null)
        {
            OnIAPRestoreFailed();
        }
    }


    public static void IAPRestoreSuccess()
    {

        if (OnIAPRestoreSuccess != null)
        {
            OnIAPRestoreSuccess();
        }
    }



    /// <summary>
    /// IAPValidation carries a purchase and is used for receipt and validation events.
    /// IAPStateChange carries nothing and is used for store readiness and restore outcomes.
    /// </summary>
    public delegate void IAPValidation(DLPurchase purchase);
    public delegate void IAPStateChange();

    public static event IAPValidation OnIAPReceiptReceived;
    public static event IAPValidation OnIAPValidationSuccess;
    public static event IAPValidation OnIAPValidationFail;
    public static event IAPStateChange OnStoreReady;
    public static event IAPStateChange OnStoreInitFailed;
    public static event IAPStateChange OnIAPRestoreFailed;
    public static event IAPStateChange OnIAPRestoreSuccess;

    #endregion
}
