/*
 * Builds a LogEventRequest keyed DailyLevelHandShake, mirroring
 * LogChallengeEventRequest_DailyLevelHandShake without the challenge instance setter. The reward,
 * level id and description setters add strings and the expiry setter adds a long. Each returns
 * this for chaining, and BuildResponse wraps replies as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DailyLevelHandShake : GSTypedRequest<LogEventRequest_DailyLevelHandShake, LogEventResponse>
	{
		public LogEventRequest_DailyLevelHandShake() : base("LogEventRequest"){
			request.AddString("eventKey", "DailyLevelHandShake");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		public LogEventRequest_DailyLevelHandShake Set_DailyLevelReward( string value )
		{
			request.AddString("DailyLevelReward", value);
			return this;
		}
		
		public LogEventRequest_DailyLevelHandShake Set_DailyLevelId( string value )
		{
			request.AddString("DailyLevelId", value);
			return this;
		}
		
		/// <summary>
		/// No unit or time zone conversion happens here; the long goes out exactly as passed.
		/// </summary>
		public LogEventRequest_DailyLevelHandShake Set_ExpireTimeStampUTC( long value )
		{
			request.AddNumber("ExpireTimeStampUTC", value);
			return this;
		}
		
		public LogEventRequest_DailyLevelHandShake Set_DailyLevelDescription( string value )
		{
			request.AddString("DailyLevelDescription", value);
			return this;
		}
	}
}
