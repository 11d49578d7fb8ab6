/*
 * Extends Button into a round button with three modes. Button mode just clicks. Switch mode
 * toggles an on state and shows offLabel while the button is off. Changer mode steps through a
 * list of named sprites and shows the current one on iconRenderer. The change happens in
 * OnButtonUp and only on a real touch release. The selected item can also be set by name, and its
 * name read back.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CircleButton : Button
{
	[Serializable]
	public struct CircleButtonItem
	{
		public string name;
		public Sprite sprite;

        public CircleButtonItem(string aName, Sprite aSprite)
		{
			name = aName;
			sprite = aSprite;
		}
	}

	#region member variables
	/// <summary>
	/// Index into items of the sprite shown. It always stays within range because it only changes
	/// through the modulo step or a successful name search.
	/// </summary>
	private int itemIndex = 0;	// for changer type
	
	[SerializeField]
	private CircleButtonType _type = CircleButtonType.Button;
	
	[SerializeField]
	private bool _isOn = true;	// for switch type
	#endregion
	
	#region public member variables
	public SpriteRenderer iconRenderer;
	public GameObject offLabel;
	public GameObject bg;
	#endregion
	
	#region private member variables
	public List<CircleButtonItem> items = new List<CircleButtonItem>(1);
	#endregion

	#region enum
	public enum CircleButtonType { Button, Switch, Changer };
	#endregion
	
	#region properties
	public CircleButtonType type
	{
		get { return _type; }
		set { SetType(value); }
	}
	
	public bool isOn
	{
		get { return _isOn; }
		set { SetOn(value); }
	}
	
	public string currentItemName
	{
		get
		{
			// Returns null when there are no items, instead of indexing an empty list.
			if (items.Count == 0)
			{
				return null;
			}
			
			return items[itemIndex].name;
		}
	}
	#endregion
	
	#region override methods
	protected override void Awake()
	{
		base.Awake();
        // Shows the first item's sprite as soon as the object loads, before any touch.
        SetCurrentSprite();
	}
	#endregion
	
	
	#region public methods
	public void SetOn(bool on)
	{
		// Only Switch buttons have an on state. For any other type the call is ignored.
		if (_type != CircleButtonType.Switch || on == _isOn)
		{
			return;
		}
		
		_isOn = on;
		offLabel.SetActive(!on);
	}
	
	public void SetType(CircleButtonType type)
	{
		if (_type == type)
		{
			return;
		}
		
		// Turns the switch back on before the type changes, because SetOn ignores calls once the
		// type is no longer Switch. Without this, a button left off would keep its off label.
		if (_type == CircleButtonType.Switch)
		{
			SetOn(true);
		}
		
		_type = type;
	}
	
	void SelectNextItem()
	{
		if (items.Count == 0)
		{
			return;
		}
		
		// Wraps back to the first item. For example, with three items, index 2 goes to (2 + 1) % 3
		// = 0.
		SetItemIndex((itemIndex + 1) % items.Count);
	}
	
	void SetItemIndex(int index)
	{	
		itemIndex = index;
		
		SetCurrentSprite();
	}
	
	public void SetSelectedItem(string name)
	{		
		int itemIndex = FindItemIndex(name);
		
		// An unknown or empty name leaves the current selection unchanged.
		if (itemIndex == -1)
		{
			return;
		}
		
		SetItemIndex(itemIndex);
	} 
	
	int FindItemIndex(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return -1;
		}
		
		for (int i = 0; i < items.Count; i++)
		{
			// Returns the first match, so if two items share a name, the later one can never be
			// selected by name.
			if (items[i].name == name)
			{
				return i;
			}
		}
		
		return -1;
	}
		
	void SetCurrentSprite()
	{
		if (items.Count == 0)
		{
			return;
		}
		
		iconRenderer.sprite = items[itemIndex].sprite;
	}
	#endregion
	
	#region private methods	
	protected override void OnButtonUp(bool byTouch)
	{
		base.OnButtonUp(byTouch);
		
		if (byTouch)
		{
			if (_type == CircleButtonType.Switch)
			{
				SetOn(!_isOn);
			}
			else if (_type == CircleButtonType.Changer)
			{
				SelectNextItem();
			}
		}
	}

    public override Vector3 size
    {
        get
        {
            return bg.GetComponent<SpriteRenderer>().bounds.size;
        }
    }
	#endregion
}
