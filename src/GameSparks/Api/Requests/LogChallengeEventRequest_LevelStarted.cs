/*
 * Builds a challenge event request keyed LevelStarted that carries the mode, level number and two
 * version strings alongside the challenge instance. Its setters share the request data created by
 * the base constructor and return the same object so calls chain, and BuildResponse supplies a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_LevelStarted : GSTypedRequest<LogChallengeEventRequest_LevelStarted, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_LevelStarted() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "LevelStarted");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}


		public LogChallengeEventRequest_LevelStarted SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_LevelStarted Set_Mode( string value )
		{
			request.AddString("Mode", value);
			return this;
		}
		
		/// <summary>
		/// The level number is sent as a number, while the mode and both versions travel as
		/// strings.
		/// </summary>
		public LogChallengeEventRequest_LevelStarted Set_LevelNumber( long value )
		{
			request.AddNumber("LevelNumber", value);
			return this;
		}
		
		public LogChallengeEventRequest_LevelStarted Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
		
		public LogChallengeEventRequest_LevelStarted Set_LevelsVersion( string value )
		{
			request.AddString("LevelsVersion", value);
			return this;
		}
	}
}
