/*
 * Prepares a LogEventRequest tagged "UpdateLastLevelStatus". Chained setters add a string Mode,
 * numeric LevelNumber and NumFails, and a string LevelsVersion, and the reply is wrapped as a
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_UpdateLastLevelStatus : GSTypedRequest<LogEventRequest_UpdateLastLevelStatus, LogEventResponse>
	{
		public LogEventRequest_UpdateLastLevelStatus() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UpdateLastLevelStatus");
		}
		
		/// <summary>
		/// Wraps the reply as LogEventResponse, matching the LogEventRequest type passed to the
		/// base constructor.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		
		
		public LogEventRequest_UpdateLastLevelStatus Set_Mode( string value )
		{
			request.AddString("Mode", value);
			return this;
		}

		
		public LogEventRequest_UpdateLastLevelStatus Set_LevelNumber( long value )
		{
			request.AddNumber("LevelNumber", value);
			return this;
		}

		
		/// <summary>
		/// NumFails, like LevelNumber, is added as a number with no range check.
		/// </summary>
		public LogEventRequest_UpdateLastLevelStatus Set_NumFails( long value )
		{
			request.AddNumber("NumFails", value);
			return this;
		}

		
		public LogEventRequest_UpdateLastLevelStatus Set_LevelsVersion( string value )
		{
			request.AddString("LevelsVersion", value);
			return this;
		}

	}
}
