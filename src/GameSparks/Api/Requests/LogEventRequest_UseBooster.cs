/*
 * Prepares a LogEventRequest tagged "UseBooster" with the same DataVersion, BName and numeric
 * BAmount attributes as the UnlockBooster event request, differing only in eventKey. Replies are
 * wrapped as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_UseBooster : GSTypedRequest<LogEventRequest_UseBooster, LogEventResponse>
	{
		public LogEventRequest_UseBooster() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UseBooster");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		
		
		public LogEventRequest_UseBooster Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}

		
		public LogEventRequest_UseBooster Set_BName( string value )
		{
			request.AddString("BName", value);
			return this;
		}

		
		/// <summary>
		/// BAmount is sent as a number; BName above is text.
		/// </summary>
		public LogEventRequest_UseBooster Set_BAmount( long value )
		{
			request.AddNumber("BAmount", value);
			return this;
		}

	}
}
