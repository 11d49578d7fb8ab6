/*
 * Prepares a LogChallengeEventRequest tagged "UnlockBonus". Chained setters add the challenge
 * instance id and string DataVersion and BonusName attributes, and the reply comes back as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_UnlockBonus : GSTypedRequest<LogChallengeEventRequest_UnlockBonus, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UnlockBonus() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UnlockBonus");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}
		
		
		public LogChallengeEventRequest_UnlockBonus SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		/// <summary>
		/// DataVersion is a plain string. The same key and setter appear on the UnlockBooster,
		/// UnlockRoadBlock, UseBooster and UseTempVGood challenge requests.
		/// </summary>
		public LogChallengeEventRequest_UnlockBonus Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}

		
		public LogChallengeEventRequest_UnlockBonus Set_BonusName( string value )
		{
			request.AddString("BonusName", value);
			return this;
		}

	}
}
