/*
 * Prepares a LogEventRequest tagged "TMP_ADD_HARD_COIN" with a numeric HGain and a string Test,
 * each set by a chained setter, and wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_TMP_ADD_HARD_COIN : GSTypedRequest<LogEventRequest_TMP_ADD_HARD_COIN, LogEventResponse>
	{
		public LogEventRequest_TMP_ADD_HARD_COIN() : base("LogEventRequest")
		{
			request.AddString("eventKey", "TMP_ADD_HARD_COIN");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		
		
		/// <summary>
		/// Any long, zero or negative included, is sent as given.
		/// </summary>
		public LogEventRequest_TMP_ADD_HARD_COIN Set_HGain( long value )
		{
			request.AddNumber("HGain", value);
			return this;
		}

		
		public LogEventRequest_TMP_ADD_HARD_COIN Set_Test( string value )
		{
			request.AddString("Test", value);
			return this;
		}

	}
}
