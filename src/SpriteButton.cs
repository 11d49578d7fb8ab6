/*
 * Turns a sprite into a touch button driven by EasyTouch gestures. A touch that starts on it, or a
 * finger sliding onto it when swipe-in is on, claims that finger, marks the button Down, can swap
 * to the active sprite and raises a down notification. Releasing that finger marks the button Up
 * and raises an up notification only if the finger is released over it. Notifications go either to
 * static C# events shared by all buttons or as Unity messages to a receiver object. Gesture
 * handlers are added in OnEnable and removed in OnDisable and OnDestroy.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteButton : MonoBehaviour
{
    public enum InteractionType
    {
        Event = 0,
        Include = 1,
    }

    public enum ButtonState
    {
        Down = 0,
        Up = 1,
        None = 2
    }

    public enum Broadcast
    {
        SendMessage = 0,
        SendMessageUpwards = 1,
        BroadcastMessage = 2,
    }


    public string buttonName = "Button";
    public bool isSwipeIn = false;
    public bool isSwipeOut = false;

    public InteractionType interaction = InteractionType.Event;
    public bool useBroadcast = false;

    [SerializeField] private bool _isActive = true;

    public GameObject receiverGameObject;
    public SpriteButton.Broadcast messageMode = SpriteButton.Broadcast.SendMessage;

    public bool useSpecificMethod = false;

    public string downMethodName;
    public string upMethodName;

    public bool useSpriteForDeactive = false;
    public bool transparentWhenDeactive = true;

    [SerializeField] public bool changeSprite = false;
    [SerializeField] private Sprite _normalSprite;
    [SerializeField] private Color _normalSpriteColor = Color.white;

    public Sprite activeSprite;
    public Color activeSpriteColor = Color.white;

    [SerializeField] private Sprite _deactiveSprite;
    [SerializeField] private Color _deactiveSpriteColor = Color.white;

    public delegate void ButtonDownHandler(SpriteButton button);
    public delegate void ButtonUpHandler(SpriteButton button);

    /// <summary>
    /// These are static, so every SpriteButton raises the same events; handlers tell buttons apart
    /// by the argument.
    /// </summary>
    public static event ButtonDownHandler On_ButtonDown;
    public static event ButtonUpHandler On_ButtonUp;

    /// <summary>
    /// Down while a claimed finger holds the button, Up from a release until the next Update, and
    /// None otherwise.
    /// </summary>
    private SpriteButton.ButtonState _buttonState = SpriteButton.ButtonState.None;

    /// <summary>
    /// Finger claimed by this button, or -1 when none; up handling ignores every other finger.
    /// </summary>
    private int buttonFingerIndex = -1;

    /// <summary>
    /// Last sprite and color written by ChangeSprite, seeded from the renderer in Start.
    /// ChangeSprite compares against these rather than against the renderer.
    /// </summary>
    private Sprite currentSprite;
    private Color currentSpriteColor = Color.white;

    private SpriteRenderer spriteRenderer;

    public bool isActive
    {
        get { return _isActive; }

        set
        {
            // Deactivating blocks new presses and up notifications. With useSpriteForDeactive the
            // sprite is swapped; otherwise, with transparentWhenDeactive, the normal color is
            // shown at half alpha, so an alpha of 1 becomes 0.5. deactiveSpriteColor is not
            // applied here.
            if (value != _isActive)
            {
                _isActive = value;

                if (useSpriteForDeactive)
                {
                    GetComponent<SpriteRenderer>().sprite = (value) ? _normalSprite : deactiveSprite;
                }
                else if (transparentWhenDeactive)
                {
                    GetComponent<SpriteRenderer>().color = (value) ? normalSpriteColor : new Color(normalSpriteColor.r, normalSpriteColor.g, normalSpriteColor.b, normalSpriteColor.a * 0.5f);
                }
            }
        }
    }

    public SpriteButton.ButtonState buttonState { get { return _buttonState; } }

    public Sprite normalSprite
    {
        get { return _normalSprite; }

        set
        {
            // Writes through to the renderer only while active, so the inactive look is not
            // overwritten; the deactive setters mirror this for the inactive state.
            if (_normalSprite != value)
            {
                _normalSprite = value;

                if (_isActive)
                {
                    GetComponent<SpriteRenderer>().sprite = value;
                }
            }
        }
    }

    public Sprite deactiveSprite
    {
        get { return _deactiveSprite; }

        set
        {
            if (_deactiveSprite != value)
            {
                _deactiveSprite = value;

                if (!_isActive)
                {
                    GetComponent<SpriteRenderer>().sprite = value;
                }
            }
        }
    }

    public Color normalSpriteColor
    {
        get { return _normalSpriteColor; }

        set
        {
            if (_normalSpriteColor != value)
            {
                _normalSpriteColor = value;

                if (_isActive)
                {
                    GetComponent<SpriteRenderer>().color = value;
                }
            }
        }
    }

    public Color deactiveSpriteColor
    {
        get { return _deactiveSpriteColor; }

        set
        {
            if (_deactiveSpriteColor != value)
            {
                _deactiveSpriteColor = value;

                if (!_isActive)
                {
                    GetComponent<SpriteRenderer>().color = value;
                }
            }
        }
    }

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        currentSprite = spriteRenderer.sprite;
        currentSpriteColor = spriteRenderer.color;

        _buttonState = ButtonState.None;
        buttonFingerIndex = -1;
    }

    private void Update()
    {
        // Up lasts until the next Update, so code that polls buttonState can see a release for
        // about one frame.
        if (_buttonState == ButtonState.Up)
        {
            _buttonState = ButtonState.None;
        }
    }

    private void RaiseEvent(SpriteButton.MessageName msg)
    {
        // Only the Event interaction notifies anyone; Include raises nothing here.
        if (interaction == InteractionType.Event)
        {
            if (!useBroadcast)
            {
                //Raise Event
                switch (msg)
                {
                    case SpriteButton.MessageName.On_ButtonDown:

                        if (On_ButtonDown != null)
                        {
                            On_ButtonDown(this);
                        }

                        break;

                    case SpriteButton.MessageName.On_ButtonUp:

                        if (On_ButtonUp != null)
                        {
                            On_ButtonUp(this);
                        }

                        break;
                }
            }
            else
            {
                //Broadcast Message
                string methodName = msg.ToString();

                if (msg == SpriteButton.MessageName.On_ButtonDown && downMethodName != string.Empty && useSpecificMethod)
                {
                    methodName = downMethodName;
                }

                if (msg == SpriteButton.MessageName.On_ButtonUp && upMethodName != string.Empty && useSpecificMethod)
                {
                    methodName = upMethodName;
                }

                //Send the message
                if (receiverGameObject != null)
                {
                    // With DontRequireReceiver, a receiver that lacks a matching method gets no
                    // error.
                    switch (messageMode)
                    {
                        case SpriteButton.Broadcast.BroadcastMessage:
                            receiverGameObject.BroadcastMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
                            break;

                        case SpriteButton.Broadcast.SendMessage:
                            receiverGameObject.SendMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
                            break;

                        case SpriteButton.Broadcast.SendMessageUpwards:
                            receiverGameObject.SendMessageUpwards(methodName, this, SendMessageOptions.DontRequireReceiver);
                            break;
                    }
                }
                else
                {
                    Debug.LogError("Button : " + this.buttonName + " : you must setup receiver gameobject");
                }
            }
        }
    }

    private void ChangeSprite(Sprite sprite, Color color)
    {
        // A null sprite leaves both sprite and color unchanged, so an unassigned activeSprite
        // means no press look at all.
        if (sprite == null) return;

        if (currentSprite != sprite)
        {
            spriteRenderer.sprite = currentSprite = sprite;
        }

        if (currentSpriteColor != color)
        {
            spriteRenderer.color = currentSpriteColor = color;
        }
    }

    private void OnEnable()
    {
        // Handlers are added on enable and removed on disable and destroy, so a disabled button
        // ignores touches. Removing a C# event handler that is not subscribed has no effect, so
        // removing twice is fine.
        EasyTouch.On_TouchStart += On_TouchStart;
        EasyTouch.On_TouchDown += On_TouchDown;
        EasyTouch.On_TouchUp += On_TouchUp;
    }

    private void OnDisable()
    {
        UnsubscribeEvent();
    }

    private void OnDestroy()
    {
        UnsubscribeEvent();
    }

    void UnsubscribeEvent()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;
    }

    private void On_TouchStart(Gesture gesture)
    {
        // Only a touch that starts on this object while it is active claims the finger.
        if (_isActive && gesture.GetCurrentPickedObject() == gameObject)
        {
            buttonFingerIndex = gesture.fingerIndex;
            _buttonState = ButtonState.Down;

            if (changeSprite)
            {
                ChangeSprite(activeSprite, activeSpriteColor);
            }

            RaiseEvent(MessageName.On_ButtonDown);
        }
    }

    private void On_TouchDown(Gesture gesture)
    {
        if (_isActive)
        {
            // Runs for the claimed finger, or for any finger when swipe-in is on and the button is
            // idle. Nothing happens unless swipe-in or swipe-out is enabled.
            if (gesture.fingerIndex == buttonFingerIndex || (isSwipeIn && _buttonState == ButtonState.None))
            {
                if (isSwipeIn || isSwipeOut)
                {
                    GameObject receiver = EasyTouch.GetCurrentPickedObject(gesture.fingerIndex);

                    // Sliding the claimed finger off returns the button to None and restores the
                    // normal look, without any up notification.
                    if (isSwipeOut && receiver != gameObject)
                    {
                        buttonFingerIndex = -1;
                        _buttonState = ButtonState.None;

                        if (changeSprite)
                        {
                            ChangeSprite(_normalSprite, normalSpriteColor);
                        }
                    }
                    else if (isSwipeIn && receiver == gameObject)
                    {
                        // Sliding onto the button claims the finger as if the touch had started
                        // here.
                        buttonFingerIndex = gesture.fingerIndex;
                        _buttonState = ButtonState.Down;

                        if (changeSprite)
                        {
                            ChangeSprite(activeSprite, activeSpriteColor);
                        }

                        RaiseEvent(MessageName.On_ButtonDown);
                    }
                }
            }
        }
    }

    private void On_TouchUp(Gesture gesture)
    {
        // Releases from other fingers are ignored. The up notification needs the button active and
        // under the finger, but state, finger and sprite are reset either way, so a release off
        // the button cancels silently.
        if (gesture.fingerIndex == buttonFingerIndex)
        {
            if (_isActive && gesture.GetCurrentPickedObject() == gameObject)
            {
                RaiseEvent(MessageName.On_ButtonUp);
            }

            _buttonState = ButtonState.Up;
            buttonFingerIndex = -1;

            if (changeSprite)
            {
                ChangeSprite(_normalSprite, normalSpriteColor);
            }
        }
    }

    /// <summary>
    /// Its member names are sent as the default message names, so renaming them changes the methods
    /// that receivers must implement.
    /// </summary>
    private enum MessageName
    {
        On_ButtonDown,
        On_ButtonUp,
    }
}
