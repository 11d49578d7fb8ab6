/*
 * Prepares a LogChallengeEventRequest tagged "TMP_ADD_HARD_COIN" carrying a challenge instance id,
 * a numeric HGain and a string Test. The reply is wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_TMP_ADD_HARD_COIN : GSTypedRequest<LogChallengeEventRequest_TMP_ADD_HARD_COIN, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_TMP_ADD_HARD_COIN() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "TMP_ADD_HARD_COIN");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}
		
		
		public LogChallengeEventRequest_TMP_ADD_HARD_COIN SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		/// <summary>
		/// HGain is sent as a number via AddNumber. The method passes any long, including zero or
		/// negatives, without checks.
		/// </summary>
		public LogChallengeEventRequest_TMP_ADD_HARD_COIN Set_HGain( long value )
		{
			request.AddNumber("HGain", value);
			return this;
		}

		
		public LogChallengeEventRequest_TMP_ADD_HARD_COIN Set_Test( string value )
		{
			request.AddString("Test", value);
			return this;
		}

	}
}
