/*
 * Builds an event request with no challenge instance field, using event key CollectableWon and a
 * Name field. BuildResponse returns a LogEventResponse instead of the challenge response type.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_CollectableWon : GSTypedRequest<LogEventRequest_CollectableWon, LogEventResponse>
	{
		public LogEventRequest_CollectableWon() : base("LogEventRequest"){
			request.AddString("eventKey", "CollectableWon");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		public LogEventRequest_CollectableWon Set_Name( string value )
		{
			request.AddString("Name", value);
			return this;
		}
	}
}
