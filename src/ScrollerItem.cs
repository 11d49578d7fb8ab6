/*
 * Tracks whether an entry in a scrolling view overlaps the mask area, and calls OnVisible or
 * OnInvisible when that changes. Init must run first: it copies the item size, the mask size and
 * the scroll direction from a Scroller, and caches the parent transform. The check runs on every
 * SetPosition move. Between the static Scroller scroll-start and scroll-stop events, it also runs
 * once per frame in Update. Overrides of the visibility hooks should call the base version so the
 * recorded state stays current.
 */
using UnityEngine;

public class ScrollerItem : MonoBehaviour {
	protected enum Visibility { None, Visible, Invisible};
	
	/// <summary>
	/// Starts as None, so the first check always calls one of the two hooks.
	/// </summary>
	protected Visibility _visibility;
	protected Vector2 _size = Vector2.zero;
	protected Vector2 _maskSize = Vector2.zero;
	protected Vector3 _position = Vector3.zero;
	protected bool isVerticalScroll;
	
	bool _checkPosition;
	
	new Transform parent;
	
	public Vector2 size {
		get{ return _size;}
	}
	
	public Vector3 position {
		set { SetPosition(value);}
		get { return _position;}
	}
	
	protected void Init( Vector2 size, Scroller scroller)
	{
		_size  = size;
		_maskSize = scroller.maskSize;
		isVerticalScroll = scroller.isVertical;
		parent = transform.parent;
	}
	
	protected virtual void Update()
	{
		if(_checkPosition == false)
			return;
		
		CheckPosition();
	}
	
	void CheckPosition()
	{
		
		bool isInvisible;
		if(isVerticalScroll)
		{
			float y = parent.localPosition.y + _position.y;
			// The item counts as invisible when it lies wholly past either edge of a mask centred
			// on zero along the scroll axis. For example, with mask height 10 and item height 2, y
			// = 6.5 puts the item's bottom at 5.5, above the top edge 5, so it is invisible; at y
			// = 5.5 the bottom is 4.5 and the item is still visible.
			isInvisible = _maskSize.y*0.5f < y - _size.y*0.5f || -_maskSize.y*0.5f > y + _size.y*0.5f;
		}
		else
		{
			float x = parent.localPosition.x + _position.x;
			isInvisible = _maskSize.x*0.5f < x - _size.x*0.5f || -_maskSize.x*0.5f > x + _size.x*0.5f;
		}
		
			if(isInvisible == true && _visibility != Visibility.Invisible)
				OnInvisible();
			else if(isInvisible == false && _visibility != Visibility.Visible)
				OnVisible();
	}
	
	public void SetPosition(Vector3 position)
	{
		if(_position == position)
			return;
		
		_position = transform.localPosition = position;
		CheckPosition();
	}
	
	protected virtual void OnVisible()
	{
		_visibility = Visibility.Visible;
	}
	
	protected virtual void OnInvisible()
	{
		_visibility = Visibility.Invisible;	
	}
	
	protected virtual void OnScrollStart(Scroller scroller)
	{
		_checkPosition = true;
	}


	protected virtual void OnScrollStop(Scroller scroller)
	{
		_checkPosition = false;
	}
	
	protected virtual void OnEnable()
	{
		SubscribeEvent();
	}
	
	void OnDisable()
	{
		UnsubscribeEvent();
	}

	protected virtual void OnDestroy()
	{
		UnsubscribeEvent ();
	}
	
	protected virtual void SubscribeEvent()
	{
		Scroller.OnScrollStart += OnScrollStart; 
		Scroller.OnScrollStop += OnScrollStop;
	}
	
	protected virtual void UnsubscribeEvent()
	{
		Scroller.OnScrollStart -= OnScrollStart;
		Scroller.OnScrollStop -= OnScrollStop;
	}
}
