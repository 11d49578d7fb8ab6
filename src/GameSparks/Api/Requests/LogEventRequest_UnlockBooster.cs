/*
 * Prepares a LogEventRequest tagged "UnlockBooster" carrying a string DataVersion, a string BName
 * and a numeric BAmount. Each is added by a setter that returns this for chaining, and replies are
 * wrapped as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_UnlockBooster : GSTypedRequest<LogEventRequest_UnlockBooster, LogEventResponse>
	{
		public LogEventRequest_UnlockBooster() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UnlockBooster");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		
		
		public LogEventRequest_UnlockBooster Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}

		
		public LogEventRequest_UnlockBooster Set_BName( string value )
		{
			request.AddString("BName", value);
			return this;
		}

		
		/// <summary>
		/// BAmount is added as a number, unchecked for range.
		/// </summary>
		public LogEventRequest_UnlockBooster Set_BAmount( long value )
		{
			request.AddNumber("BAmount", value);
			return this;
		}

	}
}
