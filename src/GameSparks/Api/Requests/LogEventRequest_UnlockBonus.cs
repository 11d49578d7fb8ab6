/*
 * Prepares a LogEventRequest tagged "UnlockBonus" with string DataVersion and BonusName attributes
 * set through chained setters, wrapping the reply as a LogEventResponse. There is no challenge
 * instance id.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_UnlockBonus : GSTypedRequest<LogEventRequest_UnlockBonus, LogEventResponse>
	{
		public LogEventRequest_UnlockBonus() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UnlockBonus");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		
		
		public LogEventRequest_UnlockBonus Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}

		
		public LogEventRequest_UnlockBonus Set_BonusName( string value )
		{
			request.AddString("BonusName", value);
			return this;
		}

	}
}
