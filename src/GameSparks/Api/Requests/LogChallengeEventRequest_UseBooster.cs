/*
 * Prepares a LogChallengeEventRequest tagged "UseBooster". It takes the same attributes as the
 * UnlockBooster variant (challenge instance id, DataVersion, BName and a numeric BAmount) and
 * differs only in the eventKey.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_UseBooster : GSTypedRequest<LogChallengeEventRequest_UseBooster, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UseBooster() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UseBooster");
		}
		
		/// <summary>
		/// Wraps the raw reply in a LogChallengeEventResponse; this override is what gives the
		/// request its typed response.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}
		
		
		public LogChallengeEventRequest_UseBooster SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		public LogChallengeEventRequest_UseBooster Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}

		
		public LogChallengeEventRequest_UseBooster Set_BName( string value )
		{
			request.AddString("BName", value);
			return this;
		}

		
		public LogChallengeEventRequest_UseBooster Set_BAmount( long value )
		{
			request.AddNumber("BAmount", value);
			return this;
		}

	}
}
