/*
 * Shows one incoming life or pass message as a row in a scrolling list and keeps the row's
 * controls in step with the message's processing flags. Init fills the texts and avatar, then
 * UpdateStatus picks one of three visual states. While the row is on screen, a coroutine repeats
 * that check every quarter second of unscaled time. Status changes after setup are reported back
 * to the owning MessagesContent, and so is a press of the row's button.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using I2.Loc;
using Ixtefen;
using System.Collections.Generic;

public class MessagesContentItem : ScrollerItem
{
  /// <summary>
  /// None exists only before the first UpdateStatus. That first call always moves the row to one of
  /// the other three states, and no code sets None again.
  /// </summary>
  public enum MessageItemStatus
  {
    None,
    Ready,
    Progressing,
    ProgressCompleted
  }

  //OUTLETS
  [Header("Linked Objects")]

  //Texts
  public TextMeshPro labelTitle;
  public TextMesh labelDesc;

  public PlayerAvatar playerAvatar;
  public StandardButton button;
  public GameObject progressIndicator;
  public GameObject progressCompleteIcon;

  //INERNALS
  private ISMessages.Message _message;
  private MessagesContent _messagesContent;
  private bool _isActive;

  private MessageItemStatus _status = MessageItemStatus.None;

  /// <summary>
  /// Cached in Awake so Update can spin the indicator every frame without fetching the transform
  /// each time.
  /// </summary>
  private Transform progressIndicatorTrans;
  private Coroutine checkStatusCoroutine;

  //
  // Properties
  //

  public ISMessages.Message message { get { return _message; } }

  public MessageItemStatus status { get { return _status; } }

  /// <summary>
  /// Forwards to the button only when the value actually changes.
  /// </summary>
  public bool isActive { 
    get { return _isActive;}
    set {
      if (_isActive != value) {
        _isActive = value;
        button.isActive = value;
      }
    }
  }

  //
  // Unity Functions
  //

  void Awake()
  {
    progressIndicatorTrans = progressIndicator.transform;
  }

  //
  // METHODS
  //

  public void Init(ISMessages.Message message,  MessagesContent content, Scroller scroller)
  {
    _message = message;
    _messagesContent = content;

    Init(new Vector2(0f, 0.87f), scroller);

    string title = null;
    string desc = null;
    string buttonText = null;

    // The sender's name is cut by TrimPlayerName with a limit of 22 and used as the description
    // for all four message types.
    string fromName = StringUtils.TrimPlayerName(message.displayName, 22);

    // "Sent" types get a Collect button and "request" types get a Send button. Any other message
    // type leaves the title, description and button text null.
    if (_message.type == ISMessages.MessageType.LifeSent)
    {
      // The term is a format string and gets the amount "1" as its argument.
      title = string.Format(LocalizationManager.GetTermTranslation("MESSAGES/PLUS_X_LIFE"), "1");
      desc = fromName;
      buttonText = LocalizationManager.GetTermTranslation("BUTTON/COLLECT");
    }
    else if (_message.type == ISMessages.MessageType.LifeRequest)
    {
      title = LocalizationManager.GetTermTranslation("MESSAGES/LIFE_REQUEST");
      desc = fromName;
      buttonText = LocalizationManager.GetTermTranslation("BUTTON/SEND");
    }
    else if (_message.type == ISMessages.MessageType.RoadBlockSent)
    {
      title = string.Format(LocalizationManager.GetTermTranslation("MESSAGES/PLUS_X_PASS"), "1");
      desc = fromName;
      buttonText = LocalizationManager.GetTermTranslation("BUTTON/COLLECT");
    }
    else if (_message.type == ISMessages.MessageType.RoadBlockRequest)
    {
      title = LocalizationManager.GetTermTranslation("MESSAGES/PASS_REQUEST");
      desc = fromName;
      buttonText = LocalizationManager.GetTermTranslation("BUTTON/SEND");
    }

    labelTitle.text = title;
    labelDesc.text = desc;
    button.text = buttonText;

    // The avatar is requested at 57 by 57 for the sender's Facebook id.
    playerAvatar.Init(message.fromFacebookId, 57, 57);

    // Runs silently so that setting the initial state sends no change notice to the content.
    UpdateStatus(true);
  }

  protected override void Update ()
  {
    base.Update();

    if (_status == MessageItemStatus.Progressing)
    {
      // Spins the indicator clockwise at 180 degrees per second. At 60 frames per second that is
      // about 3 degrees per frame.
      progressIndicatorTrans.Rotate(0f, 0f, -180f * Time.deltaTime);
    }
  }

  void StartCheckStatus()
  {
    // Stopping first means a row never runs two polling coroutines, even if OnVisible fires again.
    StopCheckStatus();
    checkStatusCoroutine = StartCoroutine(_CheckStatus());
  }

  void StopCheckStatus()
  {
    if (checkStatusCoroutine != null)
    {
      StopCoroutine(checkStatusCoroutine);
      checkStatusCoroutine = null;
    }
  }

  IEnumerator _CheckStatus()
  {
    while(true)
    {
      UpdateStatus();

      // The helper ignores time scale, so polling continues while game time is paused or slowed.
      yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(0.25f));
    }
  }

  /// <summary>
  /// Each branch runs only when its target state differs from the current one, so repeated polls
  /// with unchanged flags touch no objects. The completed flag is checked first and wins even if
  /// the started flag is still set. For example, a Ready row whose message reports started=true and
  /// completed=false hides its button, shows the spinner and becomes Progressing.
  /// </summary>
  public void UpdateStatus(bool silence = false)
  {
    MessageItemStatus prevStatus = _status;
    bool messageStartedProcessing = _message.messageStartedProcessing;
    bool messageCompletedProcessing = _message.messageCompletedProcessing;

    if (_status != MessageItemStatus.ProgressCompleted && messageCompletedProcessing)
    {
      progressIndicator.SetActive(false);
      progressCompleteIcon.SetActive(true);
      button.gameObject.SetActive(false);
      _status = MessageItemStatus.ProgressCompleted;
    }
    else if (_status != MessageItemStatus.Progressing && messageStartedProcessing && !messageCompletedProcessing)
    {
      progressIndicator.SetActive(true);
      progressCompleteIcon.SetActive(false);
      button.gameObject.SetActive(false);
      _status = MessageItemStatus.Progressing;
    }
    else if (_status != MessageItemStatus.Ready && !messageStartedProcessing && !messageCompletedProcessing)
    {
      progressIndicator.SetActive(false);
      progressCompleteIcon.SetActive(false);
      button.gameObject.SetActive(true);
      _status = MessageItemStatus.Ready;
    }

    // The content hears about a change only when a call is not silent and the state really moved.
    if (!silence && _status != prevStatus)
    {
      _messagesContent.OnMessageStatusChanged(_message);
    }
  }
  //
  // EVENTS
  //

  void On_ButtonUp(Button button)
  {
    _messagesContent.OnMessageAccepted(_message);
    // Re-checks at once after accepting, so the row can switch to the spinner without waiting for
    // the next poll.
    UpdateStatus();
  }

  protected override void OnVisible()
  {
    base.OnVisible();

    // Only Ready shows the button. In the other states UpdateStatus has already hidden it, and
    // visibility changes must not bring it back.
    if (_status == MessageItemStatus.Ready)
    {
      button.gameObject.SetActive(true);
    }

    StartCheckStatus();
  }

  protected override void OnInvisible ()
  {
    base.OnInvisible ();

    if (_status == MessageItemStatus.Ready)
    {
      button.gameObject.SetActive(false);
    }

    // Polling stops while the row is off screen. The flags are read again when OnVisible restarts
    // the coroutine.
    StopCheckStatus();
  }

  protected override void OnScrollStart(Scroller scroller)
  {
    base.OnScrollStart(scroller);
    // The button stays inactive for the whole scroll and becomes active again in OnScrollStop.
    button.isActive = false;
  }

  protected override void OnScrollStop(Scroller scroller)
  {
    base.OnScrollStop(scroller);
    button.isActive = true;
  }
}
