/*
 * Builds a challenge event request keyed DailyLevelHandShake. It collects a challenge instance, a
 * reward, a level identifier, a description and an expiry time, and BuildResponse turns the reply
 * into a LogChallengeEventResponse. All setters write into the request object set up by the base
 * constructor and return this for chaining.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_DailyLevelHandShake : GSTypedRequest<LogChallengeEventRequest_DailyLevelHandShake, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DailyLevelHandShake() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "DailyLevelHandShake");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}


		public LogChallengeEventRequest_DailyLevelHandShake SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_DailyLevelHandShake Set_DailyLevelReward( string value )
		{
			request.AddString("DailyLevelReward", value);
			return this;
		}
		
		public LogChallengeEventRequest_DailyLevelHandShake Set_DailyLevelId( string value )
		{
			request.AddString("DailyLevelId", value);
			return this;
		}
		
		/// <summary>
		/// The value is stored as a plain long with no date conversion here, so the caller decides
		/// the timestamp's unit and zone.
		/// </summary>
		public LogChallengeEventRequest_DailyLevelHandShake Set_ExpireTimeStampUTC( long value )
		{
			request.AddNumber("ExpireTimeStampUTC", value);
			return this;
		}
		
		public LogChallengeEventRequest_DailyLevelHandShake Set_DailyLevelDescription( string value )
		{
			request.AddString("DailyLevelDescription", value);
			return this;
		}
	}
}
