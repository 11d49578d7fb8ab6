using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Specialized button used in tabs.
/// </summary>
public class TabButton : Button
{
	[Tooltip("Reference to TMPro Label")]
	public TextMeshPro label;
	[Tooltip("Reference to SpriteRenderer of the background")]
	public SpriteRenderer bgRenderer;
	[Tooltip("A 'new' badge that appears above the button")]
	public TextBadge badge;
	[Tooltip("Color of the text label when button not selected")]
	public Color textColorOff = Color.white;
	[Tooltip("Color of the text label when button is selected")]
	public Color textColorOn = new Color(0.1686f, 0.07058f, 0.01568f); // = 2B1204
	[Tooltip("Color of the background when button not selected")]
	public Color bgColorOff = new Color(0.1686f, 0.07058f, 0.01568f); // = 2B1204
	[Tooltip("Color of the background when button is selected")]
	public Color bgColorOn = new Color(0.99215f, 0.86666f, 0.24313f); // = FDDD3E

	private string _text; // used by the 'text' property
	private bool _isSelected; // used by the 'isSelected' property

	/// <summary>
	/// Gets or sets text
	/// </summary>
	public string text
	{
		get { return _text; }
		set { SetText(value); }
	}

	/// <summary>
	/// Gets whether the button is selected or not
	/// </summary>
	public bool isSelected { get { return _isSelected; } }

	protected override void Awake()
	{
		base.Awake();
		UpdateColors();
	}

	/// <summary>
	/// Sets button text
	/// </summary>
	public void SetText(string text)
	{
		if (_text == text) return;
		label.text = _text = text;
	}

	/// <summary>
	/// Sets button as selected or not
	/// </summary>
	public void Selected(bool status)
	{
		if (_isSelected == status) return;
		_isSelected = status;
		this.isDisabled = status; // can't interact with the button if it's already selected
		UpdateColors();
	}

	/// <summary>
	/// Sets 'new' badge visibility status
	/// </summary>
	public void SetNewBadgeVisible(bool visible)
	{
		badge.gameObject.SetActive(visible);
		if (visible) {
			badge.Init("!", 0.3f, new Color(1, 0.211f, 0.211f), Color.white);
			badge.StartShaking(true, 1f);
		}
	}

	void UpdateColors()
	{
		label.color = _isSelected ? textColorOn : textColorOff;
		bgRenderer.color = _isSelected ? bgColorOn : bgColorOff;
	}

	/// <summary>
	/// Returns the button size
	/// </summary>
	public override Vector3 size
	{
		get { return bgRenderer.bounds.size; }
	}
}
