/*
 * Builds typed requests for two fixed leaderboards, HighestCompletedLevel and LevelProgress, and
 * wraps the raw replies so callers read each row's fields as typed properties. It also gives each
 * named server script message a typed class. Each request class fixes its leaderboard short code
 * in its constructor, takes optional parameters through chained setters, and turns the reply into
 * its matching response class in BuildResponse. Response classes read the "data", "first" and
 * "last" object lists and map each element to an entry class on every property read. Each message
 * class adds a factory to GSMessage.handlers the first time the class is used, and NotifyListeners
 * passes a built message to that class's single static Listener delegate.
 */
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	using GameSparks.Api.Messages;

	/// <summary>
	/// Asks for the HighestCompletedLevel leaderboard around the current player; the second type
	/// argument ties the request to AroundMeLeaderboardResponse_HighestCompletedLevel, which
	/// BuildResponse must return.
	/// </summary>
	public class AroundMeLeaderboardRequest_HighestCompletedLevel : GSTypedRequest<AroundMeLeaderboardRequest_HighestCompletedLevel, AroundMeLeaderboardResponse_HighestCompletedLevel>
	{ 
		/// <summary>
		/// The base receives the request type name "AroundMeLeaderboardRequest", and the short code
		/// added below decides which board is read; none of the setters can change the board.
		/// </summary>
		public AroundMeLeaderboardRequest_HighestCompletedLevel() : 
				base("AroundMeLeaderboardRequest")
		{
			// Added in the constructor so every instance carries the short code even if no setter
			// is ever called.
			request.AddString("leaderboardShortCode", "HighestCompletedLevel");
		}
		
		/// <summary>
		/// Called with the raw reply object; returning the typed subclass is what lets callers read
		/// Data_HighestCompletedLevel instead of untyped rows.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new AroundMeLeaderboardResponse_HighestCompletedLevel(response);
		}
		
		/// <summary>
		/// Each setter writes one named field into the pending request and returns this so calls
		/// chain. For example, new
		/// AroundMeLeaderboardRequest_HighestCompletedLevel().SetEntryCount(10).SetSocial(true)
		/// sends leaderboardShortCode HighestCompletedLevel, entryCount 10 and social true
		/// together. A setter that is never called adds nothing.
		/// </summary>
		public AroundMeLeaderboardRequest_HighestCompletedLevel SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		/// <summary>
		/// The id list goes to AddStringList as given; nothing here removes empty or repeated ids
		/// or checks for null.
		/// </summary>
		public AroundMeLeaderboardRequest_HighestCompletedLevel SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		/// <summary>
		/// includeFirst and includeLast are plain counts sent under those keys; they pair with the
		/// "first" and "last" lists that the response's First_ and Last_ properties read.
		/// </summary>
		public AroundMeLeaderboardRequest_HighestCompletedLevel SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public AroundMeLeaderboardRequest_HighestCompletedLevel SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		public AroundMeLeaderboardRequest_HighestCompletedLevel SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public AroundMeLeaderboardRequest_HighestCompletedLevel SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public AroundMeLeaderboardRequest_HighestCompletedLevel SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
}

namespace GameSparks.Api.Responses{
	using GameSparks.Core;

	/// <summary>
	/// One row of a HighestCompletedLevel reply; it builds on the base _LeaderboardData wrapper and
	/// adds two fields that are read from the row data each time they are accessed.
	/// </summary>
	public class _LeaderboardEntry_HighestCompletedLevel : LeaderboardDataResponse._LeaderboardData{
		public _LeaderboardEntry_HighestCompletedLevel(GSData data) : base(data){}
		/// <summary>
		/// Reads the "Mode" field as a string, with no default supplied here.
		/// </summary>
		public string Mode{
			get{return response.GetString("Mode");}
		}
		/// <summary>
		/// The long? type leaves room for no value, so callers should check HasValue before
		/// treating the level as a number.
		/// </summary>
		public long? LevelNumber{
			get{return response.GetNumber("LevelNumber");}
		}
	}

	/// <summary>
	/// Typed view of a full HighestCompletedLevel list reply; it has the same three list accessors
	/// as the around-me response below, but on the LeaderboardDataResponse base.
	/// </summary>
	public class LeaderboardDataResponse_HighestCompletedLevel : LeaderboardDataResponse
	{
		public LeaderboardDataResponse_HighestCompletedLevel(GSData data) : base(data){}
		public GSEnumerable<_LeaderboardEntry_HighestCompletedLevel> Data_HighestCompletedLevel{
			// Each read builds a new GSEnumerable over the "data" list, and the lambda turns every
			// raw element into a _LeaderboardEntry_HighestCompletedLevel. Nothing is cached, so
			// store the result in a local if you walk it more than once.
			get{return new GSEnumerable<_LeaderboardEntry_HighestCompletedLevel>(response.GetObjectList("data"), (data) => {return new _LeaderboardEntry_HighestCompletedLevel(data);});}
		}
		/// <summary>
		/// Same mapping over the "first" list, the list that pairs with the request's includeFirst
		/// field.
		/// </summary>
		public GSEnumerable<_LeaderboardEntry_HighestCompletedLevel> First_HighestCompletedLevel{
			get{return new GSEnumerable<_LeaderboardEntry_HighestCompletedLevel>(response.GetObjectList("first"), (data) => {return new _LeaderboardEntry_HighestCompletedLevel(data);});}
		}
		public GSEnumerable<_LeaderboardEntry_HighestCompletedLevel> Last_HighestCompletedLevel{
			get{return new GSEnumerable<_LeaderboardEntry_HighestCompletedLevel>(response.GetObjectList("last"), (data) => {return new _LeaderboardEntry_HighestCompletedLevel(data);});}
		}
	}

	/// <summary>
	/// Typed reply for AroundMeLeaderboardRequest_HighestCompletedLevel. Its properties read the
	/// same three keys as the list response above, so row-handling code can take
	/// _LeaderboardEntry_HighestCompletedLevel from either.
	/// </summary>
	public class AroundMeLeaderboardResponse_HighestCompletedLevel : AroundMeLeaderboardResponse
	{
		public AroundMeLeaderboardResponse_HighestCompletedLevel(GSData data) : base(data){}
		public GSEnumerable<_LeaderboardEntry_HighestCompletedLevel> Data_HighestCompletedLevel{
			get{return new GSEnumerable<_LeaderboardEntry_HighestCompletedLevel>(response.GetObjectList("data"), (data) => {return new _LeaderboardEntry_HighestCompletedLevel(data);});}
		}
		public GSEnumerable<_LeaderboardEntry_HighestCompletedLevel> First_HighestCompletedLevel{
			get{return new GSEnumerable<_LeaderboardEntry_HighestCompletedLevel>(response.GetObjectList("first"), (data) => {return new _LeaderboardEntry_HighestCompletedLevel(data);});}
		}
		public GSEnumerable<_LeaderboardEntry_HighestCompletedLevel> Last_HighestCompletedLevel{
			get{return new GSEnumerable<_LeaderboardEntry_HighestCompletedLevel>(response.GetObjectList("last"), (data) => {return new _LeaderboardEntry_HighestCompletedLevel(data);});}
		}
	}
}

namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	using GameSparks.Api.Messages;

	/// <summary>
	/// Reads the LevelProgress board as a full list; unlike the around-me requests, it also offers
	/// SetOffset and SetChallengeInstanceId.
	/// </summary>
	public class LeaderboardDataRequest_LevelProgress : GSTypedRequest<LeaderboardDataRequest_LevelProgress, LeaderboardDataResponse_LevelProgress>
	{ 
		public LeaderboardDataRequest_LevelProgress() : 
				base("LeaderboardDataRequest")
		{
			// The short code is fixed to LevelProgress, so rows come back as
			// _LeaderboardEntry_LevelProgress through the response built below.
			request.AddString("leaderboardShortCode", "LevelProgress");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LeaderboardDataResponse_LevelProgress(response);
		}
		
		/// <summary>
		/// Adds challengeInstanceId as a string field; no null or empty check is made before the
		/// call.
		/// </summary>
		public LeaderboardDataRequest_LevelProgress SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LeaderboardDataRequest_LevelProgress SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public LeaderboardDataRequest_LevelProgress SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public LeaderboardDataRequest_LevelProgress SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public LeaderboardDataRequest_LevelProgress SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		/// <summary>
		/// offset is sent as a number. For example, SetOffset(20).SetEntryCount(10) puts offset 20
		/// and entryCount 10 in the same request. Nothing here checks that either value is
		/// non-negative.
		/// </summary>
		public LeaderboardDataRequest_LevelProgress SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		public LeaderboardDataRequest_LevelProgress SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public LeaderboardDataRequest_LevelProgress SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public LeaderboardDataRequest_LevelProgress SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}

	/// <summary>
	/// Around-me counterpart for LevelProgress. It has the same setters as the
	/// HighestCompletedLevel around-me request, and BuildResponse returns
	/// AroundMeLeaderboardResponse_LevelProgress.
	/// </summary>
	public class AroundMeLeaderboardRequest_LevelProgress : GSTypedRequest<AroundMeLeaderboardRequest_LevelProgress, AroundMeLeaderboardResponse_LevelProgress>
	{ 
		public AroundMeLeaderboardRequest_LevelProgress() : 
				base("AroundMeLeaderboardRequest")
		{
			request.AddString("leaderboardShortCode", "LevelProgress");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new AroundMeLeaderboardResponse_LevelProgress(response);
		}
		
		public AroundMeLeaderboardRequest_LevelProgress SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public AroundMeLeaderboardRequest_LevelProgress SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public AroundMeLeaderboardRequest_LevelProgress SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public AroundMeLeaderboardRequest_LevelProgress SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		public AroundMeLeaderboardRequest_LevelProgress SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public AroundMeLeaderboardRequest_LevelProgress SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public AroundMeLeaderboardRequest_LevelProgress SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
}

namespace GameSparks.Api.Responses{
	using GameSparks.Core;

	/// <summary>
	/// Row of the LevelProgress board, carrying level number, mode, score and stars; like the other
	/// entry type, it reads each field from the row data on access.
	/// </summary>
	public class _LeaderboardEntry_LevelProgress : LeaderboardDataResponse._LeaderboardData{
		public _LeaderboardEntry_LevelProgress(GSData data) : base(data){}
		public long? LevelNumber{
			get{return response.GetNumber("LevelNumber");}
		}
		public string Mode{
			get{return response.GetString("Mode");}
		}
		/// <summary>
		/// Score and Stars are both long?, so check HasValue before using them in sums or
		/// comparisons.
		/// </summary>
		public long? Score{
			get{return response.GetNumber("Score");}
		}
		public long? Stars{
			get{return response.GetNumber("Stars");}
		}
	}

	/// <summary>
	/// Full-list LevelProgress reply built by LeaderboardDataRequest_LevelProgress.BuildResponse.
	/// Its properties repeat the data, first and last mapping used for HighestCompletedLevel, with
	/// the LevelProgress entry type.
	/// </summary>
	public class LeaderboardDataResponse_LevelProgress : LeaderboardDataResponse
	{
		public LeaderboardDataResponse_LevelProgress(GSData data) : base(data){}
		public GSEnumerable<_LeaderboardEntry_LevelProgress> Data_LevelProgress{
			get{return new GSEnumerable<_LeaderboardEntry_LevelProgress>(response.GetObjectList("data"), (data) => {return new _LeaderboardEntry_LevelProgress(data);});}
		}
		public GSEnumerable<_LeaderboardEntry_LevelProgress> First_LevelProgress{
			get{return new GSEnumerable<_LeaderboardEntry_LevelProgress>(response.GetObjectList("first"), (data) => {return new _LeaderboardEntry_LevelProgress(data);});}
		}
		public GSEnumerable<_LeaderboardEntry_LevelProgress> Last_LevelProgress{
			get{return new GSEnumerable<_LeaderboardEntry_LevelProgress>(response.GetObjectList("last"), (data) => {return new _LeaderboardEntry_LevelProgress(data);});}
		}
	}

	/// <summary>
	/// Reply built by AroundMeLeaderboardRequest_LevelProgress.BuildResponse; the property names
	/// end in _LevelProgress so they stay distinct from the base class members.
	/// </summary>
	public class AroundMeLeaderboardResponse_LevelProgress : AroundMeLeaderboardResponse
	{
		public AroundMeLeaderboardResponse_LevelProgress(GSData data) : base(data){}
		public GSEnumerable<_LeaderboardEntry_LevelProgress> Data_LevelProgress{
			get{return new GSEnumerable<_LeaderboardEntry_LevelProgress>(response.GetObjectList("data"), (data) => {return new _LeaderboardEntry_LevelProgress(data);});}
		}
		public GSEnumerable<_LeaderboardEntry_LevelProgress> First_LevelProgress{
			get{return new GSEnumerable<_LeaderboardEntry_LevelProgress>(response.GetObjectList("first"), (data) => {return new _LeaderboardEntry_LevelProgress(data);});}
		}
		public GSEnumerable<_LeaderboardEntry_LevelProgress> Last_LevelProgress{
			get{return new GSEnumerable<_LeaderboardEntry_LevelProgress>(response.GetObjectList("last"), (data) => {return new _LeaderboardEntry_LevelProgress(data);});}
		}
	}
}

namespace GameSparks.Api.Messages {
	using System;
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Typed class for the server script message keyed ".ScriptMessage_GameUpdateNotification"; it
	/// adds no fields, so its data is read through the ScriptMessage base.
	/// </summary>
	public class ScriptMessage_GameUpdateNotification : ScriptMessage {
		/// <summary>
		/// One static delegate shared by the whole app. Assigning with = drops any earlier handler,
		/// so use += and -= when more than one part of the game listens. Setting it also counts as
		/// the first use of the class, which runs the static constructor below.
		/// </summary>
		public static Action<ScriptMessage_GameUpdateNotification> Listener; 
	
		public ScriptMessage_GameUpdateNotification(GSData data) : base(data) {}
		
		/// <summary>
		/// A static constructor runs once, before the first instance is made or any static member
		/// is used. The handler entry therefore exists only after the class has been used, for
		/// example by setting Listener during startup.
		/// </summary>
		static ScriptMessage_GameUpdateNotification() {
			// The key is the class name with a leading dot. Because the static constructor runs at
			// most once, Add is called once for this type.
			GSMessage.handlers.Add(".ScriptMessage_GameUpdateNotification", Create);
		}
		
		/// <summary>
		/// Factory stored in handlers; it turns pushed data into this typed message so
		/// NotifyListeners can then be called on it.
		/// </summary>
		private static ScriptMessage_GameUpdateNotification Create(GSData data) {
			return new ScriptMessage_GameUpdateNotification(data);
		}
		
		/// <summary>
		/// The null check means a message that arrives with no subscriber is dropped quietly
		/// instead of throwing NullReferenceException.
		/// </summary>
		public override void NotifyListeners() {
			if(Listener != null) {
				Listener(this);
			}
		}
	}
}

namespace GameSparks.Api.Messages {
	using System;
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Same pattern under ".ScriptMessage_LevelEasierNotification": the static constructor
	/// registers Create, and NotifyListeners calls this class's own Listener, which is separate
	/// from those of the other message types.
	/// </summary>
	public class ScriptMessage_LevelEasierNotification : ScriptMessage {
		public static Action<ScriptMessage_LevelEasierNotification> Listener; 
	
		public ScriptMessage_LevelEasierNotification(GSData data) : base(data) {}
		
		static ScriptMessage_LevelEasierNotification() {
			GSMessage.handlers.Add(".ScriptMessage_LevelEasierNotification", Create);
		}
		
		private static ScriptMessage_LevelEasierNotification Create(GSData data) {
			return new ScriptMessage_LevelEasierNotification(data);
		}
		
		public override void NotifyListeners() {
			if(Listener != null) {
				Listener(this);
			}
		}
	}
}

namespace GameSparks.Api.Messages {
	using System;
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Same register-on-first-use pattern for ".ScriptMessage_LifeRequestMessage"; a handler set
	/// only on ScriptMessage_LifeSentMessage does not receive these messages.
	/// </summary>
	public class ScriptMessage_LifeRequestMessage : ScriptMessage {
		public static Action<ScriptMessage_LifeRequestMessage> Listener; 
	
		public ScriptMessage_LifeRequestMessage(GSData data) : base(data) {}
		
		static ScriptMessage_LifeRequestMessage() {
			GSMessage.handlers.Add(".ScriptMessage_LifeRequestMessage", Create);
		}
		
		private static ScriptMessage_LifeRequestMessage Create(GSData data) {
			return new ScriptMessage_LifeRequestMessage(data);
		}
		
		public override void NotifyListeners() {
			if(Listener != null) {
				Listener(this);
			}
		}
	}
}

namespace GameSparks.Api.Messages {
	using System;
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Same pattern for ".ScriptMessage_LifeSentMessage", with its own static Listener and its own
	/// handlers entry.
	/// </summary>
	public class ScriptMessage_LifeSentMessage : ScriptMessage {
		public static Action<ScriptMessage_LifeSentMessage> Listener; 
	
		public ScriptMessage_LifeSentMessage(GSData data) : base(data) {}
		
		static ScriptMessage_LifeSentMessage() {
			GSMessage.handlers.Add(".ScriptMessage_LifeSentMessage", Create);
		}
		
		private static ScriptMessage_LifeSentMessage Create(GSData data) {
			return new ScriptMessage_LifeSentMessage(data);
		}
		
		public override void NotifyListeners() {
			if(Listener != null) {
				Listener(this);
			}
		}
	}
}

namespace GameSparks.Api.Messages {
	using System;
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Same pattern for ".ScriptMessage_RamadanEventNotification"; its Listener must be set, which
	/// also runs the static constructor, before a pushed message of this kind can reach game code.
	/// </summary>
	public class ScriptMessage_RamadanEventNotification : ScriptMessage {
		public static Action<ScriptMessage_RamadanEventNotification> Listener; 
	
		public ScriptMessage_RamadanEventNotification(GSData data) : base(data) {}
		
		static ScriptMessage_RamadanEventNotification() {
			GSMessage.handlers.Add(".ScriptMessage_RamadanEventNotification", Create);
		}
		
		private static ScriptMessage_RamadanEventNotification Create(GSData data) {
			return new ScriptMessage_RamadanEventNotification(data);
		}
		
		public override void NotifyListeners() {
			if(Listener != null) {
				Listener(this);
			}
		}
	}
}

namespace GameSparks.Api.Messages {
	using System;
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Same pattern for ".ScriptMessage_RewardNotification"; it has no typed fields, so any reward
	/// data has to be read through the ScriptMessage base.
	/// </summary>
	public class ScriptMessage_RewardNotification : ScriptMessage {
		public static Action<ScriptMessage_RewardNotification> Listener; 
	
		public ScriptMessage_RewardNotification(GSData data) : base(data) {}
		
		static ScriptMessage_RewardNotification() {
			GSMessage.handlers.Add(".ScriptMessage_RewardNotification", Create);
		}
		
		private static ScriptMessage_RewardNotification Create(GSData data) {
			return new ScriptMessage_RewardNotification(data);
		}
		
		public override void NotifyListeners() {
			if(Listener != null) {
				Listener(this);
			}
		}
	}
}

namespace GameSparks.Api.Messages {
	using System;
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Same pattern for ".ScriptMessage_RoadPassRequestMessage", which is kept separate from the
	/// sent-pass message below.
	/// </summary>
	public class ScriptMessage_RoadPassRequestMessage : ScriptMessage {
		public static Action<ScriptMessage_RoadPassRequestMessage> Listener; 
	
		public ScriptMessage_RoadPassRequestMessage(GSData data) : base(data) {}
		
		static ScriptMessage_RoadPassRequestMessage() {
			GSMessage.handlers.Add(".ScriptMessage_RoadPassRequestMessage", Create);
		}
		
		private static ScriptMessage_RoadPassRequestMessage Create(GSData data) {
			return new ScriptMessage_RoadPassRequestMessage(data);
		}
		
		public override void NotifyListeners() {
			if(Listener != null) {
				Listener(this);
			}
		}
	}
}

namespace GameSparks.Api.Messages {
	using System;
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Same pattern for ".ScriptMessage_RoadPassSentMessage", with its own static Listener.
	/// </summary>
	public class ScriptMessage_RoadPassSentMessage : ScriptMessage {
		public static Action<ScriptMessage_RoadPassSentMessage> Listener; 
	
		public ScriptMessage_RoadPassSentMessage(GSData data) : base(data) {}
		
		static ScriptMessage_RoadPassSentMessage() {
			GSMessage.handlers.Add(".ScriptMessage_RoadPassSentMessage", Create);
		}
		
		private static ScriptMessage_RoadPassSentMessage Create(GSData data) {
			return new ScriptMessage_RoadPassSentMessage(data);
		}
		
		public override void NotifyListeners() {
			if(Listener != null) {
				Listener(this);
			}
		}
	}
}

namespace GameSparks.Api.Messages {
	using System;
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Same pattern for ".ScriptMessage_WeeklyEventNotification"; the handler key and the class
	/// name must stay in step if either is renamed.
	/// </summary>
	public class ScriptMessage_WeeklyEventNotification : ScriptMessage {
		public static Action<ScriptMessage_WeeklyEventNotification> Listener; 
	
		public ScriptMessage_WeeklyEventNotification(GSData data) : base(data) {}
		
		static ScriptMessage_WeeklyEventNotification() {
			GSMessage.handlers.Add(".ScriptMessage_WeeklyEventNotification", Create);
		}
		
		private static ScriptMessage_WeeklyEventNotification Create(GSData data) {
			return new ScriptMessage_WeeklyEventNotification(data);
		}
		
		/// <summary>
		/// Same null-guarded dispatch as the other message classes; with no Listener set, the
		/// weekly event message is built and then ignored.
		/// </summary>
		public override void NotifyListeners() {
			if(Listener != null) {
				Listener(this);
			}
		}
	}
}
