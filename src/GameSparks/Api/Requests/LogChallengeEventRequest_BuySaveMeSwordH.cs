/*
 * Builds a challenge event request whose event key is fixed to "BuySaveMeSwordH". Callers chain
 * the setters to add the challenge instance id, DataVersion and HCost fields, and BuildResponse
 * wraps the raw reply in a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_BuySaveMeSwordH : GSTypedRequest<LogChallengeEventRequest_BuySaveMeSwordH, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BuySaveMeSwordH() : base("LogChallengeEventRequest")
		{
			// The event key is written in the constructor, so every instance carries it before any
			// setter runs.
			request.AddString("eventKey", "BuySaveMeSwordH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response) 
		{
			return new LogChallengeEventResponse( response );
		}
		
		/// <summary>
		/// Id of the challenge instance
		/// </summary>		
		public LogChallengeEventRequest_BuySaveMeSwordH SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			// Returning this lets the setters be chained in one expression.
			return this;
		}
		
		public LogChallengeEventRequest_BuySaveMeSwordH Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
	
		public LogChallengeEventRequest_BuySaveMeSwordH Set_HCost( long value )
		{
			// HCost is stored as a number field, unlike the string fields above.
			request.AddNumber("HCost", value);
			return this;
		}
	}
}
