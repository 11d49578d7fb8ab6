/*
 * Prepares a LogChallengeEventRequest tagged "UpdateLastLevelStatus". Chained setters add the
 * challenge instance id, a string Mode, numeric LevelNumber and NumFails, and a string
 * LevelsVersion, and the reply is wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_UpdateLastLevelStatus : GSTypedRequest<LogChallengeEventRequest_UpdateLastLevelStatus, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UpdateLastLevelStatus() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UpdateLastLevelStatus");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}
		
		
		public LogChallengeEventRequest_UpdateLastLevelStatus SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		public LogChallengeEventRequest_UpdateLastLevelStatus Set_Mode( string value )
		{
			request.AddString("Mode", value);
			return this;
		}

		
		/// <summary>
		/// LevelNumber and NumFails both go through AddNumber, so they are sent as numbers while
		/// Mode and LevelsVersion are sent as text.
		/// </summary>
		public LogChallengeEventRequest_UpdateLastLevelStatus Set_LevelNumber( long value )
		{
			request.AddNumber("LevelNumber", value);
			return this;
		}

		
		public LogChallengeEventRequest_UpdateLastLevelStatus Set_NumFails( long value )
		{
			request.AddNumber("NumFails", value);
			return this;
		}

		
		/// <summary>
		/// "LevelsVersion" is a different key from the "DataVersion" used by the unlock and use
		/// requests, so the two names are not interchangeable.
		/// </summary>
		public LogChallengeEventRequest_UpdateLastLevelStatus Set_LevelsVersion( string value )
		{
			request.AddString("LevelsVersion", value);
			return this;
		}

	}
}
