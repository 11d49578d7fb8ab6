using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;

// The player's Facebook friends and the messages they send, as the server answers them after a Facebook sign-in
// (GSManager). An accepted message is processed here: a life sent is credited, a request is answered with what it
// asks for, and the server takes the message out of the inbox.
public class SocialManager : MonoBehaviour
{
	public class BasicFBData
	{
		public string facebookId;
		public string name;
		// A friend's current level by level mode name, as the server knows it.
		public Dictionary<string, int> levels;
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

	// The signed-in player's own Facebook id and name (null while signed out).
	public BasicFBData playerProfile { get; private set; }

	void Awake()
	{
		if (_instance == null)
			_instance = this;
		GSEventManager.OnFinishProcessingMessage += OnFinishProcessingMessage;
		GSEventManager.OnBasicFBInfoUpdated += OnBasicFBInfoUpdated;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
		GSEventManager.OnFinishProcessingMessage -= OnFinishProcessingMessage;
		GSEventManager.OnBasicFBInfoUpdated -= OnBasicFBInfoUpdated;
	}

	void OnBasicFBInfoUpdated(BasicFBData data)
	{
		playerProfile = data;
	}

	// The server's "friends" ({id, name, levels}) and "messages" ({id, type, from, name}); null clears both (signed out).
	public void SetSocialData(GSData data)
	{
		_friendProfiles.Clear();
		_messages.Clear();
		if (data == null)
			playerProfile = null;
		foreach (GSData friend in (data != null ? data.GetGSDataList("friends") : null) ?? new List<GSData>()) {
			GSData levels = friend.GetGSData("levels");
			_friendProfiles.Add(new BasicFBData { facebookId = friend.GetString("id"), name = friend.GetString("name"),
				levels = levels != null ? levels.BaseData.Keys.ToDictionary(mode => mode, mode => levels.GetInt(mode) ?? 0) : null });
		}
		foreach (GSData message in (data != null ? data.GetGSDataList("messages") : null) ?? new List<GSData>()) {
			ISMessages.MessageType type;
			if (System.Enum.TryParse(message.GetString("type"), out type))
				_messages.Add(new ISMessages.Message { messageId = message.GetString("id"), type = type, fromFacebookId = message.GetString("from"), displayName = message.GetString("name") });
		}
		GSEventManager.FriendsListUpdated();
		GSEventManager.MessagesUpdated();
	}

	void OnFinishProcessingMessage(ISMessages.Message message)
	{
		if (message.messageStartedProcessing || message.messageCompletedProcessing)
			return;
		message.messageStartedProcessing = true;
		string reply = message.type == ISMessages.MessageType.LifeRequest ? ISMessages.MessageType.LifeSent.ToString()
			: message.type == ISMessages.MessageType.RoadBlockRequest ? ISMessages.MessageType.RoadBlockSent.ToString() : null;
		GSManager.Instance.ProcessMessage(message, reply, ok => {
			if (ok && message.type == ISMessages.MessageType.LifeSent)
				EventManager.EnergyReceivedFromFriend(1);
			message.messageStartedProcessing = ok;
			message.messageCompletedProcessing = ok;
			GSEventManager.MessageStatusUpdated();
		});
	}
}
