// Messages between Facebook friends: lives and road block passes sent or asked for.
public class ISMessages
{
	public enum MessageType
	{
		LifeSent,
		LifeRequest,
		RoadBlockSent,
		RoadBlockRequest
	}

	public class Message
	{
		public string messageId;
		public string displayName;
		public string fromFacebookId;
		public MessageType type;
		public bool messageStartedProcessing;
		public bool messageCompletedProcessing;
	}
}
