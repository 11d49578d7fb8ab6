/*
 * Builds a challenge event request keyed LevelComplete for reporting a finished level: stars,
 * score, level number, mode, a gain, a data version string and the count of failures before the
 * win. The constructor fixes the event key, each setter adds one field and returns this, and
 * BuildResponse wraps the raw reply as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_LevelComplete : GSTypedRequest<LogChallengeEventRequest_LevelComplete, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_LevelComplete() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "LevelComplete");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}


		/// <summary>
		/// This setter writes challengeInstanceId with a lowercase key, unlike the event
		/// attributes, whose capitalised keys match their setter names.
		/// </summary>
		public LogChallengeEventRequest_LevelComplete SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_LevelComplete Set_Stars( long value )
		{
			request.AddNumber("Stars", value);
			return this;
		}
		
		public LogChallengeEventRequest_LevelComplete Set_Score( long value )
		{
			request.AddNumber("Score", value);
			return this;
		}
		
		public LogChallengeEventRequest_LevelComplete Set_LevelNumber( long value )
		{
			request.AddNumber("LevelNumber", value);
			return this;
		}
		
		public LogChallengeEventRequest_LevelComplete Set_Mode( string value )
		{
			request.AddString("Mode", value);
			return this;
		}
		
		public LogChallengeEventRequest_LevelComplete Set_SGain( long value )
		{
			request.AddNumber("SGain", value);
			return this;
		}
		
		public LogChallengeEventRequest_LevelComplete Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
		
		public LogChallengeEventRequest_LevelComplete Set_FailsBeforeWin( long value )
		{
			request.AddNumber("FailsBeforeWin", value);
			return this;
		}
	}
}
