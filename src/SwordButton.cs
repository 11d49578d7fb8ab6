using UnityEngine;
using Holoville.HOTween;

public class SwordButton : GameBoardButton
{
	Animator animator;
	int swordCount;
	/// <summary>
	/// Public so HOTween can reach it by its name string; renaming it breaks the tween.
	/// </summary>
	[System.NonSerialized] public int _swordCountForLabel;//for tween
	public TMPro.TextMeshPro badgeLabel;

	protected override void Awake ()
	{
		base.Awake ();
		animator = GetComponent<Animator>();
	}
	
	public void Init (int totalSwordCount)
	{
		SetSwordCount (totalSwordCount, false);
	}

	//count is from down : 1 ~ max
	public void SetSwordCount (int count, bool withAnimation = true)
	{
		// swordCount starts at 0, so Init(0) returns here and never sets the label.
		if(swordCount == count) return;
		
		if(withAnimation)
		{
			// On a drop the label value changes at once; "SwordBack" stays true while any sword
			// remains.
			if(swordCount > count)//to break
			{
				_swordCountForLabel = count;
				animator.SetBool("SwordBack", count >0);
				animator.Play("Break");
			}
			else//to add
			{
				if(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle")) animator.Play("Count Fill From Begining");
				else animator.Play("Count Fill");
			}
		}
		else
		{
			_swordCountForLabel = count;
			animator.SetTrigger("Reset");
			UpdateBadgeNumber();
		}
		
		// Stored after the animator calls, so animation events that fire later read the new count.
		swordCount = count;
	}
	
	//refer to animator's custom message part2
	void OnChangeBadgeNumberWithAnimation ()
	{
		// Counts the label from its current value to swordCount over half a second, refreshing the
		// text each step.
		HOTween.To(this, 0.5f, new TweenParms().Prop("_swordCountForLabel", swordCount).OnUpdate(UpdateBadgeNumber));
	}

	void OnChangeBadgeNumber()
	{
		UpdateBadgeNumber();
	}

	void UpdateBadgeNumber()
	{
		badgeLabel.text = _swordCountForLabel.ToString();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy();
	}
}
