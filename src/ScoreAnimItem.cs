/*
 * Pairs a title string with an integer score, both given to the constructor.
 */
using UnityEngine;
using Ixtefen;

#region Score Anims classes

class ScoreAnimItem
{
	public string title;
	public int score;
	
	public ScoreAnimItem(string aTitle, int aScore)
	{title = aTitle; score = aScore;}
}
#endregion
