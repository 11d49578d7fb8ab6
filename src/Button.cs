/*
 * Turns EasyTouch touches into press and release handling for a sprite button. A touch that starts
 * on this object records its finger and presses the button: a sound plays, the button shrinks and
 * a down event is raised. If the finger slides off, the press is cancelled without a release
 * event. A release over the button plays the up sound, restores the scale and raises the up event.
 * The subclass hooks are OnButtonDown, OnButtonUp and OnButtonSwipeOut. OnButtonUp receives
 * byTouch false when a press is dropped in code, so subclasses can skip state changes in that
 * case. An optional looping pulse draws attention to the button and restarts after each press.
 */
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween;

public class Button : MonoBehaviour 
{
	#region delegate & event
	public delegate void ButtonDownHandler(Button button);
	public delegate void ButtonUpHandler(Button button);
		
	/// <summary>
	/// These events are static and shared by every button, so subscribers receive the sender and
	/// must check which button it is.
	/// </summary>
	public static event ButtonDownHandler On_ButtonDown;
	public static event ButtonUpHandler  On_ButtonUp;
	#endregion
	
	#region enum
	public enum InteractionType  {Event,Include}
	public enum Broadcast  {SendMessage,SendMessageUpwards,BroadcastMessage}
	/// <summary>
	/// Up lasts for a single frame after a release, because Update turns it back into None.
	/// </summary>
	public enum ButtonState  {Down, Up, None}
	#endregion
	
	#region Inspector values
	protected  bool isDisabled;

	public InteractionType interaction = InteractionType.Event;
	// Inclued 
	public bool useBroadcast = false;
	public GameObject receiverGameObject;
	public Broadcast messageMode = Broadcast.SendMessage;
	public bool useSpecificMethod = false;
	public string downMethodName;
	public string upMethodName;

    public bool isAttractionAnimEnabled;
	#endregion
	
	#region member variables
	public string buttonName = "Button";
	
	protected bool _isActive = true;
	public bool isSwipeOut = true;

	public bool scaleAnimation = true;
	public float scaleAnimationRatio = 0.9f;
	
	private ButtonState _buttonState = ButtonState.None;	
	/// <summary>
	/// The finger that pressed this button, or -1 when it is not pressed. Move and release touches
	/// from other fingers are ignored.
	/// </summary>
	private int buttonFingerIndex = -1;

    /// <summary>
    /// The rest scale. Press, release and pulse tweens all scale relative to it, so SetScale
    /// updates it as well.
    /// </summary>
    protected Vector3 oScale;

    private BoxCollider coll;
    private BoxCollider2D coll2D;
    private Vector2 collSize;

    private SoundManager _soundManager;

    public string downSoundName = "Button Down";
    public string upSoundName;

    #endregion

	#region properties
	public ButtonState buttonState
	{
		get { return _buttonState; }
	}
	public bool isActive
	{
		get { return _isActive;   }
		set  { SetActive(value);  }
	}
    protected SoundManager soundManager
    {
        get
        {
            if (_soundManager == null)
            {
                _soundManager = SoundManager.Instance;
            }

            return _soundManager;
        }
    }
	#endregion
	
	#region derived functions
	protected virtual void Awake()
	{
        // Captured in Awake, before any tween runs, so that it records the unanimated scale.
        oScale = transform.localScale;
	}

	protected virtual void Start()
	{
		_buttonState = ButtonState.None;	
		buttonFingerIndex = -1;	
		
		// Cache collider size
        coll2D = GetComponent<BoxCollider2D>();
        // Expects a BoxCollider2D or a BoxCollider on the same object. The original size is cached
        // so the collider can be enlarged while pressed and restored afterwards.
        if (coll2D != null)
        {
            collSize = coll2D.size;
        }
        else
        {
            coll = GetComponent<BoxCollider>();
            collSize = coll.size;
        }
	}
	
	protected virtual void Update()
	{
		if (_buttonState == ButtonState.Up)
		{
			_buttonState = ButtonState.None;
		}
	}

	public virtual void SetActive(bool active)
	{
		// Repeated calls with the same value are ignored, so a pressed button is only released on
		// a real change.
		if (_isActive == active)
		{
			return;
		}
		
		_isActive = active;

        if (coll2D != null)
        {
            coll2D.enabled = active;
        }
        else if (coll != null)
        {
            coll.enabled = active;
        }
				
		// Release 
		if (_buttonState == ButtonState.Down)
		{
			_buttonState = ButtonState.None;	
			// Passing false means no up sound plays and subclasses do not toggle their state. No
			// up event is raised either.
			OnButtonUp(false);
		}
		
		buttonFingerIndex = -1;
	}

    public virtual void Release()
    {
        if (_buttonState == ButtonState.Down)
        {
            _buttonState = ButtonState.None;
            OnButtonUp(false);
        }

        buttonFingerIndex = -1;
    }
			
	public virtual Vector3 size
	{
		get
		{
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer == null)
			{
				return Vector3.zero;
			}
			return spriteRenderer.bounds.size;
		}
	}
	
	public void SetScale(float scale)
	{
		transform.localScale = oScale = new Vector3(scale, scale, 1.0f);
	}

	protected enum MessageName {On_ButtonDown, On_ButtonUp}	
		
	private void RaiseEvent(MessageName msg)
	{
		// Event mode without broadcast uses the static C# events. With broadcast, a Unity message
		// named after the enum value, or after the custom method name, is sent to
		// receiverGameObject with this button as its argument. Include mode raises nothing here.
		if (interaction == InteractionType.Event)
		{
			if (useBroadcast == false)
			{
				switch(msg)
				{
					case MessageName.On_ButtonDown:
						if (On_ButtonDown != null)
						{
							On_ButtonDown(this);
						}
						break;
						
					case MessageName.On_ButtonUp:
						if (On_ButtonUp != null)
						{
							On_ButtonUp(this);
						}
						break;
				}
			}
			else
			{
				string methodName = msg.ToString();
				
				// Specific method
				if (msg == MessageName.On_ButtonDown && downMethodName != string.Empty && useSpecificMethod)
				{
					methodName = downMethodName;
				}
				if (msg == MessageName.On_ButtonUp && upMethodName != string.Empty && useSpecificMethod)
				{
					methodName = upMethodName;
				}
				
				// Message
				if (receiverGameObject != null)
				{
					switch(messageMode)
					{
    				    case Broadcast.BroadcastMessage:
    						receiverGameObject.BroadcastMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
    						break;
    									
    					case Broadcast.SendMessage:
    						receiverGameObject.SendMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
    						break;
    										
    					case Broadcast.SendMessageUpwards:
    						receiverGameObject.SendMessageUpwards(methodName, this, SendMessageOptions.DontRequireReceiver);
    						break;
					}
				}
				else
				{
					Debug.LogError("Button : " + buttonName + " : you must setup receiver gameobject");
				}
			}
		}
	}

	protected virtual void OnEnable()
	{
		SubscribeEvent();

        // Starts the pulse again each time the object is enabled, because OnDisable kills every
        // tween on the transform.
        if (isAttractionAnimEnabled)
        {
            SetAttractionAnimation(true);
        }
	}

    void OnDisable()
	{
		UnsubscribeEvent();

        if (isAttractionAnimEnabled)
        {
            HOTween.Kill(transform);
        }
	}	
	
	protected virtual void OnDestroy()
	{
		UnsubscribeEvent();
	}
			
	protected virtual void SubscribeEvent()
	{
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchDown  += On_TouchDown;
		EasyTouch.On_TouchUp    += On_TouchUp;
	}
	
	protected virtual void UnsubscribeEvent()
	{
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp    -= On_TouchUp;
	}
	#endregion
		
	#region private methods
	// Touch Start
	void On_TouchStart(Gesture gesture)
	{
        // The touch must start on this very object. The picked object comes from EasyTouch's
        // raycast, which hits the collider resized in OnButtonDown.
        if (_isActive && !isDisabled && gesture.GetCurrentPickedObject() == gameObject)
		{
			buttonFingerIndex = gesture.fingerIndex;
			
			_buttonState = ButtonState.Down;
		    OnButtonDown();
		    RaiseEvent(MessageName.On_ButtonDown);

		}
	}
	
	// Touch Down
	void On_TouchDown(Gesture gesture)
	{
        // Runs while the finger is held. Only the finger that pressed this button is checked, and
        // only when swipe-out is allowed.
        if (_isActive && !isDisabled && gesture.fingerIndex == buttonFingerIndex && isSwipeOut)
		{
			GameObject picked = EasyTouch.GetCurrentPickedObject(gesture.fingerIndex);
			if (isSwipeOut && picked != gameObject)
			{
				buttonFingerIndex = -1;
                _buttonState = ButtonState.None;
				// Cancels the press without raising any event, so sliding off a button never
				// counts as a click.
				OnButtonSwipeOut();
			}
		}
	}  

	// Touch Up 
	void On_TouchUp(Gesture gesture)
	{
		if (gesture.fingerIndex == buttonFingerIndex)
		{
			// Up is raised only when the finger lifts over the button. The finger is forgotten
			// either way, which ends the press.
			if (gesture.GetCurrentPickedObject() == gameObject)
			{
				OnButtonUp(true);
                RaiseEvent(MessageName.On_ButtonUp);
			}
			
			_buttonState = ButtonState.Up;
			buttonFingerIndex = -1;
		}
	}

    public virtual void SetAttractionAnimation(bool enabled)
    {
        isAttractionAnimEnabled = enabled;

        if (enabled)
        {
            // Pulses 1.75% larger than the rest scale and back, over 0.75 seconds each way,
            // forever, with yoyo loops.
            HOTween.To(transform, 0.75f, new TweenParms()
                .Prop("localScale", new Vector3(oScale.x * 1.0175f, oScale.y * 1.0175f, oScale.z))
                .Ease(EaseType.EaseInOutSine)
                .Loops(-1, LoopType.Yoyo));
        }
        else
        {
            HOTween.To(transform, 0.2f, new TweenParms()
                .Prop("localScale", oScale));
        }
    }

    protected virtual void OnButtonDown()
    {
        // Default action - start scale animation
        if (downSoundName != null)
            soundManager.Play(downSoundName, 1f);

		if (scaleAnimation)
		{
			TweenParms tweenParam = new TweenParms();
			tweenParam.Prop("localScale",  new Vector3(oScale.x * scaleAnimationRatio, oScale.y * scaleAnimationRatio, oScale.z));
			tweenParam.Ease(EaseType.EaseInSine);
			
			HOTween.To (transform, 0.1f, tweenParam);

            if (coll2D != null)
            {
                // Compensates for the shrink so the touch area keeps its world size. For example,
                // with a collider size of 1 and a ratio of 0.9, the size becomes 1.11, and at 0.9
                // scale this is still about 1 in world units. A finger near the edge therefore
                // does not swipe out just because the sprite shrank.
                coll2D.size = collSize / scaleAnimationRatio;
            }
            else if (coll != null)
            {
                coll.size = collSize / scaleAnimationRatio;
            }
		}
		
	}

    protected virtual void OnButtonUp(bool byTouch)
    {
        // Default action - end scale animation
		if (byTouch && upSoundName != null)
            soundManager.Play(upSoundName, 1f);

		if (scaleAnimation)
		{
			TweenParms tweenParam = new TweenParms();
			tweenParam.Prop("localScale",  oScale);
			tweenParam.Ease(EaseType.EaseOutBounce);

            if (isAttractionAnimEnabled)
            {
                // When the release bounce ends, the pulse is restarted, because the release tween
                // drives the same localScale property.
                tweenParam.OnComplete(OnScaleUpAnimDidFinish);
            }

			HOTween.To (transform, 0.35f, tweenParam);

            if (coll2D != null)
            {
                coll2D.size = collSize;
            }
            else if (coll != null)
            {
                coll.size = collSize;
            }
		}
  
    }

    protected virtual void OnButtonSwipeOut()
    {
        // Default action - end scale animation
		if (scaleAnimation)
		{
			TweenParms tweenParam = new TweenParms();
			tweenParam.Prop("localScale",  oScale);
			tweenParam.Ease(EaseType.EaseOutSine);

            if (isAttractionAnimEnabled)
            {
                tweenParam.OnComplete(OnScaleUpAnimDidFinish);
            }
			
			HOTween.To (transform, 0.1f, tweenParam);

            if (coll2D != null)
            {
                coll2D.size = collSize;
            }
            else if (coll != null)
            {
                coll.size = collSize;
            }
		}
	}

    private void OnScaleUpAnimDidFinish()
    {
        if (isAttractionAnimEnabled)
        {
            SetAttractionAnimation(true);
        }
    }
	#endregion
}
