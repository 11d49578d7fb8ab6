/*
 * Builds a LogEventRequest with event key DailyLevelCompleted and the same attribute setters as
 * LogChallengeEventRequest_DailyLevelCompleted, but without a challenge instance id. Each setter
 * writes one field and returns this, VGoods is added as a nested object, and BuildResponse yields
 * a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DailyLevelCompleted : GSTypedRequest<LogEventRequest_DailyLevelCompleted, LogEventResponse>
	{
		public LogEventRequest_DailyLevelCompleted() : base("LogEventRequest"){
			request.AddString("eventKey", "DailyLevelCompleted");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		public LogEventRequest_DailyLevelCompleted Set_DailyLevelId( string value )
		{
			request.AddString("DailyLevelId", value);
			return this;
		}
		
		public LogEventRequest_DailyLevelCompleted Set_HGain( long value )
		{
			request.AddNumber("HGain", value);
			return this;
		}
		
		public LogEventRequest_DailyLevelCompleted Set_SGain( long value )
		{
			request.AddNumber("SGain", value);
			return this;
		}
		
		public LogEventRequest_DailyLevelCompleted Set_VGoods( GSData value )
		{
			request.AddObject("VGoods", value);
			return this;
		}
	}
}
