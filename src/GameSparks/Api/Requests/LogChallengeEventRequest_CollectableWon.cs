/*
 * Builds a challenge event request with its event key fixed to CollectableWon. Chained setters add
 * the challenge instance and Name fields, and BuildResponse wraps the raw reply as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_CollectableWon : GSTypedRequest<LogChallengeEventRequest_CollectableWon, LogChallengeEventResponse>
	{
		/// <summary>
		/// The constructor writes eventKey immediately, so every instance carries it before any
		/// setter runs.
		/// </summary>
		public LogChallengeEventRequest_CollectableWon() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "CollectableWon");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}


		public LogChallengeEventRequest_CollectableWon SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_CollectableWon Set_Name( string value )
		{
			request.AddString("Name", value);
			return this;
		}
	}
}
