/*
 * Prepares a LogEventRequest, not a challenge request, tagged "SpecialOfferEnd". It has no
 * challenge instance id, takes string Name and Result through chained setters, and wraps the reply
 * as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SpecialOfferEnd : GSTypedRequest<LogEventRequest_SpecialOfferEnd, LogEventResponse>
	{
		public LogEventRequest_SpecialOfferEnd() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SpecialOfferEnd");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		
		
		public LogEventRequest_SpecialOfferEnd Set_Name( string value )
		{
			request.AddString("Name", value);
			return this;
		}

		
		public LogEventRequest_SpecialOfferEnd Set_Result( string value )
		{
			request.AddString("Result", value);
			return this;
		}

	}
}
