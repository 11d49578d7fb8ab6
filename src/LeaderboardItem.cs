using UnityEngine;
using Ixtefen;

/// <summary>
/// Item wrapper of a leaderboard entry to use with a scroller
/// </summary>
public class LeaderboardItem : ScrollerItem
{
	[Header("Linked Object")]
	/// <summary>
	/// The player avatar.
	/// </summary>
	public PlayerAvatar playerAvatar;
	/// <summary>
	/// The number text.
	/// </summary>
	public TMPro.TextMeshPro labelNumber;
	/// <summary>
	/// The name text.
	/// </summary>
	public TextMesh labelName;
	/// <summary>
	/// The score text.
	/// </summary>
	public TMPro.TextMeshPro labelScore;
	
	/// <summary>
	/// Sets up the item with default values.
	/// </summary>
	/// <param name="scoreEntry">Score entry.</param>
	public void Init(SocialManager.ScoreEntry scoreEntry, Scroller scroller)
	{
		scoreEntry.rank.IfNotNull(r => labelNumber.text = r.ToString());
		float measureX = Utils.GetTextWidth(labelNumber, true) + labelNumber.transform.localPosition.x + 0.1F;
		Transform transf = labelName.transform;
		Vector3 localPos = transf.localPosition;
		localPos.x = measureX;
		transf.localPosition = localPos;
		labelName.text = scoreEntry.displayName.TrimPlayerName(8);
		transf = labelScore.transform;
		localPos = transf.localPosition;
		localPos.x = measureX;
		transf.localPosition = localPos;
		labelScore.text = scoreEntry.score.ToString();
		playerAvatar.Init(scoreEntry.facebookId, 57, 57);

		base.Init(new Vector2(0.85F, 0F), scroller);
	}
}
