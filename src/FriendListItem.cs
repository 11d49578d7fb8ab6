/*
 * A row of the friend list in its scroller: the friend's button is taken away while the row lies
 * outside the mask, and takes no touch while the list scrolls.
 */
using UnityEngine;

public class FriendListItem : ScrollerItem
{
    public StandardButton button;

    public void Init(Scroller scroller)
    {
        Init(new Vector2(0f, 0.7f), scroller);
    }

    protected override void OnVisible()
    {
        base.OnVisible();
        button.gameObject.SetActive(true);
    }

    protected override void OnInvisible()
    {
        base.OnInvisible();
        button.gameObject.SetActive(false);
    }

    protected override void OnScrollStart(Scroller scroller)
    {
        base.OnScrollStart(scroller);
        button.isActive = false;
    }

    protected override void OnScrollStop(Scroller scroller)
    {
        base.OnScrollStop(scroller);
        button.isActive = true;
    }
}
