/*
 * Builds a plain, non-challenge event request with the event key fixed to "BuySaveMeSwordH".
 * Chained setters add the DataVersion string and the numeric HCost, and BuildResponse wraps the
 * reply in a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BuySaveMeSwordH : GSTypedRequest<LogEventRequest_BuySaveMeSwordH, LogEventResponse>
	{
		public LogEventRequest_BuySaveMeSwordH() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BuySaveMeSwordH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogEventResponse( response );
		}
		
		public LogEventRequest_BuySaveMeSwordH Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
	
		public LogEventRequest_BuySaveMeSwordH Set_HCost( long value )
		{
			// The long is added with AddNumber rather than as a string.
			request.AddNumber("HCost", value);
			return this;
		}
	}
}
