/*
 * A FlexableLabel that shows an integer. It is laid out as "0" on Awake and laid out again only
 * when the number changes.
 */
using UnityEngine;

public class NumberBadge : FlexableLabel
{
    private int _number;
    public int number
    {
        get { return _number; }
        set
        {
            if(_number != value)
            {
                _number = value;
                SetText(value.ToString());
            }
        }
    }
    
    protected override void Awake()
    {
        base.Awake();
        
        SetText("0");
    }
}
