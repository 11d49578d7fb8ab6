using UnityEngine;

// A special event as the game uses it: the stored record (name, version, stars needed, start and
// end time) plus its downloaded asset bundle. It is active from its start time until its end time
// (an end time of 0: no end).
public class SpecialEventData : SpecialEventUserData
{
	public AssetBundle assetBundle;

	public SpecialEventData(string eventName, int version, int reqLevelStars, long startTime, long endTime)
		: base(eventName, version, reqLevelStars, startTime, endTime)
	{
	}

	public SpecialEventData(SpecialEventUserData userData)
		: base(userData.eventName, userData.version, userData.requiredLevelStars, userData.startTime, userData.endTime)
	{
		url = userData.url;
	}

	public bool isActive
	{
		get
		{
			long now = Ixtefen.Utils.GetGMTInSeconds();
			return now >= startTime && (endTime == 0 || now < endTime);
		}
	}
}
