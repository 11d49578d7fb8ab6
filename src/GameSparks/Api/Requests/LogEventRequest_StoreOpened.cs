/*
 * Prepares a LogEventRequest tagged "StoreOpened" whose single attribute, a string Reason, is set
 * through a chained setter. The reply is wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_StoreOpened : GSTypedRequest<LogEventRequest_StoreOpened, LogEventResponse>
	{
		public LogEventRequest_StoreOpened() : base("LogEventRequest")
		{
			request.AddString("eventKey", "StoreOpened");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		
		
		public LogEventRequest_StoreOpened Set_Reason( string value )
		{
			request.AddString("Reason", value);
			return this;
		}

	}
}
