using System.Collections.Generic;
using UnityEngine;

// The player's Facebook friends and the messages they send. Facebook sign-in is never granted in
// this build, so both lists stay empty.
public class SocialManager : MonoBehaviour
{
	public class BasicFBData
	{
		public string facebookId;
		public string name;
	}

	public class ScoreEntry
	{
		public int? rank;
		public string displayName;
		public long score;
		public string facebookId;
	}

	static SocialManager _instance;
	public static SocialManager Instance
	{
		get { return _instance; }
	}

	readonly List<BasicFBData> _friendProfiles = new List<BasicFBData>();
	readonly List<ISMessages.Message> _messages = new List<ISMessages.Message>();

	public List<BasicFBData> friendProfiles
	{
		get { return _friendProfiles; }
	}

	public List<ISMessages.Message> messages
	{
		get { return _messages; }
	}

	void Awake()
	{
		if (_instance == null)
			_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}
}
