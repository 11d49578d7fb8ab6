/*
 * Builds a LogEventRequest keyed LevelStarted with setters for mode, level number, data version
 * and levels version, matching LogChallengeEventRequest_LevelStarted without its instance id. Each
 * setter writes one field and returns this so calls chain, and BuildResponse produces a
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_LevelStarted : GSTypedRequest<LogEventRequest_LevelStarted, LogEventResponse>
	{
		public LogEventRequest_LevelStarted() : base("LogEventRequest"){
			request.AddString("eventKey", "LevelStarted");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		public LogEventRequest_LevelStarted Set_Mode( string value )
		{
			request.AddString("Mode", value);
			return this;
		}
		
		public LogEventRequest_LevelStarted Set_LevelNumber( long value )
		{
			request.AddNumber("LevelNumber", value);
			return this;
		}
		
		public LogEventRequest_LevelStarted Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
		
		public LogEventRequest_LevelStarted Set_LevelsVersion( string value )
		{
			request.AddString("LevelsVersion", value);
			return this;
		}
	}
}
